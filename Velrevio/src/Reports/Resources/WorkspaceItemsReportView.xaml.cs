/*
 * WPF user control code-behind whose only work is loading its XAML layout when constructed.
 */
using System.Windows;
using System.Windows.Controls;

namespace Velrevio.Reports.Resources
{
    /// <summary>
    /// Interaction logic for WorkspaceItemsReportView.xaml
    /// </summary>
    public partial class WorkspaceItemsReportView : UserControl
    {
        public WorkspaceItemsReportView()
        {
            // Builds the elements declared in the XAML; skipping it leaves the control empty.
            this.InitializeComponent();
        }
    }
}
