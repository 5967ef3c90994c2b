/*
 * Updates a category's name, SyncId and color for the current user. It resolves
 * UpdateCategoryCommand, builds its args, and passes them to the inherited Do overload. Do, undo
 * and redo failures are shown as localized notifications, and ManageCategories is the required
 * permission.
 */
using System;
using Velrevio.Common;
using Velrevio.Model.Events;
using Microsoft.Practices.Prism.Events;

namespace Velrevio.Model.Commands.CategoryCommands
{
    public class UpdateCategoryCI : WorkspaceCommandItem<UpdateCategoryCommand, UpdateCategoryArgs, UpdateCategoryUndoArgs>
    {
        #region Contructors
        public UpdateCategoryCI(IVelrevioWorkspaceContext context, IEventAggregator eventAggregator)
            : base(context, eventAggregator)
        {
        }
        #endregion
        /// <summary>
        /// No event is published first, so unlike the create, delete and move items, subscribers
        /// cannot cancel or change this update. All three values are replaced, so a caller must
        /// pass the current value of any field it means to keep.
        /// </summary>
        public void Do(Guid categoryId, string newName, string newSyncId, string color)
        {
            var command = workspaceContext.MemoryCommandDispatcher.ResolveCommand<UpdateCategoryCommand>();
            var commandArgs = command.BuildCommandArgs(workspaceContext.ClientContext.CurrentUser.Id, categoryId, newName, newSyncId, color);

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
