/*
 * One tracked time entry: its duration, end time and user name.
 */
using System;

namespace Velrevio.Dialogs.ArchiveDialog
{
    public class LoggedActivityVM
    {
        public TimeSpan TrackedTime { get; set; }
        public DateTime Date { get; set; }
        public string UserName { get; set; }
    }
}
