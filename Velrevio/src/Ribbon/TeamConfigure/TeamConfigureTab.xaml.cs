using System.Windows.Controls;

namespace Velrevio.Ribbon.TeamConfigure
{
    /// <summary>
    /// Interaction logic for TeamConfigureTab.xaml
    /// </summary>
    public partial class TeamConfigureTab : UserControl
    {
        public TeamConfigureTab()
        {
            // Loads the XAML layout; until it runs, root and allUserGrid are null.
            InitializeComponent();
        }
    }
}
