using Velrevio.Common;

namespace Velrevio.Reports
{
    /// <summary>
    /// Base of every report view model: a notifying view model that keeps the report's performance data.
    /// </summary>
    public class ReportViewModelBase : ViewModel, IReportViewModel
    {
        private string _PerformanceData;
        public string PerformanceData
        {
            get { return _PerformanceData; }
            set { if (_PerformanceData != value) { _PerformanceData = value; OnPropertyChanged("PerformanceData"); } }
        }
    }
}
