using Velrevio.Model.Commands;
using Microsoft.Practices.Prism.Events;
using Velrevio.Model.Commands.TaskCommands;
using System;
using System.Linq;

namespace Velrevio.Model.Commands.TaskCommands
{
    /// <summary>
    /// Command item to remove member from notify list
    /// </summary>
    public class RemoveMemberFromNotifyListCI : WorkspaceCommandItem<RemoveMemberFromNotifyListCommand, RemoveMemberFromNotifyListCommandArgs, RemoveMemberToNotifyListUndoCommandArgs>
    {
        public override bool RegisterUndo
        {
            // Without undo registration, the archive and restore path in ExecuteUndo is not
            // reached from the undo stack.
            get { return false; } // remove undo handling as content data will not be stored in column transitions table
        }
        /// <summary>
        /// Create a command item. 
        /// </summary>
        /// <param name="context">The workspace context of the model</param>
        /// <param name="eventAggregator">The event aggregator of the model</param>
        public RemoveMemberFromNotifyListCI(IVelrevioWorkspaceContext context, IEventAggregator eventAggregator)
            : base(context, eventAggregator)
        {
        }

        /// <summary>
        /// Removes a member from a given task's notify list.
        /// </summary>
        /// <param name="memberId">Id of the member</param>
        /// <param name="taskId">Id of the task</param>
        public void Do(Guid memberId, Guid taskId)
        {
            RemoveMemberFromNotifyListCommand command = workspaceContext.MemoryCommandDispatcher.ResolveCommand<RemoveMemberFromNotifyListCommand>();
            // The current user is recorded on the args; the member being removed may be someone
            // else.
            RemoveMemberFromNotifyListCommandArgs commandArgs = command.BuildCommandArgs(workspaceContext.MemoryContext, 
                workspaceContext.ClientContext.CurrentUser.Id, memberId, taskId);

            this.Do(commandArgs);
        }

        /// <summary>
        /// Register command to the command manager, notify the users on failure.
        /// </summary>
        /// <param name="result">Execution Result</param>
        public override void OnDoFailure(CommandResult result)
        {
            // Do, undo and redo failures each show their own localized message.
            ShowFailureNotification(CommandFailureLocalizeHelper.LocalizeDoFailure(this));
        }

        public override void OnUndoFailure(CommandResult result)
        {
            ShowFailureNotification(CommandFailureLocalizeHelper.LocalizeUndoFailure(this));
        }

        /// <summary>
        /// Redo reuses the map id, which may already be gone if the map was removed again.
        /// </summary>
        protected override void OnRedoFailure(CommandResult result)
        {
            ShowFailureNotification(CommandFailureLocalizeHelper.LocalizeRedoFailure(this));
        }
    }
}
