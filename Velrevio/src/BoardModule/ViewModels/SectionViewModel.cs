/*
 * Holds one section for binding: its identity, name, an optional limit, a count, an overflow flag
 * and its lanes; no value is computed here.
 */
using Velrevio.Common;
using System;
using System.Collections.ObjectModel;

namespace Velrevio.BoardModule.ViewModels
{
    /// <summary>
    /// A section of the board (a group of lanes) with its task limit and the current count against it.
    /// </summary>
    public class SectionViewModel : ViewModel
    {
        private Guid _Id;
        public Guid Id { get { return _Id; } set { if (_Id != value) { _Id = value; OnPropertyChanged(nameof(Id)); } } }
        private string _Name;
        public string Name { get { return _Name; } set { if (_Name != value) { _Name = value; OnPropertyChanged(nameof(Name)); } } }
        /// <summary>
        /// Nullable and compared with the lifted !=, so going from null to 5, or from 5 to 6,
        /// notifies, while null to null does not.
        /// </summary>
        private int? _Limit;
        public int? Limit { get { return _Limit; } set { if (_Limit != value) { _Limit = value; OnPropertyChanged(nameof(Limit)); } } }
        private int _ActualCount;
        public int ActualCount { get { return _ActualCount; } set { if (_ActualCount != value) { _ActualCount = value; OnPropertyChanged(nameof(ActualCount)); } } }
        /// <summary>
        /// Not derived from Limit and ActualCount. With Limit 5 and ActualCount 6 the flag stays as
        /// last assigned, so whoever updates the count has to set it too.
        /// </summary>
        private bool _SectionCapacityOverflow;
        public bool SectionCapacityOverflow { get { return _SectionCapacityOverflow; } set { if (_SectionCapacityOverflow != value) { _SectionCapacityOverflow = value; OnPropertyChanged(nameof(SectionCapacityOverflow)); } } }
        private ObservableCollection<LaneViewModel> _Lanes = new ObservableCollection<LaneViewModel>();
        public ObservableCollection<LaneViewModel> Lanes { get { return _Lanes; } set { if (_Lanes != value) { _Lanes = value; OnPropertyChanged(nameof(Lanes)); } } }
    }
}
