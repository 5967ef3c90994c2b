/*
 * Client entry point for changing the numeric value of an existing lane member limit. Do resolves
 * the command from the in-memory dispatcher, builds its arguments with the current user's id, and
 * passes them to the base Do. Undo registration is off, the Admin level is required, and each
 * failure kind shows a localized notification.
 */
using Velrevio.Common;
using Velrevio.Model.Events;
using Microsoft.Practices.Prism.Events;
using System;

namespace Velrevio.Model.Commands.BoardCommands
{
    public class UpdateLaneMemberLimitCI : WorkspaceCommandItem<UpdateMemberLaneLimitCommand, UpdateMemberLaneLimitCommandArgs, UpdateMemberLaneLimitCommandUndoArgs>
    {
        public override bool RegisterUndo { get { return false; } }
        public UpdateLaneMemberLimitCI(IVelrevioWorkspaceContext context, IEventAggregator eventAggregator)
            : base(context, eventAggregator)
        { }

        public void Do(Guid laneMemberLimitId, int limit)
        {
            var cmd = workspaceContext.MemoryCommandDispatcher.ResolveCommand<UpdateMemberLaneLimitCommand>();
            // The limit value is passed through as given, with no range check here, so zero or
            // negative values reach the command.
            Do(cmd.BuildCommandArgs(workspaceContext.MemoryContext, workspaceContext.ClientContext.CurrentUser.Id, laneMemberLimitId, limit));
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
            get { return PermissionLevel.Admin; }
        }
    }
}
