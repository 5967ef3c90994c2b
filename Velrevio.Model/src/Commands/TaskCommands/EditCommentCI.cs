using Velrevio.Model.Commands;
using Microsoft.Practices.Prism.Events;
using Velrevio.Model.Commands.TaskCommands;
using System;

namespace Velrevio.Model.Commands.TaskCommands
{
    /// <summary>
    /// Command item to edit comment
    /// </summary>
    public class EditCommentCI : WorkspaceCommandItem<EditCommentCommand, EditCommentCommandArgs, EditCommentUndoCommandArgs>
    {
        /// <summary>
        /// With undo not registered, this edit is never placed on the undo stack, so the undo args
        /// built for it are not replayed from here.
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
        public EditCommentCI(IVelrevioWorkspaceContext context, IEventAggregator eventAggregator)
            : base(context, eventAggregator)
        {
        }

        /// <summary>
        /// Edits a comment
        /// </summary>
        /// <param name="id">Id of the comment</param>
        /// <param name="content">Content of the comment</param>
        public void Do(Guid id, string content)
        {
            // The command is resolved from the memory dispatcher so its args are built against the
            // in-memory workspace state.
            EditCommentCommand command = workspaceContext.MemoryCommandDispatcher.ResolveCommand<EditCommentCommand>();
            // Building the args looks up the comment by id, so an id missing from the memory
            // context throws before anything runs.
            EditCommentCommandArgs commandArgs = command.BuildCommandArgs(workspaceContext.MemoryContext, id, content);

            this.Do(commandArgs);
        }

        /// <summary>
        /// Register command to the command manager, notify the users on failure.
        /// </summary>
        /// <param name="result">Execution Result</param>
        public override void OnDoFailure(CommandResult result)
        {
            // Do, undo and redo failures each get their own localized message so the user can tell
            // which step failed.
            ShowFailureNotification(CommandFailureLocalizeHelper.LocalizeDoFailure(this));
        }

        /// <summary>
        /// Shown for completeness, since this item does not register undo.
        /// </summary>
        public override void OnUndoFailure(CommandResult result)
        {
            ShowFailureNotification(CommandFailureLocalizeHelper.LocalizeUndoFailure(this));
        }

        /// <summary>
        /// Redo reuses the original args, so a failure here usually means the comment no longer
        /// exists.
        /// </summary>
        protected override void OnRedoFailure(CommandResult result)
        {
            ShowFailureNotification(CommandFailureLocalizeHelper.LocalizeRedoFailure(this));
        }
    }
}
