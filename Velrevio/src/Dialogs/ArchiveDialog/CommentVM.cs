/*
 * A single archived comment, with the author's display name.
 */
using System;

namespace Velrevio.Dialogs.ArchiveDialog
{
    public class CommentVM
    {
        public string Text { get; set; }
        public DateTime Date { get; set; }
        public string UserName { get; set; }
    }
}
