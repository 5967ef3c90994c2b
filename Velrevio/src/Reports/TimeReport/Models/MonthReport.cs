/*
 * Holds a month time report: title, headers, rows, formatted month totals for tracked and
 * estimated time, and per-column totals stored as headers.
 */
using System.Collections.Generic;

namespace Velrevio.Reports.TimeReport.Models
{
    public class MonthReport
    {
        public string Title { get; set; }
        public List<Header> Headers { get; set; }
        public List<MonthRowReport> Rows { get; set; }
        public string MonthTotal { get; set; }
        public string MonthEstimationTotal { get; set; }
        public List<Header> Totals { get; set; }
    }    
}
