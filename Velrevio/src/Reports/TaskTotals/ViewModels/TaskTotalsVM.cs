/*
 * Holds the task totals report: the filter range, one row per task, and averages and totals per
 * column.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velrevio.Reports.GridViewModels;

namespace Velrevio.Reports.TaskTotals.ViewModels
{
    public class TaskTotalsVM : ReportViewModelBase
    {
        public DateTime FilterStartDate { get; set; }
        public DateTime FilterEndDate { get; set; }
        public List<GridRowVM<TimeSpan>> Rows { get; set; }
        public List<GridCellVM<TimeSpan>> Averages { get; set; }
        public List<GridCellVM<TimeSpan>> Totals { get; set; }
        /// <summary>
        /// Reads Rows directly, so Rows must be assigned before this is evaluated or Any throws.
        /// </summary>
        public bool HideChart { get { return !Rows.Any(); } }
    }
}
