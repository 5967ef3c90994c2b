/*
 * Wraps the section-update command for the workspace UI. It resolves an UpdateSectionCommand from
 * the in-memory dispatcher, builds args from the memory context, the current user and the caller's
 * values, and hands them to the base Do. The do, undo and redo failure hooks show localized
 * messages, and the item requires the ProjectAdmin level.
 */
using System;
using Velrevio.Common;
using Microsoft.Practices.Prism.Events;

namespace Velrevio.Model.Commands.BoardCommands
{
    public class UpdateSectionCI : WorkspaceCommandItem<UpdateSectionCommand, UpdateSectionCommandArgs, UpdateSectionUndoCommandArgs>
    {
        /// <summary>
        /// Returns false here, even though UpdateSectionCommand builds undo args from the section's
        /// prior values.
        /// </summary>
        public override bool RegisterUndo
        {
            get { return false; }
        }

        public UpdateSectionCI(IVelrevioWorkspaceContext context, IEventAggregator eventAggregator) : base(context, eventAggregator)
        {
        }

        /// <summary>
        /// firstColumnId is only consulted by the command when subtasks change from off to on in a
        /// section that has at least one lane.
        /// </summary>
        public void Do(Guid sectionId, String name, int? limit, bool allowSubTasks, Guid firstColumnId)
        {
            UpdateSectionCommand command = this.workspaceContext.MemoryCommandDispatcher.ResolveCommand<UpdateSectionCommand>();
            base.Do(command.BuildCommandArgs(this.workspaceContext.MemoryContext, this.workspaceContext.ClientContext.CurrentUser.Id, sectionId, name, limit, allowSubTasks, firstColumnId));
        }

        public override void OnDoFailure(CommandResult result)
        {
            ShowFailureNotification(CommandFailureLocalizeHelper.LocalizeDoFailure(this));
        }

        public override void OnUndoFailure(CommandResult result)
        {
            ShowFailureNotification(CommandFailureLocalizeHelper.LocalizeUndoFailure(this));
        }

        /// <summary>
        /// Like the other two hooks, this ignores the result and shows only the generic localized
        /// text for its phase.
        /// </summary>
        protected override void OnRedoFailure(CommandResult result)
        {
            ShowFailureNotification(CommandFailureLocalizeHelper.LocalizeRedoFailure(this));
        }

        protected override PermissionLevel RequiredPermission
        {
            get
            {
                return PermissionLevel.ProjectAdmin;
            }
        }
    }
}
