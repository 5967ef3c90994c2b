/*
 * Defines the serializable arguments and the command that marks an existing attachment, looked up
 * by its id, as no longer uploading. It is the counterpart to AddAttachmentCommand, whose first
 * run creates the attachment with IsUploading true. Undo arguments carry just the attachment id,
 * and redo reuses the original arguments with RestoreFromArchive set. Unlike the add command,
 * these arguments carry no notification message or recipients.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using Velrevio.Model.Data;
using Velrevio.Model.Events;
using Velrevio.Model.Exceptions;
using Microsoft.Practices.Prism.Events;

namespace Velrevio.Model.Commands.AttachmentCommands
{
    [DataContract]
    public class AttachmentUploadedCommandArgs : VelrevioCommandArgs
    {
        [DataMember]
        public Guid AttachemntId { get; set; }
        /// <summary>
        /// Left false by BuildCommandArgs and set to true only by BuildRedoCommandArgs.
        /// </summary>
        [DataMember]
        public Boolean RestoreFromArchive { get; set; }
    }
    [DataContract]
    public class AttachmentUploadedCommandUndoArgs : VelrevioCommandUndoArgs
    {
        [DataMember]
        public Guid AttachemntId { get; set; }
    }

    public class AttachmentUploadedCommand : VelrevioCommand<AttachmentUploadedCommandArgs, AttachmentUploadedCommandUndoArgs>
    {
        public AttachmentUploadedCommandArgs BuildCommandArgs(Guid attachemntId)
        {

            AttachmentUploadedCommandArgs newCmdArgs = new AttachmentUploadedCommandArgs(){AttachemntId = attachemntId};
            return newCmdArgs;
        }

        public override AttachmentUploadedCommandUndoArgs BuildUndoCommandArgs(IObjectContext context, AttachmentUploadedCommandArgs args)
        {
            AttachmentUploadedCommandUndoArgs undoArg = new AttachmentUploadedCommandUndoArgs() { AttachemntId = args.AttachemntId };
            return undoArg;
        }

        public override void UpdateUndoArgsBeforeUndo(IObjectContext context, AttachmentUploadedCommandUndoArgs args)
        {
           
        }

        public override AttachmentUploadedCommandArgs BuildRedoCommandArgs(IObjectContext context, AttachmentUploadedCommandArgs oldArgs, AttachmentUploadedCommandUndoArgs undoArgs)
        {
            // Changes the original args instance in place and returns that same instance.
            oldArgs.RestoreFromArchive = true;
            return oldArgs;
        }

        public override void UpdateRedoArgsBeforeRedo(IObjectContext context, AttachmentUploadedCommandArgs args)
        {
            
        }

        public override void Execute(IObjectContext context, AttachmentUploadedCommandArgs args)
        {
            var repo = context.GetRepository<Attachment>();
            var attachment = repo.Single(c => c.Id == args.AttachemntId);
            // Clearing this flag is the whole forward action; nothing else on the attachment
            // changes.
            attachment.IsUploading = false;
        }

        public override void ExecuteUndo(IObjectContext context, AttachmentUploadedCommandUndoArgs undoArgs)
        {
          
        }
    }
}
