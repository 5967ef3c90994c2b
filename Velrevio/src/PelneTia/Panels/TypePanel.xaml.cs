using System.Windows.Controls;
using Velrevio.Nui;

namespace PelneTia.Panels
{
    /// <summary>
    /// Interaction logic for ColorsPanel.xaml
    /// </summary>
    public partial class TypePanel : MultiViewPanel
    {
        public TypePanel()
        {
            // Builds the panel from its markup; named elements exist only after this call.
            this.InitializeComponent();
        }
    }
}
