using System.Windows.Controls;
using Velrevio.Nui;

namespace PelneTia.Panels
{
    /// <summary>
    /// Interaction logic for ChangeLogPanel.xaml
    /// </summary>
    public partial class ChangeLogPanel : MultiViewPanel
    {
        public ChangeLogPanel()
        {
            // Builds the panel from its markup; named elements exist only after this call.
            this.InitializeComponent();
        }
    }
}
