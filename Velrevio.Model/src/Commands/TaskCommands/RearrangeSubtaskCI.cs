using System;
using Velrevio.Model.Commands;
using Microsoft.Practices.Prism.Events;

namespace Velrevio.Model.Commands.TaskCommands
{
    /// <summary>
    /// Rearrange sub-task command item. 
    /// </summary>
    public class RearrangeSubtaskCI : WorkspaceCommandItem<RearrangeSubtaskCommand,
        RearrangeSubtaskCommandArgs, RearrangeSubtaskUndoCommandArgs>
    {
        /// <summary>
        /// Create command item.
        /// </summary>
        /// <param name="context">The context of the workspace</param>
        /// <param name="eventAggregator">Event aggregator</param>
        public RearrangeSubtaskCI(IVelrevioWorkspaceContext context, IEventAggregator eventAggregator)
            : base(context, eventAggregator)
        {
        }

        /// <summary>
        /// Do the command rearrange sub-task.
        /// </summary>
        /// <param name="taskId">Id of the task to move</param>
        /// <param name="insertIndex">New index for the task in the subtask list of the parent task.</param>
        public void Do(Guid taskId, int insertIndex)
        {
            // The args are built from the memory context, so the index refers to the order the
            // client currently sees.
            RearrangeSubtaskCommand command = workspaceContext.MemoryCommandDispatcher.ResolveCommand<RearrangeSubtaskCommand>();
            // The current user's id is recorded in the args as the one who made the move.
            RearrangeSubtaskCommandArgs commandArgs =  command.BuildCommandArgs (workspaceContext.MemoryContext,
                workspaceContext.ClientContext.CurrentUser.Id, taskId, insertIndex);

            this.Do(commandArgs);
        }

        /// <summary>
        /// Register command to the command manager, notify the users on failure.
        /// </summary>
        /// <param name="result">Execution Result</param>
        public override void OnDoFailure(CommandResult result)
        {
            // Each failure path shows a localized message matching the step that failed.
            ShowFailureNotification(CommandFailureLocalizeHelper.LocalizeDoFailure(this));
        }

        public override void OnUndoFailure(CommandResult result)
        {
            ShowFailureNotification(CommandFailureLocalizeHelper.LocalizeUndoFailure(this));
        }

        /// <summary>
        /// Redo reuses the stored id list, so a failure here can mean the subtask set has changed
        /// since then.
        /// </summary>
        protected override void OnRedoFailure(CommandResult result)
        {
            ShowFailureNotification(CommandFailureLocalizeHelper.LocalizeRedoFailure(this));
        }
    }
}
