/*
 * Code-behind for a WPF window; its constructor only loads the content defined in the XAML markup.
 */
using System.Windows;

namespace Velrevio.Dialogs.ArchiveDialog
{
    public partial class ArchivedTaskDetailsView : Window
    {
        public ArchivedTaskDetailsView()
        {
            InitializeComponent();
        }
    }
}
