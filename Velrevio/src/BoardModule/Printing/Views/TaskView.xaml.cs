using System.Windows.Controls;

namespace Velrevio.BoardModule.Printing.Views
{
    /// <summary>
    /// Interaction logic for TaskView.xaml
    /// </summary>
    public partial class TaskView : UserControl
    {
        /// <summary>
        /// The code-behind only loads the XAML; it has no logic of its own.
        /// </summary>
        public TaskView()
        {
            this.InitializeComponent();
        }
    }
}
