/*
 * Holds the schedule's filter state for binding: the rows and categories to pick from, the choices
 * made, and the date range. User edits go through setters that compare old and new values, raise
 * PropertyChanged and then FiltersChanged, so a listener can rebuild the schedule. The write-only
 * "Setter" properties let code store a value and refresh the binding without that rebuild. Rows,
 * Categories, ShowReportModes and WorkspaceAreaVM notify bindings only and never raise
 * FiltersChanged.
 */
using System;
using System.Collections.ObjectModel;
using Velrevio.Common;
using Velrevio.Reports;
using Velrevio.WorkspaceArea;

namespace Velrevio.Schedule
{
    /// <summary>
    /// The schedule's filters. A property set from the view raises FiltersChanged; its "Setter"
    /// twin sets the value from code without it.
    /// </summary>
    public class ScheduleFilterViewModel : ViewModel
    {
        /// <summary>
        /// Raised after any change to a filter value that shapes the schedule's content, once per
        /// change, with empty arguments.
        /// </summary>
        public event EventHandler FiltersChanged;

        /// <summary>
        /// Notifies the binding first and the filter listeners second, so a listener reading the
        /// property sees the new value.
        /// </summary>
        private void Changed(string name)
        {
            OnPropertyChanged(name);
            if (FiltersChanged != null) FiltersChanged(this, EventArgs.Empty);
        }

        private ObservableCollection<FilterRowVM> _Rows;
        public ObservableCollection<FilterRowVM> Rows
        {
            get { return _Rows; }
            // No equality check: assigning the same collection still notifies, and it never counts
            // as a filter change.
            set { _Rows = value; OnPropertyChanged("Rows"); }
        }

        private ObservableCollection<FilterCategoryVM> _Categories;
        public ObservableCollection<FilterCategoryVM> Categories
        {
            get { return _Categories; }
            set { _Categories = value; OnPropertyChanged("Categories"); }
        }

        private FilterRowVM _SelectedRow;
        public FilterRowVM SelectedRow
        {
            get { return _SelectedRow; }
            // Setting the same row again does nothing, so re-selecting the current row causes no
            // rebuild.
            set { if (_SelectedRow != value) { _SelectedRow = value; Changed("SelectedRow"); } }
        }
        /// <summary>
        /// Write-only and without an equality check: PropertyChanged fires even when the value is
        /// unchanged, but FiltersChanged never does.
        /// </summary>
        public FilterRowVM SelectedRowSetter { set { _SelectedRow = value; OnPropertyChanged("SelectedRow"); } }

        private FilterCategoryVM _SelectedCategory;
        public FilterCategoryVM SelectedCategory
        {
            get { return _SelectedCategory; }
            // Unlike the other filter choices, the category has no Setter twin, so code that sets
            // it always raises FiltersChanged.
            set { if (_SelectedCategory != value) { _SelectedCategory = value; Changed("SelectedCategory"); } }
        }

        private ReportMode _ReportMode;
        public ReportMode ReportMode
        {
            get { return _ReportMode; }
            set { if (_ReportMode != value) { _ReportMode = value; Changed("ReportMode"); } }
        }
        public ReportMode ReportModeSetter { set { _ReportMode = value; OnPropertyChanged("ReportMode"); } }

        private CategoryMode _CategoryMode;
        public CategoryMode CategoryMode
        {
            get { return _CategoryMode; }
            set { if (_CategoryMode != value) { _CategoryMode = value; Changed("CategoryMode"); } }
        }
        public CategoryMode CategoryModeSetter { set { _CategoryMode = value; OnPropertyChanged("CategoryMode"); } }

        private DateTime _FilterStartDate;
        public DateTime FilterStartDate
        {
            get { return _FilterStartDate; }
            // The comparison includes the time of day. The builder uses only the date part, so a
            // change of time alone still raises FiltersChanged but yields the same schedule.
            set { if (_FilterStartDate != value) { _FilterStartDate = value; Changed("FilterStartDate"); } }
        }
        public DateTime FilterStartDateSetter { set { _FilterStartDate = value; OnPropertyChanged("FilterStartDate"); } }

        private DateTime _FilterEndDate;
        public DateTime FilterEndDate
        {
            get { return _FilterEndDate; }
            set { if (_FilterEndDate != value) { _FilterEndDate = value; Changed("FilterEndDate"); } }
        }
        public DateTime FilterEndDateSetter { set { _FilterEndDate = value; OnPropertyChanged("FilterEndDate"); } }

        /// <summary>
        /// Controls only what the view offers, so it does not count as a filter change.
        /// </summary>
        private bool _ShowReportModes;
        public bool ShowReportModes
        {
            get { return _ShowReportModes; }
            set { if (_ShowReportModes != value) { _ShowReportModes = value; OnPropertyChanged("ShowReportModes"); } }
        }

        private WorkspaceAreaViewModel _WorkspaceAreaVM;
        public WorkspaceAreaViewModel WorkspaceAreaVM
        {
            get { return _WorkspaceAreaVM; }
            set { if (_WorkspaceAreaVM != value) { _WorkspaceAreaVM = value; OnPropertyChanged("WorkspaceAreaVM"); } }
        }
    }
}
