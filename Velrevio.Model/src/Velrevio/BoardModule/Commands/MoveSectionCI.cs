/*
 * Moves a board section to a target index: Do builds the move arguments and dispatches them
 * through the base class. The arguments come from the in-memory context, the current user id, the
 * board id and the section id. Do, undo and redo failures each show a localized message, and
 * ModifyBoards is declared as the required permission.
 */
using Velrevio.Common;
using Velrevio.Common.Notifications;
using Velrevio.Model;
using Velrevio.Model.Commands;
using Velrevio.Model.Commands.BoardCommands;
using System;

namespace Velrevio.BoardModule.Commands
{
    public class MoveSectionCI : WorkspaceCommandItem<MoveSectionCommand, MoveSectionCommandArgs, MoveSectionUndoCommandArgs>
    {
        public MoveSectionCI(IVelrevioWorkspaceContext context, Microsoft.Practices.Prism.Events.IEventAggregator eventAggregator)
            : base(context, eventAggregator)
        { }

        public void Do(Guid boardId, Guid sectionId, int targetIndex)
        {
            var command = workspaceContext.MemoryCommandDispatcher.ResolveCommand<MoveSectionCommand>();
            // The board id and the section id both come from the caller; the target index is
            // passed on without a range check here.
            var args = command.BuildCommandArgs(workspaceContext.MemoryContext, workspaceContext.ClientContext.CurrentUser.Id, boardId, sectionId, targetIndex);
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
