/*
 * WPF user control whose constructor only loads its XAML-defined layout and adds no other logic.
 */
using System.Windows.Controls;

namespace Velrevio.Reports.TimeReport.Views
{
    /// <summary>
    /// Interaction logic for MonthlyByTaskView.xaml
    /// </summary>
    public partial class MonthlyByTaskView : UserControl
    {
        public MonthlyByTaskView() : base()
        {
            InitializeComponent();
        }
    }
}
