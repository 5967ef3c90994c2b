using System.Windows.Controls;
using Velrevio.Nui;

namespace PelneTia.Panels
{
    /// <summary>
    /// Interaction logic for SchedulePanel.xaml
    /// </summary>
    public partial class SchedulePanel : MultiViewPanel
    {
        public SchedulePanel()
        {
            // Builds the panel from its markup; named elements exist only after this call.
            this.InitializeComponent();
        }
    }
}
