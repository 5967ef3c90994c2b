using System.Windows.Controls;

namespace Velrevio.BoardModule.Views
{
    /// <summary>
    /// The task details popup: the PelneTia panels over one TaskDetailsViewModel. FakeFieldToFocus takes the focus
    /// away from an edited box so its binding writes back.
    /// </summary>
    public partial class TaskDetailsPopupView : UserControl
    {
        public TaskDetailsPopupView()
        {
            InitializeComponent();
        }
    }
}
