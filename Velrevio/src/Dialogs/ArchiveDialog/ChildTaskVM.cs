/*
 * A child task entry; OpenCommand opens another details window for that task.
 */
using System.Windows.Input;

namespace Velrevio.Dialogs.ArchiveDialog
{
    public class ChildTaskVM
    {
        public string Name { get; set; }
        public int ItemId { get; set; }
        public ICommand OpenCommand { get; set; }
    }
}
