/*
 * Deletes a workspace through the generic command pipeline, taking the workspace id and the
 * signed-in user's id as args and showing each failure as a notification.
 */
using System;
using Velrevio.Common;
using Velrevio.Common.Undo;
using Microsoft.Practices.Prism.Events;

namespace Velrevio.Model.Commands.WorkspaceCommands
{
    public class DeleteWorkspaceCI : WorkspaceCommandItem<DeleteWorkspaceCommand, DeleteWorkspaceCommandArgs, DeleteWorkspaceCommandUndoArgs>
    {
        /// <summary>
        /// Kept off the undo stack, so RemoveUndo publishes nothing for this item.
        /// </summary>
        public override bool RegisterUndo { get { return false; } }

        public DeleteWorkspaceCI(IVelrevioWorkspaceContext context, IEventAggregator eventAggregator) : base(context, eventAggregator) { }

        public void Do(Guid workspaceId)
        {
            DeleteWorkspaceCommand command = workspaceContext.MemoryCommandDispatcher.ResolveCommand<DeleteWorkspaceCommand>();
            // The workspace id comes first and the current user's id second in the call to
            // BuildCommandArgs.
            base.Do(command.BuildCommandArgs(workspaceId, workspaceContext.ClientContext.CurrentUser.Id));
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

        /// <summary>
        /// Checked only when the workspace enforces permissions, against the member's stored level.
        /// </summary>
        protected override PermissionLevel RequiredPermission { get { return PermissionLevel.LEVEL_6; } }
    }
}
