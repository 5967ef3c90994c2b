using System.Windows.Controls;
using Velrevio.Nui;

namespace PelneTia.Panels
{
    /// <summary>
    /// Interaction logic for TrackerPanel.xaml
    /// </summary>
    public partial class TrackerPanel : MultiViewPanel
    {
        public TrackerPanel()
        {
            // Builds the panel from its markup; named elements exist only after this call.
            this.InitializeComponent();
        }
    }
}
