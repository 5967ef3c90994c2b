/*
 * Wraps the lane member limit removal command for the client side. Do resolves the command from
 * the workspace's in-memory dispatcher, builds its arguments against the in-memory context with
 * the current user's id, and passes them to the base class's Do. A failure in do, undo or redo
 * shows a localized notification.
 */
using Velrevio.Common;
using Velrevio.Model.Events;
using Microsoft.Practices.Prism.Events;
using System;

namespace Velrevio.Model.Commands.BoardCommands
{
    public class RemoveMemberLaneLimitCI : WorkspaceCommandItem<RemoveMemberLaneLimitCommand, RemoveMemberLaneLimitCommandArgs, RemoveMemberLaneLimitCommandUndoArgs>
    {
        /// <summary>
        /// Reports false, so this item does not ask the base class to register an undo step.
        /// </summary>
        public override bool RegisterUndo { get { return false; } }
        public RemoveMemberLaneLimitCI(IVelrevioWorkspaceContext context, IEventAggregator eventAggregator)
            : base(context, eventAggregator)
        { }

        public void Do(Guid laneMemberLimitId)
        {
            var cmd = workspaceContext.MemoryCommandDispatcher.ResolveCommand<RemoveMemberLaneLimitCommand>();
            // CurrentUser must be set, because its Id is read here without a null check.
            Do(cmd.BuildCommandArgs(workspaceContext.MemoryContext, workspaceContext.ClientContext.CurrentUser.Id, laneMemberLimitId));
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

        protected override PermissionLevel RequiredPermission
        {
            // Demands the Admin permission level for this item.
            get { return PermissionLevel.Admin; }
        }
    }
}
