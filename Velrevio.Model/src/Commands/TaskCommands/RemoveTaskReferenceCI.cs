/*
 * Removes a task reference as an undoable workspace command. Do gets the remove command from the
 * in-memory dispatcher and has it build arguments for the current user, the reference Id and an
 * optional parent task Id, then hands them to the base class. Undo and Redo only call the base
 * versions. Each failure hook shows a notification with localized text for its stage. After a
 * successful undo, the task and each child recorded in the arguments' source info are refreshed.
 */
using System;
using System.Linq;
using System.ServiceModel;
using Microsoft.Practices.Prism.Events;
using Velrevio.Communications;
using Microsoft.Practices.Unity;
using Velrevio.Model.Data;
using Velrevio.Common;
using Velrevio.Model.Commands.TaskCommands.Move;
using Velrevio.Model.Commands.TaskCommands.CommandArgsModels;

namespace Velrevio.Model.Commands.TaskCommands
{
    public class RemoveTaskReferenceCI : WorkspaceCommandItem<RemoveTaskReferenceCommand, RemoveTaskReferenceCommandArgs, RemoveTaskReferenceUndoCommandArgs>
    {
        public RemoveTaskReferenceCI(IVelrevioWorkspaceContext context, IEventAggregator eventAggregator)
            : base(context, eventAggregator)
        {
        }

        public void Do(Guid taskReferenceId, Guid? parentTaskId)
        {
            RemoveTaskReferenceCommand cmd = workspaceContext.MemoryCommandDispatcher.ResolveCommand<RemoveTaskReferenceCommand>();
            RemoveTaskReferenceCommandArgs args = cmd.BuildCommandArgs(workspaceContext.MemoryContext, workspaceContext.ClientContext.CurrentUser.Id, taskReferenceId, parentTaskId);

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

        public override void OnUndoSuccess(CommandResult result)
        {
            // The refresh uses the source info stored in the Do arguments, so it reaches the task
            // and every child listed there.
            RefreshTaskId(CommandArgs.SourceInfo.Task.Id);
            CommandArgs.SourceInfo.Children.Do(c => RefreshTaskId(c.Id));
        }

    }
}
