/*
 * Archives a task from a board. ArchiveTaskCI resolves ArchiveTaskCommand from the memory
 * dispatcher, builds its args from the current user and a task reference id, and runs it; its
 * failure handlers add the task's name and item id to the notice when the args carry them.
 * ArchiveTaskCommand.Execute loads the reference and its board context, then takes the task and
 * its children off the board with a master or plain source, chosen by the column. It logs the
 * removal, hands the collected move data to the permanent archive target, and publishes the
 * deletion and focus events. BuildMailMessage stores the archived-task mail text and recipients on
 * the args.
 */
using System;
using System.Linq;
using Velrevio.Common;
using Velrevio.Model.Commands.TaskCommands.Move;
using Velrevio.Model.Data;
using System.Text;
using Velrevio.Model.Events;
using Velrevio.Model.Utils;
using Velrevio.Model.Commands.TaskCommands.CommandArgsModels;
using Microsoft.Practices.Prism.Events;

namespace Velrevio.Model.Commands.TaskCommands
{
    /// <summary>
    /// Archives a task; on failure the notice names the task when source info is present.
    /// </summary>
    public class ArchiveTaskCI : WorkspaceCommandItem<ArchiveTaskCommand, RemoveTaskCommandArgs, RemoveTaskCommandUndoArgs>
    {
        public ArchiveTaskCI(IVelrevioWorkspaceContext context, IEventAggregator eventAggregator)
            : base(context, eventAggregator)
        {
        }

        public void Do(Guid taskRefId, bool isUserInvoked)
        {
            var command = workspaceContext.MemoryCommandDispatcher.ResolveCommand<ArchiveTaskCommand>();
            // The current user's id becomes the args' UserId, which Execute uses to load the
            // archiving user and to write the changelog.
            var commandArgs = command.BuildCommandArgs(workspaceContext.MemoryContext, 
                              workspaceContext.ClientContext.CurrentUser.Id, taskRefId, isUserInvoked);
            this.Do(commandArgs);
        }

        protected override bool DoIntegration()
        {
            // Always true for this command.
            return true;
        }

        public override void OnDoFailure(CommandResult result)
        {
            string taskInfo = string.Empty;
            // When SourceInfo or its Task is null, the notice is only the localized failure text.
            // Otherwise it ends with ". ", then the MoveTaskCI.TaskName resource formatted with
            // the task name, a space, and the item id.
            if (CommandArgs.SourceInfo != null && CommandArgs.SourceInfo.Task != null)
            {
                taskInfo = ". " + string.Format(Velrevio.Common.Localization.ResourceManager.Current.GetString("MoveTaskCI.TaskName"), CommandArgs.SourceInfo.Task.Name) + " " + CommandArgs.SourceInfo.Task.ItemId;
            }
            ShowFailureNotification(CommandFailureLocalizeHelper.LocalizeDoFailure(this) + taskInfo);
        }

        public override void OnUndoFailure(CommandResult result)
        {
            string taskInfo = string.Empty;
            // Same task suffix as the do failure, added to the undo failure text.
            if (CommandArgs.SourceInfo != null && CommandArgs.SourceInfo.Task != null)
            {
                taskInfo = ". " + string.Format(Velrevio.Common.Localization.ResourceManager.Current.GetString("MoveTaskCI.TaskName"), CommandArgs.SourceInfo.Task.Name) + " " + CommandArgs.SourceInfo.Task.ItemId;
            }
            ShowFailureNotification(CommandFailureLocalizeHelper.LocalizeUndoFailure(this) + taskInfo);
        }
        protected override void OnRedoFailure(CommandResult result)
        {
            string taskInfo = string.Empty;
            // Same task suffix again, added to the redo failure text.
            if (CommandArgs.SourceInfo != null && CommandArgs.SourceInfo.Task != null)
            {
                taskInfo = ". " + string.Format(Velrevio.Common.Localization.ResourceManager.Current.GetString("MoveTaskCI.TaskName"), CommandArgs.SourceInfo.Task.Name) + " " + CommandArgs.SourceInfo.Task.ItemId;
            }
            ShowFailureNotification(CommandFailureLocalizeHelper.LocalizeRedoFailure(this) + taskInfo);
        }

        /// <summary>
        /// Undo may put the task and its children back with new ids, so the view refreshes each of
        /// them.
        /// </summary>
        public override void OnUndoSuccess(CommandResult result)
        {
            RefreshTaskId(CommandArgs.SourceInfo.Task.Id);
            CommandArgs.SourceInfo.Children.Do(c => this.RefreshTaskId(c.Id));
        }
    }

    /// <summary>
    /// Only Execute and BuildMailMessage are overridden; the args, undo args and the rest of the
    /// removal flow come from RemoveTaskCommandBase.
    /// </summary>
    public class ArchiveTaskCommand : RemoveTaskCommandBase
    {
        /// <summary>
        /// The aggregator goes to the base; Execute publishes its two events through
        /// _eventAggregator.
        /// </summary>
        public ArchiveTaskCommand(IEventAggregator eventAggregator)
            :base(eventAggregator)
        {

        }
        /// <summary>
        /// Takes the task out of its board position and moves it into the permanent archive.
        /// </summary>
        public override void Execute(IObjectContext context, RemoveTaskCommandArgs args)
        {
            // The user loaded here is passed to PutTasks at the end.
            var user = context.GetRepository<User>().Single(u => u.Id.Equals(args.UserId));
            var taskReference = context.GetRepository<TaskReference>().Single(tr => tr.Id.Equals(args.SourceInfo.TaskReference.Id));
            // Section row and column are read before TakeTasks runs with removeTaskReference set,
            // and both are still used after it for logging and the IsMaster choice.
            var sectionRow = taskReference.SectionRow;
            var column = taskReference.Column;
            
            // The workspace id is read while the task is still reachable through the reference; it
            // is needed for the changelog.
            var workspaceId = taskReference.Task.WorkspaceId;
            // The section row's RowId names the BoardRow. Despite its name, section holds that row
            // id, and it is used to load the row for the changelog.
            var section = context.GetRepository<BoardSectionRow>().Single(bsr => bsr.Id.Equals(taskReference.SectionRowId)).RowId;
            var row = context.GetRepository<BoardRow>().Single(r => r.Id.Equals(section));
            // The board is looked up from the BoardId on SourceInfo's reference, not from the
            // reference loaded above.
            var board = context.GetRepository<Board>().Single(b => b.Id.Equals(args.SourceInfo.TaskReference.BoardId));

            TaskMoveData moveData = null;
            // Master columns use the master source so the reference is taken with masterTarget
            // set.
            if (column.IsMaster)
            {
                // The second argument is true only when SourceInfo has a DeletedSectionRowId.
                // Compared with the plain source below, the only flag that differs is
                // removeChildReferences, which is true here and false there.
                moveData = new BoardMasterSource().TakeTasks(context, taskReference,
                    args.SourceInfo.DeletedSectionRowId.HasValue, removeTask: true, removeTaskReference: true,
                    removeChildren: true, removeChildReferences: true, takeChildren: true);
                
            }
            else
            {
                moveData = new BoardSource().TakeTasks(context, taskReference,
                    args.SourceInfo.DeletedSectionRowId.HasValue, removeTask: true, removeTaskReference: true,
                    removeChildren: true, removeChildReferences: false, takeChildren: true);
            }

            // Log changelog entries
            ChangelogHelper.LogTaskRemoved(context, args.ActionId, moveData, workspaceId, args.UserId, board, column, row, args.IsUserInvoked);
            
            // PutTasks also gets column.IsMaster, which matches the source chosen above.
            var target = new ArchivePermanentTarget();
            // The move data collected above is what goes into the archive.
            target.PutTasks(context, user, moveData, column.IsMaster);

            // Both events are published only after the take, log and archive steps. If any of
            // those throws, nothing is published.
            _eventAggregator.GetEvent<TaskDeletedEvent>().Publish(args.SourceInfo.Task.Id);
            // An empty id clears the focused task.
            _eventAggregator.GetEvent<Velrevio.Common.Events.TaskFocusRequestedEvent>().Publish(Guid.Empty);
        }

        /// <summary>
        /// Uses the archived message text in place of the deleted one, with the same recipients.
        /// </summary>
        protected override void BuildMailMessage(RemoveTaskCommandArgs args, IObjectContext context, Guid userId, Guid taskId)
        {
            // The message and recipients are only stored on the args here; nothing is sent in this
            // method.
            args.EmailMessage = MailHelper.GetTaskArchivedMessage(context, userId, taskId);
            args.Recipients = MailHelper.CollectRecipientsForDeleted(context, userId, taskId);
        }
    }
}
