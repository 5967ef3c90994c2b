/*
 * Moves a category under a new parent, or to the top level when the new parent id is null, on
 * behalf of the current user. It resolves MoveCategoryCommand, builds its args, and publishes a
 * MovingCategoryEvent so subscribers can cancel the move. Args that are not canceled go to the
 * inherited Do overload. Do, undo and redo failures are shown as localized notifications, and
 * ManageCategories is the required permission.
 */
using System;
using Velrevio.Common;
using Velrevio.Model.Events;
using Microsoft.Practices.Prism.Events;

namespace Velrevio.Model.Commands.CategoryCommands
{
    public class MoveCategoryCI : WorkspaceCommandItem<MoveCategoryCommand, MoveCategoryCommandArgs, MoveCategoryUndoCommandArgs>
    {
        #region Contructors
        public MoveCategoryCI(IVelrevioWorkspaceContext context, IEventAggregator eventAggregator)
            : base(context, eventAggregator)
        {
        }
        #endregion
        public void Do(Guid categoryId, Guid? newParentCategoryId)
        {
            var command = workspaceContext.MemoryCommandDispatcher.ResolveCommand<MoveCategoryCommand>();
            var commandArgs = command.BuildCommandArgs(workspaceContext.ClientContext.CurrentUser.Id, categoryId, newParentCategoryId);

            var evt = new MovingCategoryEventArgs() { CommandArgs = commandArgs };
            eventAggregator.GetEvent<MovingCategoryEvent>().Publish(evt);

            // Unlike the create and delete items, nothing from the event is copied back into the
            // args, so subscribers can only cancel the move or report an error.
            if (evt.IsCanceled)
            {
                if (!string.IsNullOrEmpty(evt.ErrorMessage))
                    ShowFailureNotification(evt.ErrorMessage);
            }
            else
                Do(commandArgs);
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
