/*
 * Workspace entry point for removing a lane from a board section. Do resolves a RemoveLaneCommand
 * from the in-memory dispatcher, builds its args with the current user's id, and hands them to the
 * inherited Do. Do, undo and redo failures each show a localized notification, and the item
 * requires Planner permission.
 */
using Velrevio.Common;
using Velrevio.Model.Events;
using Microsoft.Practices.Prism.Events;
using System;

namespace Velrevio.Model.Commands.BoardCommands
{
    public class RemoveLaneCI : WorkspaceCommandItem<RemoveLaneCommand, RemoveLaneCommandArgs, RemoveLaneUndoCommandArgs>
    {        
        /// <summary>
        /// Fixed at false for this item, as in the other board command items here.
        /// </summary>
        public override bool RegisterUndo
        {
            get { return false; }
        }

        public RemoveLaneCI(IVelrevioWorkspaceContext context, IEventAggregator eventAggregator)
            : base(context, eventAggregator)
        {           
        }

        /// <summary>
        /// The args are built at call time, so BuildCommandArgs generates the id for a possible
        /// replacement first column once per call.
        /// </summary>
        public void Do(Guid sectionId, Guid laneId)
        {
            var command = workspaceContext.MemoryCommandDispatcher.ResolveCommand<RemoveLaneCommand>();
            Do(command.BuildCommandArgs(workspaceContext.MemoryContext, workspaceContext.ClientContext.CurrentUser.Id, sectionId, laneId));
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
