/*
 * Moves a lane within a board section, or into another section of the same board, as an undoable
 * command, and keeps task placement and subtask columns in step with the move. BuildCommandArgs
 * records the lane's old Order and a fresh id for a column that may be created. The undo and redo
 * builders derive target id lists from the section lanes as they stand when called. Execute points
 * the task references of the lane's columns to the destination section, reshapes columns where a
 * section that allows subtasks gains or loses its first lane, then moves the lane by DesiredList.
 * ExecuteUndo points the references back and reinserts the lane into the old section.
 */
using Velrevio.Common;
using Velrevio.Common.Utils;
using Velrevio.Model.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Velrevio.Model.Commands.BoardCommands
{

    /// <summary>
    /// Serialized payload for a lane move; when built by BuildCommandArgs, Id and LaneId both hold
    /// the lane id.
    /// </summary>
    [DataContract]
    public class MoveLaneCommandArgs : VelrevioCommandArgs
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public Guid BoardId { get; set; }

        [DataMember]
        public Guid NewSectionId { get; set; }

        [DataMember]
        public Guid OldSectionId { get; set; }

        [DataMember]
        public Guid LaneId { get; set; }

        /// <summary>
        /// Target index in the new section; Execute also treats 0 as the lane becoming first there.
        /// </summary>
        [DataMember]
        public int NewPosition { get; set; }

        /// <summary>
        /// The lane's Order value at build time; undo uses it as the index to move back to.
        /// </summary>
        [DataMember]
        public int OldPosition { get; set; }

        /// <summary>
        /// Full lane id order for the destination section, passed to OrderedLanes.Insert in
        /// Execute.
        /// </summary>
        [DataMember]
        public List<Guid> DesiredList { get; set; }

        /// <summary>
        /// Generated once at build time, so a subtask column that Execute creates gets an id that
        /// is fixed in the args.
        /// </summary>
        [DataMember]
        public Guid FirstColumnId { get; set;}

    }

    /// <summary>
    /// Undo payload with no NewPosition, since undo needs only the sections, the old position and
    /// the target id list.
    /// </summary>
    [DataContract]
    public class MoveLaneUndoCommandArgs : VelrevioCommandUndoArgs
    {
        [DataMember]
        public Guid Id { get; set; }
        [DataMember]
        public Guid BoardId { get; set; }

        [DataMember]
        public Guid NewSectionId { get; set; }

        [DataMember]
        public Guid OldSectionId { get; set; }

        [DataMember]
        public Guid LaneId { get; set; }

        [DataMember]
        public int OldPosition { get; set; }

        [DataMember]
        public List<Guid> DesiredList { get; set; }
    }

    public class MoveLaneCommand :
        VelrevioCommand<MoveLaneCommandArgs, MoveLaneUndoCommandArgs>
    {
        /// <summary>
        /// The lane is looked up inside the old section, so OldPosition is its current Order.
        /// DesiredList is computed from the destination section's lanes with the new position.
        /// </summary>
        public MoveLaneCommandArgs BuildCommandArgs(IObjectContext context,  Guid userId, Guid boardId, Guid newSectionId, Guid oldSectionId, Guid laneId, int newPosition)
        {

            var boardRepository = context.GetRepository<Board>();
            var sectionRepository = context.GetRepository<BoardSection>();
            Board board = boardRepository.Single(b => b.Id.Equals(boardId));
            BoardSection newSection = sectionRepository.Single(s => s.Id.Equals(newSectionId));
            var lane = sectionRepository.Single(s => s.Id.Equals(oldSectionId))
                                        .OrderedLanes.Single(l => l.Id.Equals(laneId));

            return new MoveLaneCommandArgs()
            {
                Id = laneId,
                BoardId = boardId,
                NewSectionId = newSectionId,
                OldSectionId = oldSectionId,
                LaneId = laneId,
                NewPosition = newPosition,
                OldPosition = lane.Order,
                DesiredList = ListMerger.BuildMoveList(newSection.OrderedLanes, l => l.Id, laneId, newPosition),
                UserId = userId,
                FirstColumnId = Guid.NewGuid()
            };
        }
 
        /// <summary>
        /// The target list is built from the old section's lanes at the time of the call, with the
        /// lane placed at OldPosition.
        /// </summary>
        public override MoveLaneUndoCommandArgs BuildUndoCommandArgs(IObjectContext context, MoveLaneCommandArgs args)
        {
            BoardSection oldSection = context.GetRepository<BoardSection>().Single(s => s.Id.Equals(args.OldSectionId));

            return new MoveLaneUndoCommandArgs()
            {
                Id = args.Id,
                BoardId = args.BoardId,
                NewSectionId = args.NewSectionId,
                OldSectionId = args.OldSectionId,
                LaneId = args.LaneId,
                OldPosition = args.OldPosition,
                UserId = args.UserId,
                DesiredList = ListMerger.BuildMoveList(oldSection.OrderedLanes, l => l.Id, args.LaneId, args.OldPosition)
            };
        }

        /// <summary>
        /// The section read here is the one named by NewSectionId, and DesiredList places the lane
        /// at NewPosition among that section's current lanes.
        /// </summary>
        public override MoveLaneCommandArgs BuildRedoCommandArgs(IObjectContext context, MoveLaneCommandArgs oldArgs, MoveLaneUndoCommandArgs undoArgs)
        {
            BoardSection oldSection = context.GetRepository<BoardSection>().Single(s => s.Id.Equals(oldArgs.NewSectionId));

            return new MoveLaneCommandArgs()
            {
                Id = oldArgs.Id,
                BoardId = oldArgs.BoardId,
                NewSectionId = oldArgs.NewSectionId,
                OldSectionId = oldArgs.OldSectionId,
                OldPosition = oldArgs.OldPosition,
                NewPosition = oldArgs.NewPosition,
                LaneId = oldArgs.LaneId,
                UserId = oldArgs.UserId,
                DesiredList = ListMerger.BuildMoveList(oldSection.OrderedLanes, l => l.Id, oldArgs.LaneId, oldArgs.NewPosition)
            };
        }

        /// <summary>
        /// Sections are looked up in the board's own OrderedSections and the lane in the old
        /// section. If the lane or either section is not found, the guard below skips every change.
        /// </summary>
        public override void Execute(IObjectContext context, MoveLaneCommandArgs args)
        {

            var userRepository = context.GetRepository<User>();
            var boardRepository = context.GetRepository<Board>();

            User userWhoExecutesAction = userRepository.Single(u => u.Id.Equals(args.UserId));

            Board board = boardRepository.Single(b => b.Id.Equals(args.BoardId));
            BoardSection newSection = board.OrderedSections.SingleOrDefault(s => s.Id.Equals(args.NewSectionId));
            BoardSection oldSection = board.OrderedSections.SingleOrDefault(s => s.Id.Equals(args.OldSectionId));
            BoardLane lane = oldSection.OrderedLanes.SingleOrDefault(l => l.Id.Equals(args.LaneId));

            if (lane != null && newSection != null && oldSection != null)
            {
            #region TASK REFERENCES BOARD SECTION UPDATES 
                // adapt taskReferences boards
                var laneColumnIds = lane.Columns.Select(c => c.Id);

                // Both queries are deferred and run when the Do call below iterates them, which
                // happens before any column is removed from the lane.
                IEnumerable<TaskReference> taskReferences = 
                    board.TaskReferences
                         .Where(tr => laneColumnIds.Contains(tr.ColumnId));

                // Each matching reference moves to the section row of the same Row whose SectionId
                // is the new section's. First throws if that Row has no such section row.
                taskReferences
                    .Do(tr => tr.SectionRow = tr.SectionRow
                                                        .Row
                                                        .OrderedSectionRows
                                                        .Where(sr => sr.SectionId.Equals(newSection.Id))
                                                        .First());

            #endregion

            #region SUBTASKS FEATURE
                // adapt subtask properties in moved lane to sections allow subtasks operations
                if (newSection.AllowSubtasks && args.NewPosition == 0)
                { // the lane is first in a section in which is allowed to have subtasks
                    // Reached only when the destination section allows subtasks and the lane goes
                    // to index 0. If the lane has a first column, every other column is merged
                    // into it; if it has none, a single column with args.FirstColumnId is created.
                    if(lane.OrderedColumns != null)
                    {
                        BoardColumn firstColumn = lane.OrderedColumns.FirstOrDefault();
                        if(firstColumn != null)
                        {
                            Guid firstColumnId = firstColumn.Id;

                            // Each other column first hands its archived task references to the
                            // first column, then is deleted from the repository and removed from
                            // the lane, so those archived entries end up on the column that
                            // remains.
                            lane.Columns.ToList() // we create a copy to avoid exception in foreach
                                        .Do(c => {
                                            if (!c.Id.Equals(firstColumnId))
                                            {
                                                FixPositionForArchivedTasks(context, c.Id, firstColumnId);
                                                context.GetRepository<BoardColumn>().Delete(c);
                                                lane.Columns.Remove(c);
                                            }
                                        });
                                    
                            firstColumn.IsQueue = false;
                        }
                        else
                        {
                            // we need to add a new Subtask column                                    
                            BoardColumn subtaskColumn = new BoardColumn()
                                                        {
                                                            CreatedBy = userWhoExecutesAction.Name,
                                                            CreatedDate = DateTime.Now,
                                                            Id = args.FirstColumnId,
                                                            IsQueue = false,
                                                            LaneId = lane.Id
                                                        };
                            // The new column is added both to the lane's ordered columns and to
                            // the column repository, with the executing user's name as creator.
                            lane.OrderedColumns.Add(subtaskColumn);
                            context.GetRepository<BoardColumn>().Add(subtaskColumn);
                        }
                    }
                }

                // Runs when the old section allows subtasks and the lane either leaves it or lands
                // at a non-zero index, since either way the old section's leading lane may change.
                if (oldSection.AllowSubtasks && (oldSection.Id != newSection.Id || args.NewPosition != 0))
                {
                    // the lane that remains first in the old section gets the subtask column
                    BoardLane firstLane = oldSection.OrderedLanes.FirstOrDefault(l => !l.Id.Equals(lane.Id));
                    // If the moved lane was the section's only lane, there is no firstLane and
                    // nothing is reshaped.
                    if (firstLane != null)
                    {
                        // Acts only if the moved lane came before firstLane. Example: with lanes A
                        // (Order 0) and B (Order 1), moving A out makes firstLane B and 0 < 1
                        // holds, so B is reduced to one column. Moving B out makes firstLane A,
                        // and 1 < 0 fails, so nothing changes.
                        if (firstLane.OrderedColumns != null && lane.Order < firstLane.Order)
                        {
                            BoardColumn firstColumn = firstLane.OrderedColumns.FirstOrDefault();
                            if (firstColumn != null)
                            {
                                Guid firstColumnId = firstColumn.Id;

                                firstLane.Columns.ToList() // we create a copy to avoid exception in foreach
                                                 .Do(c => {
                                                     if (!c.Id.Equals(firstColumnId))
                                                     {
                                                         FixPositionForArchivedTasks(context, c.Id, firstColumnId);
                                                         context.GetRepository<BoardColumn>().Delete(c);
                                                         firstLane.Columns.Remove(c);
                                                     }
                                                 });

                                firstColumn.IsQueue = false;
                            }
                            else
                            {
                                // Same as the destination case, but the column belongs to
                                // firstLane and is added through firstLane.Columns.
                                BoardColumn subtaskColumn = new BoardColumn()
                                                            {
                                                                CreatedBy = userWhoExecutesAction.Name,
                                                                CreatedDate = DateTime.Now,
                                                                Id = args.FirstColumnId,
                                                                IsQueue = false,
                                                                LaneId = firstLane.Id
                                                            };
                                firstLane.Columns.Add(subtaskColumn);
                                context.GetRepository<BoardColumn>().Add(subtaskColumn);
                            }
                        }
                    }
                }
            #endregion

                // refactor the arrays
                oldSection.OrderedLanes.Remove(lane);
                // The lane was removed from the old section just above, so on a move within one
                // section it appears only once when Insert places it by DesiredList.
                newSection.OrderedLanes.Insert(lane, args.DesiredList);
            }
        }

        /// <summary>
        /// Points every archived task reference in columnId to masterColumnId, and changes nothing
        /// when there is no match. Execute calls it before deleting a column, so that column's
        /// archived references move to a column that stays.
        /// </summary>
        public void FixPositionForArchivedTasks(IObjectContext context, Guid columnId, Guid masterColumnId)
        {
            var tasksInColumn = context.GetRepository<ArchivedTaskReference>()
                                    .Find(tr => tr.ColumnId.Equals(columnId))
                                    .ToList();

            if (tasksInColumn != null && tasksInColumn.Count() > 0)
            {               
                tasksInColumn.Do(
                    tr => {
                        tr.ColumnId = masterColumnId;
                    });
                
            }
        }

        /// <summary>
        /// Reverses Execute's task-reference step: the lane is looked up in the new section,
        /// references on its columns go back to the old section's row in the same Row, and the lane
        /// is reinserted into the old section by the undo DesiredList.
        /// </summary>
        public override void ExecuteUndo(IObjectContext context, MoveLaneUndoCommandArgs undoArgs)
        {
            var boardRepository = context.GetRepository<Board>();

            Board board = boardRepository.Single(b => b.Id.Equals(undoArgs.BoardId));
            BoardSection newSection = board.OrderedSections
                                           .SingleOrDefault(s => s.Id.Equals(undoArgs.NewSectionId));
            BoardSection oldSection = board.OrderedSections
                                           .SingleOrDefault(s => s.Id.Equals(undoArgs.OldSectionId));
            BoardLane lane = newSection.OrderedLanes
                                       .SingleOrDefault(l => l.Id.Equals(undoArgs.LaneId));

            if (lane != null && newSection != null && oldSection != null)
            {
             #region TASK REFERENCES BOARD SECTION UPDATES 
                // adapt taskReferences boards
                IEnumerable<Guid> laneColumnIds = lane.Columns.Select(c => c.Id);

                IEnumerable<TaskReference> taskReferences = board.TaskReferences
                                              .Where(tr => laneColumnIds.Contains(tr.ColumnId));
                taskReferences
                    .Do(tr => tr.SectionRow = tr.SectionRow.Row
                                                           .OrderedSectionRows
                                                           .Where(sr => sr.SectionId.Equals(oldSection.Id))
                                                           .First());
                                 

            #endregion

                // refactor the arrays
                newSection.OrderedLanes.Remove(lane);
                // Removing the lane from the new section before inserting it keeps it in only one
                // section's list.
                oldSection.OrderedLanes.Insert(lane, undoArgs.DesiredList);
            }

        }    
    }
}
