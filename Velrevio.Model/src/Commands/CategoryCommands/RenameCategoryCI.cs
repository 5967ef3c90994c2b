/*
 * Client-side command item for renaming a category. Before running the command, Do publishes a
 * RenamingCategoryEvent carrying the built args, so subscribers can cancel the rename and
 * optionally supply a message. The base Do runs only when nothing cancels. Failures of do, undo
 * and redo show localized notifications, and BoardAdmin permission is required.
 */
using Velrevio.Common;
using Velrevio.Model.Events;
using Microsoft.Practices.Prism.Events;
using System;

namespace Velrevio.Model.Commands.CategoryCommands
{
    public class RenameCategoryCI : WorkspaceCommandItem<RenameCategoryCommand, RenameCategoryCommandArgs, RenameCategoryCommandUndoArgs>
    {
        public RenameCategoryCI(IVelrevioWorkspaceContext context, IEventAggregator eventAggregator)
            : base(context, eventAggregator)
        {
        }

        public void Do(Guid categoryId, string newName)
        {
            var command = workspaceContext.MemoryCommandDispatcher.ResolveCommand<RenameCategoryCommand>();
            var args = command.BuildCommandArgs(workspaceContext.ClientContext.CurrentUser.Id, categoryId, newName);

            var commandArgs = new RenamingCategoryEventArgs { CommandArgs = args };
            eventAggregator.GetEvent<RenamingCategoryEvent>().Publish(commandArgs);
            // A cancel with a null or empty ErrorMessage returns silently, while one with a
            // message shows it as a failure notification. In either case the command is not run.
            if (commandArgs.IsCanceled)
            {
                if (!string.IsNullOrEmpty(commandArgs.ErrorMessage))
                    ShowFailureNotification(commandArgs.ErrorMessage);
                return;
            }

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

        protected override PermissionLevel RequiredPermission
        {
            get { return PermissionLevel.BoardAdmin; }
        }
    }
}
