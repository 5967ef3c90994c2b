/*
 * Client entry point for editing a board row's name, dates, limit and sync id. Do builds the
 * command arguments and publishes an UpdatingRowEvent carrying them so subscribers can cancel. If
 * none cancels, it hands the arguments to the base Do. Unlike the sibling items, RegisterUndo is
 * not overridden here, so the base class decides it.
 */
using Velrevio.Common;
using Velrevio.Model.Events;
using Microsoft.Practices.Prism.Events;
using System;

namespace Velrevio.Model.Commands.BoardCommands
{
    public class UpdateRowCI : WorkspaceCommandItem<UpdateRowCommand, UpdateRowCommandArgs, UpdateRowUndoCommandArgs>
    {
        public UpdateRowCI(IVelrevioWorkspaceContext context, IEventAggregator eventAggregator)
            : base(context, eventAggregator)
        { }

        /// <summary>
        /// boardId is used only for the event args. The command itself identifies the row by rowId
        /// alone.
        /// </summary>
        public void Do(Guid boardId, Guid rowId, string name, DateTime? startDate, DateTime? endDate, int? limit, string syncId)
        {
            var cmd = workspaceContext.MemoryCommandDispatcher.ResolveCommand<UpdateRowCommand>();
            var args = cmd.BuildCommandArgs(workspaceContext.MemoryContext, workspaceContext.ClientContext.CurrentUser.Id, rowId, name, startDate, endDate, limit, syncId);
            var eventArgs = new UpdatingRowEventArgs
            {
                BoardId = boardId,
                CommandArgs = args,
            };
            eventAggregator.GetEvent<UpdatingRowEvent>().Publish(eventArgs);
            // A subscriber's cancel stops the update. A non-empty ErrorMessage is shown
            // unlocalized, and an empty one cancels silently.
            if (eventArgs.IsCanceled)
            {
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
