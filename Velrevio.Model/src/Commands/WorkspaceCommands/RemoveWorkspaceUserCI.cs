/*
 * Client-side entry point for removing a user from a workspace. Do resolves
 * RemoveWorkspaceUserCommand from the memory dispatcher, builds its args against the in-memory
 * context with the current user's id, and passes them to the base Do. Running it requires the
 * Admin permission level, it opts out of undo registration, and it reports each failure as a
 * localized notification.
 */
using System;
using Microsoft.Practices.Prism.Events;

namespace Velrevio.Model.Commands.WorkspaceCommands
{
    public class RemoveWorkspaceUserCI : WorkspaceCommandItem<RemoveWorkspaceUserCommand, RemoveWorkspaceUserCommandArgs, RemoveWorkspaceUserUndoCommandArgs>
    {
        /// <summary>
        /// Returns false, so this item opts out of undo registration.
        /// </summary>
        public override bool RegisterUndo
        {
            get
            {
                return false;
            }
        }

        public RemoveWorkspaceUserCI(IVelrevioWorkspaceContext context, IEventAggregator eventAggregator)
            : base(context, eventAggregator)
        { }

        /// <summary>
        /// memberId is a user id, because BuildCommandArgs matches it against
        /// WorkspaceMember.UserId.
        /// </summary>
        public void Do(Guid workspaceId, Guid memberId)
        {
            var cmd = workspaceContext.MemoryCommandDispatcher.ResolveCommand<RemoveWorkspaceUserCommand>();
            var currentUser = workspaceContext.ClientContext.CurrentUser;
            var args = cmd.BuildCommandArgs(workspaceContext.MemoryContext, currentUser.Id, workspaceId, memberId);
            base.Do(args);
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

        protected override Common.PermissionLevel RequiredPermission
        {
            get
            {
                return Common.PermissionLevel.Admin;
            }
        }
    }
}
