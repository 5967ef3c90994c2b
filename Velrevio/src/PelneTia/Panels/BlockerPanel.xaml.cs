using System.Windows.Controls;
using Velrevio.Nui;

namespace PelneTia.Panels
{
    /// <summary>
    /// Interaction logic for BlockerPanel.xaml
    /// </summary>
    public partial class BlockerPanel : MultiViewPanel
    {
        public BlockerPanel()
        {
            // Builds the panel from its markup; named elements exist only after this call.
            this.InitializeComponent();
        }
    }
}
