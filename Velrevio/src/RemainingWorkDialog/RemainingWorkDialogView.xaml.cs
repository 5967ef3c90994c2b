/*
 * Code-behind that loads the remaining-work dialog's XAML; the controller sets its DataContext.
 */
using System.Windows.Controls;

namespace Velrevio.RemainingWorkDialog
{
    /// <summary>
    /// Interaction logic for RemainingWorkDialogView.xaml
    /// </summary>
    public partial class RemainingWorkDialogView : UserControl
    {
        public RemainingWorkDialogView()
        {
            InitializeComponent();
        }
    }
}
