using System.Windows.Controls;
using Velrevio.Nui;

namespace PelneTia.Panels
{
    /// <summary>
    /// Interaction logic for TasksPanel.xaml
    /// </summary>
    public partial class TasksPanel : MultiViewPanel
    {
        public TasksPanel()
        {
            // Builds the panel from its markup; named elements exist only after this call.
            InitializeComponent();
        }

    }
}
