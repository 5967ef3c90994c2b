/*
 * Wraps UpdateAttachmentCommand as a workspace command item. Do builds the command's args against
 * the workspace's in-memory context and dispatcher, then hands them to the base Do. Each Do, Undo
 * or Redo failure is shown as a localized notification.
 */
using Velrevio.Model.Data;

namespace Velrevio.Model.Commands.AttachmentCommands
{
    public class UpdateAttachmentCI : WorkspaceCommandItem<UpdateAttachmentCommand, UpdateAttachmentCommandArgs, UpdateAttachmentUndoCommandArgs>
    {
        public override bool RegisterUndo
        {
            get { return false; }
        }

        public UpdateAttachmentCI(IVelrevioWorkspaceContext context, Microsoft.Practices.Prism.Events.IEventAggregator eventAggregator) : base(context, eventAggregator)
        {
        }

        /// <summary>
        /// The command is resolved from MemoryCommandDispatcher and its args are built on
        /// MemoryContext, so the mail text and recipients come from the in-memory data.
        /// </summary>
        public void Do(System.Guid attachemntId, System.Guid attachmentContentId, System.Guid taskId, string filename, System.Guid userId, long length, bool isUploading)
        {
            var commandDispatcher = workspaceContext.MemoryCommandDispatcher;
            var command = commandDispatcher.ResolveCommand<UpdateAttachmentCommand>();

            var commandArgs = command.BuildCommandArgs(workspaceContext.MemoryContext, attachemntId, filename, taskId, userId, length, isUploading);
            base.Do(commandArgs);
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
