using System;
using System.Collections.Generic;
using System.Linq;
using Velrevio.Common;
using Velrevio.Common.Utils;
using Velrevio.Model.Data;
using Velrevio.Model.Events;
using Velrevio.Model.Utils;

namespace Velrevio.Model.Commands.BoardCommands
{
    /// <summary>
    /// Undoable command that inserts a new row into a board, with one section-row record per
    /// existing section, and archives the row on undo so that redo can restore it.
    /// </summary>
    public class AddRowCommand : VelrevioCommand<AddRowCommandArgs, AddRowUndoCommandArgs>
    {
        /// <summary>
        /// All ids are generated here rather than in Execute, so a replay or redo of the same args
        /// recreates the same row and section-row ids.
        /// </summary>
        public AddRowCommandArgs BuildCommandArgs(IObjectContext context, Guid userId, Guid boardId, string name, string syncId, DateTime? startDate, DateTime? endDate, bool isHidden, int insertIndex)
        {
            var newRowId = Guid.NewGuid();

            // Find the place in the list where the row should be inserted
            var board = context.GetRepository<Board>().Single(s => s.Id.Equals(boardId));

            // Build the list of the new order for the rows
            var desiredList = ListMerger.BuildInsertList<BoardRow>(board.OrderedRows, r => r.Id, newRowId, insertIndex);
            // Build the list of new ids for the section rows associated with this new row
            var sectionRows = board.OrderedSections.Select(s => Guid.NewGuid()).ToList();

            return new AddRowCommandArgs
            {
                UserId = userId,
                BoardId = boardId,
                Id = newRowId,
                Name = name,
                SyncId = syncId,
                DesiredList = desiredList,
                SectionRows = sectionRows,
                StartDate = startDate,
                EndDate = endDate,
                IsHidden = isHidden
            };

        }

        public override AddRowUndoCommandArgs BuildUndoCommandArgs(IObjectContext context, AddRowCommandArgs args)
        {
            return new AddRowUndoCommandArgs
            {
                UserId = args.UserId,
                Id = args.Id,
                BoardId = args.BoardId
            };
        }

        /// <summary>
        /// Redo reuses the original args but takes the current row order, so rows added or moved
        /// since the original insert are kept.
        /// </summary>
        public override AddRowCommandArgs BuildRedoCommandArgs(IObjectContext context, AddRowCommandArgs oldArgs, AddRowUndoCommandArgs undoArgs)
        {
            var board = context.GetRepository<Board>().Single(s => s.Id.Equals(oldArgs.BoardId));
            var desiredList = board.OrderedRows.Select(l => l.Id).ToList();
            var newArgs = oldArgs;
            newArgs.DesiredList = desiredList;
            // Setting IdForRedo makes Execute restore the archived row instead of building a new
            // one.
            newArgs.IdForRedo = oldArgs.Id;
            return newArgs;
        }

        public override void Execute(IObjectContext context, AddRowCommandArgs args)
        {
            var user = context.GetRepository<User>().Single(u => u.Id.Equals(args.UserId));

            // Fetch a list of sections on the board, to figure out their configuration.
            var board = context.GetRepository<Board>().Single(s => s.Id.Equals(args.BoardId));
            var boardSections = board.OrderedSections.ToList();

            // The section-row ids were sized to the section count when the args were built; a
            // mismatch means sections changed in between, so pairing by index would be wrong.
            if (boardSections.Count != args.SectionRows.Count)
                throw new InvalidOperationException("AddRow conflict - board section count changed.");

            // Create a new row with the name provided by the user
            var newRow = new BoardRow
            {
                Id = args.Id,
                Name = args.Name,
                SyncId = args.SyncId,
                CreatedBy = user.Name,
                CreatedDate = DateTime.Now,
                IsHidden = args.IsHidden
            };

            // On redo, restore the archived row instead of creating a new one
            if (args.IdForRedo != null)
            {
                // The restored row replaces the freshly built one, so its name, sync id and
                // creation data come from the archive rather than from args.
                newRow = ArchiveHelper.RestoreBoardRow(context, args.IdForRedo.Value);
            }
            
            // set the start and end date, regardless of whether it is a new row, or restored one
            newRow.StartDate = args.StartDate;
            newRow.EndDate = args.EndDate;

            // Put the new row at the desired location
            board.OrderedRows.Insert(newRow, args.DesiredList);

            // Create new row/section assignment records for each section on the board
            for (int i = 0; i < args.SectionRows.Count; i++)
            {
                var sectionRow = new BoardSectionRow
                {
                    Id = args.SectionRows[i],
                    CreatedBy = user.Name,
                    CreatedDate = DateTime.Now,
                    Section = boardSections[i],
                };

                // The row and the repository both get the record; the row's section rows are what
                // reference the board's sections.
                newRow.OrderedSectionRows.Add(sectionRow);
                context.GetRepository<BoardSectionRow>().Add(sectionRow);
            }
            
            // add row only as a new item. if it is being restored, it has been already added by the ArchiveHelper
            if (args.IdForRedo == null)
                context.GetRepository<BoardRow>().Add(newRow);

        }

        /// <summary>
        /// Undo archives the row before unlinking it from the board, so the archived copy can be
        /// restored by redo with the same id.
        /// </summary>
        public override void ExecuteUndo(IObjectContext context, AddRowUndoCommandArgs args)
        {
            var newRow = context.GetRepository<BoardRow>().Single(l => l.Id.Equals(args.Id));

            var board = context.GetRepository<Board>().Single(s => s.Id.Equals(args.BoardId));

            // Archive the row so it can be restored on redo
            ArchiveHelper.ArchiveAndRemoveBoardRow(context, args.UserId, null, newRow);
            board.OrderedRows.Remove(newRow);
        }
    }
}
