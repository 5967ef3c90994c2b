/*
 * Holds one week of the user time report: user lines, day column titles, week total, week number,
 * a date strip label and the estimation total.
 */
using System;
using System.Collections.Generic;

namespace Velrevio.Reports.TimeReport.Models
{
    public class UserReportWeek
    {
        public List<UserReport> Users { get; set; }
        public List<WeekDayTitle> WeekDayTitles { get; set; }
        public TimeSpan WeekTotal { get; set; }
        public int WeekNumber { get; set; }
        public string WeekDateStrip { get; set; }
        public double EstimationTotal { get; set; }
    }
}
