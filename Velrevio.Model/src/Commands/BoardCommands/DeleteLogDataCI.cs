/*
 * Entry point that deletes a single reporting log entry. Do resolves a fresh DeleteLogDataCommand
 * from the in-memory dispatcher, builds its args against the in-memory context and passes them to
 * the base Do. Failures in do, undo or redo each show a localized notification.
 */
using System;
using Velrevio.Model.Commands.BoardCommands;
using Velrevio.Model.Data;
using Velrevio.Common;
using Microsoft.Practices.Prism.Events;

namespace Velrevio.Model.Commands.BoardCommands
{   
    public class DeleteLogDataCI : WorkspaceCommandItem<DeleteLogDataCommand, DeleteLogDataCommandArgs, DeleteLogDataUndoCommandArgs>
    {
        public DeleteLogDataCI (IVelrevioWorkspaceContext context, IEventAggregator eventAggregator)
            : base(context, eventAggregator)
        {
        }
        
        /// <summary>
        /// Reports false to the base class for every call.
        /// </summary>
        public override bool RegisterUndo
        {
            get { return false; }
        }

        /// <summary>
        /// logId names either a task move log or a remaining-work change, depending on flag.
        /// BuildCommandArgs reads the context to fill in the task id when flag is 1.
        /// </summary>
        public void Do(Guid logId, int flag)
        {
            var newCommand = workspaceContext.MemoryCommandDispatcher.ResolveCommand<DeleteLogDataCommand>();
            this.Do(newCommand.BuildCommandArgs(workspaceContext.MemoryContext, logId, flag));
        }

        public override void OnDoFailure(CommandResult result)
        {
            ShowFailureNotification(CommandFailureLocalizeHelper.LocalizeDoFailure(this));
        }

        public override void OnUndoFailure(CommandResult result)
        {
            // Undo is not available for this command item.            
            ShowFailureNotification(CommandFailureLocalizeHelper.LocalizeUndoFailure(this));
        }

        protected override void OnRedoFailure(CommandResult result)
        {
            // Redo is not available for this command item.
            ShowFailureNotification(CommandFailureLocalizeHelper.LocalizeRedoFailure(this));
        }

        /// <summary>
        /// Deleting log data requires the same board-level permission as other board edits.
        /// </summary>
        protected override PermissionLevel RequiredPermission
        {
            get
            {
                return PermissionLevel.ModifyBoard;
            }
        }
    }
}
