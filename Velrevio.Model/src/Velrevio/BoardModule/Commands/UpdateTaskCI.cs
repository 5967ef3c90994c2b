/*
 * Updates a task's fields in one undoable workspace command, with a veto through
 * TaskUpdatingEvent. Do passes every field, nullable ones included, to BuildCommandArgs, stores
 * the result with the board id in e, runs it through the base class and activates the task by
 * args.TaskId. DoIntegration publishes e and returns false if a subscriber canceled it. Undo and
 * Redo activate the task again, and each failure message ends with the task name taken from
 * CommandArgs.Name.
 */
using Velrevio.Common;
using Velrevio.Common.Localization;

using Velrevio.Model;
using Velrevio.Model.Commands;
using Velrevio.Model.Commands.BoardCommands;
using Velrevio.Model.Events;
using Velrevio.Model.Commands.TaskCommands;
using Microsoft.Practices.Prism.Events;
using System;
using System.Text;

namespace Velrevio.BoardModule.Commands
{
    public class UpdateTaskCI : WorkspaceCommandItem<UpdateTaskCommand, UpdateTaskCommandArgs, UpdateTaskUndoCommandArgs>
    {
        /// <summary>
        /// Null until Do runs; DoIntegration reads it, so Do must come first.
        /// </summary>
        private TaskUpdatingEventArgs e = null;

        public UpdateTaskCI(IVelrevioWorkspaceContext context, IEventAggregator eventAggregator)
            : base(context, eventAggregator)
        {
        }

        public void Do(Guid boardId, Guid taskId, string name, string description,
            double? storyPoints, double? estimationInHours,
            int? color, string alert, Guid? assignedMemberId, Guid? categoryId, bool isComplete, DateTime? dueDate,
            DateTime? startDate, DateTime? endDate, bool isUserInvoked)
        {
            UpdateTaskCommand command = workspaceContext.MemoryCommandDispatcher.ResolveCommand<UpdateTaskCommand>();
            // Nullable values are handed to the command exactly as received, together with the
            // current user's id.
            UpdateTaskCommandArgs args = command.BuildCommandArgs(workspaceContext.MemoryContext, workspaceContext.ClientContext.CurrentUser.Id, taskId, name, description,
                storyPoints, estimationInHours, color, alert, assignedMemberId, categoryId, isComplete, dueDate, startDate,
                endDate, isUserInvoked);

            e = new TaskUpdatingEventArgs()
            {
                BoardId = boardId,
                CommandArgs = args
            };

            base.Do(args);

            // Activates the task using the TaskId carried by the built args.
            eventAggregator.GetEvent<ActivateTaskEvent>().Publish(args.TaskId);
        }

        protected override bool DoIntegration()
        {
            // There is no IsUserInvoked check here; the flag travels only inside CommandArgs.
            eventAggregator.GetEvent<TaskUpdatingEvent>().Publish(e);
            if (e.IsCanceled)
            {
                if (!string.IsNullOrEmpty(e.ErrorMessage))
                    ShowFailureNotification(e.ErrorMessage);
                // A cancel without an ErrorMessage returns false with no notification.
                return false;
            }
            else
                return true;
        }

        public override void Undo()
        {
            base.Undo();

            eventAggregator.GetEvent<ActivateTaskEvent>().Publish(UndoArgs.TaskId);
        }

        public override void Redo()
        {
            base.Redo();

            eventAggregator.GetEvent<ActivateTaskEvent>().Publish(CommandArgs.TaskId);
        }

        public override void OnDoFailure(CommandResult result)
        {
            string taskNameText = string.Empty;
            // The suffix is a period and space followed by the localized task-name text formatted
            // with CommandArgs.Name; for a task named Design the notification reads the failure
            // text, then that formatted text.
            taskNameText = ". " + string.Format(ResourceManager.Current.GetString("UpdateTaskCI.TaskName"),
                CommandArgs.Name);

            ShowFailureNotification(
                CommandFailureLocalizeHelper.LocalizeDoFailure(this) + taskNameText);
        }

        public override void OnUndoFailure(CommandResult result)
        {
            string taskNameText = string.Empty;
            // Undo failures also take the name from CommandArgs, not from UndoArgs.
            taskNameText = ". " + string.Format(ResourceManager.Current.GetString("UpdateTaskCI.TaskName"),
                CommandArgs.Name);

            ShowFailureNotification(
                CommandFailureLocalizeHelper.LocalizeUndoFailure(this) + taskNameText);
        }

        protected override void OnRedoFailure(CommandResult result)
        {
            string taskNameText = string.Empty;
            // Redo failures use the same CommandArgs.Name suffix.
            taskNameText = ". " + string.Format(ResourceManager.Current.GetString("UpdateTaskCI.TaskName"),
                CommandArgs.Name);

            ShowFailureNotification(
                CommandFailureLocalizeHelper.LocalizeRedoFailure(this) + taskNameText);
        }
    }
}
