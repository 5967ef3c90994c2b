/*
 * Keeps the popup's rows, a filter text, an integration flag and five commands for binding; the
 * only logic is the filter inside the FilterQuery setter.
 */
using Velrevio.Common;
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Velrevio.BoardModule.ViewModels
{
    /// <summary>
    /// The scope popup: the board rows to show, filtered by FilterQuery (a row stays visible when its name contains the query).
    /// </summary>
    public class ScopePopupViewModel : ViewModel
    {
        private ObservableCollection<ScopeRowViewModel> _Rows;
        public ObservableCollection<ScopeRowViewModel> Rows { get { return _Rows; } set { if (_Rows != value) { _Rows = value; OnPropertyChanged(nameof(Rows)); } } }
        private string _FilterQuery;
        /// <summary>
        /// Runs only when the query changes and Rows is not null. Each row's IsVisible is set true
        /// for a null or empty query, and otherwise when Name (null read as empty) contains the
        /// query, ignoring case in the current culture. Example: "ops" keeps "DevOps" (IndexOf 3)
        /// and hides "Backlog" (-1). Replacing Rows later does not re-apply the query.
        /// </summary>
        public string FilterQuery { get { return _FilterQuery; } set { if (_FilterQuery != value) { _FilterQuery = value; OnPropertyChanged(nameof(FilterQuery)); if (Rows != null) foreach (var r in Rows) r.IsVisible = string.IsNullOrEmpty(value) || (r.Name ?? "").IndexOf(value, StringComparison.CurrentCultureIgnoreCase) >= 0; } } }
        private bool _IsIntegration;
        public bool IsIntegration { get { return _IsIntegration; } set { if (_IsIntegration != value) { _IsIntegration = value; OnPropertyChanged(nameof(IsIntegration)); } } }
        public ICommand AcceptChangesCommand { get; set; }
        public ICommand ClearFilterQueryCommand { get; set; }
        public ICommand ClosePopupCommand { get; set; }
        public ICommand SelectAllCommand { get; set; }
        public ICommand ToggleScopeRow { get; set; }
    }
}
