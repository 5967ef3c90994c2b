/*
 * Moves a task to a column and section row at an insert index, with a cancel step and simulated
 * drag and drop around replays. Do builds the arguments and keeps a TaskMovingEventArgs in the
 * field e, which DoIntegration publishes so subscribers can cancel the move. Undo, Redo and the
 * notification replays publish SimulateTaskDragEvent before the base call and
 * SimulateTaskDropEvent after it, keyed by the source task id from the args. Undo and Redo then
 * activate that task. Failure messages add the task name, when the source task is known, and the
 * sync id.
 */
using Velrevio.Common;
using Velrevio.Common.Localization;
using Velrevio.Common.Notifications;
using Velrevio.Model;
using Velrevio.Model.Commands;
using Velrevio.Model.Commands.BoardCommands;
using Velrevio.Model.Events;
using Microsoft.Practices.Prism.Events;
using System;

namespace Velrevio.BoardModule.Commands
{
    public class MoveTaskCI : WorkspaceCommandItem<MoveTaskCommand, MoveTaskCommandArgs, MoveTaskUndoCommandArgs>
    {
        /// <summary>
        /// Shared between Do and DoIntegration; it stays null until Do runs and is replaced on each
        /// call.
        /// </summary>
        private TaskMovingEventArgs e = null;

        public MoveTaskCI(IVelrevioWorkspaceContext context, IEventAggregator eventAggregator)
            : base(context, eventAggregator)
        { }

        public void Do(Guid boardId, Guid taskId, Guid taskRefId, Guid columnId, Guid sectionRowId, int insertIndex, bool isUserInvoked)
        {
            var command = workspaceContext.MemoryCommandDispatcher.ResolveCommand<MoveTaskCommand>();
            var args = command.BuildCommandArgs(workspaceContext.MemoryContext, workspaceContext.ClientContext.CurrentUser.Id, boardId, taskId, taskRefId, columnId, sectionRowId, insertIndex, isUserInvoked);
            // Built before base.Do, so the args and the board id are in place when DoIntegration
            // publishes e.
            e = new TaskMovingEventArgs { BoardId = boardId, CommandArgs = args };
            base.Do(args);
            
            // Activates the source task, when known, after the move is dispatched, whatever the result.
            if (args.Data.SourceInfo != null && args.Data.SourceInfo.Task != null)
                eventAggregator.GetEvent<ActivateTaskEvent>().Publish(args.Data.SourceInfo.Task.Id);
        }


        protected override bool DoIntegration()
        {
            // A subscriber cancels by setting IsCanceled, optionally with ErrorMessage, which is
            // shown before false is returned; otherwise the move goes ahead with true.
            eventAggregator.GetEvent<TaskMovingEvent>().Publish(e);
            if (e.IsCanceled)
            {
                if (!string.IsNullOrEmpty(e.ErrorMessage))
                    ShowFailureNotification(e.ErrorMessage);

                return false;
            }
            else
                return true;
        }
        /// <summary>
        /// Drag, base undo, drop, then activation, in that order, all keyed to the source task id
        /// in UndoArgs.
        /// </summary>
        public override void Undo()
        {
            eventAggregator.GetEvent<SimulateTaskDragEvent>().Publish(UndoArgs.Data.SourceInfo.Task.Id);
            base.Undo();
            eventAggregator.GetEvent<SimulateTaskDropEvent>().Publish(UndoArgs.Data.SourceInfo.Task.Id);
            eventAggregator.GetEvent<ActivateTaskEvent>().Publish(UndoArgs.Data.SourceInfo.Task.Id);
        }
        /// <summary>
        /// Same sequence as Undo, but keyed to the source task id in CommandArgs.
        /// </summary>
        public override void Redo()
        {
            eventAggregator.GetEvent<SimulateTaskDragEvent>().Publish(CommandArgs.Data.SourceInfo.Task.Id);
            base.Redo();
            eventAggregator.GetEvent<SimulateTaskDropEvent>().Publish(CommandArgs.Data.SourceInfo.Task.Id);
            eventAggregator.GetEvent<ActivateTaskEvent>().Publish(CommandArgs.Data.SourceInfo.Task.Id);
        }

        /// <summary>
        /// Replays a move from a notification with the drag and drop pairing; unlike Redo, it
        /// publishes no activation.
        /// </summary>
        protected override void NotificationDo(MoveTaskCommandArgs args)
        {
            eventAggregator.GetEvent<SimulateTaskDragEvent>().Publish(args.Data.SourceInfo.Task.Id);
            base.NotificationDo(args);
            eventAggregator.GetEvent<SimulateTaskDropEvent>().Publish(args.Data.SourceInfo.Task.Id);
        }

        /// <summary>
        /// Same pairing for an undo notification, keyed to the undo args' source task.
        /// </summary>
        protected override void NotificationUndo(MoveTaskUndoCommandArgs args)
        {
            eventAggregator.GetEvent<SimulateTaskDragEvent>().Publish(args.Data.SourceInfo.Task.Id);
            base.NotificationUndo(args);
            eventAggregator.GetEvent<SimulateTaskDropEvent>().Publish(args.Data.SourceInfo.Task.Id);
        }

        public override void OnDoFailure(CommandResult result)
        {
            // taskName stays empty when the source task is unknown; otherwise it is ". " plus the
            // localized MoveTaskCI.TaskName format filled with the task name. Example: with a
            // format such as "Task {0}" and a task named Design, the message is the do-failure
            // text, ". Task Design", a space and the sync id.
            string taskName = string.Empty;

            if (CommandArgs.Data.SourceInfo != null && CommandArgs.Data.SourceInfo.Task != null)
            {
                taskName = ". " + string.Format(ResourceManager.Current.GetString("MoveTaskCI.TaskName"), CommandArgs.Data.SourceInfo.Task.Name);
            }

            ShowFailureNotification(CommandFailureLocalizeHelper.LocalizeDoFailure(this) + taskName + " " + CommandArgs.SyncId);
        }

        public override void OnUndoFailure(CommandResult result)
        {
            // Same message shape as OnDoFailure, with the undo-failure text first.
            string taskName = string.Empty;

            if (CommandArgs.Data.SourceInfo != null && CommandArgs.Data.SourceInfo.Task != null)
            {
                taskName = ". " + string.Format(ResourceManager.Current.GetString("MoveTaskCI.TaskName"), CommandArgs.Data.SourceInfo.Task.Name);
            }

            ShowFailureNotification(CommandFailureLocalizeHelper.LocalizeUndoFailure(this) + taskName + " " + CommandArgs.SyncId);
        }

        protected override void OnRedoFailure(CommandResult result)
        {
            // Same message shape again, with the redo-failure text first.
            string taskName = string.Empty;

            if (CommandArgs.Data.SourceInfo != null && CommandArgs.Data.SourceInfo.Task != null)
            {
                taskName = ". " + string.Format(ResourceManager.Current.GetString("MoveTaskCI.TaskName"), CommandArgs.Data.SourceInfo.Task.Name);
            }
            ShowFailureNotification(CommandFailureLocalizeHelper.LocalizeRedoFailure(this) + taskName + " " + CommandArgs.SyncId);
        }
    }
}
