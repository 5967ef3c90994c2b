/*
 * One attachment line in the details window; OpenCommand launches the stored file.
 */
using System.Windows.Input;

namespace Velrevio.Dialogs.ArchiveDialog
{
    public class AttachmentVM
    {
        public string Name { get; set; }
        public string Size { get; set; }
        public ICommand OpenCommand { get; set; }
    }
}
