using System.Windows.Controls;

namespace Velrevio.RowLimitDialog
{
    /// <summary>
    /// Interaction logic for RowLimitDialog.xaml
    /// </summary>
    public partial class RowLimitDialogView : UserControl
    {
        public RowLimitDialogView()
        {
            // InitializeComponent loads the XAML; named elements stay null until it runs.
            InitializeComponent();
        }
    }
}
