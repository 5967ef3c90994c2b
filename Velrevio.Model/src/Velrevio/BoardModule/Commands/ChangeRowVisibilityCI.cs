/*
 * Wraps the row visibility command: Do builds its arguments from the in-memory context, the row id
 * and the hidden flag, dispatches them through the base class, then publishes a row activation
 * event. Do, undo and redo failures each show the matching localized message. No permission
 * override is declared, so the base class's RequiredPermission applies.
 */
using Velrevio.Common;
using Velrevio.Common.Notifications;
using Velrevio.Model;
using Velrevio.Model.Commands;
using Velrevio.Model.Commands.BoardCommands;
using Velrevio.BoardModule.Events;
using Velrevio.Model.Events;
using Microsoft.Practices.Prism.Events;
using System;

namespace Velrevio.BoardModule.Commands
{
    public class ChangeRowVisibilityCI : WorkspaceCommandItem<ChangeRowVisibilityCommand, ChangeRowVisibilityCommandArgs, ChangeRowVisibilityUndoCommandArgs>
    {
        public ChangeRowVisibilityCI(IVelrevioWorkspaceContext context, IEventAggregator eventAggregator)
            : base(context, eventAggregator)
        { }

        public void Do(Guid rowId, bool isHidden)
        {
            var command = workspaceContext.MemoryCommandDispatcher.ResolveCommand<ChangeRowVisibilityCommand>();
            // Only the row id and the flag are passed; no user id is supplied, unlike the move
            // commands.
            var args = command.BuildCommandArgs(workspaceContext.MemoryContext, rowId, isHidden);
            base.Do(args);

            // Published after base.Do returns, whatever its outcome.
            eventAggregator.GetEvent<ActivateRowEvent>().Publish(args.RowId);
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
    }
}
