/*
 * Deletes a lane member limit record and can recreate it. BuildUndoCommandArgs snapshots the
 * record's id, member id, lane id and limit value before Execute deletes it. ExecuteUndo rebuilds
 * an entity from those values and relinks it to its lane and member. Redo reuses the original
 * arguments, which works because undo restores the record under its old id.
 */
using Velrevio.Common;
using Velrevio.Model.Data;
using Velrevio.Model.Utils;
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace Velrevio.Model.Commands.BoardCommands
{
    [DataContract]
    public class RemoveMemberLaneLimitCommandArgs : VelrevioCommandArgs
    {
        [DataMember]
        public Guid LaneMemberLimitId { get; set; }
    }

    [DataContract]
    public class RemoveMemberLaneLimitCommandUndoArgs : VelrevioCommandUndoArgs
    {
        [DataMember]
        public Guid LaneMemberLimitId { get; set; }
        [DataMember]
        public Guid MemberId { get; set; }
        [DataMember]
        public Guid LaneId { get; set; }
        [DataMember]
        public int Limit { get; set; }
    }

    public class RemoveMemberLaneLimitCommand : VelrevioCommand<RemoveMemberLaneLimitCommandArgs, RemoveMemberLaneLimitCommandUndoArgs>
    {
        /// <summary>
        /// The laneMemberId parameter becomes LaneMemberLimitId, and the user id is stored
        /// alongside it.
        /// </summary>
        public RemoveMemberLaneLimitCommandArgs BuildCommandArgs(IObjectContext context, Guid userId, Guid laneMemberId)
        {
            return new RemoveMemberLaneLimitCommandArgs() { UserId = userId, LaneMemberLimitId = laneMemberId };
        }

        /// <summary>
        /// Must run before Execute, because it looks the record up with Single, which throws once
        /// Execute has deleted it.
        /// </summary>
        public override RemoveMemberLaneLimitCommandUndoArgs BuildUndoCommandArgs(IObjectContext context, RemoveMemberLaneLimitCommandArgs args)
        {
            var limit = context.GetRepository<LaneMemberLimit>().Single(ml => ml.Id.Equals(args.LaneMemberLimitId));
            return new RemoveMemberLaneLimitCommandUndoArgs()
            {
                UserId = args.UserId,
                MemberId = limit.WorkspaceMemberId,
                LaneId = limit.BoardLaneId,
                Limit = limit.Limit,
                LaneMemberLimitId = limit.Id
            };
        }

        /// <summary>
        /// Example: remove limit X, and undo recreates X with the same id. Redo then deletes X
        /// again using these unchanged args.
        /// </summary>
        public override RemoveMemberLaneLimitCommandArgs BuildRedoCommandArgs(IObjectContext context, RemoveMemberLaneLimitCommandArgs oldArgs, RemoveMemberLaneLimitCommandUndoArgs undoArgs)
        {
            return oldArgs;
        }

        public override void Execute(IObjectContext context, RemoveMemberLaneLimitCommandArgs args)
        {
            var limit = context.GetRepository<LaneMemberLimit>().Single(ml => ml.Id.Equals(args.LaneMemberLimitId));
            // Both navigation references are cleared before Delete. The ids needed for undo were
            // already captured in the undo args.
            limit.BoardLane = null;
            limit.WorkspaceMember = null;
            context.GetRepository<LaneMemberLimit>().Delete(limit);
        }

        public override void ExecuteUndo(IObjectContext context, RemoveMemberLaneLimitCommandUndoArgs undoArgs)
        {
            var limit = new LaneMemberLimit();
            limit.Id = undoArgs.LaneMemberLimitId;
            limit.Limit = undoArgs.Limit;
            limit.BoardLaneId = undoArgs.LaneId;
            limit.WorkspaceMemberId = undoArgs.MemberId;

            // The entity is added first and only then linked. Each Single lookup throws if its
            // lane or member no longer exists in the context.
            context.GetRepository<LaneMemberLimit>().Add(limit);

            limit.BoardLane = context.GetRepository<BoardLane>().Single(l => l.Id.Equals(undoArgs.LaneId));
            limit.WorkspaceMember = context.GetRepository<WorkspaceMember>().Single(m => m.Id.Equals(undoArgs.MemberId));
        }
    }
}
