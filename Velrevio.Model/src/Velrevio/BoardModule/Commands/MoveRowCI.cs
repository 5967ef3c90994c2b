/*
 * Moves a board row to a target index and wraps each replay of that move in a simulated drag and
 * drop. Local undo and redo, and the do and undo replays that arrive as notifications, publish
 * SimulateRowDragEvent before the base call and SimulateRowDropEvent after it. Row views therefore
 * see the model change between the two events. Only Do, Undo and Redo then publish a row
 * activation, failures show localized messages, and ModifyBoards is required.
 */
using Velrevio.Common;
using Velrevio.Common.Notifications;
using Velrevio.Model;
using Velrevio.Model.Commands;
using Velrevio.Model.Commands.BoardCommands;
using Velrevio.Model.Events;
using System;

namespace Velrevio.BoardModule.Commands
{
    public class MoveRowCI : WorkspaceCommandItem<MoveRowCommand, MoveRowCommandArgs, MoveRowUndoCommandArgs>
    {
        public MoveRowCI(IVelrevioWorkspaceContext context, Microsoft.Practices.Prism.Events.IEventAggregator eventAggregator)
            : base(context, eventAggregator)
        { }

        public void Do(Guid boardId, Guid rowId, int targetIndex)
        {
            var command = workspaceContext.MemoryCommandDispatcher.ResolveCommand<MoveRowCommand>();
            var args = command.BuildCommandArgs(workspaceContext.MemoryContext, workspaceContext.ClientContext.CurrentUser.Id, boardId, rowId, targetIndex);
            base.Do(args);

            // Activation follows base.Do regardless of its result.
            eventAggregator.GetEvent<ActivateRowEvent>().Publish(args.Id);
        }

        /// <summary>
        /// Undo keys every event to the id in UndoArgs and Redo to the one in CommandArgs, so both
        /// rely on an earlier Do having set those args. The order is drag, base call, drop, then
        /// activation.
        /// </summary>
        public override void Undo()
        {
            eventAggregator.GetEvent<SimulateRowDragEvent>().Publish(UndoArgs.Id);
            base.Undo();
            eventAggregator.GetEvent<SimulateRowDropEvent>().Publish(UndoArgs.Id);
            eventAggregator.GetEvent<ActivateRowEvent>().Publish(UndoArgs.Id);
        }
        public override void Redo()
        {
            eventAggregator.GetEvent<SimulateRowDragEvent>().Publish(CommandArgs.Id);
            base.Redo();
            eventAggregator.GetEvent<SimulateRowDropEvent>().Publish(CommandArgs.Id);
            eventAggregator.GetEvent<ActivateRowEvent>().Publish(CommandArgs.Id);
        }

        /// <summary>
        /// Replays a move that arrives as a notification; unlike Redo it publishes no activation.
        /// </summary>
        protected override void NotificationDo(MoveRowCommandArgs args)
        {
            eventAggregator.GetEvent<SimulateRowDragEvent>().Publish(args.Id);
            base.NotificationDo(args);
            eventAggregator.GetEvent<SimulateRowDropEvent>().Publish(args.Id);
        }

        /// <summary>
        /// Same drag and drop pairing as NotificationDo, keyed to the undo args' id.
        /// </summary>
        protected override void NotificationUndo(MoveRowUndoCommandArgs args)
        {
            eventAggregator.GetEvent<SimulateRowDragEvent>().Publish(args.Id);
            base.NotificationUndo(args);
            eventAggregator.GetEvent<SimulateRowDropEvent>().Publish(args.Id);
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
            get { return PermissionLevel.ModifyBoards; }
        }
    }
}
