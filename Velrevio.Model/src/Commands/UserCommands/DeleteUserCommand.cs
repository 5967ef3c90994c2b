/*
 * Removes a user together with the records tied to each of their workspace memberships.
 * DeleteUserCI builds args from the current workspace id, the target user id and the acting user's
 * id, then passes them to base Do; failures show localized notifications. Execute visits every
 * membership of the user. For each one it unassigns the member's tasks, archives and deletes the
 * membership, and deletes the member's comments and lane member limits. It then detaches the user
 * from its group, archives the user, deletes the user's logged activities and finally deletes the
 * user. The undo args are empty and ExecuteUndo does nothing, so undo does not bring the user
 * back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Cryptography;

using Velrevio.Model.Data;

using Microsoft.Practices.Prism.Events;

using Velrevio.Common;
using System.Linq.Expressions;
using Velrevio.Model.Utils;
using Velrevio.Common.Extensions;

namespace Velrevio.Model.Commands.UserCommands
{
    public class DeleteUserCI : WorkspaceCommandItem<DeleteUserCommand, DeleteUserCommandArgs, DeleteUserCommandUndoArgs>
    {
        /// <summary>
        /// Holds the same context given to the base constructor. Do reads Workspace.Id from it.
        /// </summary>
        IVelrevioWorkspaceContext context;

        public override bool RegisterUndo { get { return false; } }
        public DeleteUserCI(IVelrevioWorkspaceContext context, IEventAggregator eventAggregator)
            : base(context, eventAggregator)
        {
            this.context = context;
        }

        public void Do(Guid userId)
        {
            DeleteUserCommand command = this.workspaceContext.MemoryCommandDispatcher.ResolveCommand<DeleteUserCommand>();
            // The workspace id is used only to look up the workspace and to pass to ArchiveHelper.
            // Memberships in every workspace are removed, not just in this one.
            DeleteUserCommandArgs args = command.BuildCommandArgs(context.Workspace.Id, userId, this.workspaceContext.ClientContext.CurrentUser.Id);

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

        protected override PermissionLevel RequiredPermission
        {
            get { return PermissionLevel.SystemAdmin; }
        }
    }
}

namespace Velrevio.Model.Commands.UserCommands
{
    #region Commands

    [DataContract]
    public class DeleteUserCommandArgs : VelrevioCommandArgs
    {
        [DataMember]
        public Guid WorkspaceId { get; set; }

        [DataMember]
        public Guid Id { get; set; }
        
        /// <summary>
        /// The acting user's id, passed to each ArchiveHelper call.
        /// </summary>
        [DataMember]
        public Guid CurrentWorkspaceUser { get; set; }
    }

    [DataContract]
    public class DeleteUserCommandUndoArgs : VelrevioCommandUndoArgs
    {
    }

    public class DeleteUserCommand : VelrevioCommand<DeleteUserCommandArgs, DeleteUserCommandUndoArgs>
    {
        public DeleteUserCommandArgs BuildCommandArgs(Guid workspaceId, Guid userId, Guid currentWorkspaceUser)
        {
            return new DeleteUserCommandArgs() { WorkspaceId = workspaceId, Id = userId, CurrentWorkspaceUser = currentWorkspaceUser };
        }

        public override DeleteUserCommandUndoArgs BuildUndoCommandArgs(IObjectContext context, DeleteUserCommandArgs args)
        {
            return new DeleteUserCommandUndoArgs();
        }

        public override DeleteUserCommandArgs BuildRedoCommandArgs(IObjectContext context, DeleteUserCommandArgs oldArgs, DeleteUserCommandUndoArgs undoArgs)
        {
            return oldArgs;
        }

        public override void Execute(IObjectContext context, DeleteUserCommandArgs args)
        {
            // Single throws unless exactly one workspace and one user match. This aborts the
            // command before anything has been changed.
            Workspace workspace = context.GetRepository<Workspace>().Single(w => w.Id.Equals(args.WorkspaceId));
            User user = context.GetRepository<User>().Single(u => u.Id.Equals(args.Id));

            IEnumerable<WorkspaceMember> membership = context.GetRepository<WorkspaceMember>().Find(wm => wm.UserId.Equals(user.Id));

            if (membership.Count() > 0)
            {
                // Copying into a list materializes the query first, so the loop below does not
                // enumerate it while deleting memberships from the same repository.
                List<WorkspaceMember> workspaceMembers = new List<WorkspaceMember>();
                membership.Do(m => workspaceMembers.Add(m));

                workspaceMembers.Do(wm =>
                {
                    // Tasks are matched by the membership id, not the user id. Both the navigation
                    // and the foreign key are cleared so the task no longer points at the member.
                    List<Task> tasks = context.GetRepository<Task>().Find(t => t.AssignedToId == wm.Id).ToList();
                    tasks.Do(mt =>
                    {
                        mt.AssignedTo = null;
                        mt.AssignedToId = null;
                    });

                    // Each membership is archived before it is deleted, passing the args'
                    // workspace id for every membership.
                    ArchiveHelper.ArchiveWorkspaceMember(context, args.CurrentWorkspaceUser, workspace.Id, wm);
                    context.GetRepository<WorkspaceMember>().Delete(wm);

                    // Comments are matched by CreatedById against the membership id, so only
                    // comments made through a membership are removed.
                    List<Comment> comments= context.GetRepository<Comment>().Find(t => t.CreatedById == wm.Id).ToList();
                    comments.Do(mc => context.GetRepository<Comment>().Delete(mc));

                    List<LaneMemberLimit> limits = context.GetRepository<LaneMemberLimit>().Find(t => t.WorkspaceMemberId == wm.Id).ToList();
                    limits.Do(mc => context.GetRepository<LaneMemberLimit>().Delete(mc));
                });
            }

            // The group link is cleared before the user is archived, with a null workspace id.
            user.Group = null;
            user.GroupId = Guid.Empty;
            ArchiveHelper.ArchiveUser(context, args.CurrentWorkspaceUser, null, user);

            // Logged activities are matched by user id and deleted before the user row itself.
            List<LoggedActivity> logs = context.GetRepository<LoggedActivity>().Find(l => l.UserId.Equals(user.Id)).ToList();
            logs.Do(l => context.GetRepository<LoggedActivity>().Delete(l));

            context.GetRepository<User>().Delete(user);
        }

        public override void ExecuteUndo(IObjectContext context, DeleteUserCommandUndoArgs undoArgs)
        {
        }
    }
    #endregion
}
