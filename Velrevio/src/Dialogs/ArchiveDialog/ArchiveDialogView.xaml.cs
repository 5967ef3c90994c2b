/*
 * Code-behind for a WPF user control; its constructor only loads the content defined in the XAML
 * markup.
 */
using System.Windows.Controls;

namespace Velrevio.Dialogs.ArchiveDialog
{
    public partial class ArchiveDialogView : UserControl
    {
        public ArchiveDialogView()
        {
            InitializeComponent();
        }
    }
}
