/*
 * Changes a workspace's name and its ForcePermissions flag, with undo support. UpdateWorkspaceCI
 * stamps the args with the current user's id, requires Admin level, and runs them through base Do;
 * failures show localized notifications. BuildUndoCommandArgs copies the stored name and flag
 * before Execute overwrites them, and ExecuteUndo writes that copy back. Redo reapplies the
 * original args unchanged.
 */
using System;
using System.Linq.Expressions;
using System.Linq;

using Velrevio.Model;
using Velrevio.Model.Data;
using Velrevio.Model.Utils;

using Velrevio.Common;

using Velrevio.Model.Commands.WorkspaceCommands;

using Microsoft.Practices.Prism.Events;
using System.Runtime.Serialization;
using Velrevio.Common.Extensions;

namespace Velrevio.Model.Commands.WorkspaceCommands
{
    public class UpdateWorkspaceCI : WorkspaceCommandItem<UpdateWorkspaceCommand, UpdateWorkspaceCommandArgs, UpdateWorkspaceUndoCommandArgs>
    {
        public UpdateWorkspaceCI(IVelrevioWorkspaceContext context, IEventAggregator eventAggregator)
            : base(context, eventAggregator)
        {

        }

        /// <summary>
        /// Both values are always applied. To rename only, pass the workspace's current
        /// ForcePermissions value, otherwise the flag changes too.
        /// </summary>
        public void Do(Guid workspaceId, bool forcePermissions, string workspaceName)
        {
            UpdateWorkspaceCommand command = this.workspaceContext.MemoryCommandDispatcher.ResolveCommand<UpdateWorkspaceCommand>();
            UpdateWorkspaceCommandArgs args = command.BuildCommandArgs(this.workspaceContext.MemoryContext, this.workspaceContext.ClientContext.CurrentUser.Id, workspaceId, forcePermissions, workspaceName);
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

        /// <summary>
        /// Requires Admin, while adding and deleting users require SystemAdmin.
        /// </summary>
        protected override PermissionLevel RequiredPermission
        {
            get { return PermissionLevel.Admin; }
        }
    }

    #region Commands

    [DataContract]
    public class UpdateWorkspaceCommandArgs : VelrevioCommandArgs
    {
        [DataMember]
        public Guid WorkspaceId { get; set; }

        [DataMember]
        public bool ForcePermissions { get; set; }

        [DataMember]
        public string WorkspaceName { get; set; }
    }

    /// <summary>
    /// Same shape as the command args, but the name and flag hold the workspace's values from
    /// before the change.
    /// </summary>
    [DataContract]
    public class UpdateWorkspaceUndoCommandArgs : VelrevioCommandUndoArgs
    {
        [DataMember]
        public Guid WorkspaceId { get; set; }

        [DataMember]
        public bool ForcePermissions { get; set; }

        [DataMember]
        public string WorkspaceName { get; set; }
    }

    public class UpdateWorkspaceCommand : VelrevioCommand<UpdateWorkspaceCommandArgs, UpdateWorkspaceUndoCommandArgs>
    {
        public UpdateWorkspaceCommandArgs BuildCommandArgs(IObjectContext context, Guid userId, Guid workspaceId, bool forcePermissions, string workspaceName)
        {
            return new UpdateWorkspaceCommandArgs() { UserId = userId, WorkspaceId = workspaceId, ForcePermissions = forcePermissions, WorkspaceName = workspaceName };
        }

        public override UpdateWorkspaceUndoCommandArgs BuildUndoCommandArgs(IObjectContext context, UpdateWorkspaceCommandArgs args)
        {
            // Reads the stored state before Execute runs. Example: renaming "Alpha" to "Beta" with
            // the flag true becoming false yields undo args holding "Alpha" and true. Single
            // throws unless exactly one workspace has the id.
            Workspace workspace = context.GetRepository<Workspace>().Single(w => w.Id.Equals(args.WorkspaceId));

            // UserId is copied from the forward args, so undo carries the same acting user as the
            // change.
            return new UpdateWorkspaceUndoCommandArgs() { UserId = args.UserId, WorkspaceId = args.WorkspaceId, ForcePermissions = workspace.ForcePermissions, WorkspaceName = workspace.Name };
        }

        public override UpdateWorkspaceCommandArgs BuildRedoCommandArgs(IObjectContext context, UpdateWorkspaceCommandArgs oldArgs, UpdateWorkspaceUndoCommandArgs undoArgs)
        {
            return oldArgs;
        }

        public UpdateWorkspaceCommand()
            : base()
        {
        }

        /// <summary>
        /// Single throws if the workspace is missing, before either field is written.
        /// </summary>
        public override void Execute(IObjectContext context, UpdateWorkspaceCommandArgs args)
        {
            Workspace workspace = context.GetRepository<Workspace>().Single(w => w.Id.Equals(args.WorkspaceId));

            workspace.ForcePermissions = args.ForcePermissions;

            workspace.Name = args.WorkspaceName;
        }

        /// <summary>
        /// Restores both fields from the snapshot, replacing any values set since by other code.
        /// </summary>
        public override void ExecuteUndo(IObjectContext context, UpdateWorkspaceUndoCommandArgs undoArgs)
        {
            Workspace workspace = context.GetRepository<Workspace>().Single(w => w.Id.Equals(undoArgs.WorkspaceId));
            workspace.ForcePermissions = undoArgs.ForcePermissions;
            workspace.Name = undoArgs.WorkspaceName;
        }
    }
    #endregion
}
