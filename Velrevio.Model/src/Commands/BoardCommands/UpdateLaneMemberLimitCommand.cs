/*
 * Changes only the Limit number on one lane member limit record, with undo. The old number is
 * saved before Execute writes the new one, and ExecuteUndo writes it back. Lane and member links
 * are never touched, and each step locates the record by id with Single.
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
    public class UpdateMemberLaneLimitCommandArgs : VelrevioCommandArgs
    {
        [DataMember]
        public Guid LaneMemberLimitId { get; set; }
        [DataMember]
        public int Limit { get; set; }
    }

    [DataContract]
    public class UpdateMemberLaneLimitCommandUndoArgs : VelrevioCommandUndoArgs
    {
        [DataMember]
        public Guid LaneMemberLimitId { get; set; }
        [DataMember]
        public int Limit { get; set; }
    }

    public class UpdateMemberLaneLimitCommand : VelrevioCommand<UpdateMemberLaneLimitCommandArgs, UpdateMemberLaneLimitCommandUndoArgs>
    {
        public UpdateMemberLaneLimitCommandArgs BuildCommandArgs(IObjectContext context, Guid userId, Guid laneMemberLimitId, int limit)
        {
            return new UpdateMemberLaneLimitCommandArgs() { UserId = userId, LaneMemberLimitId = laneMemberLimitId, Limit = limit };
        }

        /// <summary>
        /// Must run before Execute so it captures the prior value. Example: when a limit of 3 is
        /// set to 5, this stores 3.
        /// </summary>
        public override UpdateMemberLaneLimitCommandUndoArgs BuildUndoCommandArgs(IObjectContext context, UpdateMemberLaneLimitCommandArgs args)
        {
            var limit = context.GetRepository<LaneMemberLimit>().Single(lm => lm.Id.Equals(args.LaneMemberLimitId));

            return new UpdateMemberLaneLimitCommandUndoArgs()
            {
                UserId = args.UserId,
                LaneMemberLimitId = args.LaneMemberLimitId,
                Limit = limit.Limit
            };
        }

        /// <summary>
        /// Redo returns the original args, so in that example it writes 5 again rather than
        /// recomputing anything.
        /// </summary>
        public override UpdateMemberLaneLimitCommandArgs BuildRedoCommandArgs(IObjectContext context, UpdateMemberLaneLimitCommandArgs oldArgs, UpdateMemberLaneLimitCommandUndoArgs undoArgs)
        {
            return oldArgs;
        }

        public override void Execute(IObjectContext context, UpdateMemberLaneLimitCommandArgs args)
        {
            var limit = context.GetRepository<LaneMemberLimit>().Single(lm => lm.Id.Equals(args.LaneMemberLimitId));
            // The value is stored exactly as passed, with no bounds check in this method.
            limit.Limit = args.Limit;
        }

        public override void ExecuteUndo(IObjectContext context, UpdateMemberLaneLimitCommandUndoArgs undoArgs)
        {
            // Single throws if the record was removed between the update and its undo.
            var limit = context.GetRepository<LaneMemberLimit>().Single(lm => lm.Id.Equals(undoArgs.LaneMemberLimitId));
            limit.Limit = undoArgs.Limit;
        }
    }
}
