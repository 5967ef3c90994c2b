/*
 * Code-behind for a WPF histogram view; the constructor only loads its XAML-defined layout.
 */
using System.Windows.Controls;

namespace Velrevio.Reports.LeadCycleReports.Views
{
    public partial class HistogramView : UserControl
    {
        public HistogramView()
        {
            InitializeComponent();
        }
    }
}
