/*
 * Adds a task to a board in two stages: it builds the add-task command arguments, then publishes a
 * dialog event that asks for the item type. The command is dispatched through the base class only
 * if that dialog step was neither canceled nor failed. The event arguments built in Do are kept in
 * the field e, so DoIntegration can publish them again as a second point where subscribers may
 * cancel. The failure handlers add the sync id to the localized message, and a successful Do
 * refreshes the task only when the addition carries no sync id.
 */
using Velrevio.Common;
using Velrevio.Common.Notifications;
using Velrevio.Model;
using Velrevio.Model.Commands;
using Velrevio.Model.Commands.BoardCommands;
using Velrevio.Model.Commands.TaskCommands;
using Velrevio.Model.Commands.TaskCommands.CommandArgsModels;
using Velrevio.BoardModule.Events;
using Velrevio.Model.Events;
using Microsoft.Practices.Prism.Events;
using System;
using System.Linq;

namespace Velrevio.BoardModule.Commands
{
    public class AddTaskToBoardCI : WorkspaceCommandItem<AddTaskToBoardCommand, AddTaskToBoardCommandArgs, AddTaskToBoardUndoCommandArgs>
    {
        /// <summary>
        /// Event arguments shared between Do and DoIntegration; they stay null until a Do overload
        /// has run and are replaced on each call.
        /// </summary>
        private TaskAddingToBoardEventArgs e = null;

        public AddTaskToBoardCI(IVelrevioWorkspaceContext context, IEventAggregator eventAggregator)
            : base(context, eventAggregator)
        { }

        /// <summary>
        /// Shortcut that passes null for every optional field and false for isCompleted, and drops
        /// the section row id the full overload returns.
        /// </summary>
        public void Do(Guid taskId, Guid boardId, string name, Guid workspaceId, Guid columnId, Guid sectionRowId, int insertIndex, bool isUserInvoked)
        {
            Do(taskId, boardId, name, workspaceId, columnId, sectionRowId, null, null, null, null, null, null, null, insertIndex, null, null, false, null, null, isUserInvoked);
        }

        /// <summary>
        /// Like the overload above, but keeps the assignee; the returned id is discarded here too.
        /// </summary>
        public void Do(Guid taskId, Guid boardId, string name, Guid workspaceId, Guid columnId, Guid sectionRowId, Guid? assignedTo, int insertIndex, bool isUserInvoked)
        {
            Do(taskId, boardId, name, workspaceId, columnId, sectionRowId, assignedTo, null, null, null, null, null, null, insertIndex, null, null, false, null, null, isUserInvoked);
        }

        /// <summary>
        /// Returns Guid.Empty when the type dialog is canceled or reports an error, and otherwise
        /// the section row id taken from the built args.
        /// </summary>
        public Guid Do(Guid taskId, Guid boardId, string name, Guid workspaceId, Guid columnId, Guid sectionRowId, Guid? assignedMemberId, 
            Guid? categoryId, string syncId, string description, double? storyPoints, double? estimationInHours, int? color, int insertIndex, DateTime? dueDate, string alert,
            bool isCompleted, DateTime? startDate, DateTime? endDate, bool isUserInvoked)
        {
            var command = workspaceContext.MemoryCommandDispatcher.ResolveCommand<AddTaskToBoardCommand>();
            // The current user's id comes from the client context; boardId is not passed to the
            // command and is kept only in e and the dialog args.
            var args = command.BuildCommandArgs(workspaceContext.MemoryContext, workspaceContext.ClientContext.CurrentUser.Id, workspaceId, taskId, name, columnId, sectionRowId, assignedMemberId, categoryId, syncId, description, 
                storyPoints, estimationInHours, color, insertIndex, dueDate, alert, isCompleted, startDate, endDate, isUserInvoked);
            e = new TaskAddingToBoardEventArgs { BoardId = boardId, CommandArgs = args };
            // Show UI
            ShowSelectTypeDialogEventArgs showTypeModalEventArgs = new ShowSelectTypeDialogEventArgs();
            showTypeModalEventArgs.TypeByColor = color.HasValue ? color.Value : 3;
            // Each target lookup uses FirstOrDefault, so a missing column, section row or row
            // leaves that property null instead of throwing. The row id is read from
            // args.TargetInfo, since the caller passes no row id.
            showTypeModalEventArgs.TargetColumn = workspaceContext.MemoryContext.GetRepository<BoardColumn>().Find(c => c.Id.Equals(args.TargetInfo.ColumnId)).FirstOrDefault();
            showTypeModalEventArgs.TargetSectionRow = workspaceContext.MemoryContext.GetRepository<BoardSectionRow>().Find(sr => sr.Id.Equals(args.TargetInfo.SectionRowId)).FirstOrDefault();
            showTypeModalEventArgs.TargetRow = workspaceContext.MemoryContext.GetRepository<BoardRow>().Find(r => r.Id.Equals(args.TargetInfo.RowId)).FirstOrDefault();
            showTypeModalEventArgs.BoardId = boardId;
            eventAggregator.GetEvent<ShowSelectTypeDialogEvent>().Publish(showTypeModalEventArgs);

            // IsCanceled and ErrorMessage are read right after Publish, so they take effect only
            // if a subscriber sets them while Publish runs.
            if (showTypeModalEventArgs.IsCanceled)
            {
                return Guid.Empty;
            }
            else if (!string.IsNullOrEmpty(showTypeModalEventArgs.ErrorMessage))
            {
                ShowFailureNotification(showTypeModalEventArgs.ErrorMessage);
                return Guid.Empty;
            }
            else
            {
                // The chosen type is stored in e before dispatch, so it is present when
                // DoIntegration publishes e.
                e.ItemType = showTypeModalEventArgs.ConfigKey;

                Do(args);

                // Activation is published once Do(args) returns; its outcome is not checked here.
                eventAggregator.GetEvent<ActivateTaskEvent>().Publish(args.TaskId);

                return args.TargetInfo.SectionRowId;
            }            
        }

        protected override bool DoIntegration()
        {

            // A subscriber cancels by setting IsCanceled on e. A message, when present, is shown,
            // and false is returned either way; a cancel without a message returns false silently.
            eventAggregator.GetEvent<TaskAddingToBoardEvent>().Publish(e);
            if (e.IsCanceled)
            {
                if (!string.IsNullOrEmpty(e.ErrorMessage))
                    ShowFailureNotification(e.ErrorMessage);

                return false;
            }
            else
                return true;
        }

        public override void OnDoFailure(CommandResult result)
        {
            // Concatenating a null SyncId adds nothing, so for a task added in the client the
            // message is the localized text followed by a single space.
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

        public override void OnDoSuccess(CommandResult result)
        {
            //We only refresh the task if this was added directly in the client and not through sync
            if (string.IsNullOrEmpty(CommandArgs.SyncId))
                 RefreshTaskId(CommandArgs.TaskId);
        }
    }
}
