/*
 * Holds one task line of a weekly time report: cells per day, their total, the estimation,
 * completion state with who completed it, and an even-row flag.
 */
using System;
using System.Collections.ObjectModel;

namespace Velrevio.Reports.TimeReport.Models
{
    public class TaskReport
    {        
        public string TaskName { get; set; }
        public bool IsEvenRow { get; set; }
        public ObservableCollection<ReportDay> Day { get; set; }
        public TimeSpan DaysTotal { get; set; }
        public bool IsComplete { get; set; }
        public string CompletedBy { get; set; }
        public double Estimation { get; set; }
    }
}
