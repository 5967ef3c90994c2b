using System.Windows.Controls;

namespace Velrevio.Reports.Burndowns.Views
{
    /// <summary>
    /// Interaction logic for ChartView.xaml
    /// </summary>
    public partial class ChartView : UserControl
    {
        /// <summary>
        /// InitializeComponent loads the XAML; named elements stay null until it runs.
        /// </summary>
        public ChartView()
        {
            InitializeComponent();
        }
    }
}
