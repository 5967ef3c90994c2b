/*
 * Removes a user's membership from a workspace and can rebuild it. BuildCommandArgs records the
 * member's assigned tasks and notify maps before anything changes. BuildUndoCommandArgs records
 * the member's id and position. Execute deletes the member's comments, unassigns its tasks,
 * archives and deletes its notify maps, clears its lane limits and removes the member. ExecuteUndo
 * creates a member with the same id in the same place, reassigns the tasks and restores the
 * archived maps. Comments and lane limits are not brought back, and redo replays the original
 * args.
 */
using Velrevio.Common.Utils;
using Velrevio.Model.Data;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Velrevio.Model.Utils;

namespace Velrevio.Model.Commands.WorkspaceCommands
{
    /// <summary>
    /// WorkspaceUserId holds a User id, not a WorkspaceMember id.
    /// </summary>
    [DataContract]
    public class RemoveWorkspaceUserCommandArgs : VelrevioCommandArgs
    {
        [DataMember]
        public Guid WorkspaceUserId { get; set; }
        [DataMember]
        public Guid WorkspaceId { get; set; }
        [DataMember]
        public List<Guid> AssignedTaskIds { get; set; }
        [DataMember]
        public List<Guid> ArchivedMaps { get; set; }
    }

    [DataContract]
    public class RemoveWorkspaceUserUndoCommandArgs : VelrevioCommandUndoArgs
    {
        [DataMember]
        public Guid NewWorkspaceMemberId { get; set; }
        [DataMember]
        public Guid WorkspaceId { get; set; }
        [DataMember]
        public Guid WorkspaceUserId { get; set; }
        [DataMember]
        public List<Guid> DesiredList { get; set; }
        [DataMember]
        public List<Guid> AssignedTaskIds { get; set; }
        [DataMember]
        public List<Guid> ArchivedMaps { get; set; }
    }

    public class RemoveWorkspaceUserCommand : VelrevioCommand<RemoveWorkspaceUserCommandArgs, RemoveWorkspaceUserUndoCommandArgs>
    {
        public RemoveWorkspaceUserCommandArgs BuildCommandArgs(IObjectContext context, Guid userId, Guid workspaceId, Guid memberId)
        {
            // Tasks are found through the member's own Id, while the member itself is found
            // through its UserId.
            var member = context.GetRepository<WorkspaceMember>().Single(m => m.UserId.Equals(memberId));
            // Both id lists are copied now, while they still exist, so that Execute and the undo
            // can still work from them after the links are gone.
            var assignedTasks = new List<Guid>(context.GetRepository<Task>().Find(t => t.AssignedToId == member.Id).Select(t => t.Id));
            var archivedMaps = new List<Guid>(member.TaskMaps.Select(tm => tm.Id));
            return new RemoveWorkspaceUserCommandArgs()
            {
                UserId = userId,
                WorkspaceUserId = memberId,
                WorkspaceId = workspaceId,
                AssignedTaskIds = assignedTasks,
                ArchivedMaps = archivedMaps
            };
        }

        public override RemoveWorkspaceUserUndoCommandArgs BuildUndoCommandArgs(IObjectContext context, RemoveWorkspaceUserCommandArgs args)
        {
            // The member's id and its position, in the form BuildInsertList gives, let ExecuteUndo
            // put a member with the same id back through OrderedMembers.Insert.
            Workspace workspace = context.GetRepository<Workspace>().Single(w => w.Id.Equals(args.WorkspaceId));

            var members = workspace.Members;
            var item = members.Single(m => m.UserId == args.WorkspaceUserId);

            var originalList = members;
            var desiredList = ListMerger.BuildInsertList(originalList, i => i.Id, item.Id, members.Count);

            return new RemoveWorkspaceUserUndoCommandArgs()
            {
                UserId = args.UserId,
                WorkspaceUserId = args.WorkspaceUserId,
                WorkspaceId = args.WorkspaceId,
                DesiredList = desiredList,
                NewWorkspaceMemberId = item.Id,
                AssignedTaskIds = args.AssignedTaskIds,
                ArchivedMaps = args.ArchivedMaps
            };
        }

        public override RemoveWorkspaceUserCommandArgs BuildRedoCommandArgs(IObjectContext context, RemoveWorkspaceUserCommandArgs oldArgs, RemoveWorkspaceUserUndoCommandArgs undoArgs)
        {
            return oldArgs;
        }

        public override void Execute(IObjectContext context, RemoveWorkspaceUserCommandArgs args)
        {
            Workspace workspace = context.GetRepository<Workspace>().Single(w => w.Id == args.WorkspaceId);
            var member = workspace.Members.Single(m => m.UserId == args.WorkspaceUserId);

            // Comments are matched by CreatedById against the member's Id. Each one is unlinked
            // from its task and then deleted, and the undo does not restore them.
            var commentsToBeRemoved = context.GetRepository<Comment>().GetAll().Where(c => c.CreatedById.Equals(member.Id));
            commentsToBeRemoved.ToList().Do(c =>
            {
                context.GetRepository<Task>().Single(t => t.Id.Equals(c.TaskId)).Comments.Remove(c);
                context.GetRepository<Comment>().Delete(c);
            });

            // Each task must still exist, because Single is used. The task is removed from the
            // member's list and its assignee cleared.
            args.AssignedTaskIds.Do(id =>
            {
                var t = context.GetRepository<Task>().Single(tt => tt.Id.Equals(id));
                member.Tasks.Remove(t);
                t.AssignedTo = null;
            });

            // Each map is archived before both sides are unlinked and it is deleted. Its id is
            // already in ArchivedMaps, which the undo passes to RestoreNotifyMap.
            member.TaskMaps.ToList().Do(tm =>
            {
                ArchiveHelper.ArchiveNotifyMap(context, tm);

                tm.Task.MemberMaps.Remove(tm);
                tm.Task = null;
                tm.WorkspaceMember = null;
                context.GetRepository<NotifyMap>().Delete(tm);
            });

            // Lane limits are removed through the helper, and the undo does not restore them.
            member.LaneLimits.ToList().Do(ml =>
            {
                ArchiveHelper.RemoveLaneMemberLimit(context, ml);
            });

            // The member is taken out of the workspace collection before being deleted from its
            // repository.
            workspace.Members.Remove(member);
            context.GetRepository<WorkspaceMember>().Delete(member);
        }

        public override void ExecuteUndo(IObjectContext context, RemoveWorkspaceUserUndoCommandArgs undoArgs)
        {
            Workspace workspace = context.GetRepository<Workspace>().Single(w => w.Id == undoArgs.WorkspaceId);
            // WorkspaceUserId is looked up as a User id here, which matches how BuildCommandArgs
            // filled it.
            User user = context.GetRepository<User>().Single(u => u.Id == undoArgs.WorkspaceUserId);
            // The rebuilt member keeps the old Id, but its settings come from
            // BuildWorkspaceMemberModel. Values the removed member had that are not set there,
            // such as PermissionLevel, are not carried over.
            var member = BuildWorkspaceMemberModel(user, undoArgs.NewWorkspaceMemberId, undoArgs.WorkspaceId);
            workspace.OrderedMembers.Insert(member, undoArgs.DesiredList);

            undoArgs.AssignedTaskIds.Do(id =>
            {
                var t = context.GetRepository<Task>().Single(tt => tt.Id.Equals(id));
                t.AssignedTo = member;
            });
            // Each restored map is linked to both the member and its task, mirroring the unlinking
            // in Execute.
            undoArgs.ArchivedMaps.Do(id =>
            {
                var map = ArchiveHelper.RestoreNotifyMap(context, id);
                var task = context.GetRepository<Task>().Single(tt => tt.Id.Equals(map.TaskId));
                member.TaskMaps.Add(map);
                task.MemberMaps.Add(map);
            });
        }

        /// <summary>
        /// CreatedDate is the local time of the undo, not of the original membership.
        /// </summary>
        private WorkspaceMember BuildWorkspaceMemberModel(User user, Guid workspaceMemberId, Guid workspaceId)
        {
            return new WorkspaceMember()
            {
                CreatedBy = user.Name,
                CreatedDate = DateTime.Now,
                Id = workspaceMemberId,
                UserId = user.Id,
                WorkspaceId = workspaceId,
                User = user,
                EffortFactor = 1,
                CanChangeScope = true,
                CanSynchronise = true,
            };
        }
    }
}
