/*
 * Holds one week of the task time report: task rows, a flag for whether they hold data, day column
 * titles, week total, week number, a date strip label and the estimation total.
 */
using System;
using System.Collections.Generic;

namespace Velrevio.Reports.TimeReport.Models
{
    public class TaskReportWeek
    {        
        public List<ReportRow> Rows { get; set; }        
        public bool RowsHasData { get; set; }
        public List<WeekDayTitle> WeekDayTitles { get; set; }
        public TimeSpan WeekTotal { get; set; }
        public int WeekNumber { get; set; }
        public string WeekDateStrip { get; set; }
        public double EstimationTotal { get; set; }
    }
}
