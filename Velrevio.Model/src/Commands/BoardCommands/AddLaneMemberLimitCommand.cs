/*
 * Creates and removes a limit tied to one lane and one workspace member. The limit id is generated
 * once, when the args are built. Undo can therefore find the limit by that id alone, and redo,
 * which reuses the same args, recreates the limit under the same id.
 */
using Velrevio.Model.Data;
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace Velrevio.Model.Commands.BoardCommands
{
    [DataContract]
    public class AddLaneMemberLimitCommandArgs : VelrevioCommandArgs
    {
        [DataMember]
        public Guid MemberLimitId { get; set; }
        [DataMember]
        public Guid MemberId { get; set; }
        [DataMember]
        public Guid LaneId { get; set; }
        [DataMember]
        public int Limit { get; set; }
    }

    [DataContract]
    public class AddLaneMemberLimitCommandUndoArgs : VelrevioCommandUndoArgs
    {
        [DataMember]
        public Guid MemberLimitId { get; set; }

    }

    public class AddLaneMemberLimitCommand : VelrevioCommand<AddLaneMemberLimitCommandArgs, AddLaneMemberLimitCommandUndoArgs>
    {
        /// <summary>
        /// Needs nothing from the context; whether the lane and the member exist is checked only by
        /// Execute.
        /// </summary>
        public AddLaneMemberLimitCommandArgs BuildCommandArgs(IObjectContext context, Guid userId, Guid memberId, Guid laneId,int limit)
        {
           return new AddLaneMemberLimitCommandArgs { UserId=userId,MemberLimitId= Guid.NewGuid(),MemberId=memberId,LaneId=laneId,Limit=limit };
        }

        public override AddLaneMemberLimitCommandUndoArgs BuildUndoCommandArgs(IObjectContext context, AddLaneMemberLimitCommandArgs args)
        {
            return new AddLaneMemberLimitCommandUndoArgs { MemberLimitId = args.MemberLimitId };
        }

        public override AddLaneMemberLimitCommandArgs BuildRedoCommandArgs(IObjectContext context, AddLaneMemberLimitCommandArgs oldArgs, AddLaneMemberLimitCommandUndoArgs undoArgs)
        {
            return oldArgs;
        }

        public override void Execute(IObjectContext context, AddLaneMemberLimitCommandArgs args)
        {
            // Looks for an existing limit on the same lane and member. If one exists, Execute
            // throws before adding anything, so this command creates at most one limit per lane
            // and member.
            var exists = context.GetRepository<LaneMemberLimit>().Find(lm => lm.BoardLaneId.Equals(args.LaneId) && lm.WorkspaceMemberId.Equals(args.MemberId)).SingleOrDefault();
            if (exists != null)
                throw new InvalidOperationException("Member limit already exists");

            var limit = new LaneMemberLimit();
            limit.Id = args.MemberLimitId;
            limit.Limit = args.Limit;
            limit.BoardLaneId = args.LaneId;
            limit.WorkspaceMemberId = args.MemberId;
            // The limit is added with its foreign key ids set, and its lane and member navigation
            // properties are filled afterwards. Single throws if either id is not in the context.
            context.GetRepository<LaneMemberLimit>().Add(limit);
            limit.BoardLane = context.GetRepository<BoardLane>().Single(l => l.Id.Equals(args.LaneId));
            limit.WorkspaceMember = context.GetRepository<WorkspaceMember>().Single(m => m.Id.Equals(args.MemberId));
        }

        public override void ExecuteUndo(IObjectContext context, AddLaneMemberLimitCommandUndoArgs args)
        {
            var limit = context.GetRepository<LaneMemberLimit>().Single(lm => lm.Id.Equals(args.MemberLimitId));
            //Set properties to null so delete cascade off other objects does not happen
            limit.BoardLane = null;
            limit.WorkspaceMember = null;
            context.GetRepository<LaneMemberLimit>().Delete(limit);
        }
    }
}
