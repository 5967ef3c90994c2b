/*
 * WPF user control whose code-behind only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace Velrevio.Reports.Dashboard
{
    /// <summary>
    /// DashboardView.xaml
    /// </summary>
    public partial class DashboardView : UserControl
    {
        public DashboardView()
        {
            // Named XAML elements stay null until this runs.
            InitializeComponent();
        }
    }
}
