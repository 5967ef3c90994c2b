/*
 * Moves one row of a board to a new position in the board's row order. BuildCommandArgs turns a
 * target index into a full list of row ids through ListMerger. BuildUndoCommandArgs and
 * BuildRedoCommandArgs each record the board's row ids in their order at the moment they are
 * called. Execute and ExecuteUndo do the same two steps: they take the row out of OrderedRows and
 * insert it again, guided by an id list. Undo args therefore hold the order from before the move
 * only if they are built before Execute runs.
 */
using Velrevio.Common.Utils;
using Velrevio.Model.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace Velrevio.Model.Commands.BoardCommands
{
    /// <summary>
    /// Forward arguments: the row to move, its board, and the complete desired order of row ids.
    /// </summary>
    [DataContract]
    public class MoveRowCommandArgs : VelrevioCommandArgs
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public Guid BoardId { get; set; }

        [DataMember]
        public List<Guid> DesiredList { get; set; }
    }

    [DataContract]
    public class MoveRowUndoCommandArgs : VelrevioCommandUndoArgs
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public Guid BoardId { get; set; }

        [DataMember]
        public List<Guid> DesiredList { get; set; }
    }

    public class MoveRowCommand : VelrevioCommand<MoveRowCommandArgs, MoveRowUndoCommandArgs>
    {

        /// <summary>
        /// Looks up the board to read its current ordered rows. BuildMoveList then builds the full
        /// id list with rowId placed at desiredIndex.
        /// </summary>
        public MoveRowCommandArgs BuildCommandArgs(IObjectContext context, Guid userId, Guid boardId, Guid rowId, int desiredIndex)
        {
            var board = context.GetRepository<Board>().Single(b => b.Id.Equals(boardId));

            return new MoveRowCommandArgs
            {
                UserId = userId,
                BoardId = boardId,
                Id = rowId,
                DesiredList = ListMerger.BuildMoveList(board.OrderedRows, r => r.Id, rowId, desiredIndex)
            };
        }

        /// <summary>
        /// Takes a snapshot of the current row id order. ExecuteUndo later uses it to put the row
        /// back where it stood.
        /// </summary>
        public override MoveRowUndoCommandArgs BuildUndoCommandArgs(IObjectContext context, MoveRowCommandArgs args)
        {
            var board = context.GetRepository<Board>().Single(b => b.Id.Equals(args.BoardId));

            return new MoveRowUndoCommandArgs
            {
                UserId = args.UserId,
                BoardId = args.BoardId,
                Id = args.Id,
                DesiredList = board.OrderedRows.Select(r => r.Id).ToList()
            };
        }

        /// <summary>
        /// Ignores oldArgs.DesiredList and undoArgs. It takes a new snapshot of the board's order
        /// as it is when redo is built.
        /// </summary>
        public override MoveRowCommandArgs BuildRedoCommandArgs(IObjectContext context, MoveRowCommandArgs oldArgs, MoveRowUndoCommandArgs undoArgs)
        {
            var board = context.GetRepository<Board>().Single(b => b.Id.Equals(oldArgs.BoardId));

            return new MoveRowCommandArgs
            {
                UserId = oldArgs.UserId,
                BoardId = oldArgs.BoardId,
                Id = oldArgs.Id,
                DesiredList = board.OrderedRows.Select(r => r.Id).ToList()
            };
        }

        public override void Execute(IObjectContext context, MoveRowCommandArgs args)
        {
            var board = context.GetRepository<Board>().Single(b => b.Id.Equals(args.BoardId));
            var row = context.GetRepository<BoardRow>().Single(r => r.Id.Equals(args.Id));

            // The row is removed first, so Insert places it fresh according to DesiredList.
            board.OrderedRows.Remove(row);
            board.OrderedRows.Insert(row, args.DesiredList);
        }

        public override void ExecuteUndo(IObjectContext context, MoveRowUndoCommandArgs args)
        {
            var board = context.GetRepository<Board>().Single(b => b.Id.Equals(args.BoardId));
            var row = context.GetRepository<BoardRow>().Single(r => r.Id.Equals(args.Id));

            // Same steps as Execute, but driven by the snapshot taken before the move.
            board.OrderedRows.Remove(row);
            board.OrderedRows.Insert(row, args.DesiredList);
        }
    }
}
