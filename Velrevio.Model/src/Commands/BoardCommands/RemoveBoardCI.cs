/*
 * A client-side command item that removes a board from a workspace by running RemoveBoardCommand.
 * It resolves that command from the in-memory dispatcher and builds its args with the current
 * user's id. It then hands the args to the base Do. The item asks for Owner permission, registers
 * no undo entry, and shows a localized notification for do, undo and redo failures.
 */
using Velrevio.Common;
using Velrevio.Common.Events;
using Velrevio.Model.Events;
using Microsoft.Practices.Prism.Events;
using System;

namespace Velrevio.Model.Commands.BoardCommands
{
    public class RemoveBoardCI : WorkspaceCommandItem<RemoveBoardCommand, RemoveBoardCommandArgs, RemoveBoardUndoCommandArgs>
    {
        /// <summary>
        /// Returning false keeps a board removal out of the undo history.
        /// </summary>
        public override bool RegisterUndo { get { return false; } }

        public RemoveBoardCI(IVelrevioWorkspaceContext context, IEventAggregator eventAggregator) : base(context, eventAggregator)
        {
        }

        public void Do(Guid workspaceId, Guid boardId)
        {
            var command = workspaceContext.MemoryCommandDispatcher.ResolveCommand<RemoveBoardCommand>();
            // The args are built against the in-memory context and carry the id of the signed-in
            // user.
            this.Do(command.BuildCommandArgs(workspaceContext.MemoryContext, workspaceContext.ClientContext.CurrentUser.Id, workspaceId, boardId));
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

        protected override PermissionLevel RequiredPermission { get { return PermissionLevel.Owner; } }
    }
}
