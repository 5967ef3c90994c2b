/*
 * Client-side command item for adding a lane to a board section. Do resolves AddLaneCommand from
 * the memory dispatcher, builds its args against the memory context for the current user, and runs
 * them through the base Do. Failures of do, undo and redo each show a localized notification. The
 * item requires BoardAdmin permission, and RegisterUndo is overridden to return false.
 */
using Velrevio.Common;
using Microsoft.Practices.Prism.Events;
using System;

namespace Velrevio.Model.Commands.BoardCommands
{
    public class AddLaneCI : WorkspaceCommandItem<AddLaneCommand, AddLaneCommandArgs, AddLaneUndoCommandArgs>
    {

        public override bool RegisterUndo
        {
            get
            {
                return false;
            }
        }

        public AddLaneCI(IVelrevioWorkspaceContext context, IEventAggregator eventAggregator)
            : base(context, eventAggregator)
        {
        }

        /// <summary>
        /// selectedLaneIndex is passed on as the insert position of the new lane within the
        /// section, and limit may be null.
        /// </summary>
        public void Do(Guid sectionId, string name,  int? limit, int selectedLaneIndex)
        {
            var command = workspaceContext.MemoryCommandDispatcher.ResolveCommand<AddLaneCommand>();
            base.Do(command.BuildCommandArgs(workspaceContext.MemoryContext, workspaceContext.ClientContext.CurrentUser.Id, sectionId, name, limit, selectedLaneIndex));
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
            get { return PermissionLevel.BoardAdmin; }
        }
    }
}
