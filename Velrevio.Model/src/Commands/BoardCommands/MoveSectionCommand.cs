/*
 * Reorders the sections of a board as an undoable command. BuildCommandArgs records the section's
 * current Order and the target index, and turns the index into a full id order with
 * ListMerger.BuildMoveList. The undo and redo builders recompute such a list from the board's
 * sections as they stand when called, using the old or the new position. Execute and ExecuteUndo
 * each remove the section from OrderedSections and insert it back by the list they are given.
 */
using Velrevio.Common.Utils;
using Velrevio.Model.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Velrevio.Model.Commands.BoardCommands
{

    [DataContract]
    public class MoveSectionCommandArgs : VelrevioCommandArgs
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public Guid BoardId { get; set; }

        /// <summary>
        /// The section's Order before the move, read in BuildCommandArgs; undo moves the section
        /// back to this index.
        /// </summary>
        [DataMember]
        public int OldPostion { get; set; }

        [DataMember]
        public int NewPosition { get; set; }

        /// <summary>
        /// Full section id order after the move, used by the Insert call in Execute.
        /// </summary>
        [DataMember]
        public List<Guid> DesiredList { get; set; }

    }

    [DataContract]
    public class MoveSectionUndoCommandArgs : VelrevioCommandUndoArgs
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public Guid BoardId { get; set; }

        [DataMember]
        public int OldPostion { get; set; }

        [DataMember]
        public List<Guid> DesiredList { get; set; }

    }

    public class MoveSectionCommand :
        VelrevioCommand<MoveSectionCommandArgs, MoveSectionUndoCommandArgs>
    {
        public MoveSectionCommandArgs BuildCommandArgs(IObjectContext context, Guid userId, Guid boardId, Guid sectionId, int desiredIndex)
        {
            var boardRepository = context.GetRepository<Board>();

            Board board = boardRepository.Single(b => b.Id.Equals(boardId));
            // Single throws unless exactly one of the board's sections has this id, so the old
            // position is always read from a section on this board.
            int oldPosition = board.OrderedSections.Single(s => s.Id.Equals(sectionId)).Order;

            return new MoveSectionCommandArgs()
            {
                UserId = userId,
                BoardId = boardId,
                Id = sectionId,
                OldPostion = oldPosition,
                NewPosition =  desiredIndex,
                DesiredList = ListMerger.BuildMoveList(board.OrderedSections, r => r.Id, sectionId, desiredIndex)
            };
        }
        /// <summary>
        /// Rebuilds the list from the board's sections at the time of the call and places the
        /// section at OldPostion.
        /// </summary>
        public override MoveSectionUndoCommandArgs BuildUndoCommandArgs(IObjectContext context, MoveSectionCommandArgs args)
        {
            var boardRepository = context.GetRepository<Board>();

            Board board = boardRepository.Single(b => b.Id.Equals(args.BoardId));

            return new MoveSectionUndoCommandArgs()
            {
                UserId = args.UserId,
                BoardId = args.BoardId,
                Id = args.Id,
                OldPostion = args.OldPostion,
                DesiredList = ListMerger.BuildMoveList(board.OrderedSections, r => r.Id, args.Id, args.OldPostion)
            };
        }

        /// <summary>
        /// Reads the current sections again and places the section at NewPosition, so redo uses the
        /// board's current order rather than reusing oldArgs.DesiredList.
        /// </summary>
        public override MoveSectionCommandArgs BuildRedoCommandArgs(IObjectContext context, MoveSectionCommandArgs oldArgs, MoveSectionUndoCommandArgs undoArgs)
        {
            var boardRepository = context.GetRepository<Board>();
            Board board = boardRepository.Single(b => b.Id.Equals(oldArgs.BoardId));

            return new MoveSectionCommandArgs()
            {
                UserId = oldArgs.UserId,
                BoardId = oldArgs.BoardId,
                Id = oldArgs.Id,
                OldPostion = oldArgs.OldPostion,
                NewPosition = oldArgs.NewPosition,
                DesiredList = ListMerger.BuildMoveList(board.OrderedSections, r => r.Id, oldArgs.Id, oldArgs.NewPosition)
            };
        }
        public override void Execute(IObjectContext context, MoveSectionCommandArgs args)
        {

            var boardRepository = context.GetRepository<Board>();
            var sectionRepository = context.GetRepository<BoardSection>();
            Board board = boardRepository.Single(b => b.Id.Equals(args.BoardId));
            BoardSection section = sectionRepository.Single(s => s.Id.Equals(args.Id));

            // The section is taken out before Insert so it appears once when placed by
            // DesiredList. The section itself is loaded by id from the section repository, not
            // from the board.
            board.OrderedSections.Remove(section);
            board.OrderedSections.Insert(section, args.DesiredList);

        }

        public override void ExecuteUndo(IObjectContext context, MoveSectionUndoCommandArgs args)
        {

            var boardRepository = context.GetRepository<Board>();
            var sectionRepository = context.GetRepository<BoardSection>();
            Board board = boardRepository.Single(b => b.Id.Equals(args.BoardId));
            BoardSection section = sectionRepository.Single(s => s.Id.Equals(args.Id));

            board.OrderedSections.Remove(section);
            board.OrderedSections.Insert(section, args.DesiredList);

        }
    }
}
