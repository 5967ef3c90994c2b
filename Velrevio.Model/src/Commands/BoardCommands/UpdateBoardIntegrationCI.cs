/*
 * Gives the client a cancelable way to change a board's integration URL and configuration. Do
 * builds the command arguments and publishes an UpdatingBoardIntegrationEvent so subscribers can
 * inspect or veto them. The command runs only if no subscriber canceled. Undo registration is off
 * and the Admin level is required.
 */
using Velrevio.Common;
using Velrevio.Model.Events;
using System;
using Microsoft.Practices.Prism.Events;

namespace Velrevio.Model.Commands.BoardCommands
{
    public class UpdateBoardIntegrationCI : WorkspaceCommandItem<UpdateBoardIntegrationCommand, UpdateBoardIntegrationCommandArgs, UpdateBoardIntegrationUndoCommandArgs>
    {
        public override bool RegisterUndo { get { return false; } }
        public UpdateBoardIntegrationCI(IVelrevioWorkspaceContext context, IEventAggregator eventAggregator)
            : base(context, eventAggregator)
        { }

        public void Do(Guid boardId, string integrationUrl, string integrationConfig)
        {
            var cmd = workspaceContext.MemoryCommandDispatcher.ResolveCommand<UpdateBoardIntegrationCommand>();
            var args = cmd.BuildCommandArgs(workspaceContext.MemoryContext, workspaceContext.ClientContext.CurrentUser.Id, boardId, integrationUrl, integrationConfig);
            var eventArgs = new UpdatingBoardIntegrationEventArgs
            {
                BoardId = args.BoardId,
                CommandArgs = args,
            };
            // IsCanceled is checked immediately after Publish returns, so a veto set after that
            // point has no effect on this call.
            eventAggregator.GetEvent<UpdatingBoardIntegrationEvent>().Publish(eventArgs);
            if (eventArgs.IsCanceled)
            {
                // A canceled update with a null or empty ErrorMessage ends silently. Otherwise the
                // message is shown as given, without localization.
                if (!string.IsNullOrEmpty(eventArgs.ErrorMessage))
                    ShowFailureNotification(eventArgs.ErrorMessage);
                return;
            }
            Do(args);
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
