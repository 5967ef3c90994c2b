using System.Windows.Controls;

namespace Velrevio.Reports.Workflow
{
    /// <summary>
    /// The workflow matrix: per section and lane, the count of tasks moved in from every other lane.
    /// </summary>
    public partial class WorkflowView : UserControl
    {
        public WorkflowView()
        {
            InitializeComponent();
        }
    }
}
