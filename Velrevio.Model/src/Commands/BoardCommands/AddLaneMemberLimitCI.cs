/*
 * Client-side command item for setting a per-member limit on a lane. Do resolves
 * AddLaneMemberLimitCommand from the memory dispatcher, builds args with the current user's id,
 * and passes them to the base Do. Failures of do, undo and redo each show a localized
 * notification. BoardAdmin permission is required, and RegisterUndo is overridden to return false.
 */
using Velrevio.Common;
using Velrevio.Model.Commands;
using Velrevio.Model.Events;
using Microsoft.Practices.Prism.Events;
using System;

namespace Velrevio.Model.Commands.BoardCommands
{
    public class AddLaneMemberLimitCI : WorkspaceCommandItem<AddLaneMemberLimitCommand, AddLaneMemberLimitCommandArgs, AddLaneMemberLimitCommandUndoArgs>
    {

        public override bool RegisterUndo
        {
            get
            {
                return false;
            }
        }

        public AddLaneMemberLimitCI(IVelrevioWorkspaceContext context, IEventAggregator eventAggregator)
            : base(context, eventAggregator)
        {
        }

        /// <summary>
        /// memberId is the workspace member the limit applies to. The command rejects a second
        /// limit for the same lane and member.
        /// </summary>
        public void Do(Guid memberId, Guid laneId, int limit)
        {
            var command = workspaceContext.MemoryCommandDispatcher.ResolveCommand<AddLaneMemberLimitCommand>();
            base.Do(command.BuildCommandArgs(workspaceContext.MemoryContext, workspaceContext.ClientContext.CurrentUser.Id, memberId, laneId, limit));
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
