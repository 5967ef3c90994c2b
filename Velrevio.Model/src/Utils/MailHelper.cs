/*
 * Builds localized HTML notification texts for task events, works out which e-mail addresses
 * should get them, and sends mail on a background task. The message methods load the invoker and
 * the entities they name from the IObjectContext repositories. Each value passes through Format,
 * which HTML-encodes it into a resource template. Most message methods then append a task link
 * when the context is a WorkspaceMemoryContext. Each CollectRecipientsFor method adds the
 * assignee's address when the matching notification flag is set, then adds follower addresses from
 * the task's member maps, leaving out the invoker. NotifyUsers takes such a text and address list,
 * and an empty text sends nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Text;
using System.Threading.Tasks;

using Velrevio.Model.Data;
using Velrevio.Common.Utils;
using Velrevio.Common.Localization;
using Velrevio.Common;

namespace Velrevio.Model.Utils
{
    public static class MailHelper
    {
        /// <summary>
        /// Runs the send on a task started with Task.Factory.StartNew and returns at once, so the
        /// caller never learns whether the mail went out.
        /// </summary>
        public static void NotifyUsers(string content, List<string> recipients, NetworkCredential credentials)
        {
            // Returns early when there is no content or when the recipient list is present but
            // empty. Several message builders return an empty string when nothing changed, and
            // that ends here.
            if (string.IsNullOrEmpty(content) || ((recipients != null) && !recipients.Any()))
                return;

            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                // An exception anywhere in building or sending, for example a malformed address
                // rejected by MailAddress, ends the attempt with no mail sent and is discarded by
                // the empty catch below.
                try
                {
                    MailMessage mail = new MailMessage();

                    // The parameterless SmtpClient takes its host and delivery settings from the
                    // application configuration, and the using block disposes it after the send.
                    using (SmtpClient SmtpServer = new SmtpClient())
                    {
                        // Keeps a sender already present on the message; otherwise it builds one
                        // from noreply@ followed by the configured SMTP host name.
                        if ((mail.From == null) || (string.IsNullOrEmpty(mail.From.Address)))
                            mail.From = new MailAddress(string.Format("noreply@{0}", SmtpServer.Host));

                        foreach (string recipient in recipients)
                        {
                            mail.To.Add(new MailAddress(recipient));
                        }

                        // The subject is based on at most the first 128 characters plus an
                        // ellipsis. A 300-character text yields 128 characters followed by "...",
                        // while a 90-character text is used whole.
                        string adaptedBody = (content.Length > 128) ? content.Substring(0, 128) + "..." : content;
                        // Drops the task link that AppendTaskLink puts after a line break, so the
                        // subject ends before the anchor. This only matches when
                        // Environment.NewLine is CRLF and the truncation did not cut through the
                        // marker.
                        string subject = adaptedBody.Split(new string[] { "\r\n<a href=" }, StringSplitOptions.None)[0];
                        // Format HTML-encoded the inserted values, so decoding turns &amp; back
                        // into & for the plain-text subject. Remaining line breaks become spaces
                        // because a subject is a single header line.
                        mail.Subject = WebUtility.HtmlDecode(subject).Replace("\r", " ").Replace("\n", " ");
                        // The body keeps the full text, link included, and is sent as HTML, which
                        // is why Format encodes every inserted value.
                        mail.Body = content;
                        mail.IsBodyHtml = true;

                        SmtpServer.Send(mail);
                    }
                }
                catch (Exception)
                {
                }
            });
        }

        /// <summary>
        /// Chooses the wording from task.AssignedTo as it stands when called. No assignee gives the
        /// assigned text, and a different assignee gives the changed text naming old and new
        /// members. When the member is already the assignee, it returns an empty string, which
        /// NotifyUsers ignores. Each Single lookup expects exactly one match.
        /// </summary>
        public static string GetTaskAssignedMessage(IObjectContext context, Guid taskId, Guid invokerUserId, Guid assignedWorkspaceMemberId)
        {
            // get invoker
            User invoker = context.GetRepository<User>().Single(u => u.Id.Equals(invokerUserId));
            
            // get workspace member
            WorkspaceMember workspaceMember = context.GetRepository<WorkspaceMember>().Single(wm => wm.Id.Equals(assignedWorkspaceMemberId));
            
            // task
            Task task = context.GetRepository<Task>().Single(t => t.Id.Equals(taskId));


            if (task.AssignedTo == null)
            {
                return Format("mail_message_task_assgined", task.GetHeaderText(), workspaceMember.User.GetFullname(), invoker.GetFullname()) + AppendTaskLink(context, task.ItemId);
            }
            else if (task.AssignedTo != null && workspaceMember != task.AssignedTo)
            {
                return Format("mail_message_task_assignment_changed", task.GetHeaderText(), task.AssignedTo.User.GetFullname(), workspaceMember.User.GetFullname(), invoker.GetFullname()) + AppendTaskLink(context, task.ItemId);
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Has no branching: it always names the removed member and the invoker.
        /// </summary>
        public static string GetTaskUnassignedMessage(IObjectContext context, Guid taskId, Guid invokerUserId, Guid unassignedWorkspaceMemberId)
        {
            // get invoker
            User invoker = context.GetRepository<User>().Single(u => u.Id.Equals(invokerUserId));

            // get workspace member
            WorkspaceMember workspaceMember = context.GetRepository<WorkspaceMember>().Single(wm => wm.Id.Equals(unassignedWorkspaceMemberId));

            // task
            Task task = context.GetRepository<Task>().Single(t => t.Id.Equals(taskId));

            return Format("mail_message_task_unassgined", task.GetHeaderText(), workspaceMember.User.GetFullname(), invoker.GetFullname()) + AppendTaskLink(context, task.ItemId);
        }

        public static string GetTaskUpdatedMessage(IObjectContext context, Guid invokerUserId, Guid taskId)
        {
            // get invoker
            User invoker = context.GetRepository<User>().Single(u => u.Id.Equals(invokerUserId));

            // task
            Task task = context.GetRepository<Task>().Single(t => t.Id.Equals(taskId));

            // Only the task header and the invoker appear in the text; what changed is not
            // described.
            return Format("mail_message_task_updated", task.GetHeaderText(), invoker.GetFullname()) + AppendTaskLink(context, task.ItemId);
        }

        /// <summary>
        /// Receives the task's name and item number directly instead of loading the task. Lanes are
        /// reached through the source and target columns, each of which has a single Lane.
        /// </summary>
        public static string GetTaskMovedMessage(IObjectContext context, Guid invokerUserId, string taskName, int taskId, Guid fromRowId, Guid fromColumnId, Guid toRowId, Guid toColumnId)
        {
            // get invoker
            User invoker = context.GetRepository<User>().Single(u => u.Id.Equals(invokerUserId));

            // lanes
            BoardLane fromLane = context.GetRepository<BoardColumn>().Single(c => c.Id.Equals(fromColumnId)).Lane;
            BoardLane toLane = context.GetRepository<BoardColumn>().Single(c => c.Id.Equals(toColumnId)).Lane;

            // rows
            if (fromRowId.Equals(toRowId) && fromLane.Id.Equals(toLane.Id))
                return string.Empty;

            // Rows are loaded only after the early return above, which gives an empty text when
            // both row and lane are unchanged. An example is a move between two columns of one
            // lane within the same row.
            BoardRow fromRow = context.GetRepository<BoardRow>().Single(r => r.Id.Equals(fromRowId));
            BoardRow toRow = context.GetRepository<BoardRow>().Single(r => r.Id.Equals(toRowId));

            // task
            string task = GetHeaderText(taskName, taskId); 

            // When both row and lane differ, the combined text names all four places. Otherwise
            // exactly one of them changed, and the row test below decides which.
            if (!fromRowId.Equals(toRowId) && !fromLane.Id.Equals(toLane.Id)) {
                return Format("mail_message_task_moved_row_and_lane", task, fromLane.Name, toLane.Name, fromRow.Name, toRow.Name, invoker.GetFullname()) + AppendTaskLink(context, taskId);
            }
            else if (!fromRowId.Equals(toRowId)) { 
                return Format("mail_message_task_moved_row", task, fromRow.Name, toRow.Name, invoker.GetFullname()) + AppendTaskLink(context, taskId);
            }
            else {
                // Reached when the row is the same but the lane differs.
                return Format("mail_message_task_moved_lane", task, fromLane.Name, toLane.Name, invoker.GetFullname()) + AppendTaskLink(context, taskId);
            }
        }

        /// <summary>
        /// Uses FirstOrDefault, so a task that no longer exists gives null, and GetHeaderText then
        /// writes xx-deleted. No task link is appended here.
        /// </summary>
        public static string GetTaskArchivedMessage(IObjectContext context, Guid invokerUserId, Guid taskId)
        {
            // get invoker
            User invoker = context.GetRepository<User>().Single(u => u.Id.Equals(invokerUserId));

            // task
            Task task = context.GetRepository<Task>().Find(t => t.Id.Equals(taskId)).FirstOrDefault();

            return Format("mail_message_task_archived", task.GetHeaderText(), invoker.GetFullname());
        }

        /// <summary>
        /// Same lookup and null handling as the archived text, using the deleted resource.
        /// </summary>
        public static string GetTaskDeletedMessage(IObjectContext context, Guid invokerUserId, Guid taskId)
        {
            // get invoker
            User invoker = context.GetRepository<User>().Single(u => u.Id.Equals(invokerUserId));

            // task
            Task task = context.GetRepository<Task>().Find(t => t.Id.Equals(taskId)).FirstOrDefault();

            return Format("mail_message_task_deleted", task.GetHeaderText(), invoker.GetFullname());
        }

        /// <summary>
        /// Passes task.Name as the old name next to newName, so the text only shows a change if the
        /// task does not yet carry newName. On any exception, such as a missing task or invoker, it
        /// does not throw. Instead it returns the same resource with placeholder values and the
        /// exception message in the invoker slot.
        /// </summary>
        public static string GetTaskRenamedMessage(IObjectContext context, Guid invokerUserId, Guid taskId, string newName)
        {
            try
            {
                // get invoker
                User invoker = context.GetRepository<User>().Single(u => u.Id.Equals(invokerUserId));

                // task
                Task task = context.GetRepository<Task>().Single(t => t.Id.Equals(taskId));

                return Format("mail_message_task_renamed", task.GetHeaderText(), task.Name, newName, invoker.GetFullname()) + AppendTaskLink(context, task.ItemId);
            }
            catch (Exception ex)
            {
                return Format("mail_message_task_renamed", "not found", "not found", "error", ex.Message);
            }
        }

        /// <summary>
        /// Both boards are loaded from the given ids; the task's own board reference is not
        /// consulted.
        /// </summary>
        public static string GetTaskMovedToBoardMessage(IObjectContext context, Guid invokerUserId, Guid taskId, Guid currentBoardId, Guid targetBoardId)
        {
            // get invoker
            User invoker = context.GetRepository<User>().Single(u => u.Id.Equals(invokerUserId));

            // task
            Task task = context.GetRepository<Task>().Single(t => t.Id.Equals(taskId));

            // boards
            Board currentBoard = context.GetRepository<Board>().Single(b => b.Id.Equals(currentBoardId));
            Board targetBoard = context.GetRepository<Board>().Single(b => b.Id.Equals(targetBoardId));

            return Format("mail_message_task_moved_to_board", task.GetHeaderText(), currentBoard.Name, targetBoard.Name, invoker.GetFullname()) + AppendTaskLink(context, task.ItemId);
        }

        public static string GetTaskCommentAddedMessage(IObjectContext context, Guid invokerUserId, Guid taskId, string comment)
        {
            // get invoker
            User invoker = context.GetRepository<User>().Single(u => u.Id.Equals(invokerUserId));

            // task
            Task task = context.GetRepository<Task>().Single(t => t.Id.Equals(taskId));

            // The comment text is HTML-encoded by Format like every other argument, so markup
            // typed into a comment shows as plain text in the mail.
            return Format("mail_message_task_comment_added", task.GetHeaderText(), comment, invoker.GetFullname()) + AppendTaskLink(context, task.ItemId);
        }

        public static string GetTaskAttachmentAddedMessage(IObjectContext context, Guid invokerUserId, Guid taskId, string attachmentName)
        {
            // get invoker
            User invoker = context.GetRepository<User>().Single(u => u.Id.Equals(invokerUserId));

            // task
            Task task = context.GetRepository<Task>().Single(t => t.Id.Equals(taskId));

            return Format("mail_message_task_attachment_added", task.GetHeaderText(), attachmentName, invoker.GetFullname()) + AppendTaskLink(context, task.ItemId);
        }

        /// <summary>
        /// An empty old alert with a non-empty new one gives the added text. Everything else gives
        /// the changed text with old and new values, including clearing an alert with an empty
        /// newAlert.
        /// </summary>
        public static string GetTaskAlertChangedMessage(IObjectContext context, Guid invokerUserId, Guid taskId, string newAlert)
        {
            // get invoker
            User invoker = context.GetRepository<User>().Single(u => u.Id.Equals(invokerUserId));

            // task
            Task task = context.GetRepository<Task>().Single(t => t.Id.Equals(taskId));

            if (string.IsNullOrEmpty(task.Alert) && !string.IsNullOrEmpty(newAlert))
            {
                return Format("mail_message_task_alert_added", task.GetHeaderText(), newAlert, invoker.GetFullname()) + AppendTaskLink(context, task.ItemId);
            }
            else
            {
                return Format("mail_message_task_alert_changed", task.GetHeaderText(), task.Alert, newAlert, invoker.GetFullname()) + AppendTaskLink(context, task.ItemId);
            }
        }

        public static string GetTaskCategoryChangedMessage(IObjectContext context, Guid invokerUserId, Guid taskId, Guid? newCategoryId)
        {
            // get invoker
            User invoker = context.GetRepository<User>().Single(u => u.Id.Equals(invokerUserId));

            // task
            Task task = context.GetRepository<Task>().Single(t => t.Id.Equals(taskId));

            // category
            Category newCategory = null;
            // A null id skips the lookup. SingleOrDefault turns an id with no matching category
            // into null as well.
            if (newCategoryId != null)
                newCategory = context.GetRepository<Category>().Find(c => c.Id.Equals(newCategoryId.Value)).SingleOrDefault();

            // The task still carries its old category. A null or unknown new category id falls to
            // the unassign branch when the task has a category, which reads task.Category.Name.
            if ((newCategory != null) && task.Category == null)
            {
                return Format("mail_message_task_category_assigned", task.GetHeaderText(), newCategory.Name, invoker.GetFullname()) + AppendTaskLink(context, task.ItemId);
            }
            else if ((newCategory != null) && (task.Category != null) && task.Category != newCategory)
            {
                return Format("mail_message_task_category_changed", task.GetHeaderText(), task.Category.Name, newCategory.Name, invoker.GetFullname()) + AppendTaskLink(context, task.ItemId);
            }
            else if ((newCategory == null) && (task.Category != null))
            {
                return Format("mail_message_task_category_unassing", task.GetHeaderText(), task.Category.Name, invoker.GetFullname()) + AppendTaskLink(context, task.ItemId);
            }
            else
            {
                // Reached when the category does not change.
                return string.Empty;
            }
        }

        /// <summary>
        /// Format is called without arguments, so the prefix resource must contain no placeholders.
        /// Otherwise string.Format would fail for lack of values.
        /// </summary>
        public static string GetUndoMessage(string message)
        {
            return Format("email_undo_prefix") + " " + message;
        }

        /// <summary>
        /// Collects addresses for an assignment change. task.AssignedTo is whatever assignee the
        /// task holds when this runs, so both that member and the newly assigned one can be added.
        /// Each is added only when it has TaskAssignment set, has an e-mail, and is not the
        /// invoker. The invoker is the member whose UserId is the invoking user; when there is
        /// none, no assignee is excluded as invoker.
        /// </summary>
        public static List<string> CollectRecipientsForAssignment(IObjectContext context, Guid invokerUserId, Guid taskId, Guid workspaceMemberId)
        {
            List<string> recipients = new List<string>();

            // task
            Task task = context.GetRepository<Task>().Single(t => t.Id.Equals(taskId));

            // newly assigned workspace member
            WorkspaceMember assignedTo = context.GetRepository<WorkspaceMember>().Single(wm => wm.Id.Equals(workspaceMemberId));

            // find out invoker
            WorkspaceMember invoker = context.GetRepository<WorkspaceMember>().Find(wm => wm.UserId.Equals(invokerUserId)).SingleOrDefault();

            // send only if invoker is not the assigned
            if ((invoker == null) || !invoker.Id.Equals(assignedTo.Id))
                if (assignedTo.NotificationFlags.HasFlag(Notifications.TaskAssignment) && !string.IsNullOrEmpty(assignedTo.Email))
                    recipients.Add(assignedTo.Email);

            // send only if invoker is not assigned if one is assigned
            if (((invoker == null) && (task.AssignedTo != null)) || ((invoker != null) && task.AssignedToId.HasValue && !invoker.Id.Equals(task.AssignedToId.Value)))
                if (task.AssignedTo.NotificationFlags.HasFlag(Notifications.TaskAssignment) && !string.IsNullOrEmpty(task.AssignedTo.Email))
                    recipients.Add(task.AssignedTo.Email);

            // Followers are added without checking any notification flag. Contains skips an
            // address already listed, and the UserId test leaves out the invoker. For example, a
            // follower who is also the new assignee is not added twice.
            if (task.MemberMaps.Any())
            {
                foreach (NotifyMap nm in task.MemberMaps)
                {
                    if (!string.IsNullOrEmpty(nm.WorkspaceMember.Email) && !recipients.Contains(nm.WorkspaceMember.Email) && !nm.WorkspaceMember.UserId.Equals(invokerUserId))
                        recipients.Add(nm.WorkspaceMember.Email);
                }
            }

            return recipients;
        }

        /// <summary>
        /// Notifies the task's current assignee, taken as the member being removed, plus the
        /// followers. AssignedTo is read directly, so the task must still have an assignee when
        /// this is called. Guid.Equals with the nullable AssignedToId matches only a set, equal
        /// value.
        /// </summary>
        public static List<string> CollectRecipientsForUnassignment(IObjectContext context, Guid invokerUserId, Guid taskId)
        {
            List<string> recipients = new List<string>();

            // task
            Task task = context.GetRepository<Task>().Single(t => t.Id.Equals(taskId));

            // find out invoker
            WorkspaceMember invoker = context.GetRepository<WorkspaceMember>().Find(wm => wm.UserId.Equals(invokerUserId)).SingleOrDefault();

            // send only if invoker is not the one to unassign
            if ((invoker == null) || ((invoker != null) && !invoker.Id.Equals(task.AssignedToId)))
                if (task.AssignedTo.NotificationFlags.HasFlag(Notifications.TaskAssignment) && !string.IsNullOrEmpty(task.AssignedTo.Email))
                    recipients.Add(task.AssignedTo.Email);
            
            // Follower handling is the same as in the assignment list.
            if (task.MemberMaps.Any())
            {
                foreach (NotifyMap nm in task.MemberMaps)
                {
                    if (!string.IsNullOrEmpty(nm.WorkspaceMember.Email) && !recipients.Contains(nm.WorkspaceMember.Email) && !nm.WorkspaceMember.UserId.Equals(invokerUserId))
                        recipients.Add(nm.WorkspaceMember.Email);
                }
            }

            return recipients;
        }

        /// <summary>
        /// Same shape as the unassignment list, but the assignee needs the AssignedMoved flag. The
        /// inner HasValue test keeps a task without assignee from being read when the invoker is
        /// unknown.
        /// </summary>
        public static List<string> CollectRecipientsForMoved(IObjectContext context, Guid invokerUserId, Guid taskId)
        {
            List<string> recipients = new List<string>();

            // task
            Task task = context.GetRepository<Task>().Single(t => t.Id.Equals(taskId));

            // find out invoker
            WorkspaceMember invoker = context.GetRepository<WorkspaceMember>().Find(wm => wm.UserId.Equals(invokerUserId)).SingleOrDefault();

            // send only if invoker is not the one to unassign and that there was an assigned to in the task
            if ((invoker == null) || ((invoker != null) && task.AssignedToId.HasValue && !invoker.Id.Equals(task.AssignedToId)))
                if (task.AssignedToId.HasValue && task.AssignedTo.NotificationFlags.HasFlag(Notifications.AssignedMoved) && !string.IsNullOrEmpty(task.AssignedTo.Email))
                    recipients.Add(task.AssignedTo.Email);
            
            if (task.MemberMaps.Any())
            {
                foreach (NotifyMap nm in task.MemberMaps)
                {
                    if (!string.IsNullOrEmpty(nm.WorkspaceMember.Email) && !recipients.Contains(nm.WorkspaceMember.Email) && !nm.WorkspaceMember.UserId.Equals(invokerUserId))
                        recipients.Add(nm.WorkspaceMember.Email);
                }
            }

            return recipients;
        }

        /// <summary>
        /// The whole collection runs inside a try block. An exception is logged through
        /// ClientExceptionLogger, and the addresses gathered up to that point are returned,
        /// possibly none. Here the invoker is found with FirstOrDefault, so a user with several
        /// member rows gives the first one.
        /// </summary>
        public static List<string> CollectRecipientsForUpdated(IObjectContext context, Guid invokerUserId, Guid taskId)
        {
            List<string> recipients = new List<string>();

            try
            {
                // task
                Task task = context.GetRepository<Task>().Single(t => t.Id.Equals(taskId));

                // find out invoker
                WorkspaceMember invoker = context.GetRepository<WorkspaceMember>().Find(wm => wm.UserId.Equals(invokerUserId)).FirstOrDefault();

                // send only if invoker is not the one to unassign and that there was an assigned to in the task
                if ((task.AssignedToId.HasValue && (invoker == null || ((invoker != null && task.AssignedToId.HasValue) && !invoker.Id.Equals(task.AssignedToId)))))
                    if (task.AssignedToId.HasValue && task.AssignedTo.NotificationFlags.HasFlag(Notifications.AssignedUpdated) && !string.IsNullOrEmpty(task.AssignedTo.Email))
                        recipients.Add(task.AssignedTo.Email);
                
                if (task.MemberMaps.Any())
                {
                    foreach (NotifyMap nm in task.MemberMaps)
                    {
                        if (!string.IsNullOrEmpty(nm.WorkspaceMember.Email) && !recipients.Contains(nm.WorkspaceMember.Email) && !nm.WorkspaceMember.UserId.Equals(invokerUserId))
                            recipients.Add(nm.WorkspaceMember.Email);
                    }
                }
            }
            catch (Exception ex)
            {
                ClientExceptionLogger.LogError(ex, null);
            }

            return recipients;
        }

        /// <summary>
        /// The assignee is added when any of AssignedUpdated, Unassigned or AssignedMoved is set,
        /// because the negated flag test reduces to an OR of the three. For example, flags holding
        /// only AssignedMoved still add the address, while none of the three leaves it out.
        /// </summary>
        public static List<string> CollectRecipientsForDeleted(IObjectContext context, Guid invokerUserId, Guid taskId)
        {
            List<string> recipients = new List<string>();

            // task
            Task task = context.GetRepository<Task>().Find(t => t.Id.Equals(taskId)).FirstOrDefault();
            // A task that can no longer be found yields an empty list before the invoker is looked
            // up.
            if (task == null)
                 return recipients;

			// find out invoker
			WorkspaceMember invoker = context.GetRepository<WorkspaceMember>().Find(wm => wm.UserId.Equals(invokerUserId)).SingleOrDefault();

			// send only if invoker is not the one to unassign and that there was an assigned to in the task
			if ((task.AssignedToId.HasValue && (invoker == null || ((invoker != null && task.AssignedToId.HasValue) && !invoker.Id.Equals(task.AssignedToId)))))
                if ((!(!task.AssignedTo.NotificationFlags.HasFlag(Notifications.AssignedUpdated) && !task.AssignedTo.NotificationFlags.HasFlag(Notifications.Unassigned))
					|| (task.AssignedTo.NotificationFlags.HasFlag(Notifications.AssignedMoved))) && !string.IsNullOrEmpty(task.AssignedTo.Email))
					recipients.Add(task.AssignedTo.Email);

			if (task.MemberMaps.Any())
			{
				foreach (NotifyMap nm in task.MemberMaps)
				{
					if (!string.IsNullOrEmpty(nm.WorkspaceMember.Email) && !recipients.Contains(nm.WorkspaceMember.Email) && !nm.WorkspaceMember.UserId.Equals(invokerUserId))
						recipients.Add(nm.WorkspaceMember.Email);
				}
			}

            return recipients;
        }

        /// <summary>
        /// Each argument is turned into text with Convert.ToString, where null becomes empty, and
        /// then HTML-encoded. The template from ResourceManager.Current is not encoded, so it can
        /// carry markup. For example, a task name A&lt;B enters the text as A&amp;lt;B. A null args
        /// array counts as no arguments.
        /// </summary>
        private static string Format(string resourceName, params object[] args)
        {
            object[] encodedArgs = (args ?? new object[0]).Select(a => (object)WebUtility.HtmlEncode(Convert.ToString(a))).ToArray();
            return string.Format(ResourceManager.Current.GetString(resourceName), encodedArgs);
        }

        /// <summary>
        /// For example, 42 gives [#42].
        /// </summary>
        private static string FormatID(this int id)
        {
            return string.Format("[#{0}]", id);
        }

        /// <summary>
        /// As an extension method it also runs on a null task and returns xx-deleted. Otherwise it
        /// joins the item number and name, e.g. [#42]-Fix login.
        /// </summary>
        private static string GetHeaderText(this Task task)
        {
            if (task == null)
                return string.Format("{0}-{1}", "xx", "deleted");
            return string.Format("{0}-{1}", task.ItemId.FormatID(), task.Name);
        }

        /// <summary>
        /// Gives the same header format for callers that hold only the name and item number.
        /// </summary>
        private static string GetHeaderText(string name, int id)
        {
            return string.Format("{0}-{1}", id.FormatID(), name);
        }

        /// <summary>
        /// A null name part counts as empty in the concatenation, leaving only the separating space
        /// next to the other part.
        /// </summary>
        private static string GetFullname(this User user)
        {
            return user.Firstname + " " + user.Lastname;
        }

        /// <summary>
        /// Only a WorkspaceMemoryContext carries the workspace URL, so other contexts get an empty
        /// string. The link starts on a new line, which NotifyUsers uses to cut it from the
        /// subject. The URL from LinkHelper serves as both target and visible text.
        /// </summary>
        private static string AppendTaskLink(IObjectContext context, int id)
        {
            if (context is WorkspaceMemoryContext)
            {
                WorkspaceMemoryContext memoryContext = context as WorkspaceMemoryContext;

                return string.Format("{0}<a href=\"{1}\">{1}</a>", Environment.NewLine, LinkHelper.GetTaskLink(memoryContext.WorkspaceUrl, id));
            }
            return string.Empty;
        }
    }
}
