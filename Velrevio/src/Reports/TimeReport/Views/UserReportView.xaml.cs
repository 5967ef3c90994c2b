using System.Windows.Controls;

namespace Velrevio.Reports.TimeReport.Views
{
    /// <summary>
    /// Interaction logic for UserReportView.xaml
    /// </summary>
    public partial class UserReportView : UserControl
    {
        public UserReportView() : base()
        {
            // Loads the layout; named controls cannot be used before this completes.
            InitializeComponent();
        }
    }
}
