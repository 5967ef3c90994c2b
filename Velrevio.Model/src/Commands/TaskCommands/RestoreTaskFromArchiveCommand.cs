/*
 * Puts an archived task and its archived child tasks back on a board as live tasks, with an undo
 * that takes them off the board and sends them to the permanent archive. BuildCommandArgs fixes
 * the placement ahead of time: a target in the board's first section, lane and column, a new task
 * reference id, a new reference id for each child, and a column for subtasks. Execute adds an
 * archived task reference and moves the tasks from the archive onto the board, saves, and logs the
 * addition under the action id. UpdateUndoArgsBeforeUndo fills SourceInfo, which ExecuteUndo
 * reads, so it must run before ExecuteUndo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velrevio.Model.Data;
using Velrevio.Model.DTOs;
using Velrevio.Model.Commands.TaskCommands.Move;
using Microsoft.Practices.Prism.Events;
using Velrevio.Model.Events;

namespace Velrevio.Model.Commands.TaskCommands
{
    public class RestoreTaskFromArchiveCommand : VelrevioCommand<RestoreTaskFromArchiveArgs, RestoreTaskFromArchiveUndoArgs>
    {
        private const int DEFAULT_SUBTASK_COLOR = 8;
        private const int DEFAULT_TASK_COLOR = 3;

        /// <summary>
        /// Used only by ExecuteUndo, to publish the deletion and focus events after the tasks have
        /// left the board.
        /// </summary>
        protected readonly IEventAggregator _eventAggregator;

        public RestoreTaskFromArchiveCommand(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
        }

        /// <summary>
        /// Requires that boardId matches exactly one board and that the board has at least one row
        /// and a first section whose first lane has a column; Single and the chained FirstOrDefault
        /// calls fail otherwise.
        /// </summary>
        public RestoreTaskFromArchiveArgs BuildCommandArgs(IObjectContext context, Guid workspaceid, Guid userId, ArchivedTaskDetailsDto dto, Guid boardId, bool isUserInvoked = false)
        {
            Board board = context.GetRepository<Board>().Single(b => b.Id.Equals(boardId));

            // Prefers the first row that is not hidden and falls back to the first row of any kind
            // only when no visible row is found.
            BoardRow firstboardRow = context.GetRepository<Board>().Single(b => b.Id.Equals(boardId)).OrderedRows.Where(r => !r.IsHidden).FirstOrDefault();
            if (firstboardRow == null)
            {
                firstboardRow = context.GetRepository<Board>().Single(b => b.Id.Equals(boardId)).OrderedRows.FirstOrDefault();
            }
            Guid firstSectionId = board.OrderedSections.FirstOrDefault().Id;
            Guid sectionRowIdforTask = Guid.Empty;
            // The section row for the first section inside the chosen row is the target passed to
            // GetMoveInfo below, and it may be null when that row has none for the section.
            BoardSectionRow boardSectionRow = firstboardRow.OrderedSectionRows.Where(sr => sr.SectionId.Equals(firstSectionId)).FirstOrDefault();
            if (boardSectionRow != null)
            {
                if (boardSectionRow.MasterTaskReference != null)
                {

                    sectionRowIdforTask = Guid.NewGuid();
                }
                else
                {
                    sectionRowIdforTask = boardSectionRow.Id;
                }
            }
            BoardColumn tocolumn = board.OrderedSections.FirstOrDefault().OrderedLanes.FirstOrDefault().OrderedColumns.FirstOrDefault();
            BoardColumn firstcolumn = board.OrderedSections.FirstOrDefault().OrderedLanes.FirstOrDefault().OrderedColumns.FirstOrDefault();

            // The subtask column defaults to the first column of the first lane; the first section
            // that allows subtasks overrides it with the first column of its second lane, so a
            // section with lanes [A, B], where B holds [c1, c2], gives c1.
            Guid columnIdForTask = firstcolumn.Id;
            BoardSection allowSubTasksSecion = board.OrderedSections.FirstOrDefault(s => s.AllowSubtasks);
            if(allowSubTasksSecion != null)
            {
                if(allowSubTasksSecion.OrderedLanes.Count() > 1 && allowSubTasksSecion.OrderedLanes[1].OrderedColumns.Any())
                    columnIdForTask = allowSubTasksSecion.OrderedLanes[1].OrderedColumns.FirstOrDefault().Id;
            }
            
            // The same new id serves as the target reference in the move info and as
            // TaskReferenceId, so the reference Execute creates and the reference undo later looks
            // up are the same one.
            Guid newRefId = Guid.NewGuid();
            var targetData = new BoardTarget().GetMoveInfo(context, tocolumn, boardSectionRow, newRefId,
             0, false);
            
            // Each archived child id is paired with a new Guid, so two children give two tuples;
            // the list is null when the DTO has no child collection.
            List<Tuple<Guid, Guid>> childTaskReferences = dto.ArchivedTasks?.Select(t => new Tuple<Guid, Guid>(t.Id, Guid.NewGuid())).ToList();
                        
            return new RestoreTaskFromArchiveArgs()
            {
                ArchivedTaskDto = dto,
                BoardId = boardId,
                IsUserInvoked = isUserInvoked,
                UserId = userId,
                ActionId = Guid.NewGuid(),
                ColumnIdForSubtasks = columnIdForTask,
                TaskReferenceId = newRefId,
                ChildTaskReferenceIds = childTaskReferences,
                TargetInfo = targetData,
                WorkspaceId = workspaceid
            };
        }

        /// <summary>
        /// Redo reuses the original arguments, so the task reference and action ids stay the same
        /// across do, undo and redo.
        /// </summary>
        public override RestoreTaskFromArchiveArgs BuildRedoCommandArgs(IObjectContext context, RestoreTaskFromArchiveArgs oldArgs, RestoreTaskFromArchiveUndoArgs undoArgs)
        {
            return oldArgs;
        }

        /// <summary>
        /// SourceInfo is left unset here and is filled just before undo, once the live task
        /// reference exists.
        /// </summary>
        public override RestoreTaskFromArchiveUndoArgs BuildUndoCommandArgs(IObjectContext context, RestoreTaskFromArchiveArgs args)
        {
            return new RestoreTaskFromArchiveUndoArgs()
            {
                ActionId = args.ActionId,
                ArchivedTaskDto = args.ArchivedTaskDto,
                UserId = args.UserId,
                TaskReferenceId = args.TaskReferenceId,
                ChildTaskReferenceIds = args.ChildTaskReferenceIds,
                TargetInfo = args.TargetInfo
            };
        }

        public override void UpdateUndoArgsBeforeUndo(IObjectContext context, RestoreTaskFromArchiveUndoArgs args)
        {   
            // Build Source Info
            var taskReference = context.GetRepository<TaskReference>().Single(tr => tr.Id.Equals(args.TaskReferenceId));
            // The column of the live reference decides which source builds the move info: a master
            // column needs BoardMasterSource, and any other column uses BoardSource.
            BoardColumn column = taskReference.Column;
            
            BoardSourceInfo SourceInfo = null;
            if (column.IsMaster)
                SourceInfo = new BoardMasterSource().GetMoveInfo(context,
                        taskReference,
                        true,
                        false);
            else
                SourceInfo = new BoardSource().GetMoveInfo(context,
                            taskReference,
                            true,
                            false);
            args.SourceInfo = SourceInfo;
            base.UpdateUndoArgsBeforeUndo(context, args);
        }

        /// <summary>
        /// The target row must exist, because the board is read from it before any check.
        /// </summary>
        public override void Execute(IObjectContext context, RestoreTaskFromArchiveArgs args)
        {
            var user = context.GetRepository<User>().Single(u => u.Id.Equals(args.UserId));
            Guid workspaceId = args.WorkspaceId;
            var rowId = args.TargetInfo.RowId;
            var column = context.GetRepository<BoardColumn>()
                .Find(c => c.Id.Equals(args.TargetInfo.ColumnId)).FirstOrDefault();

            BoardRow row = context.GetRepository<BoardRow>()
                .Find(br => br.Id.Equals(args.TargetInfo.RowId)).FirstOrDefault();

            var board = row.Board;

            // If the target column no longer exists but an archived column with that id does, the
            // target is rebuilt at position 0 in the board's first column, using the first
            // section's section row in the same row and the same task reference id.
            if(column == null)
            {
                var archivedColumn = context.GetRepository<ArchivedBoardColumn>()
                .Find(c => c.Id.Equals(args.TargetInfo.ColumnId)).FirstOrDefault();
                if (archivedColumn != null)
                {
                    column = context.GetRepository<Board>().Single(b => b.Id.Equals(row.BoardId)).OrderedSections.First().OrderedLanes.First().OrderedColumns.First();
                    Guid firstSectionId = board.OrderedSections.First().Id;
                    args.TargetInfo = new BoardTarget().GetMoveInfo(context, column,
                        row.OrderedSectionRows.FirstOrDefault(sr => sr.SectionId.Equals(firstSectionId)), args.TaskReferenceId, 0, false);
                }
                    
            }
                       
            Guid targetTaskId = args.ArchivedTaskDto.ArchivedTask.Id;
            
            // The reference takes the TaskReferenceId planned in the args and the current target
            // column and section row, and is stamped with the user's name and the local time.
            ArchivedTaskReference archivedTaskReference = new ArchivedTaskReference
            {
                BoardId = args.BoardId,
                ColumnId = args.TargetInfo.ColumnId,
                Id = args.TaskReferenceId,
                SectionRowId = args.TargetInfo.SectionRowId,
                TaskId = targetTaskId,
                ArchivedBy = user.Name,
                ArchivedDate = DateTime.Now,
                CreatedBy = user.Name,
                CreatedDate = DateTime.Now
            };

            // Add ArchivedTaskReferences to database.
            context.GetRepository<ArchivedTaskReference>().Add(archivedTaskReference);

            // Only for a MemoryContext are the archived task, its comments, attachments, children
            // and logged activities added from the DTO before the archive take below. No other
            // context gets them added here.
            if (context is MemoryContext)
            {
                context.GetRepository<ArchivedTask>().Add(args.ArchivedTaskDto.ArchivedTask);

                foreach (var comment in args.ArchivedTaskDto.Comments)
                {
                    context.GetRepository<ArchivedComment>().Add(comment);
                }

                foreach (var attachment in args.ArchivedTaskDto.Attachments)
                {
                    context.GetRepository<ArchivedAttachment>().Add(attachment);
                }

                // The child collection may be null, which matches the null-conditional handling in
                // BuildCommandArgs.
                if (args.ArchivedTaskDto.ArchivedTasks != null)
                foreach (var childTask in args.ArchivedTaskDto.ArchivedTasks)
                {
                    context.GetRepository<ArchivedTask>().Add(childTask);
                }

                foreach (var activity in args.ArchivedTaskDto.LoggedActivities)
                {
                    context.GetRepository<ArchivedLoggedActivity>().Add(activity);
                }
            }
            
            // Master columns take and place the tasks through the master variants. The two
            // PutTasks calls differ only in their last flag.
            var data = new ArchiveSource().TakeTasksArchiveSpecial(context, targetTaskId, archivedTaskReference, column.IsMaster);

            if(column.IsMaster)
                new BoardMasterTarget().PutTasks(context, user, data, args.TargetInfo, true, true, true, true);
            else
                new BoardTarget().PutTasks(context, user, data, args.TargetInfo, true, true, true, false);

            // Changes are saved before the task is read back. The lookup uses the archived task's
            // id, so the live task keeps the same id it had in the archive.
            context.SaveChanges();

            var task = context.GetRepository<Task>().Single(t => t.Id == args.ArchivedTaskDto.ArchivedTask.Id);
            // This entry is tagged with ActionId so that ExecuteUndo can remove it with
            // RemoveLogsForAction.
            ChangelogHelper.LogTaskAdded(context, args.ActionId, task, workspaceId, args.UserId, board, column, null, row, false);
            
            // Item ids are read only after the save. ChildItemIds pairs each child id with its
            // item id and stays null when there are no children.
            args.ItemId = GetTaskItemId(context, args.ArchivedTaskDto.ArchivedTask.Id);
            args.ChildItemIds = args.ArchivedTaskDto.ArchivedTasks?.Select(t => new Tuple<Guid, int>(t.Id, GetTaskItemId(context, t.Id))).ToList();
        }

        /// <summary>
        /// Finds the live reference by TaskReferenceId and takes the tasks off the board, passing
        /// whether SourceInfo recorded a deleted section row. It then drops this action's changelog
        /// entries, puts the tasks into the permanent archive target and publishes the deletion and
        /// focus events.
        /// </summary>
        public override void ExecuteUndo(IObjectContext context, RestoreTaskFromArchiveUndoArgs undoArgs)
        {  
            var user = context.GetRepository<User>().Single(u => u.Id.Equals(undoArgs.UserId));
            TaskReference taskReference = context.GetRepository<TaskReference>().Single(tr => tr.Id.Equals(undoArgs.TaskReferenceId));
            BoardSectionRow targetSectionRow = taskReference.SectionRow;
            BoardColumn targetColumn = taskReference.Column;
            var workspaceId = taskReference.Task.WorkspaceId;
            var rowId = context.GetRepository<BoardSectionRow>().Single(bsr => bsr.Id.Equals(taskReference.SectionRowId)).RowId;
            BoardRow Row = context.GetRepository<BoardRow>().Single(r => r.Id.Equals(rowId));
            Board board = context.GetRepository<Board>().Single(b => b.Id.Equals(Row.BoardId));
            TaskMoveData data = null;
            if (targetColumn.IsMaster)
                data = new BoardMasterSource().TakeTasks(context, taskReference, undoArgs.SourceInfo.DeletedSectionRowId.HasValue, true, true, true, true, true);
            else
                data = new BoardSource().TakeTasks(context, taskReference, undoArgs.SourceInfo.DeletedSectionRowId.HasValue, true, true, true, false, true);

            ChangelogHelper.RemoveLogsForAction(context, undoArgs.ActionId);

            new ArchivePermanentTarget()
                .PutTasks(context,
                user,
                data,
                targetColumn.IsMaster);

            _eventAggregator.GetEvent<TaskDeletedEvent>().Publish(undoArgs.ArchivedTaskDto.ArchivedTask.Id);
            _eventAggregator.GetEvent<Velrevio.Common.Events.TaskFocusRequestedEvent>().Publish(Guid.Empty);
        }
    }
}
