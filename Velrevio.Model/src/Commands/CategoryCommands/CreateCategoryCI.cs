/*
 * Creates a category in a workspace on behalf of the current user. It resolves
 * CreateCategoryCommand from the workspace context's memory dispatcher and builds its args, which
 * fixes the new category's id and user id. It then publishes a CreatingCategoryEvent carrying
 * those same args, so subscribers can cancel the creation or supply a SyncId before the args are
 * passed to the inherited Do overload. Do, undo and redo failures are reported as localized
 * failure notifications, and ManageCategories is the permission this item requires.
 */
using System;
using Velrevio.Common;
using Velrevio.Model.Data;
using Velrevio.Model.Events;
using Microsoft.Practices.Prism.Events;


namespace Velrevio.Model.Commands.CategoryCommands
{
    public class CreateCategoryCI : WorkspaceCommandItem<CreateCategoryCommand, CreateCategoryCommandArgs, CreateCategoryUndoCommandArgs>
    {
        #region Contructors
        public CreateCategoryCI(IVelrevioWorkspaceContext context, IEventAggregator eventAggregator)
            : base(context, eventAggregator)
        {
        }
        #endregion
        public void Do(Guid workspaceId, string name, string syncId, Guid? parentCategoryId, string color)
        {
            var command = workspaceContext.MemoryCommandDispatcher.ResolveCommand<CreateCategoryCommand>();
            var commandArgs = command.BuildCommandArgs(workspaceContext.MemoryContext, workspaceContext.ClientContext.CurrentUser.Id, workspaceId, name, syncId, parentCategoryId, color);

            // Subscribers get the very args object that will be executed, and they see it before
            // anything runs, so they can veto it.
            var evt = new CreatingCategoryEventArgs() { CommandArgs = commandArgs };
            eventAggregator.GetEvent<CreatingCategoryEvent>().Publish(evt);

            // A canceled creation shows a notification only when a subscriber set an error
            // message; otherwise it ends silently.
            if (evt.IsCanceled)
            {
                if (!string.IsNullOrEmpty(evt.ErrorMessage))
                    ShowFailureNotification(evt.ErrorMessage);
            }
            else
            {
                // A SyncId from a subscriber replaces the caller's, but a null or empty one does
                // not. For example, caller "a" with event "" keeps "a", and caller "a" with event
                // "b" becomes "b".
                if (!String.IsNullOrEmpty(evt.SyncId))
                    commandArgs.SyncId = evt.SyncId;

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
