/*
 * Deletes an attachment as an undoable command with e-mail notification. BuildCommandArgs collects
 * the task-updated message and recipients; the undo args reuse them with an undo message, and redo
 * reuses the original args unchanged. Undo rebuilds the attachment from an ArchivedAttachment with
 * the same id, so it depends on an archived copy existing.
 */
using System.Linq;
using Velrevio.Common;
using Velrevio.Model.Commands.TaskCommands.Move;
using Velrevio.Model.Data;
using Velrevio.Model.Utils;

namespace Velrevio.Model.Commands.AttachmentCommands
{
    public class DeleteAttachmentCommand : VelrevioCommand<DeleteAttachmentCommandArgs, DeleteAttachmentUndoCommandArgs>
    {
        /// <summary>
        /// userId and taskId are used only to build the notification text and the recipient list;
        /// the args carry just the attachment id.
        /// </summary>
        public DeleteAttachmentCommandArgs BuildCommandArgs(IObjectContext context, System.Guid userId,
            System.Guid taskId, System.Guid attachmentId)
        {
            var args = new DeleteAttachmentCommandArgs
            {
                AttachemntId = attachmentId,
                EmailMessage = MailHelper.GetTaskUpdatedMessage(context, userId, taskId),
                Recipients = MailHelper.CollectRecipientsForUpdated(context, userId, taskId)
            };

            return args;
        }

        public override DeleteAttachmentUndoCommandArgs BuildUndoCommandArgs(IObjectContext context,
            DeleteAttachmentCommandArgs args)
        {
            var undoArgs = new DeleteAttachmentUndoCommandArgs
            {
                AttachemntId = args.AttachemntId,
                EmailMessage = MailHelper.GetUndoMessage(args.EmailMessage),
                Recipients = args.Recipients
            };

            return undoArgs;
        }

        public override void UpdateUndoArgsBeforeUndo(IObjectContext context, DeleteAttachmentUndoCommandArgs args)
        {
        }

        public override DeleteAttachmentCommandArgs BuildRedoCommandArgs(IObjectContext context,
                                                                         DeleteAttachmentCommandArgs oldArgs,
                                                                         DeleteAttachmentUndoCommandArgs undoArgs)
        {
            return oldArgs;
        }

        public override void UpdateRedoArgsBeforeRedo(IObjectContext context, DeleteAttachmentCommandArgs args)
        {
        }

        public override void Execute(IObjectContext context, DeleteAttachmentCommandArgs args)
        {
            var attachmentsRepo = context.GetRepository<Attachment>();
            // Single throws if no attachment, or more than one, has the id.
            var attachmentToDelete =
                attachmentsRepo.AsQueryable().Where(a => a.Id == args.AttachemntId).Single();

            // The attachment is taken out of its task's collection and also deleted from the
            // repository.
            attachmentToDelete.Task.Attachments.Remove(attachmentToDelete);

            context.GetRepository<Attachment>().Delete(attachmentToDelete);
        }

        public override void ExecuteUndo(IObjectContext context, DeleteAttachmentUndoCommandArgs undoArgs)
        {
            // If the archive or its task is missing, Single throws before anything is added.
            var archive = context.GetRepository<ArchivedAttachment>()
                .Single(a => a.Id == undoArgs.AttachemntId);

            var task = context.GetRepository<Task>().Single(t => t.Id == archive.ArchivedTaskId);

            var attachment = MoveHelpers
                .AttachmentFromArchive(archive);

            // The attachment is added to both the repository and the task's collection, mirroring
            // the two removals in Execute.
            context.GetRepository<Attachment>().Add(attachment);
            task.Attachments.Add(attachment);
        }
    }
}
