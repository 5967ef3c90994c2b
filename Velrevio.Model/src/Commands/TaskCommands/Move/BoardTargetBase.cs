/*
 * Places moved tasks on a target board cell, with subclasses supplying how child references are
 * put. GetMoveInfo decides whether the target needs a new section row and which ordered list of
 * reference ids the moved reference should join; the result goes into a BoardTargetInfo. PutTasks
 * takes that info and a TaskMoveData from the source side. It resolves the column, falling back
 * from an archived one, and creates, finds or restores the section row. It then re-links the
 * reference and task in order, sets the task's parent, and places each child either as a live or
 * an archived reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velrevio.Common.Utils;
using Velrevio.Model.Data;
using Velrevio.Model.Utils;

namespace Velrevio.Model.Commands.TaskCommands.Move
{
    public abstract class BoardTargetBase
    {
        protected abstract void PutChildReference(IObjectContext context, User user, Board board, BoardSectionRow sectionRow, TaskReference childReference, Boolean addChildReferences);

        public BoardTargetInfo GetMoveInfo(IObjectContext context, BoardColumn column, BoardSectionRow sectionRow, Guid taskReferenceId, List<Guid> desiredList, Boolean preventNewRow)
        {
            var info = new BoardTargetInfo();
			// Without a column, the first column of the first lane of the first section of the
			// row's board is used.
			if (column == null)
				column = sectionRow.Section.Board.Sections.First().Lanes.First().Columns.First();
            info.ColumnId = column.Id;
            // A non-empty row in a master column needs its own target section row.
            var addSectionRow = column.IsMaster && sectionRow != null && !sectionRow.IsEmpty;
            var addSubtask = sectionRow == null || (sectionRow.Section.AllowSubtasks && !sectionRow.IsEmpty && (!(sectionRow.TaskReferences.Count() == 1 || sectionRow.MasterTaskReference != null) || (sectionRow.TaskReferences.Count() == 1 && !sectionRow.TaskReferences.First().Id.Equals(taskReferenceId) && sectionRow.MasterTaskReference == null)));

            if ((addSubtask || addSectionRow) && !preventNewRow && (sectionRow.TaskReferences.Count() == 1 && sectionRow.MasterTaskReference == null || 
                sectionRow.MasterTaskReference != null && sectionRow.MasterTaskReference.Id != taskReferenceId))    
            {
                //This is either a Master row, and we want to add a target row or it's the row of the other template and we want to add a subtask.

                // This is a new Main Task
                //  an extra SectionRow needs to be created for the target BoardColumn
                info.CreateNewSectionRow = true;
                // In this branch the new section row is placed right after the target one; if the
                // target sits at index 1 of the row's ordered section rows, the new id is inserted
                // at position 2.
                info.SectionRowId = Guid.NewGuid();
                //setting desiredlist to the taskReferenceId means Create the new TaskReference for the DesiredTask
                info.DesiredTaskReferenceList = new List<Guid> { taskReferenceId };

                var row = sectionRow.Row;
                var desired = row.OrderedSectionRows;
                //Build a new section row list with the new section row in it.
				var desiredSectionRowList = ListMerger.BuildInsertList(row.OrderedSectionRows, sr => sr.Id, info.SectionRowId, desired.IndexOf(sectionRow) + 1);

                info.RowId = sectionRow.RowId;
                info.DesiredSectionRowList = desiredSectionRowList;
            }
            else
            {
                //Set the list of TaskReferences for reference generation.
                info.CreateNewSectionRow = false;
                info.SectionRowId = sectionRow.Id;
                info.RowId = sectionRow.RowId;
                info.DesiredTaskReferenceList = desiredList;
            }
            return info;
        }

        /// <summary>
        /// Builds the desired id list from the references already in the target cell, ordered by
        /// Order, with the moved id placed at insertIndex, then delegates to the list overload.
        /// </summary>
        public BoardTargetInfo GetMoveInfo(IObjectContext context, BoardColumn column, BoardSectionRow sectionRow, Guid taskReferenceId, Int32 insertIndex, Boolean preventNewRow)
        {
            var desiredTaskReferences = context.GetRepository<TaskReference>().Find(tr => tr.ColumnId.Equals(column.Id) && tr.SectionRowId.Equals(sectionRow.Id)).OrderBy(tr => tr.Order);
            var desiredTaskReferenceIds = ListMerger.BuildMoveList(desiredTaskReferences, r => r.Id, taskReferenceId, insertIndex);
            return GetMoveInfo(context, column, sectionRow, taskReferenceId, desiredTaskReferenceIds, preventNewRow);
        }

        public void PutTasks(
            IObjectContext context,
            User user,
            TaskMoveData data,
            BoardTargetInfo targetInfo,
            Boolean addTask,
            Boolean addTaskReference,
            Boolean addChildren,
            Boolean addChildReferences)
        {
            var column = context.GetRepository<BoardColumn>().Find(c => c.Id.Equals(targetInfo.ColumnId)).FirstOrDefault();
            // If the target column no longer exists but is archived, the first ordered column of
            // the first ordered lane and section of the row's board is used instead.
            if (column == null)
            {
                var archivedColumn = context.GetRepository<ArchivedBoardColumn>().Find(c => c.Id.Equals(targetInfo.ColumnId)).FirstOrDefault();
                if (archivedColumn != null)
                {
                    var row = context.GetRepository<BoardRow>().Find(br => br.Id.Equals(targetInfo.RowId)).FirstOrDefault();
                    var board = context.GetRepository<Board>().Single(b => b.Id.Equals(row.BoardId));
                    column = board.OrderedSections.First().OrderedLanes.First().OrderedColumns.First();
                }
            }
            BoardSectionRow sectionRow = null;

            if (targetInfo.CreateNewSectionRow)
            {
                var row = context.GetRepository<BoardRow>().Single(r => r.Id.Equals(targetInfo.RowId));
                var section = column.Lane.Section;
                sectionRow = new BoardTarget().CreateSectionRow(context, user, targetInfo.SectionRowId, row, section, targetInfo.DesiredSectionRowList);
            }
            else
            {
                sectionRow = context.GetRepository<BoardSectionRow>().Find(sr => sr.Id.Equals(targetInfo.SectionRowId)).FirstOrDefault();
                if (sectionRow == null)
                    sectionRow = ArchiveHelper.RestoreBoardSectionRow(context, targetInfo.SectionRowId, true);
            }

            PutTasks(context, user, data, targetInfo.DesiredTaskReferenceList, column, sectionRow, addTask, addTaskReference, addChildren, addChildReferences);
        }

        public void PutTasks(
           IObjectContext context,
           User user,
           TaskMoveData data,
           IList<Guid> desiredList,
           BoardColumn column,
           BoardSectionRow sectionRow,
           Boolean addTask,
           Boolean addTaskReference,
           Boolean addChildren,
           Boolean addChildReferences)
        {
            var task = data.Task;

            Board board = null;
            if (sectionRow.Row != null)
            {
                board = sectionRow.Row.Board;
            }
            else
            {
                var row = context.GetRepository<BoardRow>().Single(r => r.Id.Equals(sectionRow.RowId));
                board = context.GetRepository<Board>().Single(b => b.Id.Equals(row.BoardId));
            }

            // Single requires exactly one reference for the main task in data.References and
            // throws on zero or several.
            var reference = data.References.Where(tr => tr.TaskId.Equals(task.Id)).Single();
            var oldColumnId = reference.ColumnId;
            reference.Task = task;
            reference.Column = column;
            reference.SectionRow = sectionRow;
            var desiredTaskReferences = board.TaskReferences.Where(tr => tr.ColumnId.Equals(column.Id) && tr.SectionRowId.Equals(sectionRow.Id)).OrderBy(tr => tr.Order).ToList();
            // The moved reference is merged into the cell's ordered references according to
            // desiredList, and each item's Order is set to its new index.
            desiredTaskReferences.AddOrderedItem(reference, (b, i) => b.Order = i, desiredList, i => i.Id);
            board.TaskReferences.Add(reference);
            if (addTaskReference)
                context.GetRepository<TaskReference>().Add(reference);

            // The task becomes top-level unless it lands in a detail column of a row whose master
            // task is a different task; then it becomes that master's child.
            if (!column.IsDetail || sectionRow.MasterTaskReference == null || sectionRow.MasterTaskReference.Task == task)
            {
                // Just remove the parent id, this is the new Main task.
                task.ParentTask = null;
                task.ParentTaskId = null;
            }
            else
            {
                // This task should be a child of sectionRow.MasterTaskReference.Task
                var desiredTaskIds = desiredList.Select(g => board.TaskReferences.SingleOrDefault(tr => tr.Id.Equals(g))).Where(tr => tr != null).Select(tr => tr.TaskId).ToList();
                if (sectionRow.MasterTaskReference.Task.OrderedChildTasks.Contains(task))
                    sectionRow.MasterTaskReference.Task.OrderedChildTasks.Remove(task);
                sectionRow.MasterTaskReference.Task.OrderedChildTasks.Insert(task, desiredTaskIds);
                task.ParentTask = sectionRow.MasterTaskReference.Task;
            }

            if (addTask)
                context.GetRepository<Task>().Add(task);
            foreach (var child in data.Children)
                if (addChildren)
                    context.GetRepository<Task>().Add(child);

            // Runs before child references are placed, while task.ChildTasks still describes the
            // moved tree.
            UpdateArchivedChildTasks(task, oldColumnId, column.Id, context);

            foreach (var child in data.Children)
            {
                var childReference = data.References.Where(tr => tr.TaskId.Equals(child.Id)).Single();
                Task parent = null;
                if (child.ParentTaskId.HasValue)
                    parent = data.Task.Id.Equals(child.ParentTaskId.Value) ? data.Task : null;

                //Both children and child references are put here
                if (!child.ParentTaskId.HasValue || (parent != null && !parent.ParentTaskId.HasValue))
                    PutChildReference(context, user, board, sectionRow, childReference, addChildReferences);
                else
                    PutArchivedChildReference(context, user, board, sectionRow, childReference, addChildReferences);
            }
        }

        /// <summary>
        /// Recurses over every descendant. An archived reference is re-pointed to the target column
        /// only when the child was in the source column and its parent now resolves to the target
        /// column.
        /// </summary>
        private void UpdateArchivedChildTasks(Task task, Guid sourceColumnId, Guid targetColumnId, IObjectContext context)
        {
            foreach (var childTask in task.ChildTasks)
            {
                var childTaskColumnId = BoardStructureHelper.GetColumnIdForTask(context, childTask.Id);
                var parentTaskColumnId = BoardStructureHelper.GetColumnIdForTask(context, childTask.ParentTaskId.Value);
                if (sourceColumnId.Equals(childTaskColumnId) && parentTaskColumnId.Equals(targetColumnId))
                    BoardStructureHelper.UpdateArchivedReference(context, childTask.Id, targetColumnId);

                UpdateArchivedChildTasks(childTask, sourceColumnId, targetColumnId, context);
            }
        }

        // Called when a child Task is being moved and its parent is already at the destination. This means we have to
        // move it with archived transfers.
        private void PutArchivedChildReference(IObjectContext context, User user, Board board, BoardSectionRow sectionRow, TaskReference childReference, Boolean addChild)
        {
            ArchiveHelper.ArchiveTaskReference(context, user.Id, null, childReference, sectionRow.Id); //The children parent wasn't added to the board so transfer the child to the archive table
        }

        /// <summary>
        /// Creates the section row with creator name and local time, inserts it into the row's
        /// ordered section rows at the spot given by desiredSectionRows, and adds it to the
        /// repository.
        /// </summary>
        public BoardSectionRow CreateSectionRow(IObjectContext context, User user, Guid sectionRowId, BoardRow row, BoardSection section, IList<Guid> desiredSectionRows)
        {
            var sectionRow = new BoardSectionRow
            {
                Id = sectionRowId,
                Section = section,
                CreatedBy = user.Name,
                CreatedDate = DateTime.Now
            };
            row.OrderedSectionRows.Insert(sectionRow, desiredSectionRows);
            context.GetRepository<BoardSectionRow>().Add(sectionRow);
            return sectionRow;
        }
    }
}
