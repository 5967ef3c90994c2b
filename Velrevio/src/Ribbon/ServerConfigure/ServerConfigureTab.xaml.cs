/*
 * Code-behind of the server admin tab view; it only loads its markup.
 */
using System.Windows.Controls;

namespace Velrevio.Ribbon.ServerConfigure
{
    public partial class ServerConfigureTab : UserControl
    {
        public ServerConfigureTab()
        {
            InitializeComponent();
        }
    }
}
