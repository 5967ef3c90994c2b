using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Velrevio.Common;

namespace Velrevio.ImportExport.ViewModels
{
    /// <summary>
    /// The export wizard's first step: the board rows to export. The filter query only narrows the
    /// rows shown; the selection of hidden rows stays as it is.
    /// </summary>
    public class ExportWizzardViewModel : ViewModel
    {
        private string _FilterQuery;

        public List<ScopeRowViewModel> Rows { get; set; }

        public IEnumerable<ScopeRowViewModel> FilteredRows
        {
            get { return string.IsNullOrEmpty(FilterQuery) ? Rows : Rows.Where(r => r.Name != null && r.Name.IndexOf(FilterQuery, StringComparison.CurrentCultureIgnoreCase) >= 0).ToList(); }
        }

        public string FilterQuery
        {
            get { return _FilterQuery; }
            set { if (_FilterQuery != value) { _FilterQuery = value; OnPropertyChanged("FilterQuery"); OnPropertyChanged("FilteredRows"); } }
        }

        public ICommand ToggleScopeRow { get; set; }
        public ICommand SelectAllCommand { get; set; }
        public ICommand ClearFilterQueryCommand { get; set; }
        public ICommand CancelCommand { get; set; }
        public ICommand ExportCommand { get; set; }
    }

    /// <summary>
    /// One board row offered for export.
    /// </summary>
    public class ScopeRowViewModel : ViewModel
    {
        private bool _IsSelected;

        public Guid ID { get; set; }
        public string Name { get; set; }

        public bool IsSelected
        {
            get { return _IsSelected; }
            set { if (_IsSelected != value) { _IsSelected = value; OnPropertyChanged("IsSelected"); } }
        }
    }
}
