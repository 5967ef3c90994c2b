/*
 * Workspace entry point for removing a section from a board. Do resolves a RemoveSectionCommand
 * from the in-memory dispatcher. It builds the args from the memory context, the current user's
 * id, and the board and section ids, then passes them to the inherited Do. Do, undo and redo
 * failures each show a localized notification, and Planner permission is required.
 */
using Velrevio.Common;
using Velrevio.Model.Events;
using Microsoft.Practices.Prism.Events;
using System;

namespace Velrevio.Model.Commands.BoardCommands
{
    public class RemoveSectionCI : WorkspaceCommandItem<RemoveSectionCommand, RemoveSectionCommandArgs, RemoveSectionUndoCommandArgs>
    {        
        /// <summary>
        /// Fixed at false for this item, as in the other board command items here.
        /// </summary>
        public override bool RegisterUndo
        {
            get { return false; }
        }

        public RemoveSectionCI(IVelrevioWorkspaceContext context, IEventAggregator eventAggregator)
            : base(context, eventAggregator)
        {           
        }

        public void Do(Guid boardId, Guid sectionId)
        {
            var command = workspaceContext.MemoryCommandDispatcher.ResolveCommand<RemoveSectionCommand>();
            Do(command.BuildCommandArgs(workspaceContext.MemoryContext, workspaceContext.ClientContext.CurrentUser.Id, boardId, sectionId));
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
