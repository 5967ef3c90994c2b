/*
 * Groups task entries under a named row of a weekly task report. It also holds the row's
 * tracked-time total, its estimation total and a flag for showing the title.
 */
using System;
using System.Collections.ObjectModel;

namespace Velrevio.Reports.TimeReport.Models
{
    public class ReportRow
    {        
        public string RowName { get; set; }
        public bool ShowRowTitle { get; set; }
        public TimeSpan TotalRow { get; set; }
        public ObservableCollection<TaskReport> Tasks { get; set; }
        public double EstimationTotal { get; set; }
    }

   
}
