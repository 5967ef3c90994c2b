/*
 * Client entry point for the board restore command. Do resolves the command from the in-memory
 * dispatcher, builds arguments for the given board within the current workspace, and hands them to
 * the base Do. Undo registration is turned off, the Admin level is required, and each failure kind
 * shows a localized notification.
 */
using Velrevio.Common;
using Microsoft.Practices.Prism.Events;
using System;

namespace Velrevio.Model.Commands.BoardCommands
{
    public class RestoreBoardCI : WorkspaceCommandItem<RestoreBoardCommand, RestoreBoardCommandArgs, RestoreBoardCommandUndoArgs>
    {
        public override bool RegisterUndo { get { return false; } }

        public RestoreBoardCI(IVelrevioWorkspaceContext context, IEventAggregator eventAggregator)
            : base(context, eventAggregator)
        { }

        public void Do(Guid boardId)
        {
            var cmd = workspaceContext.MemoryCommandDispatcher.ResolveCommand<RestoreBoardCommand>();
            // The workspace id comes from workspaceContext, not from the caller, so a restore only
            // ever targets the current workspace.
            Do(cmd.BuildCommandArgs(workspaceContext.MemoryContext, boardId, workspaceContext.Workspace.Id));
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
