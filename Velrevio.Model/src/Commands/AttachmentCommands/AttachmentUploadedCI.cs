/*
 * Wraps the attachment-uploaded command for client use. Do resolves the command from the
 * workspace's memory dispatcher, builds its args from the attachment id alone, and passes them to
 * the base Do. A failure on do, undo or redo shows a notification with text localized for this
 * item.
 */
using System;
using Velrevio.Model.Commands.TaskCommands.Move;
using Velrevio.Model.Utils;
using Microsoft.Practices.Prism.Events;
namespace Velrevio.Model.Commands.AttachmentCommands
{
    /// <summary>
    /// Client entry point that marks an attachment as fully uploaded. It is not recorded for undo.
    /// </summary>
    public class AttachmentUploadedCI : WorkspaceCommandItem<AttachmentUploadedCommand, AttachmentUploadedCommandArgs, AttachmentUploadedCommandUndoArgs>
    {
        public override bool RegisterUndo
        {
            get { return false; }
        }

        public AttachmentUploadedCI(IVelrevioWorkspaceContext context, IEventAggregator eventAggregator)
            :base(context, eventAggregator)
        {

        }

        public void Do(Guid attachmentId)
        {
            AttachmentUploadedCommand cmd = workspaceContext.MemoryCommandDispatcher.ResolveCommand<AttachmentUploadedCommand>();
            // Unlike the add and delete entry points, no object context is passed here, so the
            // args are built from the given id alone.
            AttachmentUploadedCommandArgs args = cmd.BuildCommandArgs(attachmentId);

            base.Do(args);
        }

        public override void OnDoFailure(CommandResult result)
        {
            ShowFailureNotification(CommandFailureLocalizeHelper.LocalizeDoFailure(this));
        }

        public override void OnUndoFailure(CommandResult result)
        {
            ShowFailureNotification(CommandFailureLocalizeHelper.LocalizeUndoFailure(this));
        }

        protected override void OnRedoFailure(CommandResult result)
        {
            ShowFailureNotification(CommandFailureLocalizeHelper.LocalizeRedoFailure(this));
        }
    }
}
