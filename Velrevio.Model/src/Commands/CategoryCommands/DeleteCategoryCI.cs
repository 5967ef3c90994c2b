/*
 * Deletes a category for the current user. It resolves DeleteCategoryCommand, builds its args, and
 * publishes a DeletingCategoryEvent whose subscribers may cancel the deletion or ask for tasks to
 * be moved to the parent category. Args that are not canceled go to the inherited Do overload. Do,
 * undo and redo failures are shown as localized notifications, and ManageCategories is the
 * required permission.
 */
using System;
using Velrevio.Common;
using Velrevio.Model.Commands.TaskCommands;
using Velrevio.Model.Events;
using Microsoft.Practices.Prism.Events;

namespace Velrevio.Model.Commands.CategoryCommands
{
    public class DeleteCategoryCI : WorkspaceCommandItem<DeleteCategoryCommand, DeleteCategoryCommandArgs, DeleteCategoryCommandUndoArgs>
    {
        #region Contructors
        public DeleteCategoryCI(IVelrevioWorkspaceContext context, IEventAggregator eventAggregator)
            : base(context, eventAggregator)
        {
        }
        #endregion
        public void Do(Guid categoryId, bool reassignTasksToParent)
        {
            var command = workspaceContext.MemoryCommandDispatcher.ResolveCommand<DeleteCategoryCommand>();
            var commandArgs = command.BuildCommandArgs(workspaceContext.ClientContext.CurrentUser.Id, categoryId, reassignTasksToParent);

            var evt = new DeletingCategoryEventArgs() { CommandArgs = commandArgs };
            eventAggregator.GetEvent<DeletingCategoryEvent>().Publish(evt);

            // A cancellation without an error message ends the call with no notification.
            if (evt.IsCanceled)
            {
                if (!string.IsNullOrEmpty(evt.ErrorMessage))
                    ShowFailureNotification(evt.ErrorMessage);
            }
            else
            {
                // The two flags are OR-ed, so a subscriber can turn reassignment on but never off.
                // Caller false with event true gives true, and caller true with event false stays
                // true.
                commandArgs.ReassignTasksToParent = commandArgs.ReassignTasksToParent || evt.ReassignTasksToParent;
                Do(commandArgs);
            }
        }
        #region Nofication overriding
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
        #endregion
        #region Command security

        protected override PermissionLevel RequiredPermission { get { return PermissionLevel.ManageCategories; } }
        #endregion


    }
}
