/*
 * Renames a task as an undoable workspace command that subscribers of TaskRenamingEvent can
 * cancel. Do builds the arguments, keeps them with the board id in the field e, passes them to the
 * base class and then activates the task. DoIntegration publishes e and returns false when a
 * subscriber canceled it. Undo and Redo re-activate the task, and failures show a localized
 * notification.
 */
using Velrevio.Common;

using Velrevio.Model;
using Velrevio.Model.Commands;
using Velrevio.Model.Commands.TaskCommands;
using Velrevio.Model.Events;

using Microsoft.Practices.Prism.Events;
using System;

namespace Velrevio.BoardModule.Commands
{
    public class RenameTaskCI : WorkspaceCommandItem<RenameTaskCommand, RenameTaskCommandArgs, RenameTaskUndoCommandArgs>
    {
        /// <summary>
        /// Null until Do runs; DoIntegration reads it, so it relies on Do having set it first.
        /// </summary>
        private TaskRenamingEventArgs e = null;

        public RenameTaskCI(IVelrevioWorkspaceContext context, IEventAggregator eventAggregator)
            : base(context, eventAggregator)
        {
        }

        public void Do(Guid boardId, Guid taskId, string name, bool addLog, bool isUserInvoked)
        {
            RenameTaskCommand command = workspaceContext.MemoryCommandDispatcher.ResolveCommand<RenameTaskCommand>();
            // addLog and isUserInvoked go only into the command arguments.
            RenameTaskCommandArgs args = command.BuildCommandArgs(workspaceContext.MemoryContext, workspaceContext.ClientContext.CurrentUser.Id, taskId, boardId, name, addLog, isUserInvoked);

            e = new TaskRenamingEventArgs()
            {
                BoardId = boardId,
                CommandArgs = args
            };

            base.Do(args);

            eventAggregator.GetEvent<ActivateTaskEvent>().Publish(args.Id);
        }

        protected override bool DoIntegration()
        {
            // Unlike the removal command, this publishes whether or not the rename was user
            // invoked.
            eventAggregator.GetEvent<TaskRenamingEvent>().Publish(e);
            if (e.IsCanceled)
            {
                // A cancel without an ErrorMessage returns false with no notification.
                if (!string.IsNullOrEmpty(e.ErrorMessage))
                    ShowFailureNotification(e.ErrorMessage);
                return false;
            }
            else
                return true;
        }

        public override void Undo()
        {
            base.Undo();

            // After undo the task id comes from UndoArgs; after redo it comes from CommandArgs.
            eventAggregator.GetEvent<ActivateTaskEvent>().Publish(UndoArgs.Id);
        }

        public override void Redo()
        {
            base.Redo();

            eventAggregator.GetEvent<ActivateTaskEvent>().Publish(CommandArgs.Id);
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
