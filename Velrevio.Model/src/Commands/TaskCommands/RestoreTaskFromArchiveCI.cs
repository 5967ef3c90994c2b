/*
 * Turns archived task details into a live task on a board through the archive-restore command,
 * then asks for the restored task to be activated. Do resolves the command from the memory
 * dispatcher, builds its arguments from the in-memory context, the workspace and the current user,
 * and runs them through base.Do before publishing ActivateTaskEvent with the task id.
 * DoIntegration always returns true, so no integration step can stop the command. A successful do
 * refreshes the ids of the top task and of each child task before the base success handling runs.
 */
using System;
using Velrevio.Model.Commands;
using Velrevio.Model.DTOs;
using Microsoft.Practices.Prism.Events;
using Velrevio.Model.Events;

namespace Velrevio.Model.Commands.TaskCommands
{
    public class RestoreTaskFromArchiveCI : WorkspaceCommandItem<RestoreTaskFromArchiveCommand, RestoreTaskFromArchiveArgs, RestoreTaskFromArchiveUndoArgs>
    {
        public RestoreTaskFromArchiveCI(IVelrevioWorkspaceContext context, IEventAggregator eventAggregator) : base(context, eventAggregator)
        {

        }

        public void Do(ArchivedTaskDetailsDto archivedDto, Guid boardId, bool isUserInvoked = false)
        {
            RestoreTaskFromArchiveCommand command = workspaceContext.MemoryCommandDispatcher.ResolveCommand<RestoreTaskFromArchiveCommand>();
            RestoreTaskFromArchiveArgs commandArgs = command.BuildCommandArgs(workspaceContext.MemoryContext, workspaceContext.Workspace.Id, workspaceContext.ClientContext.CurrentUser.Id, archivedDto, boardId, isUserInvoked);
            base.Do(commandArgs);
            eventAggregator.GetEvent<ActivateTaskEvent>().Publish(archivedDto.ArchivedTask.Id);
        }

        protected override bool DoIntegration()
        {
            return true;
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

        public override void OnDoSuccess(CommandResult result)
        {
            // The top task and each archived child are refreshed separately, because Execute
            // records an item id for each of them.
            RefreshTaskId(CommandArgs.ArchivedTaskDto.ArchivedTask.Id);
            foreach (var item in CommandArgs.ArchivedTaskDto.ArchivedTasks)
            {
                RefreshTaskId(item.Id);
            }
            base.OnDoSuccess(result);
        }
        
    }
}
