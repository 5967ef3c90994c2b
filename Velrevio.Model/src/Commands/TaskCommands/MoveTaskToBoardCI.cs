/*
 * Moves a task to another board as an undoable workspace command. Do gets the move command from
 * the in-memory dispatcher and has it build arguments from the in-memory context and the current
 * user's Id, then passes them to the base class to run. Each of the three failure hooks shows a
 * notification, with text from the localize helper for the do, undo or redo stage.
 */
using System;
using System.ServiceModel;
using Microsoft.Practices.Prism.Events;
using Velrevio.Communications;
using Microsoft.Practices.Unity;
using Velrevio.Model.Data;
using Velrevio.Common;

namespace Velrevio.Model.Commands.TaskCommands
{
    public class MoveTaskToBoardCI : WorkspaceCommandItem<MoveTaskToBoardCommand, MoveTaskToBoardCommandArgs, MoveTaskToBoardUndoCommandArgs>
    {
        public MoveTaskToBoardCI(IVelrevioWorkspaceContext context, IEventAggregator eventAggregator)
            : base(context, eventAggregator)
        {
        }

        public void Do(Guid boardId, Guid taskId, bool isUserInvoked)
        {
            MoveTaskToBoardCommand cmd = workspaceContext.MemoryCommandDispatcher.ResolveCommand<MoveTaskToBoardCommand>();
            // The arguments are built here, before base.Do, so they hold the section row, the
            // column and each descendant's placement as the in-memory state stands at the time of
            // the call.
            MoveTaskToBoardCommandArgs args = cmd.BuildCommandArgs(workspaceContext.MemoryContext, boardId, taskId, workspaceContext.ClientContext.CurrentUser.Id, isUserInvoked);

            base.Do(args);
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
