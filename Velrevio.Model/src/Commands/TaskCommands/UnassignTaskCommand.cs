/*
 * Clears a task's assignee, with an undo that reassigns the previous member. UnassignTaskCI builds
 * the args in the memory context and publishes TaskUnassigningEvent, so subscribers can cancel
 * before the command is dispatched. It keeps those event args in a field, and DoIntegration
 * republishes the same instance. The command logs the change under ActionId, clears the assignment
 * and publishes InvokeMyTasksRefreshEvent. Undo restores the member only if they still belong to
 * the workspace.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using Velrevio.Model.Data;
using Velrevio.Model.Events;
using Velrevio.Model.Utils;
using Microsoft.Practices.Prism.Events;

namespace Velrevio.Model.Commands.TaskCommands
{
    [DataContract]
    public class UnassignTaskCommandArgs : VelrevioCommandArgs
    {
        [DataMember]
        public Guid TaskId { get; set; }

        [DataMember]
        public Guid WorkspaceId { get; set; }

        [DataMember]
        public Guid ActionId { get; set; }

        [DataMember]
        public Guid BoardId { get; set; }
    }

    [DataContract]
    public class UnassignTaskUndoCommandArgs : VelrevioCommandUndoArgs
    {
        [DataMember]
        public Guid? MemberId { get; set; }

        [DataMember]
        public Guid TaskId { get; set; }

        [DataMember]
        public Guid WorkspaceId { get; set; }

        [DataMember]
        public Guid ActionId { get; set; }
    }

    public class UnassignTaskCI : WorkspaceCommandItem<UnassignTaskCommand, UnassignTaskCommandArgs, UnassignTaskUndoCommandArgs>
    {   
        public UnassignTaskCI(IVelrevioWorkspaceContext context, IEventAggregator eventAggregator)
            : base(context, eventAggregator)
        {

        }

        /// <summary>
        /// Set by each Do, this is the instance that DoIntegration publishes again, so any flags
        /// set on it earlier are still set.
        /// </summary>
        private TaskUnassigningEventArgs e = null;

        public void Do(Guid boardId, Guid taskId, Guid workspaceId, bool isUserInvoked)
        {
            var command = workspaceContext.MemoryCommandDispatcher.ResolveCommand<UnassignTaskCommand>();
            // The arguments go in the order board, task, workspace, then the current user.
            var args = command.BuildCommandArgs(workspaceContext.MemoryContext, boardId, taskId, workspaceId, workspaceContext.ClientContext.CurrentUser.Id, isUserInvoked);

            e = new TaskUnassigningEventArgs { BoardId = boardId, CommandArgs = args };
            eventAggregator.GetEvent<TaskUnassigningEvent>().Publish(e);
            // On cancel, the message is shown only if it is non-empty, and the command is not
            // dispatched.
            if (e.IsCanceled)
            {
                if (!String.IsNullOrEmpty(e.ErrorMessage))
                    ShowFailureNotification(e.ErrorMessage);
                return;
            }

            base.Do(args);
        }

        protected override Boolean DoIntegration()
        {
            eventAggregator.GetEvent<TaskUnassigningEvent>().Publish(e);
            if (e.IsCanceled)
            {
                if (!String.IsNullOrEmpty(e.ErrorMessage))
                    ShowFailureNotification(e.ErrorMessage);
                // False tells the base class that a subscriber cancelled during integration.
                return false;
            }

            return true;
        }

        public override void OnDoFailure( CommandResult result )
        {
            // Do, undo and redo failures each show a localized message built from this item.
            ShowFailureNotification( CommandFailureLocalizeHelper.LocalizeDoFailure( this ) );
        }

        public override void OnUndoFailure( CommandResult result )
        {
            ShowFailureNotification( CommandFailureLocalizeHelper.LocalizeUndoFailure( this ) );
        }

        protected override void OnRedoFailure( CommandResult result )
        {
            ShowFailureNotification( CommandFailureLocalizeHelper.LocalizeRedoFailure( this ) );
        }
    }

    public class UnassignTaskCommand : VelrevioCommand<UnassignTaskCommandArgs, UnassignTaskUndoCommandArgs>
    {
        private readonly IEventAggregator eventAggregator;

        public UnassignTaskCommand(IEventAggregator eventAggregator)
        {
            this.eventAggregator = eventAggregator;
        }

        public UnassignTaskCommandArgs BuildCommandArgs(IObjectContext context, Guid boardId, Guid taskId, Guid workspaceId, Guid userId, bool isUserInvoked)
        {
            var task = context.GetRepository<Task>().Single(t => t.Id.Equals(taskId));

            var args = new UnassignTaskCommandArgs { TaskId = taskId, WorkspaceId = workspaceId, UserId = userId, ActionId = Guid.NewGuid(), BoardId = boardId, IsUserInvoked = isUserInvoked };
            // The task must currently be assigned; .Value throws InvalidOperationException when
            // AssignedToId is null.
            args.EmailMessage = MailHelper.GetTaskUnassignedMessage(context, taskId, userId, task.AssignedToId.Value);
            args.Recipients = MailHelper.CollectRecipientsForUnassignment(context, userId, taskId);
            return args;
        }

        public override UnassignTaskUndoCommandArgs BuildUndoCommandArgs(IObjectContext context, UnassignTaskCommandArgs args)
        {
            var task = context.GetRepository<Task>().Single(t => t.Id == args.TaskId);

            // MemberId captures the assignee before Execute clears it.
            var undoArgs = new UnassignTaskUndoCommandArgs { MemberId = task.AssignedToId, UserId = args.UserId, TaskId = args.TaskId, WorkspaceId = args.WorkspaceId, ActionId = args.ActionId };
            undoArgs.EmailMessage = MailHelper.GetUndoMessage(args.EmailMessage);
            undoArgs.Recipients = args.Recipients;
            return undoArgs;
        }

        public override UnassignTaskCommandArgs BuildRedoCommandArgs(IObjectContext context, UnassignTaskCommandArgs oldArgs, UnassignTaskUndoCommandArgs undoArgs)
        {
            return oldArgs;
        }

        public override void Execute(IObjectContext context, UnassignTaskCommandArgs args)
        {
            var workspace = context.GetRepository<Workspace>().Single(w => w.Id == args.WorkspaceId);
            var task = context.GetRepository<Task>().Single(t => t.Id == args.TaskId);

            // Logged with null as the new assignee and the current one as the old, and before the
            // fields are cleared.
            ChangelogHelper.LogTaskAssignUpdated(context, args.ActionId, args.BoardId, args.TaskId, task.WorkspaceId, args.UserId, null, task.AssignedToId, args.IsUserInvoked);

            // Both the navigation property and the id are cleared, so neither one still points to
            // the old member.
            task.AssignedTo = null;
            task.AssignedToId = null;

            eventAggregator.GetEvent<InvokeMyTasksRefreshEvent>().Publish(null);
        }

        public override void ExecuteUndo(IObjectContext context, UnassignTaskUndoCommandArgs undoArgs)
        {
            var workspace = context.GetRepository<Workspace>().Single(w => w.Id == undoArgs.WorkspaceId);
            var task = context.GetRepository<Task>().Single(t => t.Id == undoArgs.TaskId);
            // If the previous member is no longer in the workspace, undo returns early and changes
            // nothing, leaving the log entries in place.
            var member = workspace.Members.SingleOrDefault(u => u.Id == undoArgs.MemberId);

            if (member == null)
                return;

            // Removes the entries Execute logged under the same ActionId.
            ChangelogHelper.RemoveLogsForAction(context, undoArgs.ActionId);

            task.AssignedTo = member;
            task.AssignedToId = member.Id;

            eventAggregator.GetEvent<InvokeMyTasksRefreshEvent>().Publish(null);
        }
    }
}
