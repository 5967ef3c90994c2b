/*
 * Holds the total-time report grid: title, filter range, header cells, one TimeSpan row per task
 * and column totals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velrevio.Reports.GridViewModels;

namespace Velrevio.Reports.TimeReport.TotalTimeReports
{
    public class TotalTimeReportVM:ReportViewModel
    {
        public string ReportTitle { get; set; }
        public DateTime FilterStartDate { get; set; }
        public DateTime FilterEndDate { get; set; }
        public List<GridCellVM<string>> Headers { get; set; }
        public List<GridRowVM<TimeSpan>> Rows { get; set; }
        public List<GridCellVM<TimeSpan>> Totals { get; set; }
        /// <summary>
        /// Reads Rows directly, so it throws if Rows has not been assigned.
        /// </summary>
        public bool HideChart { get { return !Rows.Any(); } }
    }
}
