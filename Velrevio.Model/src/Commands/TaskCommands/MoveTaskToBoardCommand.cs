/*
 * Moves a task and all of its descendant tasks from the current board to another board as an
 * undoable command. BuildCommandArgs reads the target board's layout to pick a section row and
 * column for the task and one column for every descendant, and adds the mail and an action Id.
 * BuildUndoCommandArgs records where the task sits now and builds a mirror of each child map.
 * Execute and ExecuteUndo both detach the task from its parent and move its task reference between
 * the two boards' reference collections. Both then pass each child map to PutChildTask, which
 * moves a live reference, archives it or restores an archived one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Practices.Unity;
using Velrevio.Model.Data;
using Velrevio.Model.Utils;
using Velrevio.Communications;
using System.ServiceModel;
using Velrevio.Common;

namespace Velrevio.Model.Commands.TaskCommands
{
    public class MoveTaskToBoardCommand : VelrevioCommand<MoveTaskToBoardCommandArgs, MoveTaskToBoardUndoCommandArgs>
    {
        /// <summary>
        /// Every lookup here uses Single, so a board, task reference or task that is missing or
        /// duplicated throws before any arguments exist.
        /// </summary>
        public MoveTaskToBoardCommandArgs BuildCommandArgs(IObjectContext context, Guid boardId, Guid taskId, Guid userId, bool isUserInvoked)
        {
            Board targetBoard = context.GetRepository<Board>().Single(b => b.Id.Equals(boardId));
            // Placement goes into the first row, in order, that is not hidden; a board with only
            // hidden rows leaves this null.
            BoardRow searchBoardRow = context.GetRepository<Board>().Single(b => b.Id.Equals(boardId)).OrderedRows.FirstOrDefault(r => !r.IsHidden); //order search
            TaskReference taskref = context.GetRepository<TaskReference>().Single(tr => tr.TaskId.Equals(taskId));
            Task task = context.GetRepository<Task>().Single(t => t.Id.Equals(taskId));

            // The target board must have at least one section, or reading Id on the null first
            // section throws.
            Guid firstSectionId = targetBoard.OrderedSections.FirstOrDefault().Id;

            Guid searchRowId = Guid.Empty;
            
            if (searchBoardRow != null)
            {
                BoardSectionRow searchBswOne = searchBoardRow.OrderedSectionRows.Where(sr => sr.SectionId.Equals(firstSectionId)).FirstOrDefault();
                if (searchBswOne != null)
                {
                    // The new Guid names a section row that doesn't exist yet. Execute finds no
                    // match for it and creates a section row with that Id.
                    if (searchBswOne.MasterTaskReference != null) //start with new row if card is to be added to a master task card
                    {
                        searchRowId = Guid.NewGuid();
                    }
                    else
                    {
                        // Otherwise the task joins the existing section row where the visible row
                        // meets the first section. If that row has no section row there,
                        // searchRowId stays Guid.Empty.
                        searchRowId = searchBswOne.Id;
                    }
                }                
            }

            // A column is picked only when a visible row exists. Otherwise ColumnId is Guid.Empty,
            // and Execute falls back to the first column of the first lane of the first section.
            BoardColumn searchCol = searchBoardRow != null ? targetBoard.OrderedSections.FirstOrDefault().OrderedLanes.FirstOrDefault().OrderedColumns.FirstOrDefault() : null;  //order search
            Guid searchColId = searchCol != null ? searchCol.Id : Guid.Empty;

            var args = new MoveTaskToBoardCommandArgs()
            {
                BoardId = boardId,
                TaskId = taskId,
                SectionRowId = searchRowId,
                ColumnId = searchColId,
                UserId = userId,
                IsInLastSection = !taskref.Board.OrderedSections.Last().Id.Equals(taskref.SectionRow.SectionId),
                ParentTaskId = task.ParentTaskId,
                ActionId = Guid.NewGuid(),
                IsUserInvoked = isUserInvoked,
            };

            // The task's current section row is marked for archiving when the task is in a master
            // column and its section holds more than one section row for the same board row. For
            // example, two section rows that share one RowId give a count of 2, so the row is
            // archived.
            if (taskref.Column.IsMaster && taskref.SectionRow.Section.Rows.Where(sr => sr.RowId.Equals(taskref.SectionRow.RowId)).Count() > 1)
                args.SectionRowToArchive = taskref.SectionRowId;

            BoardColumn targetCol = targetBoard.OrderedSections.FirstOrDefault().OrderedLanes.FirstOrDefault().OrderedColumns.FirstOrDefault();
            // By default, descendants go to the first column of the first lane of the first
            // section.
            Guid targetColId = targetBoard.OrderedSections.FirstOrDefault().OrderedLanes.FirstOrDefault().OrderedColumns.FirstOrDefault().Id;
            BoardSection targetSubtasksSection = targetBoard.OrderedSections.FirstOrDefault(s => s.AllowSubtasks);
            // When a section allows subtasks and its second lane has at least one column,
            // descendants go to the first column of that second lane instead.
            if (targetSubtasksSection != null && targetSubtasksSection.OrderedLanes.Count() >= 2 && targetSubtasksSection.OrderedLanes[1].OrderedColumns.Any()) //sanity check
                targetColId = targetSubtasksSection.OrderedLanes[1].OrderedColumns.FirstOrDefault().Id;  //subtask column

            // Descendant references need an archiving change when the task's new column and its
            // current column differ in IsMaster. Without a chosen column the flag is false.
            bool refsNeedsArchivingAction = (searchCol == null) ? false : searchCol.IsMaster != taskref.Column.IsMaster;

            args.ChildTasks = new List<ChildTaskColumnMap>();
            // Every descendant gets the same target column and the task's own new section row, so
            // the whole subtree lands beside the task.
            CollectChildTasks(context, task, targetColId, searchRowId, args.ChildTasks, refsNeedsArchivingAction);

            // The message is built from the task's old board Id and the target board Id, while the
            // reference still points at the old board.
            args.EmailMessage = MailHelper.GetTaskMovedToBoardMessage(context, userId, taskId, taskref.BoardId, boardId);
            args.Recipients = MailHelper.CollectRecipientsForMoved(context, userId, taskId);
            return args;
        }

        /// <summary>
        /// Reads the task reference's board, column and section row as they stand in the context.
        /// ExecuteUndo moves the task back to exactly these.
        /// </summary>
        public override MoveTaskToBoardUndoCommandArgs BuildUndoCommandArgs(IObjectContext context, MoveTaskToBoardCommandArgs args)
        {

            Task task = context.GetRepository<Task>().Single(t => t.Id.Equals(args.TaskId));
            TaskReference taskRef = context.GetRepository<TaskReference>().Single(t => t.TaskId.Equals(args.TaskId));

            // DesiredList takes the Ids of all tasks in the current section row, in the order the
            // collection yields them.
            MoveTaskToBoardUndoCommandArgs undoArgs = new MoveTaskToBoardUndoCommandArgs()
            {
                BoardId = taskRef.BoardId,
                ColumnId = taskRef.ColumnId,
                SectionRowId = taskRef.SectionRowId,
                UserId = args.UserId,
                TaskId = args.TaskId,
                DesiredList = taskRef.SectionRow.TaskReferences.Select(tr => tr.TaskId).ToList(),
                ActionId = args.ActionId,
                ParentTaskId = args.ParentTaskId,
                ArchivedSectionRow = args.SectionRowToArchive,
            };

            undoArgs.ChildTasks = new List<ChildTaskColumnMap>();
            // Each child map is mirrored: old and new column and section row swap, and
            // ArchyvingChange is negated. A child archived on Do (1) gets -1 here, which
            // PutChildTask treats as a restore; 0 stays 0.
            args.ChildTasks.Do(ct => 
            {
                undoArgs.ChildTasks.Add(new ChildTaskColumnMap()
                {
                    ArchyvingChange = ct.ArchyvingChange * -1, 
                    NewColumnId = ct.OldColumnId,
                    NewSectionRowId = ct.OldSectionRowId,
                    OldColumnId = ct.NewColumnId,
                    OldSectionRowId = ct.NewSectionRowId,
                    TaskID = ct.TaskID,
                });
            });

            // The undo mail comes from the original message and goes to the same recipients.
            undoArgs.EmailMessage = MailHelper.GetUndoMessage(args.EmailMessage);
            undoArgs.Recipients = args.Recipients;

            return undoArgs;
        }

        /// <summary>
        /// Because the same object comes back, Execute receives the same ActionId, SectionRowId and
        /// child maps again.
        /// </summary>
        public override MoveTaskToBoardCommandArgs BuildRedoCommandArgs(IObjectContext context, MoveTaskToBoardCommandArgs oldArgs, MoveTaskToBoardUndoCommandArgs undoArgs)
        {

            // Redo just plays back the original
            return oldArgs;

        }

        public override void Execute(IObjectContext context, MoveTaskToBoardCommandArgs args)
        {
            Task task = context.GetRepository<Task>().Single(t => t.Id.Equals(args.TaskId));
            TaskReference taskReference = context.GetRepository<TaskReference>().Single(tr => tr.TaskId.Equals(task.Id));
            Board sourceBoard = context.GetRepository<Board>().Single(b => b.Id.Equals(taskReference.BoardId));
            var atBoardRows = context.GetRepository<BoardRow>().GetAll();
            // Single requires exactly one board row whose section rows contain the task's current
            // section row.
            BoardRow sourceBoardRow = atBoardRows.Single(br => br.SectionRows.Contains(taskReference.SectionRow));
            BoardColumn sourceColumn = context.GetRepository<BoardColumn>().Single(r => r.Id.Equals(taskReference.ColumnId));
            Board targetBoard = context.GetRepository<Board>().Single(b => b.Id.Equals(args.BoardId));
            BoardColumn targetColumn = args.ColumnId.Equals(Guid.Empty)
                ? targetBoard.OrderedSections.FirstOrDefault().OrderedLanes.FirstOrDefault().OrderedColumns.FirstOrDefault()
                : context.GetRepository<BoardColumn>().Single(c => c.Id.Equals(args.ColumnId));
            // Find with SingleOrDefault gives null for an Id that doesn't exist yet, such as a
            // freshly generated one or Guid.Empty, instead of throwing.
            BoardSectionRow targetSectionRow = context.GetRepository<BoardSectionRow>().Find(sr => sr.Id.Equals(args.SectionRowId)).SingleOrDefault();
            User actionUser = context.GetRepository<User>().Single(u => u.Id.Equals(args.UserId));

            BoardColumn targetSubtasksColumn = null;
            if (args.ChildTasks.Any())
            {
                Guid targetSubtasksColId = args.ChildTasks[0].NewColumnId;
                context.GetRepository<BoardColumn>().Single(c => c.Id.Equals(targetSubtasksColId));
            }



            // A missing section row is created with the precomputed Id, in the target board's
            // first ordered row and in the section that owns the target column.
            if (targetSectionRow == null)
            {
                BoardRow targetRow = targetBoard.OrderedRows.FirstOrDefault();
                BoardSection targetSection = targetColumn.Lane.Section;

                targetSectionRow = new Velrevio.Model.Commands.TaskCommands.Move.BoardTarget().CreateSectionRow(context, actionUser, args.SectionRowId, targetRow, targetSection, null);
            }


            // The removal is logged while taskReference still points at the source board and
            // section row.
            ChangelogHelper.LogTaskRemoved(context, args.ActionId, taskReference, sourceBoardRow.Id, args.UserId, sourceBoard, args.IsUserInvoked);
            // The old section row is archived before the reference is repointed.
            if (args.SectionRowToArchive != null)
            {
                BoardSectionRow sectionRowToArchive = context.GetRepository<BoardSectionRow>().Single(s => s.Id.Equals(args.SectionRowToArchive.Value));
                ArchiveHelper.ArchiveAndRemoveBoardSectionRow(context, null, sectionRowToArchive);
            }

            // The moved task no longer has a parent on its new board. Its former ParentTaskId is
            // kept in the arguments.
            task.ParentTaskId = null;
            task.ParentTask = null;
            // The reference leaves the source board's collection before its column and section row
            // change, and only then joins the target board's collection.
            sourceBoard.TaskReferences.Remove(taskReference);
            taskReference.Column = targetColumn;
            taskReference.SectionRow = targetSectionRow;
            targetBoard.TaskReferences.Add(taskReference);

            // Each descendant is placed using its precomputed map. The target section row is
            // passed in case an archived reference is restored.
            args.ChildTasks.Do(ct => PutChildTask(context, targetBoard.Id, ct, args.UserId, targetSectionRow));

            ChangelogHelper.LogTaskAdded(context, args.ActionId, taskReference.Task, targetBoard.WorkspaceId, args.UserId, targetBoard, targetColumn, targetSubtasksColumn, 
                targetSectionRow.Row, args.IsUserInvoked);
        }


        /// <summary>
        /// Restores the archived section row if there is one, moves the task reference back to the
        /// board, column and section row recorded before Do, and deletes every changelog entry with
        /// this action's Id. It then replays the mirrored child maps.
        /// </summary>
        public override void ExecuteUndo(IObjectContext context, MoveTaskToBoardUndoCommandArgs undoArgs)
        {
            BoardSection section = context.GetRepository<Board>().Single(b => b.Id.Equals(undoArgs.BoardId)).OrderedSections.FirstOrDefault();
            if (section != null || section.Lanes.FirstOrDefault() != null)
            {
                // If we archived a sectionrow, we need to restore it.
                BoardSectionRow targetSectionRow = null;
                if (undoArgs.ArchivedSectionRow != null)
                {
                    // We restore all the archived items in the sectionrow, because we need it back.
                    // The sectionrow will attach itself to board so no need to attach to a sectionheader
                    targetSectionRow = ArchiveHelper.RestoreBoardSectionRow(context, undoArgs.ArchivedSectionRow.Value, true);
                }

                // Get Entities
                Task task = context.GetRepository<Task>().Single(t => t.Id.Equals(undoArgs.TaskId));
                TaskReference taskReference = context.GetRepository<TaskReference>().Single(tr => tr.TaskId.Equals(task.Id));
                Board sourceBoard = context.GetRepository<Board>().Single(b => b.Id.Equals(taskReference.BoardId));
                var sourceRows = context.GetRepository<BoardRow>().GetAll();
                // The lookup happens while the reference still sits on the board the task was
                // moved to, so this is that board's row.
                BoardRow sourceBoardRow = sourceRows.Single(br => br.SectionRows.Contains(taskReference.SectionRow));
                BoardColumn sourceColumn = context.GetRepository<BoardColumn>().Single(r => r.Id.Equals(taskReference.ColumnId));
                Board targetBoard = context.GetRepository<Board>().Single(b => b.Id.Equals(undoArgs.BoardId));
                BoardColumn targetColumn = context.GetRepository<BoardColumn>().Single(c => c.Id.Equals(undoArgs.ColumnId)); // the refarg that should now be the task's


                // If we didn't already restore a sectionRow, find the one we need according to the supplied SectionRowId
                if (targetSectionRow == null || (undoArgs.ArchivedSectionRow != null && !undoArgs.ArchivedSectionRow.Equals(undoArgs.SectionRowId))) 
                    targetSectionRow = context.GetRepository<BoardSectionRow>().Single(sr => sr.Id.Equals(undoArgs.SectionRowId));

                // Make changes
                task.ParentTaskId = null;
                task.ParentTask = null;
                // The same sequence as in Execute: first remove from the current board, then
                // repoint, then add to the recorded board.
                sourceBoard.TaskReferences.Remove(taskReference);
                taskReference.Column = targetColumn;
                taskReference.SectionRow = targetSectionRow;
                targetBoard.TaskReferences.Add(taskReference);

                // Remove all changelogs that resulted from this operation 
                ChangelogHelper.RemoveLogsForAction(context, undoArgs.ActionId);

                // Fix the child tasks and restore references
                undoArgs.ChildTasks.Do(ct => PutChildTask(context, targetBoard.Id, ct, undoArgs.UserId, targetSectionRow));
            }

        }

        /// <summary>
        /// Walks the subtree depth first. Each child is appended before its own descendants, so a
        /// parent's map always comes before its children's maps.
        /// </summary>
        void CollectChildTasks(IObjectContext context, Task parentTask, Guid targetColumn, Guid parenSectionRowId, List<ChildTaskColumnMap> collectedTasks, bool needsReferenceStateChange)
        {
            foreach (var task in parentTask.ChildTasks)
            {
                // A task should have either a live reference or an archived one. If neither
                // exists, collection stops with an exception.
                TaskReference currRef = context.GetRepository<TaskReference>().Find(tr => tr.TaskId.Equals(task.Id)).SingleOrDefault();
                Guid ColumnId;
                Guid SectionRowId;

                if (currRef == null)
                {
                    //Task is archived. needs special care
                    var archTaskRef = context.GetRepository<ArchivedTaskReference>().Find(tr => tr.TaskId.Equals(task.Id)).FirstOrDefault();
                    if (archTaskRef == null) throw new InvalidOperationException("Task is missing reference");
                    ColumnId = archTaskRef.ColumnId;
                    SectionRowId = archTaskRef.SectionRowId;
                }
                else
                {
                    ColumnId = currRef.ColumnId;
                    SectionRowId = currRef.SectionRowId;
                }

                // Worked case: for moved task T without a parent, child C and grandchild G, G
                // always gets 1 because C has a parent. C gets 0, or gets 1 if live and -1 if
                // archived when the column's IsMaster changes.
                int archyvingChange = 0;
                if (parentTask.ParentTask != null) archyvingChange = 1; //if is also a subtask
                else if (needsReferenceStateChange)
                {
                    if (currRef != null)
                    {
                        archyvingChange = 1; //if is a "parent" and refs state does not match new state
                    }
                    else
                        archyvingChange = -1;
                }

                collectedTasks.Add(new ChildTaskColumnMap()
                {
                    TaskID = task.Id,
                    NewColumnId = targetColumn,
                    OldColumnId = ColumnId,
                    OldSectionRowId = SectionRowId,
                    ArchyvingChange = archyvingChange,
                    NewSectionRowId = parenSectionRowId,
                });

                // The recursion passes the same target column, section row and flag down, so
                // deeper levels differ only by the rule above.
                CollectChildTasks(context, task, targetColumn, parenSectionRowId, collectedTasks, needsReferenceStateChange);
            }
        }

        /// <summary>
        /// Applies one child map. An archived reference has its Ids rewritten and is restored only
        /// for -1. A live reference leaves its source board and is then either archived for 1 or
        /// attached to the target board and column.
        /// </summary>
        void PutChildTask(IObjectContext context, Guid boardId, ChildTaskColumnMap map, Guid userId, BoardSectionRow restoredSectionRow)
        {
            //first check if not archived
            TaskReference taskRef = context.GetRepository<TaskReference>().Find(tr => tr.TaskId.Equals(map.TaskID)).SingleOrDefault();
            if (taskRef == null)
            {
                ArchivedTaskReference archRef = context.GetRepository<ArchivedTaskReference>().Find(tr => tr.TaskId.Equals(map.TaskID)).SingleOrDefault();
                Board board = context.GetRepository<Board>().Single(b => b.Id.Equals(boardId)); 
                if (archRef == null) throw new InvalidOperationException("Task is missing reference");

                // The Ids are rewritten even when the reference stays archived, so a later restore
                // puts it on the new board.
                archRef.SectionRowId = map.NewSectionRowId;
                archRef.ColumnId = map.NewColumnId;
                archRef.BoardId = boardId;
                switch (map.ArchyvingChange)
                {
                    case -1:
                        //restore
                        TaskReference restoredTaskRef = ArchiveHelper.RestoreTaskReference(context, archRef.Id, restoredSectionRow);
                        // The restored reference is added only if the board does not already hold
                        // it, which avoids a duplicate entry.
                        if (!board.TaskReferences.Any(tr => tr.Id.Equals(restoredTaskRef.Id)))
                            board.TaskReferences.Add(restoredTaskRef);
                        break;
                    default:
                        break;
                }
            }
            else
            {
                Board board = context.GetRepository<Board>().Find(b => b.Id.Equals(boardId)).Single();
                Board sourceBoard = context.GetRepository<Board>().Find(b => b.Id.Equals(taskRef.BoardId)).Single();
                BoardColumn targetColumn = context.GetRepository<BoardColumn>().Find(c => c.Id.Equals(map.NewColumnId)).Single();
                BoardSectionRow targetRow = context.GetRepository<BoardSectionRow>().Find(bs => bs.Id.Equals(map.NewSectionRowId)).SingleOrDefault();

                // The reference is removed from its source board before it is archived or
                // reattached.
                sourceBoard.TaskReferences.Remove(taskRef);
                taskRef.SectionRowId = map.NewSectionRowId;
                taskRef.ColumnId = map.NewColumnId;
                taskRef.BoardId = boardId;
                switch (map.ArchyvingChange)
                {
                    case 1:
                        // archive and throw away (invalidate)
                        ArchiveHelper.ArchiveAndRemoveTaskReference(context, userId, null, taskRef);
                        break;
                    default:
                        // The navigation property is set only when the section row exists.
                        // Otherwise just SectionRowId holds the new Id.
                        if(targetRow != null)
                            taskRef.SectionRow = targetRow;
                        taskRef.Board = board;
                        taskRef.Column = targetColumn;
                        break;
                }
            }
        }
    }
}
