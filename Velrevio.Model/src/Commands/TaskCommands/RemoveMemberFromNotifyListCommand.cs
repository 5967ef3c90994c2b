/*
 * Removes a workspace member from a task's notify list by deleting the NotifyMap that links them.
 * BuildCommandArgs turns a member and task pair into the map's id, and the do, undo and redo args
 * carry only that id and the user. Execute archives the map before deleting it. ExecuteUndo
 * depends on that archive to bring the map back under the same id.
 */
using Velrevio.Model.Commands;
using Velrevio.Model.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Velrevio.Model.Utils;

namespace Velrevio.Model.Commands.TaskCommands
{
    /// <summary>
    /// Command args for the command RemoveMemberFromNotifyListCommand
    /// </summary>
    [DataContract]
    public class RemoveMemberFromNotifyListCommandArgs : VelrevioCommandArgs
    {
        #region Parameters
        /// <summary>
        /// Id of the NotifyMap linking the member to the task. Execute looks the map up by this id
        /// alone, and the undo args copy it.
        /// </summary>
        [DataMember]
        public Guid MapId { get; set; }
        #endregion
        /// <Summary>
        /// Parameterless constructors  
        /// </Summary>
        public RemoveMemberFromNotifyListCommandArgs()
        {

        }
    }

    /// <summary>
    /// Undo command args for the command RemoveMemberFromNotifyListCommand
    /// </summary>
    [DataContract]
    public class RemoveMemberToNotifyListUndoCommandArgs : VelrevioCommandUndoArgs
    {
        #region Parameters
        /// <summary>
        /// Same map id as in the do args. ExecuteUndo restores the archived map under it.
        /// </summary>
        [DataMember]
        public Guid MapId { get; set; }
        #endregion
        /// <Summary>
        /// Parameterless constructors  
        /// </Summary>
        public RemoveMemberToNotifyListUndoCommandArgs()
        {

        }
    }

    /// <summary>
    /// Remove member from notify list command
    /// </summary> 
    public class RemoveMemberFromNotifyListCommand: VelrevioCommand<RemoveMemberFromNotifyListCommandArgs, RemoveMemberToNotifyListUndoCommandArgs>
    {
        /// <Summary>
        /// Build command args
        /// </Summary>
        public RemoveMemberFromNotifyListCommandArgs BuildCommandArgs(IObjectContext context, Guid userId, Guid memberId, Guid taskId)
        {
            // The task is resolved first because the map is found through the task's MemberMaps
            // rather than by a direct query.
            Velrevio.Model.Task task = 
                context.GetRepository<Velrevio.Model.Task>().Single(t => t.Id.Equals(taskId));
            // Only the first map on the task whose WorkspaceMemberId equals memberId is chosen.
            // From here on, its id is all the command carries.
            NotifyMap notifyMap = task.MemberMaps.FirstOrDefault(nm => nm.WorkspaceMemberId.Equals(memberId));

            RemoveMemberFromNotifyListCommandArgs args = new RemoveMemberFromNotifyListCommandArgs()
            {
                UserId = userId,
                MapId = notifyMap.Id
            };
            return args;
        }

        /// <summary>
        /// Build the undo args
        /// </summary>
        public override RemoveMemberToNotifyListUndoCommandArgs BuildUndoCommandArgs(IObjectContext context, RemoveMemberFromNotifyListCommandArgs args)
        {
            // Nothing from the map itself is copied here. Undo relies on the archive written by
            // Execute rather than on data held in the args.
            RemoveMemberToNotifyListUndoCommandArgs undoArgs = new RemoveMemberToNotifyListUndoCommandArgs()
            {
                MapId = args.MapId,
                UserId = args.UserId
            };

            return undoArgs;
        }
 
        /// <Summary>
        /// Builds the Redo command args
        /// </Summary>
        public override RemoveMemberFromNotifyListCommandArgs BuildRedoCommandArgs(
            IObjectContext context, RemoveMemberFromNotifyListCommandArgs oldArgs, RemoveMemberToNotifyListUndoCommandArgs undoArgs)
        {
            // Redo deletes the same map again by its id.
            return oldArgs;
        }


        /// <Summary>
        /// Command's core business logic
        /// </Summary>
        public override void Execute(IObjectContext context, RemoveMemberFromNotifyListCommandArgs args)
        {
            NotifyMap notifyMap =
                context.GetRepository<NotifyMap>().Single(nm => nm.Id.Equals(args.MapId));

            // Task and member are looked up through the map's own keys so that both ends of the
            // link can be detached.
            Task task = context.GetRepository<Task>().Single(t => t.Id.Equals(notifyMap.TaskId));
            WorkspaceMember member = context.GetRepository<WorkspaceMember>().Single(wm => wm.Id.Equals(notifyMap.WorkspaceMemberId));

            // Removing the map from both collections keeps neither the task nor the member
            // pointing at a deleted map.
            task.MemberMaps.Remove(notifyMap);
            member.TaskMaps.Remove(notifyMap);

            // Clear the navigation properties otherwise cloned object will contain navigation if entry get restored and saved.
            notifyMap.Task = null;
            notifyMap.WorkspaceMember = null;

            // Archiving happens after the navigation properties are cleared and before Delete. The
            // archived copy therefore holds only the map's own fields, and it already exists once
            // the map is gone.
            ArchiveHelper.ArchiveNotifyMap(context, notifyMap);

            context.GetRepository<NotifyMap>().Delete(notifyMap);
        }


        /// <summary>
        /// Roll back current command action
        /// </summary>
        public override void ExecuteUndo(IObjectContext context, RemoveMemberToNotifyListUndoCommandArgs undoArgs)
        {
            // The map is rebuilt from the archive by id, so this depends on Execute having
            // archived it first.
            NotifyMap notifyMap = ArchiveHelper.RestoreNotifyMap(context, undoArgs.MapId);
            // The restored map is added back to both sides, mirroring the two removals in Execute.
            // This reads the Task and WorkspaceMember navigation properties of the restored map.
            notifyMap.Task.MemberMaps.Add(notifyMap);
            notifyMap.WorkspaceMember.TaskMaps.Add(notifyMap);
        }
    }
}
