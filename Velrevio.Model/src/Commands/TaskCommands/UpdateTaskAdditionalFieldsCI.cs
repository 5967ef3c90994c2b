/*
 * Runs the task additional-fields update from the UI and lets subscribers veto it. Do builds the
 * arguments from the in-memory context and the current user. It then stores the skip flag and an
 * event payload holding the board id and those arguments, and calls base.Do. DoIntegration reads
 * both stored fields, which Do sets before calling base.Do.
 */
using System;
using System.Collections.Generic;
using Velrevio.Model.Data;
using Velrevio.Model.Commands.TaskCommands.CommandArgsModels;
using Microsoft.Practices.Prism.Events;
using Velrevio.Model.Events;

namespace Velrevio.Model.Commands.TaskCommands
{
    public class UpdateTaskAdditionalFieldsCI : WorkspaceCommandItem<UpdateTaskAdditionalFieldsCommand, UpdateTaskAdditionalFieldsCommandArgs, UpdateTaskAdditionalFieldsUndoCommandArgs>
    {
        private bool ShouldSkipIntegration;
        /// <summary>
        /// The payload is kept in a field so that DoIntegration can read the cancel flag and
        /// message that subscribers set on this same object after it is published.
        /// </summary>
        private AdditionalFieldsUpdatingEventArgs e = null;
        public UpdateTaskAdditionalFieldsCI(IVelrevioWorkspaceContext context, IEventAggregator eventAggregator) : base(context, eventAggregator)
        {

        }

        public void Do(Guid boardId, Guid taskId, List<TaskField> fields, bool deleteOldFields, bool shouldSkipIntegration)
        {
            var command = workspaceContext.MemoryCommandDispatcher.ResolveCommand<UpdateTaskAdditionalFieldsCommand>();
            var args = command.BuildCommandArgs(workspaceContext.MemoryContext, workspaceContext.ClientContext.CurrentUser.Id, taskId, fields, deleteOldFields);
            ShouldSkipIntegration = shouldSkipIntegration;
            e = new AdditionalFieldsUpdatingEventArgs
            {
                BoardId = boardId,
                CommandArgs = args
            };

            base.Do(args);
        }

        /// <summary>
        /// When integration is not skipped, a subscriber that sets IsCanceled makes this return
        /// false. A non-empty ErrorMessage is shown before returning, and an empty message means
        /// the command stops without a notice.
        /// </summary>
        protected override bool DoIntegration()
        {
            if (ShouldSkipIntegration)
                return true;
            else
            {
                // The integration is responsible of defining whether the update
                // should proceed or not.
                eventAggregator.GetEvent<AdditionalFieldsUpdatingEvent>().Publish(e);
                if (e.IsCanceled)
                {
                    if (!string.IsNullOrEmpty(e.ErrorMessage))
                        ShowFailureNotification(e.ErrorMessage);

                    return false;
                }
                else
                    return true;
            }
        }

        /// <summary>
        /// Do, undo and redo failures each show their own localized message, and the CommandResult
        /// is not used.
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
