/*
 * Moves a board to a target index: Do builds the move arguments and dispatches them through the
 * base class. The arguments come from the in-memory context, the current workspace id, the current
 * user id, the board id and the index. Do, undo and redo failures each show a localized message,
 * and ModifyBoards is declared as the required permission.
 */
using Velrevio.Common;
using Velrevio.Common.Notifications;
using Velrevio.Model;
using Velrevio.Model.Commands;
using Velrevio.Model.Commands.BoardCommands;
using System;

namespace Velrevio.BoardModule.Commands
{
    public class MoveBoardCI : WorkspaceCommandItem<MoveBoardCommand, MoveBoardCommandArgs, MoveBoardUndoCommandArgs>
    {
        public MoveBoardCI(IVelrevioWorkspaceContext context, Microsoft.Practices.Prism.Events.IEventAggregator eventAggregator)
            : base(context, eventAggregator)
        { }

        public void Do(Guid boardId, int targetIndex)
        {
            var command = workspaceContext.MemoryCommandDispatcher.ResolveCommand<MoveBoardCommand>();
            // The workspace id is taken from the context, not from the caller, and the target
            // index is handed to the command without any range check here.
            var args = command.BuildCommandArgs(workspaceContext.MemoryContext, workspaceContext.Workspace.Id, workspaceContext.ClientContext.CurrentUser.Id, boardId, targetIndex);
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

        protected override PermissionLevel RequiredPermission
        {
            get { return PermissionLevel.ModifyBoards; }
        }
    }
}
