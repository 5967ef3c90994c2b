/*
 * Adds a section to a board and gives every existing row a section-row record that links it to the
 * new section, with undo and redo. BuildCommandArgs fixes all new ids up front: the section id and
 * one section-row id per row. Execute then creates records with exactly those ids, and
 * BuildUndoCommandArgs copies them into the undo args. ExecuteUndo takes the section out of the
 * board order, deletes its section-row records and archives the section. BuildRedoCommandArgs
 * refreshes the desired order from the board's current sections before Execute runs again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velrevio.Common;
using Velrevio.Common.Utils;
using Velrevio.Model.Data;
using Velrevio.Model.Events;
using System.Runtime.Serialization;
using Velrevio.Model.Utils;


namespace Velrevio.Model.Commands.BoardCommands
{
    /// <summary>
    /// Pairs an existing row with the id its new section-row record will get, so the id is chosen
    /// when the args are built and stays the same after serialization.
    /// </summary>
    [DataContract]
    public class RowSectionRowMap
    {
        [DataMember]
        public Guid RowId { get; set; }

        [DataMember]
        public Guid SectionRowId { get; set; }
    }

    [DataContract]
    public class AddSectionCommandArgs : VelrevioCommandArgs

    {
        [DataMember]
        public Guid BoardId { get; set; }

        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public int? Limit { get; set; }

        [DataMember]
        public bool AllowSubtasks { get; set; }

        /// <summary>
        /// Section ids in the order the board should hold after the insert; Execute passes this
        /// list to OrderedSections.Insert together with the new section.
        /// </summary>
        [DataMember]
        public List<Guid> DesiredList { get; set; }

        /// <summary>
        /// One entry per row that existed when the args were built.
        /// </summary>
        [DataMember]
        public List<RowSectionRowMap> RowSectionRowMaps { get; set; }
    }

    [DataContract]
    public class AddSectionUndoCommandArgs : VelrevioCommandUndoArgs
    {
        [DataMember]
        public Guid BoardId { get; set; }

        [DataMember]
        public Guid Id { get; set; }

        /// <summary>
        /// Ids of the section-row records Execute created, one per entry of RowSectionRowMaps.
        /// </summary>
        [DataMember]
        public List<Guid> SectionRowsToRemove { get; set; }
    }

    public class AddSectionCommand : VelrevioCommand<AddSectionCommandArgs, AddSectionUndoCommandArgs>
    {
        public AddSectionCommandArgs BuildCommandArgs(IObjectContext context, Guid userId,
            Guid boardId, string name, int? limit, bool allowSubtasks, int insertIndex)
        {
            var newSectionId = Guid.NewGuid();

            var board = context.GetRepository<Board>().Single(b => b.Id.Equals(boardId));

            // ListMerger builds the target order from the current sections, the new section id and
            // insertIndex, keyed by each section's Id.
            var desiredList = ListMerger.BuildInsertList<BoardSection>(board.OrderedSections, s => s.Id, newSectionId, insertIndex);
            var rows = board.OrderedRows.Select(r => r.Id);

            // One fresh Guid per row: a board with three rows yields three maps, and Execute later
            // creates three section-row records. Rows added after this point get no record from
            // this command.
            var rowSectionRowMaps = rows.Select(r => new RowSectionRowMap { RowId = r, SectionRowId = Guid.NewGuid() }).ToList();

            return new AddSectionCommandArgs
            {
                UserId = userId,
                BoardId = boardId,
                Id = newSectionId,
                Name = name,
                Limit = limit,
                AllowSubtasks = allowSubtasks,
                DesiredList = desiredList,
                RowSectionRowMaps = rowSectionRowMaps
            };
        }

        public override AddSectionUndoCommandArgs BuildUndoCommandArgs(IObjectContext context, AddSectionCommandArgs args)
        {
            return new AddSectionUndoCommandArgs
            {
                UserId = args.UserId,
                BoardId = args.BoardId,
                Id = args.Id,
                SectionRowsToRemove = args.RowSectionRowMaps.Select(r => r.SectionRowId).ToList()
            };
        }

        public override AddSectionCommandArgs BuildRedoCommandArgs(IObjectContext context, 
            AddSectionCommandArgs oldArgs, AddSectionUndoCommandArgs undoArgs)
        {
            var board = context.GetRepository<Board>().Single(b => b.Id.Equals(oldArgs.BoardId));
            // After undo the section is no longer in OrderedSections, so this list holds the
            // board's present section order at redo time.
            var desiredList = board.OrderedSections.Select(s => s.Id).ToList();

            // newArgs is the same object as oldArgs, so setting DesiredList changes the stored
            // args in place.
            var newArgs = oldArgs;
            newArgs.DesiredList = desiredList;

            return newArgs;
        }
        public override void Execute(IObjectContext context, AddSectionCommandArgs args)
        {
            var board = context.GetRepository<Board>().Single(b => b.Id.Equals(args.BoardId));
            var user = context.GetRepository<User>().Single(u => u.Id.Equals(args.UserId));
           
            var section = new BoardSection
            {
                Id = args.Id,
                BoardId = args.BoardId,
                Name = args.Name,
                CreatedBy = user.Name,
                CreatedDate = DateTime.Now,
                Limit = args.Limit,
                AllowSubtasks = args.AllowSubtasks
            };

            // Position of the new id within the desired order.
            var indexOfSectionToInsert = args.DesiredList.IndexOf(section.Id);

            // Insert the section at the desired location
            board.OrderedSections.Insert(section, args.DesiredList);

            // The back-reference is set after the insert, so the section points at the board that
            // now lists it before it is added to the repository.
            section.Board = board;
            context.GetRepository<BoardSection>().Add(section);

            // Add a new row/section mapping between every row and this section.
            args.RowSectionRowMaps.Do(rm =>
            {
                // Each mapped row is fetched by the id stored in the args. The new record is
                // attached both to that row's SectionRows and to the repository.
                var row = context.GetRepository<BoardRow>().Single(r => r.Id.Equals(rm.RowId));
                var sectionRow = new BoardSectionRow
                {
                    CreatedBy = user.Name,
                    CreatedDate = DateTime.Now,
                    Id = rm.SectionRowId,
                    RowId = row.Id,
                    SectionId = section.Id,
                    Section = section
                };

                row.SectionRows.Add(sectionRow);

                context.GetRepository<BoardSectionRow>().Add(sectionRow);
            });
        }

        public override void ExecuteUndo (IObjectContext context, AddSectionUndoCommandArgs args)
        {
            var board = context.GetRepository<Board>().Single(b => b.Id.Equals(args.BoardId));
            var section = context.GetRepository<BoardSection>().Single(s => s.Id.Equals(args.Id));

            // The section leaves the board's order first; its section-row records are then found
            // by SectionId rather than through the row maps.
            board.OrderedSections.Remove(section);

            var sectionRows = context.GetRepository<BoardSectionRow>().Find(sr => sr.SectionId.Equals(section.Id));
            // ToList takes a snapshot of the matches before any Delete, so deletions do not run
            // against the query while it is being enumerated.
            sectionRows.ToList().Do(sr => context.GetRepository<BoardSectionRow>().Delete(sr));

            // In order to keep track of the section in the case that it gets restored (redo),
            // keep it in the archive instead of deleting it.
            ArchiveHelper.ArchiveAndRemoveBoardSection(context, args.UserId, null, section);

        }
    }
}
