/*
 * Wraps AddAttachmentCommand for the workspace. Do resolves the command from the memory command
 * dispatcher, builds its arguments against the in-memory context and hands them to the base
 * command item. Each failure path shows a localized notification.
 */
using System;
using Velrevio.Model.Commands.TaskCommands.Move;
using Velrevio.Model.Utils;
using Microsoft.Practices.Prism.Events;
namespace Velrevio.Model.Commands.AttachmentCommands
{
    public class AddAttachmentCI : WorkspaceCommandItem<AddAttachmentCommand, AddAttachmentCommandArgs, AddAttachmentUndoCommandArgs>
    {
        /// <summary>
        /// Returns false for every instance of this item; the base class reads it.
        /// </summary>
        public override bool RegisterUndo
        {
            get { return false; }
        }

        public AddAttachmentCI(IVelrevioWorkspaceContext context, IEventAggregator eventAggregator)
            :base(context, eventAggregator)
        {

        }

        public void Do(Guid attachemntId, Guid attachmentContentId, Guid taskId, String filename,
            Guid userId, DateTime createdTime, Int64 length)
        {
            // A command instance is resolved on each call. Its arguments are built from the same
            // MemoryContext, so the mail text and recipients come from in-memory state.
            AddAttachmentCommand cmd = workspaceContext.MemoryCommandDispatcher.ResolveCommand<AddAttachmentCommand>();
            AddAttachmentCommandArgs args = cmd.BuildCommandArgs(workspaceContext.MemoryContext, attachemntId,
                attachmentContentId, taskId, filename, userId, createdTime, length);

            base.Do(args);
        }

        /// <summary>
        /// The notification text comes from the helper keyed on this item, not from the contents of
        /// result.
        /// </summary>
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
