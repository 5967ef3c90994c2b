/*
 * Defines the serialized args for adding a lane and for undoing it, and the command that creates
 * the lane with one initial column. BuildCommandArgs fixes the lane id, the column id and the
 * desired lane order up front, so Execute, undo and redo all work from the same ids. Execute can
 * also move task references onto the new column when the lane becomes the first in its section.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Velrevio.Model.Data;
using System;
using System.Linq;
using Velrevio.Common.Utils;

namespace Velrevio.Model.Commands.BoardCommands
{
    [DataContract]
    public class AddLaneCommandArgs : VelrevioCommandArgs
    {
        [DataMember]
        public Guid SectionId { get; set; }

        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public int? Limit { get; set; }

        [DataMember]
        public Guid NewColumnId { get; set; }

        [DataMember]
        public List<Guid> DesiredList { get; set; }
    }

    [DataContract]
    public class AddLaneUndoCommandArgs : VelrevioCommandUndoArgs
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public Guid SectionId { get; set; }
    }

    public class AddLaneCommand : VelrevioCommand<AddLaneCommandArgs, AddLaneUndoCommandArgs>
    {

        /// <summary>
        /// Generates both the lane id and its first column id here. The section must exist in the
        /// context or Single throws. DesiredList is built from the section's current lane ids, the
        /// new lane id and insertIndex.
        /// </summary>
        public AddLaneCommandArgs BuildCommandArgs(IObjectContext context, Guid userId, Guid sectionId, string name, int? limit,int insertIndex)
        {
            var laneId = Guid.NewGuid();
            var section = context.GetRepository<BoardSection>().Single(s => s.Id.Equals(sectionId));
            var list = ListMerger.BuildInsertList<BoardLane>(section.OrderedLanes, l => l.Id, laneId, insertIndex);

            return new AddLaneCommandArgs { UserId = userId, SectionId = sectionId, Id = laneId, Name = name,Limit=limit, NewColumnId = Guid.NewGuid(), DesiredList = list };
         
        }

        public override AddLaneUndoCommandArgs BuildUndoCommandArgs(IObjectContext context, AddLaneCommandArgs args)
        {
            return new AddLaneUndoCommandArgs { UserId = args.UserId, Id = args.Id, SectionId = args.SectionId };
        }

        /// <summary>
        /// Refreshes DesiredList with the section's current lane ids. Because newArgs refers to the
        /// same object as oldArgs, the stored args change in place and keep the original lane and
        /// column ids.
        /// </summary>
        public override AddLaneCommandArgs BuildRedoCommandArgs(IObjectContext context, AddLaneCommandArgs oldArgs, AddLaneUndoCommandArgs undoArgs)
        {
            var section = context.GetRepository<BoardSection>().Single(s => s.Id.Equals(oldArgs.SectionId));
            var list = section.OrderedLanes.Select(l => l.Id).ToList();
            var newArgs = oldArgs;
            newArgs.DesiredList = list;

            return newArgs;
        }

        public override void Execute(IObjectContext context, AddLaneCommandArgs args)
        {
            var user = context.GetRepository<User>().Single(u => u.Id.Equals(args.UserId));
            var section = context.GetRepository<BoardSection>().Single(s=>s.Id.Equals(args.SectionId));
            // A new lane always gets ShowInMyTasks set to true, and its single column is not a
            // queue.
            var lane = new BoardLane { Id = args.Id, Name = args.Name,Limit=args.Limit,CreatedBy=user.Name,CreatedDate=DateTime.Now,ShowInMyTasks=true };
            var column = new BoardColumn() { Id = args.NewColumnId, LaneId = lane.Id, IsQueue = false, CreatedBy = user.Name, CreatedDate = DateTime.Now };
            lane.OrderedColumns.Add(column);
            // The check below must run before the lane is inserted: it reads
            // section.OrderedLanes.First() as the current first lane, which after the Insert call
            // would be the new lane itself. DesiredList.First() throws if the list is empty.
            context.GetRepository<BoardColumn>().Add(column);

            //If this will be the first lane translate any existing task references from the master column for the section to the new column
            if (args.DesiredList.First() == lane.Id && section.AllowSubtasks && section.OrderedLanes.Count()>0 && section.OrderedLanes.First().Columns.Count>0)
            {
                // For example, with lanes A and B and a DesiredList that starts with the new id,
                // every reference in A's first column moves to the new lane's column, provided the
                // section allows subtasks.
                var currentMasterColumn = section.OrderedLanes.First().Columns.First();

                var taskRefs = context.GetRepository<TaskReference>().Find(tr => tr.ColumnId.Equals(currentMasterColumn.Id));
                taskRefs.Do(tr => tr.ColumnId = column.Id);
            }

            section.OrderedLanes.Insert(lane, args.DesiredList);
            context.GetRepository<BoardLane>().Add(lane);

        }

        /// <summary>
        /// Removes the lane from the section order, then archives and removes it, passing the user
        /// from the undo args and null as the second argument.
        /// </summary>
        public override void ExecuteUndo(IObjectContext context, AddLaneUndoCommandArgs args)
        {
            var lane = context.GetRepository<BoardLane>().Single(l => l.Id.Equals(args.Id));
            var section = context.GetRepository<BoardSection>().Single(s => s.Id.Equals(args.SectionId));
            section.OrderedLanes.Remove(lane);

            Velrevio.Model.Utils.ArchiveHelper.ArchiveAndRemoveBoardLane(context, args.UserId, null, lane);
        }
    }
}
