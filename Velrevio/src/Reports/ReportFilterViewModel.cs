/*
 * Holds the state bound to the reports' filter panel. Row, category, both modes, both dates and
 * text raise PropertyChanged and then FiltersChanged, only when the value changes; the flags,
 * performance text and workspace view model notify bindings only. Each ...Setter form skips the
 * equality check and raises PropertyChanged under the main property's name, so a binding refreshes
 * even when the value is the same. Category and text have no such form.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Velrevio.Common;
using Velrevio.WorkspaceArea;

namespace Velrevio.Reports
{
    /// <summary>
    /// Filter panel of the reports: rows, categories, report and category mode, dates and text.
    /// Changing a filter value raises FiltersChanged; the ...Setter forms set the value and notify
    /// bindings without raising it.
    /// </summary>
    public class ReportFilterViewModel : ViewModel
    {
        /// <summary>
        /// Raised after PropertyChanged in the same setter, so a handler reads the new value.
        /// </summary>
        public event EventHandler FiltersChanged;

        /// <summary>
        /// Callers can force a refresh through this; with no subscribers nothing happens.
        /// </summary>
        public void InvokeFiltersChanged()
        {
            if (FiltersChanged != null)
                FiltersChanged(this, EventArgs.Empty);
        }

        private ObservableCollection<FilterRowVM> _Rows;
        public ObservableCollection<FilterRowVM> Rows
        {
            get { return _Rows; }
            // Compared by reference: replacing the collection notifies, changes inside it raise
            // only the collection's own events.
            set { if (_Rows != value) { _Rows = value; OnPropertyChanged("Rows"); } }
        }

        private ObservableCollection<FilterCategoryVM> _Categories;
        public ObservableCollection<FilterCategoryVM> Categories
        {
            get { return _Categories; }
            set { if (_Categories != value) { _Categories = value; OnPropertyChanged("Categories"); } }
        }

        private FilterRowVM _SelectedRow;
        /// <summary>
        /// Notifies even when the value is unchanged and never raises FiltersChanged.
        /// </summary>
        public FilterRowVM SelectedRowSetter { set { _SelectedRow = value; OnPropertyChanged("SelectedRow"); } }
        public FilterRowVM SelectedRow
        {
            get { return _SelectedRow; }
            // Only a different reference counts as a change; setting the same row again raises
            // nothing.
            set { if (_SelectedRow != value) { _SelectedRow = value; OnPropertyChanged("SelectedRow"); InvokeFiltersChanged(); } }
        }

        private FilterCategoryVM _SelectedCategory;
        public FilterCategoryVM SelectedCategory
        {
            get { return _SelectedCategory; }
            set { if (_SelectedCategory != value) { _SelectedCategory = value; OnPropertyChanged("SelectedCategory"); InvokeFiltersChanged(); } }
        }

        private ReportMode _ReportMode;
        public ReportMode ReportModeSetter { set { _ReportMode = value; OnPropertyChanged("ReportMode"); } }
        public ReportMode ReportMode
        {
            get { return _ReportMode; }
            set { if (_ReportMode != value) { _ReportMode = value; OnPropertyChanged("ReportMode"); InvokeFiltersChanged(); } }
        }

        private CategoryMode _CategoryMode;
        public CategoryMode CategoryModeSetter { set { _CategoryMode = value; OnPropertyChanged("CategoryMode"); } }
        public CategoryMode CategoryMode
        {
            get { return _CategoryMode; }
            set { if (_CategoryMode != value) { _CategoryMode = value; OnPropertyChanged("CategoryMode"); InvokeFiltersChanged(); } }
        }

        private DateTime _FilterStartDate;
        public DateTime FilterStartDateSetter { set { _FilterStartDate = value; OnPropertyChanged("FilterStartDate"); } }
        public DateTime FilterStartDate
        {
            get { return _FilterStartDate; }
            // DateTime equality compares ticks and ignores Kind, so the same instant in another
            // Kind is no change.
            set { if (_FilterStartDate != value) { _FilterStartDate = value; OnPropertyChanged("FilterStartDate"); InvokeFiltersChanged(); } }
        }

        private DateTime _FilterEndDate;
        public DateTime FilterEndDateSetter { set { _FilterEndDate = value; OnPropertyChanged("FilterEndDate"); } }
        public DateTime FilterEndDate
        {
            get { return _FilterEndDate; }
            // Start and end are set apart; nothing here keeps them in order.
            set { if (_FilterEndDate != value) { _FilterEndDate = value; OnPropertyChanged("FilterEndDate"); InvokeFiltersChanged(); } }
        }

        private string _FilterText;
        public string FilterText
        {
            get { return _FilterText; }
            // Value equality: null to an empty string counts as a change and raises
            // FiltersChanged.
            set { if (_FilterText != value) { _FilterText = value; OnPropertyChanged("FilterText"); InvokeFiltersChanged(); } }
        }

        private bool _IsOnlyUderestimated;
        public bool IsOnlyUderestimated
        {
            get { return _IsOnlyUderestimated; }
            // Neither estimation flag raises FiltersChanged.
            set { if (_IsOnlyUderestimated != value) { _IsOnlyUderestimated = value; OnPropertyChanged("IsOnlyUderestimated"); } }
        }

        private bool _IsOnlyWithEstimation;
        public bool IsOnlyWithEstimation
        {
            get { return _IsOnlyWithEstimation; }
            set { if (_IsOnlyWithEstimation != value) { _IsOnlyWithEstimation = value; OnPropertyChanged("IsOnlyWithEstimation"); } }
        }

        /// <summary>
        /// The only flag that starts true; the others start false.
        /// </summary>
        private bool _IsSingleRowEnabled = true;
        public bool IsSingleRowEnabled
        {
            get { return _IsSingleRowEnabled; }
            set { if (_IsSingleRowEnabled != value) { _IsSingleRowEnabled = value; OnPropertyChanged("IsSingleRowEnabled"); } }
        }

        private bool _IsTurnOffCategoriesFilter;
        public bool IsTurnOffCategoriesFilter
        {
            get { return _IsTurnOffCategoriesFilter; }
            set { if (_IsTurnOffCategoriesFilter != value) { _IsTurnOffCategoriesFilter = value; OnPropertyChanged("IsTurnOffCategoriesFilter"); } }
        }

        private bool _ShowCategoriesFilter;
        public bool ShowCategoriesFilter
        {
            get { return _ShowCategoriesFilter; }
            set { if (_ShowCategoriesFilter != value) { _ShowCategoriesFilter = value; OnPropertyChanged("ShowCategoriesFilter"); } }
        }

        private bool _ShowDatesFilter;
        public bool ShowDatesFilter
        {
            get { return _ShowDatesFilter; }
            set { if (_ShowDatesFilter != value) { _ShowDatesFilter = value; OnPropertyChanged("ShowDatesFilter"); } }
        }

        private bool _ShowReportModes;
        public bool ShowReportModes
        {
            get { return _ShowReportModes; }
            set { if (_ShowReportModes != value) { _ShowReportModes = value; OnPropertyChanged("ShowReportModes"); } }
        }

        private bool _ShowTextSearch;
        public bool ShowTextSearch
        {
            get { return _ShowTextSearch; }
            set { if (_ShowTextSearch != value) { _ShowTextSearch = value; OnPropertyChanged("ShowTextSearch"); } }
        }

        private string _PerformanceData;
        public string PerformanceData
        {
            get { return _PerformanceData; }
            set { if (_PerformanceData != value) { _PerformanceData = value; OnPropertyChanged("PerformanceData"); } }
        }

        /// <summary>
        /// Assigned from outside; this class does not create it.
        /// </summary>
        public ICommand ToggleDateFiltering { get; set; }

        private WorkspaceAreaViewModel _WorkspaceAreaVM;
        public WorkspaceAreaViewModel WorkspaceAreaVM
        {
            get { return _WorkspaceAreaVM; }
            // Compared by reference and only passes bindings a reference; it does not raise
            // FiltersChanged.
            set { if (_WorkspaceAreaVM != value) { _WorkspaceAreaVM = value; OnPropertyChanged("WorkspaceAreaVM"); } }
        }
    }
}
