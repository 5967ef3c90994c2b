using System.Windows.Controls;
using Velrevio.Nui;

namespace PelneTia.Panels
{
    /// <summary>
    /// Interaction logic for EstimatePanel.xaml
    /// </summary>
    public partial class EstimatePanel : MultiViewPanel
    {
        public EstimatePanel()
        {
            // Builds the panel from its markup; named elements exist only after this call.
            this.InitializeComponent();
        }
    }
}
