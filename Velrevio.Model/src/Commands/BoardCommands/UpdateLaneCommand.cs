/*
 * Updates a board lane's settings and grows or shrinks its work and queue columns.
 * BuildCommandArgs trims or extends the lane's current work and queue id lists to the requested
 * counts. It records the count deltas and pre-generates the Guids for any new columns, so a redo
 * with the same args recreates identical ids. Execute sets the lane's scalar fields and then calls
 * AdjustColumnsCount twice, once for work columns and then for queue columns, each reading its ids
 * from its own slice of DesiredList. Shrinking moves each card from a dropped column to the least
 * crowded kept column in the same section row. Growing inserts the new columns and then spreads
 * the lane's cards evenly across them.
 */
using Velrevio.Model.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Velrevio.Model.Commands.BoardCommands
{
    [DataContract]
    public class UpdateLaneUndoCommandArgs : VelrevioCommandUndoArgs
    {
    }

    public class UpdateLaneCommand : VelrevioCommand<UpdateLaneCommandArgs, UpdateLaneUndoCommandArgs>
    {
        private Microsoft.Practices.Prism.Events.IEventAggregator eventAggregator;

        public UpdateLaneCommand(Microsoft.Practices.Prism.Events.IEventAggregator eventAggregator)
        {
            this.eventAggregator = eventAggregator;
        }

        /// <summary>
        /// Worked example: the lane has work ids [A,B,C] and queue id [Q], and the caller asks for
        /// columns=2 and queue=3. The result is DesiredList [A,B,Q,N1,N2], ColumnDelta -1 and
        /// QueueDelta 2.
        /// </summary>
        public UpdateLaneCommandArgs BuildCommandArgs(IObjectContext context, Guid userId, Guid laneId, String name, int? limit, int columns, int queue, bool showInMyTasks, int laneState, string definitionOfDone, string color)
        {
            BoardLane lane = context.GetRepository<BoardLane>().Single(l => l.Id.Equals(laneId));

            List<Guid> desiredColumns = lane.OrderedColumns.Where(c => !c.IsQueue).Select(c => c.Id).ToList();
            List<Guid> desiredQueue = lane.OrderedColumns.Where(c => c.IsQueue).Select(c => c.Id).ToList();

            // Ids are trimmed from the end, so the earliest columns in lane order keep their ids
            // and the last ones are dropped.
            while (desiredColumns.Count > columns)
            {
                desiredColumns.RemoveAt(desiredColumns.Count - 1);
            }
            while (desiredQueue.Count > queue)
            {
                desiredQueue.RemoveAt(desiredQueue.Count - 1);

            }
            // New Guids go after the kept ids. The N-th new column of a kind therefore sits at
            // kept-count + N within that kind's slice.
            while (desiredColumns.Count < columns)
            {
                desiredColumns.Add(Guid.NewGuid());
            }
            while (desiredQueue.Count < queue)
            {
                desiredQueue.Add(Guid.NewGuid());
            }

            // The deltas are measured against the lane's current counts. When the requested counts
            // equal the current ones, both deltas are zero and AdjustColumnsCount changes no
            // columns.
            int originalColumns = lane.OrderedColumns.Where(c => !c.IsQueue).Count();
            int originalQueue = lane.OrderedColumns.Where(c => c.IsQueue).Count();

            // The queue ids are appended after the work ids. This is why the queue pass in Execute
            // offsets its index by the new work-column count.
            desiredColumns.AddRange(desiredQueue);

            return new UpdateLaneCommandArgs()
            {
                UserId = userId,
                LaneId = laneId,
                Name = name,
                Limit = limit,
                ShowInMyTasks = showInMyTasks,
                ColumnDelta = columns - originalColumns,
                QueueDelta = queue - originalQueue,
                DesiredList = desiredColumns,
                LaneState = laneState,
                DefinitionOfDone = definitionOfDone,
                Color = color
            };
        }

        public override void Execute(IObjectContext context, UpdateLaneCommandArgs args)
        {
            User user = context.GetRepository<User>().Single(u => u.Id.Equals(args.UserId));
            BoardLane lane = context.GetRepository<BoardLane>().Single(l => l.Id.Equals(args.LaneId));

            // Both lists are captured before any column is added or removed. The queue offset
            // below is the original work-column count plus the work-column delta.
            List<BoardColumn> columnNodes = lane.OrderedColumns.Where(c => !c.IsQueue).ToList();
            List<BoardColumn> queueNodes = lane.OrderedColumns.Where(c => c.IsQueue).ToList();

            // The scalar settings are written first and do not depend on the column changes that
            // follow.
            lane.Name = args.Name;
            lane.DefinitionOfDone = args.DefinitionOfDone;
            lane.Limit = args.Limit;
            lane.ShowInMyTasks = args.ShowInMyTasks;
            lane.LaneState = args.LaneState;
            lane.Color = args.Color;

            // Worked example for the offset: with 3 original work columns and ColumnDelta -1, the
            // queue pass skips 3 + (-1) = 2 entries and starts at the first queue id in
            // DesiredList.
            AdjustColumnsCount(context, user, lane, columnNodes, args.DesiredList, 0, args.ColumnDelta, false);
            AdjustColumnsCount(context, user, lane, queueNodes, args.DesiredList, columnNodes.Count + args.ColumnDelta, args.QueueDelta, true);
        }

        /// <summary>
        /// columns is the snapshot of one kind only, and columnsToSkip marks where that kind's ids
        /// begin in desiredList. A negative delta removes the last -delta columns of that kind; a
        /// positive delta adds delta new ones.
        /// </summary>
        private void AdjustColumnsCount(IObjectContext context, User user, BoardLane lane, List<BoardColumn> columns, IList<Guid> desiredList, int columnsToSkip, int columnDelta, bool isQueue)
        {
            Board board = lane.Section.Board;

            if (columnDelta < 0) // if lane is shrunk then we need to move the tasks of the columns being deleted to new columns
            {
                // With 3 columns and a delta of -1, Skip(2) selects only the third column to
                // delete and Take(2) keeps the first two.
                IEnumerable<BoardColumn> columnsBeingDeleted = columns.Skip(columns.Count + columnDelta);
                IEnumerable<BoardColumn> columnsNotBeingDeleted = columns.Take(columns.Count + columnDelta);

                foreach (BoardColumn column in columnsBeingDeleted)
                {
                    IEnumerable<TaskReference> references = context.GetRepository<TaskReference>().Find(tr => tr.ColumnId == column.Id);

                    foreach (TaskReference taskReference in references)
                    {
                        // The card is taken out of board.TaskReferences and added back only after
                        // its Column changes, so the board collection sees the move as a remove
                        // followed by an add.
                        board.TaskReferences.Remove(taskReference);
                        BoardColumn leastCrowdedColumn = this.FindLeastCrowdedColumn(context, taskReference.SectionRowId, columnsNotBeingDeleted);
                        taskReference.Column = leastCrowdedColumn;
                        board.TaskReferences.Add(taskReference);
                    }

                    // A column is detached and deleted only after all its cards have been moved
                    // off it.
                    lane.OrderedColumns.Remove(column);
                    context.GetRepository<BoardColumn>().Delete(column);
                }
            }
            else if (columnDelta > 0) // if lane is expanded then we need to adjust the tasks in the board lane
            {
                for (int i = 0; i < columnDelta; ++i)
                {
                    // The index runs past this kind's offset and its existing columns. Continuing
                    // the example, the queue pass has offset 2 and 1 existing queue column, so it
                    // reads indexes 3 and 4 (N1 and N2).
                    BoardColumn newColumn = new BoardColumn()
                    {
                        Id = desiredList[columnsToSkip + columns.Count + i],
                        IsQueue = isQueue,
                        CreatedBy = user.Name,
                        CreatedDate = DateTime.Now
                    };

                    lane.OrderedColumns.Insert(newColumn, desiredList);
                    context.GetRepository<BoardColumn>().Add(newColumn);
                }

                // Redistribution runs once per growing pass, after all new columns of that kind
                // exist. A shrinking pass only relocates the cards from deleted columns.
                this.AdjustTaskLocationsInLane(context, board, lane);
            }
        }

        /// <summary>
        /// Counts the cards in each column for the given section row only. It keeps a column only
        /// when its count is strictly lower than the best so far, so ties go to the earlier column.
        /// Counts 2, 1, 1 pick the second column, and an empty column set returns null.
        /// </summary>
        private BoardColumn FindLeastCrowdedColumn(IObjectContext context, Guid sectionRowId, IEnumerable<BoardColumn> columns)
        {
            BoardColumn leastCrowdedColumn = null;
            int numOfTasksInLeastCrowdedColumn = int.MaxValue;

            foreach (BoardColumn column in columns)
            {
                int numOfTasks = context.GetRepository<TaskReference>().Find(tr => tr.SectionRowId == sectionRowId && tr.ColumnId.Equals(column.Id)).Count();

                if (numOfTasksInLeastCrowdedColumn > numOfTasks)
                {
                    numOfTasksInLeastCrowdedColumn = numOfTasks;
                    leastCrowdedColumn = column;
                }
            }

            return leastCrowdedColumn;
        }

        /// <summary>
        /// Rebalances each section row of the lane's section separately. Each column in order
        /// receives the whole-number share (card count / lane.Columns.Count), and the remainder is
        /// dealt one card at a time from the first column on. For example, 7 cards over 3 columns
        /// end as 3, 2, 2.
        /// </summary>
        private void AdjustTaskLocationsInLane(IObjectContext context, Board board, BoardLane lane)
        {
            List<BoardSectionRow> sectionRows = context.GetRepository<BoardSectionRow>().Find(sr => sr.SectionId.Equals(lane.SectionId)).ToList();
            sectionRows.Do(sr =>
            {
                // Only cards in this lane's columns are gathered, so cards in other lanes of the
                // same section row stay where they are.
                List<TaskReference> taskReferences = sr.TaskReferences.Where(tr => lane.OrderedColumns.Select(c => c.Id).Contains(tr.ColumnId)).ToList();

                // Rows with no cards in this lane, or a lane with fewer than two columns, are left
                // unchanged.
                if (taskReferences.Count() > 0 && lane.Columns.Count > 1)
                {
                    int columnCount = lane.Columns.Count;
                    var idealTaskCountOnColumn = taskReferences.Count() / columnCount;

                    lane.OrderedColumns.Do(c =>
                    {
                        for (int i = 0; i < idealTaskCountOnColumn; i++)
                        {
                            var taskCard = taskReferences.First();
                            board.TaskReferences.Remove(taskCard);
                            taskCard.Column = c;
                            board.TaskReferences.Add(taskCard);
                            taskReferences.Remove(taskCard);
                        }
                    });

                    // j cycles through OrderedColumns and wraps back to 0, so remainder cards
                    // never land twice on one column while another has fewer.
                    int j = 0;

                    while (taskReferences.Count > 0)
                    {
                        var taskCard = taskReferences.First();
                        board.TaskReferences.Remove(taskCard);
                        taskCard.Column = lane.OrderedColumns[j];
                        board.TaskReferences.Add(taskCard);
                        taskReferences.Remove(taskCard);

                        j++;

                        if (j >= lane.OrderedColumns.Count())
                        {
                            j = 0;
                        }
                    }
                }
            });
        }

        public override UpdateLaneUndoCommandArgs BuildUndoCommandArgs(IObjectContext context, UpdateLaneCommandArgs args)
        {
            return new UpdateLaneUndoCommandArgs();
        }

        /// <summary>
        /// Redo reuses the original args, so the same pre-generated ids and deltas are applied
        /// again.
        /// </summary>
        public override UpdateLaneCommandArgs BuildRedoCommandArgs(IObjectContext context, UpdateLaneCommandArgs oldArgs, UpdateLaneUndoCommandArgs undoArgs)
        {
            return oldArgs;
        }

        public override void ExecuteUndo(IObjectContext context, UpdateLaneUndoCommandArgs undoArgs)
        {
        }
    }
}
