/*
 * One row of archive search results, with a command that opens the task's details.
 */
using System;
using System.Windows.Input;

namespace Velrevio.Dialogs.ArchiveDialog
{
    public class ArchivedTaskVM
    {
        public string Name { get; set; }
        public int ItemId { get; set; }
        public string ArchivedBy { get; set; }
        public DateTime ArchivedDate { get; set; }
        public ICommand OpenArchivedTaskDetailsCommand { get; set; }
        public ICommand RestoreTaskCommand { get; set; }
    }
}
