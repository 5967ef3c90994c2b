/*
 * Holds one day cell of a weekly time report: tracked time, current-day and disabled flags, and a
 * breakdown of that day's tracked time by title.
 */
using System;
using System.Collections.Generic;

namespace Velrevio.Reports.TimeReport.Models
{
    public class ReportDay
    {
        public bool IsCurrentDay { get; set; }
        public TimeSpan TrackedTime { get; set; }
        public bool IsDisabled { get; set; }
        public List<DayDetails> Details { get; set; }
    }

    public class DayDetails
    {
        public TimeSpan TrackedTime { get; set; }
        public string Title { get; set; }
    }
}
