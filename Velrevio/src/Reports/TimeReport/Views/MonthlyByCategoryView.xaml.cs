/*
 * WPF user control with no behaviour of its own beyond loading its XAML-defined layout.
 */
using System.Windows.Controls;

namespace Velrevio.Reports.TimeReport.Views
{
    /// <summary>
    /// Interaction logic for MonthlyByCategoryView.xaml
    /// </summary>
    public partial class MonthlyByCategoryView : UserControl
    {
        public MonthlyByCategoryView() : base()
        {
            InitializeComponent();
        }
    }
}
