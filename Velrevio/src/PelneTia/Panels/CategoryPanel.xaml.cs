using System.Windows.Controls;
using Velrevio.Nui;

namespace PelneTia.Panels
{
    /// <summary>
    /// Interaction logic for CategoryPanel.xaml
    /// </summary>
    public partial class CategoryPanel : MultiViewPanel
    {
        public CategoryPanel()
        {
            // Builds the panel from its markup; named elements exist only after this call.
            this.InitializeComponent();
        }
    }
}
