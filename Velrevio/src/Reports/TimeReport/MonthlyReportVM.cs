/*
 * View model for the monthly time report: the list of month reports, chart title, total, and a
 * layout flag.
 */
using System.Collections.Generic;
using Velrevio.Reports.TimeReport.Models;

namespace Velrevio.Reports.TimeReport
{
    public class MonthlyReportVM : ReportViewModelBase
    {
        public List<MonthReport> Months { get; set; }

        public string ChartTitle { get; set; }

        public double Total { get; set; }

        private bool _IsHorizontal;
        public bool IsHorizontal
        {
            get { return _IsHorizontal; }
            set
            {
                // Notification is raised only when the value actually changes.
                if (_IsHorizontal != value)
                {
                    _IsHorizontal = value;
                    OnPropertyChanged("IsHorizontal");
                }
            }
        }
    }
}
