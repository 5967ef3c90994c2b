/*
 * WPF user control with no logic of its own.
 */
using System.Windows.Controls;

namespace Velrevio.Reports.TimeReport.Views
{
    /// <summary>
    /// Interaction logic for TotalTimeReport.xaml
    /// </summary>
    public partial class TotalTimeReport : UserControl
    {
        public TotalTimeReport()
            : base()
        {
            // Builds the elements declared in the XAML; named elements stay null until this call
            // runs.
            InitializeComponent();
        }
    }
}
