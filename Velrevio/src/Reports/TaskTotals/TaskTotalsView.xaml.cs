using System.Windows.Controls;

namespace Velrevio.Reports.TaskTotals
{
	/// <summary>
	/// Interaction logic for TaskTotalsView.xaml
	/// </summary>
	public partial class TaskTotalsView : UserControl
	{
		public TaskTotalsView()
		{
			// Loads the XAML layout; NoDataText and root stay null until this runs.
			this.InitializeComponent();
		}
	}
}
