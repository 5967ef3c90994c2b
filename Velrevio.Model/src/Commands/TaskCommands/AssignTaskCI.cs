/*
 * Assigns a task to a workspace member from the client side. Do builds AssignTaskCommand args from
 * the in-memory context and the current user, stores them in an event payload, and then runs the
 * command. During integration, TaskAssigningEvent is published with that payload so that
 * subscribers can cancel the assignment and supply a message. Do, undo and redo failures each show
 * a localized notification.
 */
using System;
using Microsoft.Practices.Prism.Events;
using Velrevio.Model.Events;

namespace Velrevio.Model.Commands.TaskCommands
{
    public class AssignTaskCI : WorkspaceCommandItem<AssignTaskCommand, AssignTaskCommandArgs, AssignTaskUndoCommandArgs>
    {
        /// <summary>
        /// DoIntegration publishes this payload and reads its IsCanceled flag afterwards, so Do
        /// must set it before calling this.Do(args).
        /// </summary>
        TaskAssigningEventArgs eventdata = null;

        public AssignTaskCI(IVelrevioWorkspaceContext context, IEventAggregator eventAggregator)
            : base(context, eventAggregator)
        {
        }

        public void Do(Guid boardId, Guid taskId, Guid assignedMemberId, Guid workspaceId, bool isUserInvoked)
        {
            var command = workspaceContext.MemoryCommandDispatcher.ResolveCommand<AssignTaskCommand>();
            var args = command.BuildCommandArgs(
                workspaceContext.MemoryContext,
                boardId,
                workspaceContext.ClientContext.CurrentUser.Id,
                taskId,
                assignedMemberId,
                workspaceId,
                isUserInvoked);

            eventdata = new TaskAssigningEventArgs()
            {
                BoardId = boardId,
                CommandArgs = args
            };

            this.Do(args);
        }

        protected override bool DoIntegration()
        {
            eventAggregator.GetEvent<TaskAssigningEvent>().Publish(eventdata);
            // A cancel makes integration return false. The error message is shown only when it is
            // non-empty, so a cancel without a message fails silently.
            if (eventdata.IsCanceled)
            {
                if (!string.IsNullOrEmpty(eventdata.ErrorMessage))
                    this.ShowFailureNotification(eventdata.ErrorMessage);
                return false;
            }
            else
                return true;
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
    }
}
