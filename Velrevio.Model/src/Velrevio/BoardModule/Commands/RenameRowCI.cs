/*
 * Renames a board row as an undoable workspace command that needs ModifyRow permission. Do, Undo
 * and Redo each call the base class first and then publish ActivateRowEvent with the row id from
 * the matching arguments. Each failure path shows a localized failure notification.
 */
using Velrevio.Common;

using Velrevio.Model;
using Velrevio.Model.Commands;
using Velrevio.Model.Commands.BoardCommands;
using Velrevio.Model.Events;

using Microsoft.Practices.Prism.Events;
using System;

namespace Velrevio.BoardModule.Commands
{
    public class RenameRowCI : WorkspaceCommandItem<RenameRowCommand, RenameRowCommandArgs, RenameRowUndoCommandArgs>
    {
        public RenameRowCI(IVelrevioWorkspaceContext context, IEventAggregator eventAggregator)
            : base(context, eventAggregator)
        {
        }

        public void Do(Guid rowId, string name)
        {
            RenameRowCommand command = workspaceContext.MemoryCommandDispatcher.ResolveCommand<RenameRowCommand>();
            RenameRowCommandArgs args = command.BuildCommandArgs(workspaceContext.MemoryContext, workspaceContext.ClientContext.CurrentUser.Id, rowId, name);

            base.Do(args);

            // Published after base.Do returns, using the id from the built args rather than the
            // rowId parameter.
            eventAggregator.GetEvent<ActivateRowEvent>().Publish(args.Id);
        }

        public override void Undo()
        {
            base.Undo();

            // After undo the id comes from UndoArgs; after redo it comes from CommandArgs.
            eventAggregator.GetEvent<ActivateRowEvent>().Publish(UndoArgs.Id);
        }

        public override void Redo()
        {
            base.Redo();

            eventAggregator.GetEvent<ActivateRowEvent>().Publish(CommandArgs.Id);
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
        /// Every rename through this command requires ModifyRow.
        /// </summary>
        protected override PermissionLevel RequiredPermission
        {
            get
            {
                return PermissionLevel.ModifyRow;
            }
        }
    }
}
