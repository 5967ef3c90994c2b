using System.Windows.Controls;
using System.Windows;

namespace Velrevio.AwayDialog
{
    /// <summary>
    /// Interaction logic for AwayDialog.xaml
    /// </summary>
    public partial class AwayDialogView : UserControl
    {
        public AwayDialogView()
        {
            // InitializeComponent loads the XAML; named elements stay null until it runs.
            InitializeComponent();
        }
    }
}
