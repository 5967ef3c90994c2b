/*
 * Entry point that clears a board's reporting data. Do resolves a fresh ClearReportingDataCommand
 * from the in-memory dispatcher, builds its args against the in-memory context and passes them to
 * the base Do. Failures in do, undo or redo each show a localized notification, and RegisterUndo
 * reports false.
 */
using System;
using Velrevio.Model.Commands.BoardCommands;
using Velrevio.Model.Data;
using Velrevio.Common;
using Microsoft.Practices.Prism.Events;

namespace Velrevio.Model.Commands.BoardCommands
{   
    public class ClearReportingDataCI : WorkspaceCommandItem<ClearReportingDataCommand, ClearReportingDataCommandArgs, ClearReportingDataUndoCommandArgs>
    {
        public ClearReportingDataCI (IVelrevioWorkspaceContext context, IEventAggregator eventAggregator)
            : base(context, eventAggregator)
        {
        }
        
        public override bool RegisterUndo
        {
            get { return false; }
        }

        /// <summary>
        /// flag is passed through unchanged. ClearReportingDataCommand.Execute uses it to choose
        /// which log records to delete, with 0 and 1 adding deletions beyond the task change logs.
        /// </summary>
        public void Do(Guid boardId, int flag)
        {
            var newCommand = workspaceContext.MemoryCommandDispatcher.ResolveCommand<ClearReportingDataCommand>();
            this.Do(newCommand.BuildCommandArgs(workspaceContext.MemoryContext, boardId, flag));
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
    }
}
