using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
namespace Velrevio.Dialogs.BoardLogsDialog
{
    /// <summary>
    /// Interaction logic for BoardLogsDialogView.xaml
    /// </summary>
    public partial class BoardLogsDialogView : UserControl
    {
        public BoardLogsDialogView()
        {
            // Fields root and commentBox stay null until this call loads the markup.
            this.InitializeComponent();
        }

        /// <summary>
        /// The dialog is not hosted in a navigation window, so an item's link opens in the browser.
        /// </summary>
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(e.Uri.AbsoluteUri);
            e.Handled = true;
        }
    }
}
