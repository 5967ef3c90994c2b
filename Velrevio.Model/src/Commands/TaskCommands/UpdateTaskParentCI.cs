/*
 * Workspace command item for reparenting a task. Do resolves the reparent command from the
 * in-memory dispatcher, builds its arguments for the current user against the in-memory context,
 * and hands them to the base Do. Undo and redo defer to the base class. Each failure shows a
 * localized notification.
 */
using Velrevio.Model.Data;
using Microsoft.Practices.Prism.Events;
using System;

namespace Velrevio.Model.Commands.TaskCommands
{
    public class UpdateTaskParentCI : WorkspaceCommandItem<UpdateTaskParentCommand, UpdateTaskParentCommandArgs, UpdateTaskParentUndoCommandArgs>
    {

        public UpdateTaskParentCI(IVelrevioWorkspaceContext context, IEventAggregator eventAggregator) : base(context, eventAggregator)
        {
            
        }



        public void Do(Guid taskId, Guid parentTaskId)
        {
            var command = workspaceContext.MemoryCommandDispatcher.ResolveCommand<UpdateTaskParentCommand>();
            var args = command.BuildCommandArgs(workspaceContext.MemoryContext, workspaceContext.ClientContext.CurrentUser.Id, taskId, parentTaskId);
            base.Do(args);
        }


        public override void Undo()
        {
            base.Undo();
        }

        public override void Redo()
        {
            base.Redo();
        }

        /// <summary>
        /// The three failure handlers differ only in the localizer they call, and none of them
        /// reads the CommandResult.
        /// </summary>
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
