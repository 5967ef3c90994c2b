/*
 * Overwrites a board row's name, start and end dates, limit and sync id in one step, with undo.
 * BuildUndoCommandArgs copies all five current values before Execute, and ExecuteUndo writes them
 * back. Redo replays the original arguments. The row is found by id with Single at every step, so
 * a missing row throws.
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
    public class UpdateRowCommandArgs : VelrevioCommandArgs
    {
        [DataMember]
        public Guid Id { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public DateTime? StartDate { get; set; }
        [DataMember]
        public DateTime? EndDate { get; set; }
        /// <summary>
        /// Nullable, like both dates. A null here clears the row's value when Execute runs.
        /// </summary>
        [DataMember]
        public int? Limit { get; set; }
		[DataMember]
        public string SyncId { get; set; }
    }

    [DataContract]
    public class UpdateRowUndoCommandArgs : VelrevioCommandUndoArgs
    {
        [DataMember]
        public Guid Id { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public DateTime? StartDate { get; set; }
        [DataMember]
        public DateTime? EndDate { get; set; }
        [DataMember]
        public int? Limit { get; set; }
        [DataMember]
        public string SyncId { get; set; }
    }

    public class UpdateRowCommand : VelrevioCommand<UpdateRowCommandArgs, UpdateRowUndoCommandArgs>
    {
        /// <summary>
        /// Callers must supply every field, including unchanged ones, because Execute assigns all
        /// five.
        /// </summary>
        public UpdateRowCommandArgs BuildCommandArgs(IObjectContext context, Guid userId, Guid rowId, string name, DateTime? startDate, DateTime? endDate, int? limit, string syncId)
        {
            return new UpdateRowCommandArgs() { UserId = userId, Id = rowId, Name = name, StartDate = startDate, EndDate = endDate, Limit = limit, SyncId = syncId };
        }

        public override UpdateRowUndoCommandArgs BuildUndoCommandArgs(IObjectContext context, UpdateRowCommandArgs args)
        {
            var row = context.GetRepository<BoardRow>().Single(r => r.Id.Equals(args.Id));
            return new UpdateRowUndoCommandArgs()
            {
                UserId = args.UserId,
                Id = args.Id,
                Name = row.Name,
                StartDate = row.StartDate,
                EndDate = row.EndDate,
                Limit = row.Limit,
                SyncId = row.SyncId
            };
        }

        public override UpdateRowCommandArgs BuildRedoCommandArgs(IObjectContext context, UpdateRowCommandArgs oldArgs, UpdateRowUndoCommandArgs undoArgs)
        {
            return oldArgs;
        }

        public override void Execute(IObjectContext context, UpdateRowCommandArgs args)
        {
            // No field is skipped when null, so a null Name or SyncId is written as null.
            var row = context.GetRepository<BoardRow>().Single(r => r.Id.Equals(args.Id));
            row.Name = args.Name;
            row.StartDate = args.StartDate;
            row.EndDate = args.EndDate;
            row.Limit = args.Limit;
            row.SyncId = args.SyncId;
        }

        public override void ExecuteUndo(IObjectContext context, UpdateRowUndoCommandArgs args)
        {
            // Assigns the same five properties in the same order as Execute, taking the values
            // from the snapshot.
            var row = context.GetRepository<BoardRow>().Single(r => r.Id.Equals(args.Id));
            row.Name = args.Name;
            row.StartDate = args.StartDate;
            row.EndDate = args.EndDate;
            row.Limit = args.Limit;
            row.SyncId = args.SyncId;
        }
    }
}
