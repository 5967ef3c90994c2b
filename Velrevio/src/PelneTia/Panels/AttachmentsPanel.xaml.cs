/*
 * Code-behind for a MultiViewPanel that takes files dropped onto it. Drag-enter and drag-over
 * allow every drop effect, and the drop handler passes each file path to the bound view model's
 * attachment command.
 */
using System.Windows;
using System.Windows.Controls;
using Velrevio.Nui;
using Velrevio.BoardModule.ViewModels;
using System.Windows.Input;

namespace PelneTia.Panels
{
    /// <summary>
    /// Interaction logic for AttachmentsPanel.xaml
    /// </summary>
    public partial class AttachmentsPanel : MultiViewPanel
    {
        public AttachmentsPanel()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Only drops whose data is a DataObject holding a file list are handled; any other data is
        /// left unhandled.
        /// </summary>
        private void Short_Drop(object sender, DragEventArgs e)
        {
            if (e.Data is DataObject && ((DataObject)e.Data).ContainsFileDropList())
            {
                // The command is reached through the panel's DataContext, read as a
                // TaskDetailsViewModel.
                var td = this.DataContext as TaskDetailsViewModel;
                foreach (var s in ((DataObject)e.Data).GetFileDropList())
                {
                    // One Execute per path, so dropping three files runs the attachment command
                    // three times.
                    td.AddAttachmentCommand.Execute(s);
                }
                e.Handled = true;
            }
        }

        private void ListBox_PreviewMouseMove(object sender, MouseEventArgs e)
        {
        }

        private void ListBox_PreviewDragOver(object sender, DragEventArgs e)
        {
            // Allowing all effects lets files be dropped while they hover over the list.
            e.Effects = DragDropEffects.All;
        }

        private void ListBox_PreviewDragEnter(object sender, DragEventArgs e)
        {
            e.Effects = DragDropEffects.All;
        }
    }
}
