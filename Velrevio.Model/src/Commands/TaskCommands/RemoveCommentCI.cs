using Velrevio.Model.Commands;
using Microsoft.Practices.Prism.Events;
using Velrevio.Model.Commands.TaskCommands;
using System;
using System.Linq;

namespace Velrevio.Model.Commands.TaskCommands
{
    /// <summary>
    /// Command item to remove comment from Comment box
    /// </summary>
    public class RemoveCommentCI : WorkspaceCommandItem<RemoveCommentCommand, RemoveCommentCommandArgs, RemoveCommentUndoCommandArgs>
    {
        /// <summary>
        /// With undo not registered, the empty ExecuteUndo in the command is never reached from the
        /// undo stack.
        /// </summary>
        public override bool RegisterUndo
        {
            get { return false; } // remove undo handling as content data will not be stored in column transitions table
        }
        /// <summary>
        /// Create a command item. 
        /// </summary>
        /// <param name="context">The workspace context of the model</param>
        /// <param name="eventAggregator">The event aggregator of the model</param>
        public RemoveCommentCI(IVelrevioWorkspaceContext context, IEventAggregator eventAggregator)
            : base(context, eventAggregator)
        {
        }

        /// <summary>
        /// Remove a comment
        /// </summary>
        /// <param name="id">Id of the comment</param>
        public void Do(Guid id)
        {
            RemoveCommentCommand command = workspaceContext.MemoryCommandDispatcher.ResolveCommand<RemoveCommentCommand>();
            // The current user is passed so the update mail and its recipient list can be built
            // for this user.
            RemoveCommentCommandArgs commandArgs =  command.BuildCommandArgs(workspaceContext.MemoryContext, workspaceContext.ClientContext.CurrentUser.Id, id);

            this.Do(commandArgs);
        }

        /// <summary>
        /// This only forwards to the base; it exists as an override point.
        /// </summary>
        public override void Undo()
        {
            base.Undo();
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

        protected override void OnRedoFailure(CommandResult result)
        {
            ShowFailureNotification(CommandFailureLocalizeHelper.LocalizeRedoFailure(this));
        }
    }
}
