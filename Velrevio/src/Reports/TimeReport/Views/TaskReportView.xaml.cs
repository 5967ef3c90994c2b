using System.Windows.Controls;

namespace Velrevio.Reports.TimeReport.Views
{
    /// <summary>
    /// Interaction logic for TaskReportView.xaml
    /// </summary>
    public partial class TaskReportView : UserControl
    {
        public TaskReportView() : base()
        {
            // Loads the markup; code touching named controls must follow this call.
            InitializeComponent();
        }
    }
}
