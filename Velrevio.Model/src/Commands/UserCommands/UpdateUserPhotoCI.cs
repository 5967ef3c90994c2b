/*
 * Client-side entry point for replacing a user's photo. It resolves an UpdateUserPhotoCommand,
 * lets it build args from the in-memory context, the user id and the photo bytes, and runs them
 * through base Do. A failed do, undo or redo shows a localized notification. Unlike the add and
 * delete user items, it overrides neither RegisterUndo nor RequiredPermission.
 */
using System;
using System.Security.Cryptography;

using Velrevio.Model.Data;

using Microsoft.Practices.Prism.Events;

using Velrevio.Common;
using Velrevio.Common.Extensions;

namespace Velrevio.Model.Commands.UserCommands
{
    public class UpdateUserPhotoCI : WorkspaceCommandItem<UpdateUserPhotoCommand, UpdateUserPhotoCommandArgs, UpdateUserPhotoUndoCommandArgs>
    {
        public UpdateUserPhotoCI(IVelrevioWorkspaceContext context, IEventAggregator eventAggregator)
            : base(context, eventAggregator)
        {

        }

        public void Do(Guid userId, byte[] photoStream)
        {
            UpdateUserPhotoCommand command = this.workspaceContext.MemoryCommandDispatcher.ResolveCommand<UpdateUserPhotoCommand>();
            // Passes the in-memory context to BuildCommandArgs, while the add user item builds its
            // args from plain values alone.
            UpdateUserPhotoCommandArgs args = command.BuildCommandArgs(this.workspaceContext.MemoryContext, userId, photoStream);

            base.Do(args);
        }

        public override void OnDoFailure(CommandResult result)
        {
            this.ShowFailureNotification(CommandFailureLocalizeHelper.LocalizeDoFailure(this));
        }

        public override void OnUndoFailure(CommandResult result)
        {
            this.ShowFailureNotification(CommandFailureLocalizeHelper.LocalizeUndoFailure(this));
        }

        protected override void OnRedoFailure(CommandResult result)
        {
            this.ShowFailureNotification(CommandFailureLocalizeHelper.LocalizeRedoFailure(this));
        }
    }
}
