using System.Windows.Controls;

namespace Velrevio.WorkspaceArea
{
    /// <summary>
    /// The workspace's boards and team members, in the WorkspaceItemsRegion.
    /// </summary>
    public partial class WorkspaceItemView : UserControl
    {
        public WorkspaceItemView()
        {
            InitializeComponent();
        }
    }
}
