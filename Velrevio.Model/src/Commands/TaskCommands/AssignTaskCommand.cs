/*
 * Assigns a task to a workspace member as an undoable command. BuildCommandArgs creates a fresh
 * ActionId and prepares the assignment mail and its recipients. BuildUndoCommandArgs records the
 * current assignee, or null if there is none. Execute logs the change under ActionId, updates the
 * task, and publishes InvokeMyTasksRefreshEvent. ExecuteUndo removes that log, restores or clears
 * the previous assignee, and publishes the refresh event again.
 */
using System;
using System.Linq;
using Velrevio.Common.Utils;
using Velrevio.Model.Data;
using Velrevio.Model.Utils;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Velrevio.Model.Events;

namespace Velrevio.Model.Commands.TaskCommands
{
    [DataContract]
    public class AssignTaskCommandArgs : VelrevioCommandArgs
    {
        [DataMember]
        public Guid AssignedMemberId { get; set; }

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
    public class AssignTaskUndoCommandArgs : VelrevioCommandUndoArgs
    {
        [DataMember]
        public Guid? AssignedMemberId { get; set; }

        [DataMember]
        public Guid TaskId { get; set; }

        [DataMember]
        public Guid WorkspaceId { get; set; }

        [DataMember]
        public Guid ActionId { get; set; }
    }

    public class AssignTaskCommand : VelrevioCommand<AssignTaskCommandArgs, AssignTaskUndoCommandArgs>
    {
        /// <summary>
        /// Used only to publish InvokeMyTasksRefreshEvent after the assignee changes in either
        /// direction.
        /// </summary>
        private IEventAggregator eventAggregator;

        public AssignTaskCommand(IEventAggregator eventAggregator)
        {
            this.eventAggregator = eventAggregator;
        }
        public AssignTaskCommandArgs BuildCommandArgs(IObjectContext context, Guid boardId, Guid senderId, Guid taskId, Guid assignedMemberId, Guid workspaceId, bool isUserInvoked)
        {
            var args = new AssignTaskCommandArgs
                {
                    UserId = senderId,
                    AssignedMemberId = assignedMemberId,
                    TaskId = taskId,
                    WorkspaceId = workspaceId,
                    ActionId = Guid.NewGuid(),
                    BoardId = boardId,
                    IsUserInvoked = isUserInvoked
                };

            args.EmailMessage = MailHelper.GetTaskAssignedMessage(context, taskId, senderId, assignedMemberId);
            args.Recipients = MailHelper.CollectRecipientsForAssignment(context, senderId, taskId, assignedMemberId);

            return args;
        }

        /// <summary>
        /// Runs against the task before Execute changes it. A null AssignedToId makes undo clear
        /// the assignment.
        /// </summary>
        public override AssignTaskUndoCommandArgs BuildUndoCommandArgs(IObjectContext context, AssignTaskCommandArgs args)
        {
            var task = context.GetRepository<Task>().Single(t => t.Id == args.TaskId);
            var undoArgs = new AssignTaskUndoCommandArgs
                               {
                                   AssignedMemberId = task.AssignedToId,
                                   TaskId = args.TaskId,
                                   WorkspaceId = args.WorkspaceId,
                                   ActionId = args.ActionId,
                                   UserId = args.UserId
                               };
            undoArgs.EmailMessage = MailHelper.GetUndoMessage(args.EmailMessage);
            undoArgs.Recipients = args.Recipients;
            return undoArgs;
        }

        public override AssignTaskCommandArgs BuildRedoCommandArgs(IObjectContext context, AssignTaskCommandArgs oldArgs, AssignTaskUndoCommandArgs undoArgs)
        {
            return oldArgs;
        }

        public override void Execute(IObjectContext context, AssignTaskCommandArgs args)
        {
            var workspace = context.GetRepository<Workspace>().Single(w => w.Id == args.WorkspaceId);
            var task = context.GetRepository<Task>().Single(t => t.Id == args.TaskId);

            // If the member does not belong to the workspace, Execute returns without logging and
            // without changing the task.
            var assignedTo = workspace.Members.SingleOrDefault(u => u.Id == args.AssignedMemberId);
            if (assignedTo == null) return;


           

            // Logged before the assignment so that task.AssignedToId still holds the previous
            // assignee when it is passed in.
            ChangelogHelper.LogTaskAssignUpdated(context, args.ActionId, args.BoardId, args.TaskId, task.WorkspaceId, args.UserId, args.AssignedMemberId, task.AssignedToId, args.IsUserInvoked);

            task.AssignedTo = assignedTo;
            task.AssignedToId = assignedTo.Id;
            eventAggregator.GetEvent<InvokeMyTasksRefreshEvent>().Publish(null);
        }

        public override void ExecuteUndo(IObjectContext context, AssignTaskUndoCommandArgs undoArgs)
        {
            var workspace = context.GetRepository<Workspace>().Single(w => w.Id == undoArgs.WorkspaceId);
            var task = context.GetRepository<Task>().Single(t => t.Id == undoArgs.TaskId);

            // Removes the entry the forward Execute logged under the same ActionId.
            ChangelogHelper.RemoveLogsForAction(context, undoArgs.ActionId);

            if (undoArgs.AssignedMemberId != null)
            {
                // Single requires the previous assignee to still be a workspace member and throws
                // otherwise.
                var assignedTo = workspace.Members.Single(u => u.Id == undoArgs.AssignedMemberId);
                task.AssignedTo = assignedTo;
                task.AssignedToId = assignedTo.Id;
            }
            else
            {
                task.AssignedTo = null;
                task.AssignedToId = null;
            }

            eventAggregator.GetEvent<InvokeMyTasksRefreshEvent>().Publish(null);

            
        }
    }
}
