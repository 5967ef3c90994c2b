/*
 * Exposes performance data as a string that can be read and replaced.
 */
namespace Velrevio.Reports
{
    public interface IReportViewModel
    {
        string PerformanceData { get; set; }
    }
}
