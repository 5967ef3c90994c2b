/*
 * Wraps AddTaskReferenceCommand for the workspace. Do builds the args through the resolved command
 * with the current user's id and passes them to the base command item, and each failure hook shows
 * a localized message.
 */
using Velrevio.Common.Events;
using Velrevio.Common.Utils;
using Microsoft.Practices.Prism.Events;
using System;

namespace Velrevio.Model.Commands.TaskCommands
{
    public class AddTaskReferenceCI : WorkspaceCommandItem<AddTaskReferenceCommand, AddTaskReferenceCommandArgs, AddTaskReferenceUndoCommandArgs>
    {
        public AddTaskReferenceCI(IVelrevioWorkspaceContext context, IEventAggregator eventAggregator)
            : base(context, eventAggregator)
        {
        }

        /// <summary>
        /// The memory context and current user come from the workspace context; column, section
        /// row, parent task and insertIndex are passed through unchanged to BuildCommandArgs.
        /// </summary>
        public void Do(Guid workspaceId, Guid columnId, Guid sectionRowId, Guid taskId, Guid? parentTaskId, int insertIndex, bool isUserInvoked)
        {
            var command = workspaceContext.MemoryCommandDispatcher.ResolveCommand<AddTaskReferenceCommand>();
            var args = command.BuildCommandArgs(workspaceContext.MemoryContext, 
                workspaceContext.ClientContext.CurrentUser.Id, workspaceId, columnId, 
                sectionRowId, taskId, parentTaskId, insertIndex, isUserInvoked);

            base.Do(args);
        }

        /// <summary>
        /// Unlike AddTaskCI, these failure messages carry no task identifier.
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
