/*
 * Removes a lane from a board section, archives it, and can restore it on undo. BuildCommandArgs
 * fixes the lane, section, user and a fresh column id. BuildUndoCommandArgs snapshots the
 * section's lane id order so ExecuteUndo can reinsert the restored lane in place. Execute first
 * reshapes the lane that becomes first when an order-zero lane is removed from a section that
 * allows subtasks. It then publishes LaneDeleteEvent, drops the lane from the ordered list and
 * archives it. Redo replays the original args unchanged.
 */
using Velrevio.Common;
using Velrevio.Model.Data;
using Velrevio.Model.Events;
using Velrevio.Model.Utils;
using Microsoft.Practices.Prism.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Velrevio.Model.Commands.BoardCommands
{
    [DataContract]
    public class RemoveLaneCommandArgs : VelrevioCommandArgs
    {
        [DataMember]
        public Guid Id { set; get; }

        [DataMember]
        public Guid SectionId { set; get; }

        /// <summary>
        /// Generated once per build, so a redo that reuses these args creates the replacement
        /// column with the same id.
        /// </summary>
        [DataMember]
        public Guid FirstColumnId { get; set; }
    }

    [DataContract]
    public class RemoveLaneUndoCommandArgs : VelrevioCommandUndoArgs
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public Guid SectionId { get; set; }

        /// <summary>
        /// Lane ids of the section before removal, used as the target order when the restored lane
        /// is reinserted.
        /// </summary>
        [DataMember]
        public List<Guid> DesiredList { get; set; }
    }

    public class RemoveLaneCommand : VelrevioCommand<RemoveLaneCommandArgs, RemoveLaneUndoCommandArgs>
    {
        private readonly IEventAggregator eventAggregator;

        public RemoveLaneCommand(IEventAggregator eventAggregator)
        {
            this.eventAggregator = eventAggregator;
        }

        public RemoveLaneCommandArgs BuildCommandArgs(IObjectContext context, Guid userId, Guid sectionId, Guid laneId)
        {
            return new RemoveLaneCommandArgs
            {
                Id = laneId,
                UserId = userId,
                SectionId = sectionId,
                FirstColumnId = Guid.NewGuid()
            };
        }

        public override RemoveLaneUndoCommandArgs BuildUndoCommandArgs(IObjectContext context, RemoveLaneCommandArgs args)
        {
            var undoArgs = new RemoveLaneUndoCommandArgs();
            undoArgs.Id = args.Id;
            undoArgs.SectionId = args.SectionId;
            // The section must exist, because Single expects exactly one match. The ids are read
            // from Lanes, not OrderedLanes.
            undoArgs.DesiredList = context.GetRepository<BoardSection>()
                                            .Single(s => s.Id.Equals(args.SectionId)).Lanes
                                            .Select(l => l.Id)
                                            .ToList();
            return undoArgs;
        }

        public override RemoveLaneCommandArgs BuildRedoCommandArgs(IObjectContext context, RemoveLaneCommandArgs oldArgs, RemoveLaneUndoCommandArgs undoArgs)
        {
            return oldArgs;
        }

        public override void Execute(IObjectContext context, RemoveLaneCommandArgs args)
        {
            var user = context.GetRepository<User>().Single(u => u.Id.Equals(args.UserId));
            var section = context.GetRepository<BoardSection>().Single(s => s.Id.Equals(args.SectionId));
            var lane = context.GetRepository<BoardLane>().Single(l => l.Id.Equals(args.Id));

            // This path runs only when the removed lane has order zero in a section that allows
            // subtasks. The next lane in order then becomes first and is cut down to a single
            // non-queue column. Example: with lanes A (order 0), B and C, removing A leaves B with
            // its first column only; B's other columns are deleted.
            if (section.OrderedLanes != null && section.AllowSubtasks && lane.Order == 0)
            {
                // Skips the lane being removed, which is still in OrderedLanes at this point.
                var firstLane = section.OrderedLanes.FirstOrDefault(l => !l.Id.Equals(lane.Id));
                if (firstLane != null)
                {
                    if (firstLane.OrderedColumns != null)
                    {
                        var firstLaneFirstColumn = firstLane.OrderedColumns.FirstOrDefault();
                        if (firstLaneFirstColumn != null)
                        {
                            var masterId = firstLaneFirstColumn.Id;
                            // Iterates a copied list because each pass removes a column from
                            // firstLane.Columns.
                            firstLane.Columns.ToList().Do(c =>
                            {
                                if (!c.Id.Equals(masterId))
                                {
                                    // Archived task references are moved off this column before it
                                    // is deleted from the repository.
                                    FixPositionForArchivedTasks(context, c.Id, masterId, section);
                                    context.GetRepository<BoardColumn>().Delete(c);
                                    firstLane.Columns.Remove(c);
                                }
                            });
                            firstLaneFirstColumn.IsQueue = false;
                        }
                        else
                        {
                            // If the new first lane has no columns, it gets one new non-queue
                            // column that uses the id fixed in the args.
                            var newFirstColumn = new BoardColumn
                            {
                                CreatedBy = user.Name,
                                CreatedDate = DateTime.Now,
                                Id = args.FirstColumnId,
                                IsQueue = false,
                                LaneId = firstLane.Id
                            };
                            firstLane.Columns.Add(newFirstColumn);
                            context.GetRepository<BoardColumn>().Add(newFirstColumn);
                        }
                    }
                }
            }
            // Published before the lane leaves OrderedLanes and is archived.
            eventAggregator.GetEvent<LaneDeleteEvent>().Publish(lane.Id);
            section.OrderedLanes.Remove(lane);
            ArchiveHelper.ArchiveAndRemoveBoardLane(context, args.UserId, null, lane);
        }

        /// <summary>
        /// Moves archived task references off a column that is about to be deleted. With more than
        /// two ordered lanes, the references go to the first column of the lane at index 2, which
        /// is the third lane while the removed lane is still listed. If that lane has no column, or
        /// there are two lanes or fewer, they go to the master column. Example: four lanes send
        /// them to the third lane's first column; two lanes send them to the master.
        /// </summary>
        public void FixPositionForArchivedTasks(IObjectContext context, Guid columnId, Guid masterColumnId, BoardSection section)
        {
            var references = context.GetRepository<ArchivedTaskReference>().Find(tr => tr.ColumnId.Equals(columnId)).ToList();
            if (references != null && references.Count() > 0)
            {
                if (section.OrderedLanes != null && section.OrderedLanes.Count() > 2)
                {
                    var firstLaneAfterSubtasks = section.OrderedLanes.ElementAt(2);
                    var column = firstLaneAfterSubtasks.OrderedColumns.FirstOrDefault();
                    if (column != null)
                    {
                        references.Do(tr =>
                        {
                            tr.ColumnId = column.Id;
                        });
                    }
                    else
                    {
                        references.Do(tr =>
                        {
                            tr.ColumnId = masterColumnId;
                        });
                    }

                }
                else
                {
                    references.Do(tr =>
                    {
                        tr.ColumnId = masterColumnId;
                    });
                }
            }
        }

        /// <summary>
        /// Restores the archived lane and inserts it into OrderedLanes, using the id order saved
        /// before removal.
        /// </summary>
        public override void ExecuteUndo(IObjectContext context, RemoveLaneUndoCommandArgs undoArgs)
        {
            var section = context.GetRepository<BoardSection>().Single(s => s.Id.Equals(undoArgs.SectionId));
            var restoredLane = ArchiveHelper.RestoreBoardLane(context, undoArgs.Id);
            section.OrderedLanes.Insert(restoredLane, undoArgs.DesiredList);
        }
    }
}
