/*
 * Adds a user to a workspace as a member through the generic command pipeline, building args from
 * the memory model and showing each failure as a notification.
 */
using Velrevio.Common;
using Velrevio.Common.Notifications;
using Velrevio.Common.Undo;
using Microsoft.Practices.Prism.Events;
using System;
using System.Linq.Expressions;
using System.Windows;

namespace Velrevio.Model.Commands.WorkspaceCommands
{
    public class AddWorkspaceUserCI :
        WorkspaceCommandItem<AddWorkspaceUserCommand, AddWorkspaceUserCommandArgs, AddWorkspaceUserUndoCommandArgs>
    {
        #region Overrides
        /// <summary>
        /// Not placed on the undo stack, so its memory change is reversed only by Do's own
        /// integration-failure path.
        /// </summary>
        public override bool RegisterUndo { get { return false; } }
        #endregion

        public AddWorkspaceUserCI(IVelrevioWorkspaceContext context, IEventAggregator eventAggregator) : base(context, eventAggregator) { }

        public void Do(Guid workspaceId, Guid userId)
        {
            AddWorkspaceUserCommand command = workspaceContext.MemoryCommandDispatcher.ResolveCommand<AddWorkspaceUserCommand>();
            // BuildCommandArgs throws if the user is already a member, before base.Do runs, so no
            // permission check or wait happens in that case.
            base.Do(command.BuildCommandArgs(workspaceContext.MemoryContext, workspaceContext.ClientContext.CurrentUser.Id, workspaceId, userId));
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

        /// <summary>
        /// Replaces the base LEVEL_4 requirement.
        /// </summary>
        protected override PermissionLevel RequiredPermission { get { return PermissionLevel.LEVEL_5; } }
    }
}
