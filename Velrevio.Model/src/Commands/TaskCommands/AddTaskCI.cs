/*
 * Adds a subtask through the workspace's in-memory command dispatcher after asking the user to
 * choose an item type. Do builds the command args and publishes ShowSelectTypeDialogEvent. On
 * cancel or error it stops; otherwise it stores the chosen type in a SubtaskAddingToBoardEventArgs
 * and hands the args to base.Do. DoIntegration publishes that stored event so subscribers can veto
 * the add, and OnDoSuccess copies an item id from a query onto the new in-memory task. Failure
 * hooks show a localized message followed by the task's SyncId.
 */
using Velrevio.Common.Events;
using Velrevio.Common.Utils;
using Velrevio.Model.Data;
using Velrevio.Model.Events;
using Microsoft.Practices.Prism.Events;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace Velrevio.Model.Commands.TaskCommands
{
    public class AddTaskCI : WorkspaceCommandItem<AddTaskCommand, AddTaskCommandArgs, AddTaskUndoCommandArgs>
    {
        /// <summary>
        /// Built by Do and published later by DoIntegration, so Do has to run before DoIntegration
        /// on the same instance; each Do call replaces it.
        /// </summary>
        SubtaskAddingToBoardEventArgs e = null;
        public AddTaskCI(IVelrevioWorkspaceContext context, IEventAggregator eventAggregator)
            : base(context, eventAggregator)
        {
        }

        public void Do(Guid taskId, string name, Guid boardId, Guid workspaceId, Guid? parentTaskId, Guid rowId, Guid columnId, Guid sectionRowId, Guid? assignedMemberId, Guid? categoryId, string syncId, string description, double? storyPoints, double? estimationInHours, int? color, bool addTaskReference, DateTime? dueDate, string alert, bool isCompleted, int inserIndex, DateTime? startDate, DateTime? endDate, bool isUserInvoked)
        {
            var command = workspaceContext.MemoryCommandDispatcher.ResolveCommand<AddTaskCommand>();
            var args = command.BuildCommandArgs(workspaceContext.MemoryContext, workspaceContext.ClientContext.CurrentUser.Id, boardId, workspaceId, taskId, name, parentTaskId, rowId, columnId, sectionRowId, assignedMemberId, categoryId, syncId, description, storyPoints, estimationInHours, color, addTaskReference, dueDate, alert, isCompleted, inserIndex, startDate, endDate, isUserInvoked);

            e = new SubtaskAddingToBoardEventArgs()
            {
             BoardId = boardId,
             CommandArgs = args
            };

            var dialogArgs = new ShowSelectTypeDialogEventArgs();
            // When no color is passed, the dialog gets 3 as its type color.
            dialogArgs.TypeByColor = color.HasValue ? color.Value : 3;
            dialogArgs.TargetColumn = workspaceContext.MemoryContext.GetRepository<BoardColumn>().Find(c => c.Id.Equals(columnId)).FirstOrDefault();
            dialogArgs.TargetSectionRow = workspaceContext.MemoryContext.GetRepository<BoardSectionRow>().Find(sr => sr.Id.Equals(sectionRowId)).FirstOrDefault();
            // The row is looked up by args.RowId; each Find followed by FirstOrDefault leaves its
            // target null when nothing matches.
            dialogArgs.TargetRow = workspaceContext.MemoryContext.GetRepository<BoardRow>().Find(r => r.Id.Equals(args.RowId)).FirstOrDefault();
            dialogArgs.BoardId = boardId;
            
            //Get parent task to populate the parent SyncId to filter types based on parent type
            var parentTask = workspaceContext.MemoryContext.GetRepository<Velrevio.Model.Task>().Single(t => t.Id.Equals(parentTaskId));
            dialogArgs.ParentSyncId = parentTask.SyncId;

            // The dialog results are read right after Publish, so subscribers must fill in
            // IsCanceled, ErrorMessage and ConfigKey during the call.
            eventAggregator.GetEvent<ShowSelectTypeDialogEvent>().Publish(dialogArgs);

            // A cancelled dialog ends Do without running the command or showing any message.
            if (dialogArgs.IsCanceled)
                return;

            if (!string.IsNullOrEmpty(dialogArgs.ErrorMessage))
            {

                ShowFailureNotification(dialogArgs.ErrorMessage);
                return;
            }

            // The type picked in the dialog reaches SubtaskAddingToBoardEvent subscribers through
            // the stored event args.
            e.ItemType = dialogArgs.ConfigKey;

            base.Do(args);
        }

        /// <summary>
        /// Lets subscribers veto the add. It returns false when they set IsCanceled, showing their
        /// error message only if one is given, and returns true otherwise.
        /// </summary>
        protected override bool DoIntegration()
        {
            eventAggregator.GetEvent<SubtaskAddingToBoardEvent>().Publish(e);

            if (e.IsCanceled)
            {
                if (!string.IsNullOrEmpty(e.ErrorMessage))
                    ShowFailureNotification(e.ErrorMessage);

                    return false;

            }
            
            return true;
        }

        public override void OnDoFailure(CommandResult result)
        {
            // The SyncId is appended after a space so the message names the task.
            ShowFailureNotification(CommandFailureLocalizeHelper.LocalizeDoFailure(this) + " " + CommandArgs.SyncId);
        }

        public override void OnUndoFailure(CommandResult result)
        {
            ShowFailureNotification(CommandFailureLocalizeHelper.LocalizeUndoFailure(this) + " " + CommandArgs.SyncId);
        }

        protected override void OnRedoFailure(CommandResult result)
        {
            ShowFailureNotification(CommandFailureLocalizeHelper.LocalizeRedoFailure(this) + " " + CommandArgs.SyncId);
        }

        /// <summary>
        /// Finds the task created under CommandArgs.TaskId in the memory context and sets its
        /// ItemId from GetTaskIdQuery through the client context.
        /// </summary>
        public override void OnDoSuccess(CommandResult result)
        {
            var newTask = workspaceContext.MemoryContext.GetRepository<Velrevio.Model.Task>().Single(t => t.Id.Equals(CommandArgs.TaskId));
            newTask.ItemId = new Queries.GetTaskIdQuery().GetTaskItemId(workspaceContext.ClientContext, newTask.Id);
        }
    }
}
