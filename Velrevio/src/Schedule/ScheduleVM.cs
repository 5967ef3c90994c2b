using System;
using System.Collections.Generic;
using System.Windows.Input;
using Velrevio.Common;

namespace Velrevio.Schedule
{
    /// <summary>
    /// The schedule of a board: the visible days from StartDate and one row of task bars per board
    /// row, as ScheduleModelBuilder fills it and ScheduleRender draws it.
    /// </summary>
    public class ScheduleVM : ViewModel
    {
        private ScheduleFilterViewModel _FilterViewModel;
        public ScheduleFilterViewModel FilterViewModel
        {
            get { return _FilterViewModel; }
            set { if (_FilterViewModel != value) { _FilterViewModel = value; OnPropertyChanged("FilterViewModel"); } }
        }

        public ICommand ShowPrintViewCommand { get; set; }

        public DateTime StartDate { get; set; }
        public int Days { get; set; }
        public List<ScheduleRowVM> Rows { get; set; } = new List<ScheduleRowVM>();
    }

    /// <summary>
    /// A board row of the schedule; Levels is the number of stacked lines its items need.
    /// </summary>
    public class ScheduleRowVM
    {
        public string Name { get; set; }
        public int Levels { get; set; }
        public List<ScheduleItemVM> Items { get; set; } = new List<ScheduleItemVM>();
    }

    /// <summary>
    /// A row a schedule item can be moved to from its context menu.
    /// </summary>
    public class ScheduleContextRow
    {
        public Guid RowId { get; set; }
        public string Name { get; set; }
    }
}
