/*
 * Changes an attachment's file name, length and uploading flag as an undoable command whose
 * argument types are data contracts. BuildUndoCommandArgs snapshots the stored values of those
 * three fields. Execute writes the new values and ExecuteUndo writes the snapshot back. Redo
 * replays the original args.
 */
using System.Linq;
using System.Runtime.Serialization;
using Velrevio.Common;
using Velrevio.Model.Data;
using Velrevio.Model.Utils;

namespace Velrevio.Model.Commands.AttachmentCommands
{
    [System.Runtime.Serialization.DataContract]
    public class UpdateAttachmentCommandArgs : VelrevioCommandArgs
    {
        /// <summary>
        /// Id of the attachment to update
        /// </summary>
        [DataMember]
        public System.Guid AttachmentId { get; set; }

        /// <summary>
        /// New file name
        /// </summary>
        [DataMember]
        public string Filename { get; set; }

        /// <summary>
        /// Length of the file being uploaded
        /// </summary>
        [DataMember]
        public long Length { get; set; }

        /// <summary>
        /// Set to true by BuildRedoCommandArgs; Execute applies the same fields whatever its value.
        /// </summary>
        [DataMember]
        public bool IsRedo { get; set; }

        /// <summary>
        /// Marker that attachment is still being uploaded
        /// </summary>
        [DataMember]
        public bool IsUploading { get; set; }
    }

    /// <summary>
    /// Holds the attachment's previous values, which ExecuteUndo restores.
    /// </summary>
    [DataContract]
    public class UpdateAttachmentUndoCommandArgs : VelrevioCommandUndoArgs
    {
        [DataMember]
        public System.Guid AttachmentId { get; set; }

        [DataMember]
        public string Filename { get; set; }

        [DataMember]
        public long Length { get; set; }

        [DataMember]
        public bool IsUploading { get; set; }
    }

    public class UpdateAttachmentCommand : VelrevioCommand<UpdateAttachmentCommandArgs, UpdateAttachmentUndoCommandArgs>
    {
        /// <summary>
        /// taskId is used only for the notification message and recipients. The message is the
        /// attachment-added text, built with the new file name.
        /// </summary>
        public UpdateAttachmentCommandArgs BuildCommandArgs(IObjectContext context, System.Guid attachemntId, 
            string filename, System.Guid taskId, System.Guid userId, long length, bool isUploading)
        {
            var commandArgs = new UpdateAttachmentCommandArgs
            {
                AttachmentId = attachemntId,
                Filename = filename,
                UserId = userId,
                Length = length,
                IsUploading = isUploading,
                EmailMessage = MailHelper.GetTaskAttachmentAddedMessage(context, userId, taskId, filename),
                Recipients = MailHelper.CollectRecipientsForUpdated(context, userId, taskId)
            };

            return commandArgs;
        }

        /// <summary>
        /// Reads the attachment as currently stored, so it captures the old values only when called
        /// before Execute applies the new ones. For example, renaming a.txt to b.txt yields undo
        /// args holding a.txt, the old length and the old flag. Single throws if no attachment has
        /// the id.
        /// </summary>
        public override UpdateAttachmentUndoCommandArgs BuildUndoCommandArgs(IObjectContext context, UpdateAttachmentCommandArgs args)
        {
            // For the undo we need to retrive the existing member and cache the desired fields
            var attachment = context.GetRepository<Attachment>().Single(a => a.Id.Equals(args.AttachmentId));

            var undoArgs = new UpdateAttachmentUndoCommandArgs
            {
                AttachmentId = args.AttachmentId,
                Length = attachment.Length,
                Filename = attachment.FileName,
                IsUploading = attachment.IsUploading,
                EmailMessage = MailHelper.GetUndoMessage(args.EmailMessage),
                Recipients = args.Recipients
            };

            return undoArgs;
        }

        public override void UpdateUndoArgsBeforeUndo(IObjectContext context, UpdateAttachmentUndoCommandArgs args)
        {
        }

        public override UpdateAttachmentCommandArgs BuildRedoCommandArgs(IObjectContext context, 
                                                                         UpdateAttachmentCommandArgs oldArgs, 
                                                                         UpdateAttachmentUndoCommandArgs undoArgs)
        {
            // The original args object is changed in place and returned, not copied.
            oldArgs.IsRedo = true;

            return oldArgs;
        }

        public override void UpdateRedoArgsBeforeRedo(IObjectContext context, UpdateAttachmentCommandArgs args)
        {
        }

        /// <summary>
        /// Overwrites all three fields unconditionally. The attachment must exist, or Single
        /// throws.
        /// </summary>
        public override void Execute(IObjectContext context, UpdateAttachmentCommandArgs args)
        {
            var attachemnt = context.GetRepository<Attachment>().Single(a => a.Id.Equals(args.AttachmentId));

            attachemnt.FileName = args.Filename;
            attachemnt.Length = args.Length;
            attachemnt.IsUploading = args.IsUploading;
        }

        /// <summary>
        /// Writes back the three values captured by BuildUndoCommandArgs.
        /// </summary>
        public override void ExecuteUndo(IObjectContext context, UpdateAttachmentUndoCommandArgs undoArgs)
        {
            var attachemnt = context.GetRepository<Attachment>().Single(a => a.Id.Equals(undoArgs.AttachmentId));

            attachemnt.FileName = undoArgs.Filename;
            attachemnt.Length = undoArgs.Length;
            attachemnt.IsUploading = undoArgs.IsUploading;
        }
    }
}
