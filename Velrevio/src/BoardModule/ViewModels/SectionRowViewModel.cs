using Velrevio.Common;
using System.Collections.ObjectModel;

namespace Velrevio.BoardModule.ViewModels
{
    /// <summary>
    /// The part of a row that lies in one section: its lanes; hidden by the board filter when none of its cards pass.
    /// </summary>
    public class SectionRowViewModel : ViewModel
    {
        private bool _IsVisible = true;
        public bool IsVisible { get { return _IsVisible; } set { if (_IsVisible != value) { _IsVisible = value; OnPropertyChanged(nameof(IsVisible)); } } }
        private ObservableCollection<SectionRowLaneViewModel> _Lanes = new ObservableCollection<SectionRowLaneViewModel>();
        public ObservableCollection<SectionRowLaneViewModel> Lanes { get { return _Lanes; } set { if (_Lanes != value) { _Lanes = value; OnPropertyChanged(nameof(Lanes)); } } }
    }
}
