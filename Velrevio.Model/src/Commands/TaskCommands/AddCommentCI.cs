/*
 * Lets the client add a comment to a task. Do resolves AddCommentCommand from the in-memory
 * dispatcher, builds its arguments with the current user's id, and passes them to the inherited
 * Do. Undo registration is switched off. A failed do, undo or redo each shows its own localized
 * failure notification.
 */
using System;
using Velrevio.Model.Data;

namespace Velrevio.Model.Commands.TaskCommands
{
    public class AddCommentCI : WorkspaceCommandItem<AddCommentCommand, AddCommentCommandArgs, AddCommentUndoCommandArgs>
    {
        public override bool RegisterUndo { get { return false; } }
        public AddCommentCI(IVelrevioWorkspaceContext context, Microsoft.Practices.Prism.Events.IEventAggregator eventAggregator)
            : base(context, eventAggregator)
        {
        }

        /// <summary>
        /// The caller supplies the comment id. The command stores the comment under that id, and
        /// its undo looks the comment up by the same id to delete it.
        /// </summary>
        public void Do(string content, Guid createdBy, Guid taskId, Guid id)
        {
            var command = workspaceContext.MemoryCommandDispatcher.ResolveCommand<AddCommentCommand>();
            var commandArgs = command.BuildCommandArgs(workspaceContext.MemoryContext, content,
                                            workspaceContext.ClientContext.CurrentUser.Id, createdBy,
                                            taskId, id);
            this.Do(commandArgs);
        }
        public override void OnDoFailure(CommandResult result)
        {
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
