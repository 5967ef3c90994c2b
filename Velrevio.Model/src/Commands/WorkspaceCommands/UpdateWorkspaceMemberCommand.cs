/*
 * Updates one workspace member's settings, with undo support. These are the permission level, team
 * visibility, email, notification flags, effort factor and three capability flags.
 * UpdateWorkspaceMemberCI passes the current user's id and all values to BuildCommandArgs and runs
 * the args through base Do under Admin level, showing localized notifications on failure.
 * BuildUndoCommandArgs copies all nine stored values, Execute overwrites each with the args, and
 * ExecuteUndo copies them back. Redo reapplies the original args. Every setting is written on each
 * run, so callers must pass current values for settings they do not mean to change.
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
    public class UpdateWorkspaceMemberCI : WorkspaceCommandItem<UpdateWorkspaceMemberCommand, UpdateWorkspaceMemberCommandArgs, UpdateWorkspaceMemberUndoCommandArgs>
    {
        public UpdateWorkspaceMemberCI(IVelrevioWorkspaceContext context, IEventAggregator eventAggregator)
            : base(context, eventAggregator)
        {

        }

        /// <summary>
        /// The efforFactor parameter is passed on as the EffortFactor value. The permission level
        /// and notification flags are raw ints, stored as given.
        /// </summary>
        public void Do(Guid workspaceMemberId, int permissionLevel, bool isVisibleInTeam, string email, int notificationFlags, double efforFactor,
            bool canChangeScope, bool canSynchronise, bool canDeleteTasks)
        {
            // The member is identified by workspaceMemberId. The current user's id goes into
            // UserId as the acting user, not as the member being edited.
            UpdateWorkspaceMemberCommand command = this.workspaceContext.MemoryCommandDispatcher.ResolveCommand<UpdateWorkspaceMemberCommand>();
            UpdateWorkspaceMemberCommandArgs args = command.BuildCommandArgs(this.workspaceContext.MemoryContext, 
                this.workspaceContext.ClientContext.CurrentUser.Id, workspaceMemberId, permissionLevel, isVisibleInTeam, email,
                notificationFlags, efforFactor,  canChangeScope, canSynchronise, canDeleteTasks);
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
        /// Requires Admin, the same level as the workspace update item, which is lower than the
        /// SystemAdmin level used for adding and deleting users.
        /// </summary>
        protected override PermissionLevel RequiredPermission
        {
            get { return PermissionLevel.Admin; }
        }
    }

    #region Commands

    [DataContract]
    public class UpdateWorkspaceMemberCommandArgs : VelrevioCommandArgs
    {
        [DataMember]
        public Guid WorkspaceMemberId { get; set; }

        /// <summary>
        /// Held as an int, not as the PermissionLevel enum used by RequiredPermission. This command
        /// copies it as given and checks it against no defined level.
        /// </summary>
        [DataMember]
        public int PermissionLevel { get; set; }

        [DataMember]
        public bool IsVisibleInTeam { get; set; }

        [DataMember]
        public string Email { get; set; }

        /// <summary>
        /// Stored in the member's Notifications property. Execute and ExecuteUndo copy the whole
        /// int, so every flag is replaced at once.
        /// </summary>
        [DataMember]
        public int NotificationFlags { get; set; }

        /// <summary>
        /// A double, copied unchanged. No range is enforced here, so zero or negative values pass
        /// through.
        /// </summary>
        [DataMember]
        public double EffortFactor { get; set; }

        [DataMember]
        public bool CanChangeScope { get; set; }

        [DataMember]
        public bool CanSynchronise { get; set; }

        [DataMember]
        public bool CanDeleteTasks { get; set; }
    }

    /// <summary>
    /// Same nine settings as the command args, but holding the member's values from before the
    /// update. Together with WorkspaceMemberId they are all ExecuteUndo needs.
    /// </summary>
    [DataContract]
    public class UpdateWorkspaceMemberUndoCommandArgs : VelrevioCommandUndoArgs
    {
        [DataMember]
        public Guid WorkspaceMemberId { get; set; }

        [DataMember]
        public int PermissionLevel { get; set; }

        [DataMember]
        public bool IsVisibleInTeam { get; set; }

        [DataMember]
        public string Email { get; set; }

        [DataMember]
        public int NotificationFlags { get; set; }

        [DataMember]
        public double EffortFactor { get; set; }

        [DataMember]
        public bool CanChangeScope { get; set; }

        [DataMember]
        public bool CanSynchronise { get; set; }

        [DataMember]
        public bool CanDeleteTasks { get; set; }
    }

    public class UpdateWorkspaceMemberCommand : VelrevioCommand<UpdateWorkspaceMemberCommandArgs, UpdateWorkspaceMemberUndoCommandArgs>
    {
        /// <summary>
        /// Copies each argument into the matching property. It reads no stored state, so the values
        /// are fixed when the item calls it.
        /// </summary>
        public UpdateWorkspaceMemberCommandArgs BuildCommandArgs(IObjectContext context, Guid userId, Guid workspaceMemberId, int permissionLevel, bool isVisibleInTeam, string email, 
            int notificationFlags, double effortFactor, bool canChangeScope, bool canSynchronise, bool canDeleteTasks)
        {
            return new UpdateWorkspaceMemberCommandArgs()
                {
                    UserId = userId, WorkspaceMemberId = workspaceMemberId, PermissionLevel = permissionLevel,
                    IsVisibleInTeam = isVisibleInTeam, Email = email, NotificationFlags = notificationFlags, EffortFactor = effortFactor,
                    CanChangeScope = canChangeScope, CanSynchronise = canSynchronise, CanDeleteTasks = canDeleteTasks
                };
        }

        public override UpdateWorkspaceMemberUndoCommandArgs BuildUndoCommandArgs(IObjectContext context, UpdateWorkspaceMemberCommandArgs args)
        {
            // Must run before Execute so that it captures the old values. Example: EffortFactor
            // 1.0 changed to 0.5 gives undo args holding 1.0, Execute writes 0.5, and undo writes
            // 1.0 back. Single throws unless exactly one member has the id.
            WorkspaceMember workspaceMember = context.GetRepository<WorkspaceMember>().Single(wm => wm.Id.Equals(args.WorkspaceMemberId));

            // NotificationFlags is read from the member's Notifications property, the same one
            // Execute writes.
            return new UpdateWorkspaceMemberUndoCommandArgs()
            {
                UserId = args.UserId, WorkspaceMemberId = args.WorkspaceMemberId, PermissionLevel = workspaceMember.PermissionLevel,
                IsVisibleInTeam = workspaceMember.IsVisibleInTeam, Email = workspaceMember.Email, NotificationFlags = workspaceMember.Notifications, EffortFactor = workspaceMember.EffortFactor,
                CanChangeScope = workspaceMember.CanChangeScope, CanSynchronise = workspaceMember.CanSynchronise, CanDeleteTasks = workspaceMember.CanDeleteTasks
            };
        }

        public override UpdateWorkspaceMemberCommandArgs BuildRedoCommandArgs(IObjectContext context, UpdateWorkspaceMemberCommandArgs oldArgs, UpdateWorkspaceMemberUndoCommandArgs undoArgs)
        {
            return oldArgs;
        }

        public UpdateWorkspaceMemberCommand()
            : base()
        {
        }

        public override void Execute(IObjectContext context, UpdateWorkspaceMemberCommandArgs args)
        {
            // Single throws if the member is missing, before any setting is written. Once found,
            // all eight settings are assigned in turn.
            WorkspaceMember workspaceMember = context.GetRepository<WorkspaceMember>().Single(wm => wm.Id.Equals(args.WorkspaceMemberId));

            workspaceMember.PermissionLevel = args.PermissionLevel;
            workspaceMember.IsVisibleInTeam = args.IsVisibleInTeam;
            workspaceMember.Email = args.Email;
            workspaceMember.Notifications = args.NotificationFlags;
            workspaceMember.EffortFactor = args.EffortFactor;
            workspaceMember.CanChangeScope = args.CanChangeScope;
            workspaceMember.CanSynchronise = args.CanSynchronise;
            workspaceMember.CanDeleteTasks = args.CanDeleteTasks;
            
        }

        public override void ExecuteUndo(IObjectContext context, UpdateWorkspaceMemberUndoCommandArgs undoArgs)
        {
            // Restores all eight settings from the snapshot, replacing any values other code set
            // after the update.
            WorkspaceMember workspaceMember = context.GetRepository<WorkspaceMember>().Single(wm => wm.Id.Equals(undoArgs.WorkspaceMemberId));
            workspaceMember.PermissionLevel = undoArgs.PermissionLevel;
            workspaceMember.IsVisibleInTeam = undoArgs.IsVisibleInTeam;
            workspaceMember.Email = undoArgs.Email;
            workspaceMember.Notifications = undoArgs.NotificationFlags;
            workspaceMember.EffortFactor = undoArgs.EffortFactor;
            workspaceMember.CanChangeScope = undoArgs.CanChangeScope;
            workspaceMember.CanSynchronise = undoArgs.CanSynchronise;
            workspaceMember.CanDeleteTasks = undoArgs.CanDeleteTasks;

        }
    }
    #endregion
}
