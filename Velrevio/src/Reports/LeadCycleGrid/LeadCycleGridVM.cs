/*
 * View models for the lead/cycle grid: sections group lane columns, each row holds a task's
 * per-lane cells and summary times, and the grid carries the totals, averages and filter dates.
 * Values that can change after the grid is built raise change notifications.
 */
using Velrevio.Common;
using Velrevio.Reports.LeadCycleGrid.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velrevio.Reports.LeadCycleGrid
{
    public class LeadCycleGridSectionVM
    {
        public string Header { get; set; }
        public List<LeadCycleGridColumnVM> Columns { get; set; }
    }

    public class LeadCycleGridColumnVM : ViewModel
    {
        public string Header { get; set; }

        private bool _IsCycle;
        public bool IsCycle { get { return _IsCycle; } set { if (_IsCycle != value) { _IsCycle = value; OnPropertyChanged("IsCycle"); } } }

        private bool _IsLead;
        public bool IsLead { get { return _IsLead; } set { if (_IsLead != value) { _IsLead = value; OnPropertyChanged("IsLead"); } } }

        private bool _IsSelected = true;
        /// <summary>
        /// Each real change notifies first and then calls the redraw action given to the
        /// constructor; every column starts selected.
        /// </summary>
        public bool IsSelected { get { return _IsSelected; } set { if (_IsSelected != value) { _IsSelected = value; OnPropertyChanged("IsSelected"); _redraw(); } } }
        private Action _redraw;
        public LeadCycleGridColumnVM(Action redraw)
        {
            _redraw = redraw;
        }
    }

    public class LeadCycleGridRowVM : ViewModel
    {
        public string TaskName { get; set; }
        public TimeSpan Estimation { get; set; }

        /// <summary>
        /// Cycle, lead and blocked times raise notifications because Redraw overwrites them when a
        /// column's selection changes.
        /// </summary>
        private TimeSpan _CycleTime;
        public TimeSpan CycleTime { get { return _CycleTime; } set { if (_CycleTime != value) { _CycleTime = value; OnPropertyChanged("CycleTime"); } } }

        private TimeSpan _LeadTime;
        public TimeSpan LeadTime { get { return _LeadTime; } set { if (_LeadTime != value) { _LeadTime = value; OnPropertyChanged("LeadTime"); } } }

        private TimeSpan _BlockedTime;
        public TimeSpan BlockedTime { get { return _BlockedTime; } set { if (_BlockedTime != value) { _BlockedTime = value; OnPropertyChanged("BlockedTime"); } } }

        public List<CellVM> Cells { get; set; }
    }

    public class LeadCycleGridVM : ReportViewModelBase
    {
        public DateTime FilterStartDate { get; set; }
        public DateTime FilterEndDate { get; set; }
        public List<LeadCycleGridSectionVM> Sections { get; set; }

        public List<LeadCycleGridRowVM> Rows { get; set; }

        public List<CellVM> Totals { get; set; }

        public List<CellVM> Averages { get; set; }

        /// <summary>
        /// Requires Rows to be set; returns true when the grid has no rows.
        /// </summary>
        public bool HideChart { get { return !Rows.Any(); } }
    }
}
