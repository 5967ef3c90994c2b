/*
 * Sets or clears a task's category from the client side. Do builds AssignTaskCategoryCommand args
 * with isUndo false and publishes AssigningTaskCategoryEvent before anything runs. If a subscriber
 * cancels, the command is never started and any non-empty error message is shown. Do, undo and
 * redo failures each show a localized notification.
 */
using System;
using Microsoft.Practices.Prism.Events;
using Velrevio.Model.Events;

namespace Velrevio.Model.Commands.TaskCommands
{
    public class AssignTaskCategoryCI : WorkspaceCommandItem<AssignTaskCategoryCommand, AssignTaskCategoryCommandArgs, AssignTaskCategoryUndoCommandArgs>
    {
        public AssignTaskCategoryCI(IVelrevioWorkspaceContext context, IEventAggregator eventAggregator)
            : base(context, eventAggregator)
        {
        }

        /// <summary>
        /// A null categoryId flows into the command args, where Execute treats it as clearing the
        /// category.
        /// </summary>
        public void Do(Guid boardId, Guid taskId, Guid? categoryId, bool isUserInvoked)
        {
            var command = workspaceContext.MemoryCommandDispatcher.ResolveCommand<AssignTaskCategoryCommand>();
            var args =
                command.BuildCommandArgs(
                    workspaceContext.MemoryContext,
                    boardId,
                    taskId,
                    categoryId,
                    workspaceContext.ClientContext.CurrentUser.Id,
                    false,
                    isUserInvoked);
            var eventdata = new AssigningTaskCategoryEventArgs()
            {
                BoardId = boardId,
                CommandArgs = args
            };
            eventAggregator.GetEvent<AssigningTaskCategoryEvent>().Publish(eventdata);
            // The event is published synchronously, so subscribers have already had the chance to
            // cancel by the time IsCanceled is read.
            if (eventdata.IsCanceled)
            {
                if (!string.IsNullOrEmpty(eventdata.ErrorMessage))
                    this.ShowFailureNotification(eventdata.ErrorMessage);
                return;
            }

            this.Do(args);
        }

        public override void OnDoFailure(CommandResult result)
        {
            this.ShowFailureNotification(CommandFailureLocalizeHelper.LocalizeDoFailure(this));
        }

        public override void OnUndoFailure(CommandResult result)
        {
            this.ShowFailureNotification(CommandFailureLocalizeHelper.LocalizeUndoFailure(this));
        }

        protected override void OnRedoFailure (CommandResult result)
        {
            this.ShowFailureNotification(CommandFailureLocalizeHelper.LocalizeRedoFailure(this));
        }
    }
}
