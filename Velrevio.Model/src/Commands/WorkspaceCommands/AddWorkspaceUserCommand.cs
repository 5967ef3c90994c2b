/*
 * Defines the args for adding a workspace member and the command that applies or removes that
 * member in an object context. BuildCommandArgs fixes the new member's id once, so the memory run,
 * the server run and any redo all create the same member. Execute adds the member to both the
 * workspace's ordered list and the repository, and ExecuteUndo removes it from both by that id.
 * Only [DataMember] properties are written when the data contract serializer serializes these
 * args.
 */
using Velrevio.Common;
using Velrevio.Model.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using Velrevio.Common.Utils;

namespace Velrevio.Model.Commands.WorkspaceCommands
{
    [DataContract]
    public class AddWorkspaceUserCommandArgs : VelrevioCommandArgs
    {
        [DataMember]
        public Guid ServerUserId { get; set; }

        [DataMember]
        public Guid WorkspaceId { get; set; }

        [DataMember]
        public Guid NewWorkspaceMemberId { get; set; }

        /// <summary>
        /// Ordered list of all items.
        /// </summary>
        [DataMember]
        public List<Guid> DesiredList { get; set; }

        public AddWorkspaceUserCommandArgs() { }

    }

    [DataContract]
    public class AddWorkspaceUserUndoCommandArgs : VelrevioCommandUndoArgs
    {
        [DataMember]
        public Guid MemberId { get; set; }

        [DataMember]
        public Guid WorkspaceId { get; set; }

        public AddWorkspaceUserUndoCommandArgs() { }
    }

    public class AddWorkspaceUserCommand : VelrevioCommand<AddWorkspaceUserCommandArgs, AddWorkspaceUserUndoCommandArgs>
    {
        public AddWorkspaceUserCommandArgs BuildCommandArgs(IObjectContext context,
            Guid userId, Guid workspaceId, Guid serverUserId)
        {
            // Generated once per Do; redo reuses the same args and therefore the same id.
            Guid newMemberId = Guid.NewGuid();
            // Rejects a user who already has a member row in this workspace; Execute repeats the
            // check against whichever context it runs in.
            if(context.GetRepository<WorkspaceMember>().Find(wm => wm.UserId.Equals(serverUserId) && wm.WorkspaceId.Equals(workspaceId)).Any())
                throw new InvalidOperationException(String.Format("Member for user {0} already added", serverUserId));

            List<WorkspaceMember> members = context.GetRepository<WorkspaceMember>().Find(wm => wm.WorkspaceId.Equals(workspaceId)).ToList();
            // Built from member ids in the order Find returns them plus the new id, with
            // members.Count passed as the insert position, one past the last existing entry.
            List<Guid> desiredList = ListMerger.BuildInsertList(members,
                (WorkspaceMember m) => { return m.Id; }, newMemberId, members.Count);

            return new AddWorkspaceUserCommandArgs
            {
                UserId = userId,
                ServerUserId = serverUserId,
                WorkspaceId = workspaceId,
                DesiredList = desiredList,
                NewWorkspaceMemberId = newMemberId
            };
        }

        public override AddWorkspaceUserUndoCommandArgs BuildUndoCommandArgs(IObjectContext context, AddWorkspaceUserCommandArgs args)
        {
            // UserId and MemberId both get the new member's id, and WorkspaceId tells ExecuteUndo
            // which workspace list to remove it from.
            return new AddWorkspaceUserUndoCommandArgs
            {
                UserId = args.NewWorkspaceMemberId,
                MemberId = args.NewWorkspaceMemberId,
                WorkspaceId = args.WorkspaceId
            };
        }

        public override AddWorkspaceUserCommandArgs  BuildRedoCommandArgs(IObjectContext context,
            AddWorkspaceUserCommandArgs oldArgs, AddWorkspaceUserUndoCommandArgs undoArgs)
        {
            // Redo returns the same args object, so DesiredList and ServerUserId are reused
            // exactly as built at Do time.
            return oldArgs;
        }

        public override void Execute(IObjectContext context, AddWorkspaceUserCommandArgs args)
        {
            if (context.GetRepository<WorkspaceMember>().Find(wm => wm.UserId.Equals(args.ServerUserId) && wm.WorkspaceId.Equals(args.WorkspaceId)).Any())
                throw new InvalidOperationException(String.Format("Member for user {0} already added", args.ServerUserId));

            // Single throws if the workspace or the user is not in this context.
            Workspace workspace = context.GetRepository<Workspace>().Single(w => w.Id == args.WorkspaceId);
            User user = context.GetRepository<User>().Single(u => u.Id == args.ServerUserId);
            
            WorkspaceMember newMember = BuildWorkspaceMemberModel(user, args.NewWorkspaceMemberId, args.WorkspaceId);
            newMember.IsVisibleInTeam = true;

            // The ordered list and the repository are each checked before adding, so neither
            // receives the member twice.
            if (!workspace.OrderedMembers.Contains(newMember))
                workspace.OrderedMembers.Add(newMember);

            IRepository<WorkspaceMember> repo = context.GetRepository<WorkspaceMember>();

            if(repo.Find(m => m.Id == newMember.Id).Count() == 0)
                repo.Add(newMember);
        }

        public override void ExecuteUndo(IObjectContext context, AddWorkspaceUserUndoCommandArgs undoArgs)
        {
            Workspace workspace = context.GetRepository<Workspace>().Single(w => w.Id == undoArgs.WorkspaceId);
            // Finds the member by the id saved in the undo args and takes it out of the ordered
            // list before deleting it from the repository.
            WorkspaceMember member = workspace.OrderedMembers.Where(m => m.Id == undoArgs.MemberId).FirstOrDefault();
            workspace.OrderedMembers.Remove(member);

            context.GetRepository<WorkspaceMember>().Delete(member);

        }

        private WorkspaceMember BuildWorkspaceMemberModel(User user, Guid workspaceMemberId, Guid workspaceId)
        {

            // New members start at LEVEL_4 with scope, sync and delete rights, effort factor 1.0
            // and notifications 0. CreatedBy is the added user's name and CreatedDate is local
            // time.
            return new WorkspaceMember
            {
                CreatedBy = user.Name,
                CreatedDate = DateTime.Now,
                Id = workspaceMemberId,
                UserId = user.Id,
                WorkspaceId = workspaceId,
                User = user,
                Email = user.Email,
                Notifications = 0,
                EffortFactor = 1.0,
                PermissionLevel = (int)PermissionLevel.LEVEL_4,
                CanChangeScope = true,
                CanSynchronise = true,
                CanDeleteTasks = true
            };
        }


    }
}
