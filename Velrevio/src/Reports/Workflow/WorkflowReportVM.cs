using Velrevio.ImportExport.ViewModels;

namespace Velrevio.Reports.Workflow
{
    /// <summary>
    /// The workflow report: the export's workflow matrix (title, date header, sections) shown as a report.
    /// </summary>
    public class WorkflowReportVM : WorkflowVM, IReportViewModel
    {
        public string PerformanceData { get; set; }
    }
}
