/*
 * Wraps the delete-attachment command for client use. Do resolves the command from the memory
 * dispatcher, builds args against the in-memory context, and hands them to the base Do. A failure
 * on do, undo or redo raises a localized notification for this item.
 */
using System;
using Velrevio.Model.Commands.TaskCommands.Move;
using Velrevio.Model.Utils;
using Microsoft.Practices.Prism.Events;
namespace Velrevio.Model.Commands.AttachmentCommands
{
    /// <summary>
    /// Client entry point for deleting an attachment on behalf of the current user. It is not
    /// recorded for undo.
    /// </summary>
    public class DeleteAttachmentCI : WorkspaceCommandItem<DeleteAttachmentCommand, DeleteAttachmentCommandArgs, DeleteAttachmentUndoCommandArgs>
    {
        public override bool RegisterUndo
        {
            get { return false; }
        }

        public DeleteAttachmentCI(IVelrevioWorkspaceContext context, IEventAggregator eventAggregator)
            : base(context, eventAggregator)
        {

        }

        public void Do(Guid attachmentId, Guid taskId)
        {
            DeleteAttachmentCommand cmd = workspaceContext.MemoryCommandDispatcher.ResolveCommand<DeleteAttachmentCommand>();
            // The user id is read from the client context when the call is made, so a current user
            // must be set. The args take it before the task id, then the attachment id, which
            // differs from this method's parameter order.
            DeleteAttachmentCommandArgs args = cmd.BuildCommandArgs(workspaceContext.MemoryContext, 
                workspaceContext.ClientContext.CurrentUser.Id, taskId, attachmentId);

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
