/*
 * Code-behind for a WPF chart view whose layout lives in XAML.
 */
#region Using Directives

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using Microsoft.Practices.Unity;

#endregion Using Directives

namespace Velrevio.Reports.LeadCycleReports.Views
{
    public partial class ControlChartView : UserControl
    {
        public ControlChartView()
        {
            // Named elements from the markup are unset until this call completes.
            InitializeComponent();
        }
    }
}
