/*
 * Code-behind for the connection-lost dialog user control. Its constructor only loads the
 * control's markup through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace Velrevio.ConnectionLostDialog
{
    /// <summary>
    /// Interaction logic for ConnectionLostDialogView.xaml
    /// </summary>
    public partial class ConnectionLostDialogView : UserControl
    {
        public ConnectionLostDialogView()
        {
            InitializeComponent();
        }
    }
}
