/*
 * Moves a lane to a target index within a board section: Do builds the move arguments and
 * dispatches them through the base class. The arguments come from the in-memory context, the
 * current user id and the four ids the caller gives. Do, undo and redo failures each show a
 * localized message, and ModifyBoards is declared as the required permission.
 */
using Velrevio.Common;
using Velrevio.Common.Notifications;
using Velrevio.Model;
using Velrevio.Model.Commands;
using Velrevio.Model.Commands.BoardCommands;
using System;

namespace Velrevio.BoardModule.Commands
{
    public class MoveLaneCI : WorkspaceCommandItem<MoveLaneCommand, MoveLaneCommandArgs, MoveLaneUndoCommandArgs>
    {
        public MoveLaneCI(IVelrevioWorkspaceContext context, Microsoft.Practices.Prism.Events.IEventAggregator eventAggregator)
            : base(context, eventAggregator)
        { }

        public void Do(Guid boardId, Guid sectionId, Guid laneSectionId, Guid laneId, int targetIndex)
        {
            var command = workspaceContext.MemoryCommandDispatcher.ResolveCommand<MoveLaneCommand>();
            // Nothing is looked up here, so the caller must supply the section id and the lane
            // section id along with the lane id; the target index is passed on unchecked.
            var args = command.BuildCommandArgs(workspaceContext.MemoryContext, workspaceContext.ClientContext.CurrentUser.Id, boardId, sectionId, laneSectionId, laneId, targetIndex);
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
