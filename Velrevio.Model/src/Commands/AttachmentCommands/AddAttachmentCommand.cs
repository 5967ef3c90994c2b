/*
 * Defines the serializable arguments for adding an attachment to a task and the command that
 * applies them. BuildCommandArgs fills the arguments and adds a notification message and
 * recipients. Execute creates the Attachment and adds it both to its repository and to the task's
 * Attachments. ExecuteUndo finds the attachment by id and removes it from both places. Undo
 * arguments carry only the attachment id plus an undo form of the message. A redo reuses the
 * original arguments with IsRedo set, which changes how the new attachment's IsUploading flag is
 * set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Velrevio.Model.Data;
using Velrevio.Model.Events;
using Velrevio.Model.Exceptions;
using Microsoft.Practices.Prism.Events;

namespace Velrevio.Model.Commands.AttachmentCommands
{
    [DataContract]
    public class AddAttachmentCommandArgs : VelrevioCommandArgs
    {
        [DataMember]
        public Guid AttachmentId { get; set; }
        [DataMember]
        public Guid TaskId { get; set; }
        [DataMember]
        public String Filename { get; set; }
        [DataMember]
        public DateTime CreatedTime { get; set; }
        [DataMember]
        public Int64 Length { get; set; }
        [DataMember]
        public Guid AttachmentContentId { get; set; }
        /// <summary>
        /// False on the first run and set only by BuildRedoCommandArgs; Execute uses it to decide
        /// IsUploading.
        /// </summary>
        [DataMember]
        public Boolean IsRedo { get; set; }
    }
    [DataContract]
    public class AddAttachmentUndoCommandArgs : VelrevioCommandUndoArgs
    {
        [DataMember]
        public Guid AttachemntId { get; set; }
    }

    public class AddAttachmentCommand : VelrevioCommand<AddAttachmentCommandArgs, AddAttachmentUndoCommandArgs>
    {
        public AddAttachmentCommandArgs BuildCommandArgs(IObjectContext context, Guid attachemntId, Guid attachmentContentId, Guid taskId, String filename,
            Guid userId, DateTime createdTime, Int64 length)
        {
           
            AddAttachmentCommandArgs newCmdArgs = new AddAttachmentCommandArgs()
            {
                AttachmentId = attachemntId,
                AttachmentContentId = attachmentContentId,
                TaskId = taskId,
                Filename = filename,
                UserId = userId,
                CreatedTime = createdTime,
                Length = length
            };
            // The message and recipients are computed here, at build time, from the state of
            // context for this user and task.
            newCmdArgs.EmailMessage = Utils.MailHelper.GetTaskAttachmentAddedMessage(context, userId, taskId, filename);
            newCmdArgs.Recipients = Utils.MailHelper.CollectRecipientsForUpdated(context, userId, taskId);
            return newCmdArgs;
        }

        public override AddAttachmentUndoCommandArgs BuildUndoCommandArgs(IObjectContext context, AddAttachmentCommandArgs args)
        {
            AddAttachmentUndoCommandArgs undoArg = new AddAttachmentUndoCommandArgs() { AttachemntId = args.AttachmentId};
            // The undo message is derived from the message of the forward action, and the same
            // recipients are notified.
            undoArg.EmailMessage = Utils.MailHelper.GetUndoMessage(args.EmailMessage);
            undoArg.Recipients = args.Recipients;
            return undoArg;
        }

        public override void UpdateUndoArgsBeforeUndo(IObjectContext context, AddAttachmentUndoCommandArgs args)
        {
        }

        public override AddAttachmentCommandArgs BuildRedoCommandArgs(IObjectContext context, AddAttachmentCommandArgs oldArgs, AddAttachmentUndoCommandArgs undoArgs)
        {
            // The original args object is changed in place and returned, so after a redo it keeps
            // IsRedo true.
            oldArgs.IsRedo = true;
            return oldArgs;
        }

        public override void UpdateRedoArgsBeforeRedo(IObjectContext context, AddAttachmentCommandArgs args)
        {
        }

        public override void Execute(IObjectContext context, AddAttachmentCommandArgs args)
        {
            // A first run creates the attachment with IsUploading true, which
            // AttachmentUploadedCommand later clears. A redo (IsRedo true) creates it with
            // IsUploading false. The Int64 length is cast to the int Length property.
            Attachment newAttachment = new Attachment()
            {
                Id = args.AttachmentId,
                ContentId = args.AttachmentContentId,
                FileName = args.Filename,
                CreatedByUserId = args.UserId,
                CreatedDate = args.CreatedTime,
                Length = (int)args.Length,
                TaskId = args.TaskId,
                IsUploading = !args.IsRedo
            };

            // LINQ Single throws when no task, or more than one, has TaskId. Because this runs
            // before Add, the attachment is added only for a task that exists.
            var task = context.GetRepository<Task>().AsQueryable().Where(t => t.Id == args.TaskId).Single();
            context.GetRepository<Attachment>().Add(newAttachment);
            task.Attachments.Add(newAttachment);
        }

        public override void ExecuteUndo(IObjectContext context, AddAttachmentUndoCommandArgs undoArgs)
        {
            var repo = context.GetRepository<Attachment>();
            var attachment = repo.Single(c => c.Id == undoArgs.AttachemntId);
            var task = context.GetRepository<Task>().Single(t => t.Id == attachment.TaskId);

            // The attachment is detached from the task before it is deleted from its repository.
            task.Attachments.Remove(attachment);
            repo.Delete(attachment);
        }
    }
}
