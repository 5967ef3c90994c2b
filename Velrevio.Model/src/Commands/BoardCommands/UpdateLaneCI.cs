/*
 * Workspace entry point for editing a lane. Do resolves an UpdateLaneCommand from the in-memory
 * dispatcher and builds its args from the lane's id, the current user's id and the new values. It
 * runs them through the inherited Do. Do, undo and redo failures each show a localized
 * notification, and Planner permission is required.
 */
using Velrevio.Common;
using Microsoft.Practices.Prism.Events;

namespace Velrevio.Model.Commands.BoardCommands
{
    public class UpdateLaneCI : WorkspaceCommandItem<UpdateLaneCommand, UpdateLaneCommandArgs, UpdateLaneUndoCommandArgs>
    {
        public override bool RegisterUndo
        {
            get { return false; }
        }

        public UpdateLaneCI(IVelrevioWorkspaceContext context, IEventAggregator eventAggregator)
            : base(context, eventAggregator)
        {
        }

        /// <summary>
        /// Only lane.Id is read from the lane, so the lane must not be null. The columns and queue
        /// values are passed on as given, in the positions BuildCommandArgs expects.
        /// </summary>
        public void Do(BoardLane lane, string name, int? limit, int columns, int queue, bool showInMyTasks,  int laneState, string defitinioOfDone, string color)
        {
            var command = workspaceContext.MemoryCommandDispatcher.ResolveCommand<UpdateLaneCommand>();
            var args = command.BuildCommandArgs(workspaceContext.MemoryContext, workspaceContext.ClientContext.CurrentUser.Id,lane.Id, name, limit, columns, queue, showInMyTasks, laneState, defitinioOfDone, color);
            Do(args);
        }

        public override void OnDoFailure(CommandResult result)
        {
            this.ShowFailureNotification(CommandFailureLocalizeHelper.LocalizeDoFailure(this));
        }

        public override void OnUndoFailure(CommandResult result)
        {
            this.ShowFailureNotification(CommandFailureLocalizeHelper.LocalizeUndoFailure(this));
        }

        protected override void OnRedoFailure(CommandResult result)
        {
            this.ShowFailureNotification(CommandFailureLocalizeHelper.LocalizeRedoFailure(this));
        }

        /// <summary>
        /// Behaves exactly as the base notification.
        /// </summary>
        protected override void NotificationDo(UpdateLaneCommandArgs args)
        {
            base.NotificationDo(args);
        }

        protected override PermissionLevel RequiredPermission
        {
            get { return PermissionLevel.Planner; }
        }
    }
}
