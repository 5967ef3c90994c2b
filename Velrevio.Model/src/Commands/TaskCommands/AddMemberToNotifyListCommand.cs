/*
 * Puts a workspace member on a task's notify list by creating a NotifyMap that links the task and
 * the member, and takes the map off again on undo. AddMemberToNotifyListCI.Do resolves the command
 * from the in-memory dispatcher and builds arguments with the current user's id and a fresh map
 * id. It then runs them through the inherited Do, with undo registration switched off. Execute
 * returns early when the member already has a map on the task. Otherwise it links the new map into
 * the task's MemberMaps, the member's TaskMaps and the NotifyMap repository. ExecuteUndo finds the
 * map by the id kept in the undo arguments, detaches it from both sides and deletes it.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using Velrevio.Model.Data;

namespace Velrevio.Model.Commands.TaskCommands
{
    public class AddMemberToNotifyListCI : WorkspaceCommandItem<AddMemberToNotifyListCommand, AddMemberToNotifyListCommandArgs, AddMemberToNotifyListUndoCommandArgs>
    {
        public override bool RegisterUndo { get { return false; } }
        public AddMemberToNotifyListCI(IVelrevioWorkspaceContext context, Microsoft.Practices.Prism.Events.IEventAggregator eventAggregator)
            : base(context, eventAggregator)
        {
        }

        /// <summary>
        /// A new Guid is made on every call, so two calls for the same member and task carry
        /// different map ids. The early return in Execute is what keeps one map per pair.
        /// </summary>
        public void Do(Guid memberId, Guid taskId)
        {
            var command = workspaceContext.MemoryCommandDispatcher.ResolveCommand<AddMemberToNotifyListCommand>();
            var commandArgs = command.BuildCommandArgs(workspaceContext.MemoryContext, 
                                                       workspaceContext.ClientContext.CurrentUser.Id, 
                                                       Guid.NewGuid(), 
                                                       memberId, taskId);
            this.Do(commandArgs);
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
    }
    [DataContract]
    public class AddMemberToNotifyListCommandArgs : VelrevioCommandArgs
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public Guid MemberId { get; set; }

        [DataMember]
        public Guid TaskId { get; set; }
    }

    [DataContract]
    public class AddMemberToNotifyListUndoCommandArgs : VelrevioCommandUndoArgs
    {
        [DataMember]
        public Guid Id { get; set; }
    }

    public class AddMemberToNotifyListCommand : VelrevioCommand<AddMemberToNotifyListCommandArgs, AddMemberToNotifyListUndoCommandArgs>
    {
        #region Command

        public AddMemberToNotifyListCommandArgs BuildCommandArgs(IObjectContext context,
                                                                 Guid userId, Guid id, 
                                                                 Guid memberId, Guid taskId)
        {
            var commandArgs = new AddMemberToNotifyListCommandArgs
            {
                Id = id,
                MemberId = memberId,
                TaskId = taskId,
                UserId = userId
            };
            return commandArgs;
        }

        public override AddMemberToNotifyListUndoCommandArgs BuildUndoCommandArgs(IObjectContext context, AddMemberToNotifyListCommandArgs args)
        {
            // Only the map id is stored, because ExecuteUndo reads the task and member ids back
            // from the stored map itself.
            var undoArgs = new AddMemberToNotifyListUndoCommandArgs { Id = args.Id };
            return undoArgs;
        }

        public override AddMemberToNotifyListCommandArgs BuildRedoCommandArgs(
                                              IObjectContext context, AddMemberToNotifyListCommandArgs oldArgs, 
                                              AddMemberToNotifyListUndoCommandArgs undoArgs)
        {
            // Replaying the first arguments recreates the map under the same id that undo deleted.
            return oldArgs;
        }

        public override void Execute(IObjectContext context, AddMemberToNotifyListCommandArgs args)
        {
            // Both lookups use Single, so the task and the workspace member must each exist
            // exactly once, or Execute throws before anything is changed.
            var task = context.GetRepository<Task>().Single(t => t.Id.Equals(args.TaskId));
            var member = context.GetRepository<WorkspaceMember>().Single(wm => wm.Id.Equals(args.MemberId));
            // A member already on the notify list keeps the map it has. This is checked before the
            // new map is made, since setting its Task and WorkspaceMember adds it to both collections.
            if (task.MemberMaps.Any(m => m.WorkspaceMemberId.Equals(args.MemberId)))
                return;
            var notifyMap = new NotifyMap
            {
                Id = args.Id,
                TaskId = args.TaskId,
                Task = task,
                WorkspaceMemberId = args.MemberId,
                WorkspaceMember = member
            };

            // Add to context
            if (task.MemberMaps.SingleOrDefault(m => m.TaskId.Equals(args.TaskId)
                                              && m.WorkspaceMemberId.Equals(args.MemberId)) == null)
            {
                // Setting Task and WorkspaceMember on the new map may already have put it in this
                // collection, so it is added only when no map for this task and member is found;
                // adding again would list it twice.
                task.MemberMaps.Add(notifyMap);
            }
            if (member.TaskMaps.SingleOrDefault(m => m.TaskId.Equals(args.TaskId)
                                              && m.WorkspaceMemberId.Equals(args.MemberId)) == null)
            {
                // The same guard on the member side: TaskMaps receives the map only if assigning
                // WorkspaceMember did not already place it there.
                member.TaskMaps.Add(notifyMap);
            }
            context.GetRepository<NotifyMap>().Add(notifyMap);
        }

        public override void ExecuteUndo(IObjectContext context, AddMemberToNotifyListUndoCommandArgs undoArgs)
        {
            // The task and member are resolved from the map's own foreign keys, not from the undo
            // arguments, which hold only the map id.
            var notifyMap = context.GetRepository<NotifyMap>().Single(nm => nm.Id.Equals(undoArgs.Id));
            var task = context.GetRepository<Task>().Single(t => t.Id.Equals(notifyMap.TaskId));
            var member = context.GetRepository<WorkspaceMember>().Single(wm => wm.Id.Equals(notifyMap.WorkspaceMemberId));

            // The map is taken out of both collections and its navigation references are cleared
            // before Delete, so neither the task nor the member is left pointing at a deleted map.
            task.MemberMaps.Remove(notifyMap);
            member.TaskMaps.Remove(notifyMap);
            notifyMap.Task = null;
            notifyMap.WorkspaceMember = null;
            context.GetRepository<NotifyMap>().Delete(notifyMap);
        }

        #endregion
    }
}
