/*
 * Workspace entry point for changing a board's name and settings in one command. Do resolves an
 * UpdateBoardCommand from the in-memory dispatcher, builds args with the current user's id, and
 * passes them to the inherited Do. Do, undo and redo failures each show a localized notification,
 * and Planner permission is required.
 */
using Velrevio.Common;
using Velrevio.Model.Events;
using Microsoft.Practices.Prism.Events;
using System;

namespace Velrevio.Model.Commands.BoardCommands
{
    public class UpdateBoardCI : WorkspaceCommandItem<UpdateBoardCommand, UpdateBoardCommandArgs, UpdateBoardUndoCommandArgs>
    {
        public override bool RegisterUndo
        {
            get { return false; }
        }

        public UpdateBoardCI(IVelrevioWorkspaceContext context, IEventAggregator eventAggregator)
            : base(context, eventAggregator)
        {
        }

        /// <summary>
        /// Every setting must be supplied, because the command overwrites all of them. A caller
        /// that changes one setting must pass the board's current values for the rest.
        /// </summary>
        public void Do(Guid boardId, string name, bool showGoals, bool alowOverFlow, bool areRowsTimebound, EstimateUnitsFlags estimateUnits, bool countSubTasks, bool showWeekendsInBurndowns, bool isSyncing, bool DisableHtmlInDescription, bool autoClearEstimations, bool isSharedScope, bool allowChangeParent, bool autoCollapseTasks)
        {
            var command = workspaceContext.MemoryCommandDispatcher.ResolveCommand<UpdateBoardCommand>();
            // The arguments are positional and mostly bool, so their order must match
            // BuildCommandArgs exactly. A swapped pair still compiles.
            Do(command.BuildCommandArgs(workspaceContext.MemoryContext, workspaceContext.ClientContext.CurrentUser.Id, boardId, name, showGoals, alowOverFlow, areRowsTimebound, estimateUnits, countSubTasks, showWeekendsInBurndowns, isSyncing,  DisableHtmlInDescription, autoClearEstimations, isSharedScope, allowChangeParent, autoCollapseTasks));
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

        protected override PermissionLevel RequiredPermission
        {
            get { return PermissionLevel.Planner; }
        }        
    }
}
