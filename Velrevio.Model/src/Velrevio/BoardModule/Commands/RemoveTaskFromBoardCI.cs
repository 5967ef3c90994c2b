/*
 * Removes a task reference from a board as an undoable workspace command, and lets other parts of
 * the application veto the removal. Do builds the command arguments through the memory dispatcher
 * and stores a RemovingTaskEventArgs, including the task's SyncId, in the field e. It then hands
 * the arguments to the base class. DoIntegration reads that field, so it depends on Do having run
 * first. Undo re-activates the task and undo success refreshes its ids; each failure handler shows
 * a localized message that names the task when it is known.
 */
using Velrevio.Common;
using Velrevio.Common.Localization;

using Velrevio.Model;
using Velrevio.Model.Commands;
using Velrevio.Model.Commands.BoardCommands;
using Velrevio.Model.Events;
using Velrevio.Model.Commands.TaskCommands;

using Velrevio.Model.Commands.TaskCommands.CommandArgsModels;
using Microsoft.Practices.Prism.Events;
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Velrevio.BoardModule.Commands
{
    public class RemoveTaskFromBoardCI : WorkspaceCommandItem<RemoveTaskFromBoardCommand, RemoveTaskCommandArgs, RemoveTaskCommandUndoArgs>
    {
        /// <summary>
        /// Carries state from Do to DoIntegration, which takes no parameters; it holds the
        /// arguments of the most recent Do call.
        /// </summary>
        private RemovingTaskEventArgs e;

        public RemoveTaskFromBoardCI(IVelrevioWorkspaceContext context, IEventAggregator eventAggregator)
            : base(context, eventAggregator)
        {
        }

        public void Do(Guid boardId, Guid taskReferenceId, bool isUserInvoked)
        {
            RemoveTaskFromBoardCommand command = workspaceContext.MemoryCommandDispatcher.ResolveCommand<RemoveTaskFromBoardCommand>();
            // Built through the resolved command with the current user's id and the isUserInvoked
            // flag.
            RemoveTaskCommandArgs args = command.BuildCommandArgs(workspaceContext.MemoryContext, workspaceContext.ClientContext.CurrentUser.Id, taskReferenceId, isUserInvoked);

            e = new RemovingTaskEventArgs()
            { 
                BoardId = boardId,
                CommandArgs = args,
                SyncId = workspaceContext.MemoryContext.GetRepository<TaskReference>().Exact(taskReferenceId).Task.SyncId,
                IsUserInvoked = isUserInvoked
            };

            base.Do(args);    
        }
    
        /// <summary>
        /// Publish the RemovingTaskEvent.
        /// </summary>
        protected override bool DoIntegration()
        {
            // Only for events which are user invoked.
            if (!e.IsUserInvoked)
                return true;

            // Subscribers may set IsCanceled and ErrorMessage on the shared args; a cancel returns
            // false, and a notification appears only when a message was given.
            eventAggregator.GetEvent<RemovingTaskEvent>().Publish(e);
            if (e.IsCanceled)
            {
                if (!string.IsNullOrEmpty(e.ErrorMessage))
                    ShowFailureNotification(e.ErrorMessage);
                return false;
            }
            else
                return true;
        }

        public override void Undo()
        {
            base.Undo();

            // After undo, the task identified by UndoArgs.TaskId is activated.
            eventAggregator.GetEvent<ActivateTaskEvent>().Publish(UndoArgs.TaskId);
        }

        public override void Redo()
        {
            // Redo activates nothing, unlike Undo.
            base.Redo();
        }

    
        public override void OnDoFailure(CommandResult result)
        {
            string taskNameText = string.Empty;
            // The task-name suffix is added only when SourceInfo and its Task are present;
            // otherwise the message is the plain localized failure text.
            if (CommandArgs.SourceInfo != null && CommandArgs.SourceInfo.Task != null)
            {
                taskNameText = ". " + string.Format(ResourceManager.Current.GetString("RemoveTaskFromBoardCI.TaskName"),
                    CommandArgs.SourceInfo.Task.Name);
            }

            ShowFailureNotification(
                CommandFailureLocalizeHelper.LocalizeDoFailure(this) + taskNameText);
        }

        public override void OnUndoFailure(CommandResult result)
        {
            string taskNameText = string.Empty;
            // Same suffix rule as OnDoFailure, with the undo failure text.
            if (CommandArgs.SourceInfo != null && CommandArgs.SourceInfo.Task != null)
            {
                taskNameText = ". " + string.Format(ResourceManager.Current.GetString("RemoveTaskFromBoardCI.TaskName"),
                    CommandArgs.SourceInfo.Task.Name);
            }

            ShowFailureNotification(
                CommandFailureLocalizeHelper.LocalizeUndoFailure(this) + taskNameText);
        }

        protected override void OnRedoFailure(CommandResult result)
        {
            string taskNameText = string.Empty;
            // Same suffix rule again, with the redo failure text.
            if (CommandArgs.SourceInfo != null && CommandArgs.SourceInfo.Task != null)
            {
                taskNameText = ". " + string.Format(ResourceManager.Current.GetString("RemoveTaskFromBoardCI.TaskName"),
                    CommandArgs.SourceInfo.Task.Name);
            }

            ShowFailureNotification(
                CommandFailureLocalizeHelper.LocalizeRedoFailure(this) + taskNameText);
        }

        public override void OnUndoSuccess(CommandResult result)
        {
            // Refreshes the restored task's id, then passes a lambda to Do on its Children that
            // refreshes each child's id.
            RefreshTaskId(CommandArgs.SourceInfo.Task.Id);
            CommandArgs.SourceInfo.Children.Do(c => RefreshTaskId(c.Id));
        }
    }
}
