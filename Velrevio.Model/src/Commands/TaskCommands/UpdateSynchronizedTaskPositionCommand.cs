/*
 * Moves a task under a parent task on a board and into a column, as an undoable command tied to
 * one action id. Execute acts only when the parent is referenced on the board. It reparents the
 * task if needed and, when the parent's reference is not the master of its section row, keeps the
 * task's reference archived with the requested column. A move is logged when the column changed.
 * BuildUndoCommandArgs records the current column and parent first, and ExecuteUndo puts them back
 * and drops the action's changelog entries.
 */
using Velrevio.Model.Utils;
using Velrevio.Model.Data;
using System;
using System.Linq;
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Events;

namespace Velrevio.Model.Commands.TaskCommands
{
    public class UpdateSynchronizedTaskPositionCommand : VelrevioCommand<UpdateSynchronizedTaskPositionCommandArgs, UpdateSynchronizedTaskPositionUndoCommandArgs>
    {
        private readonly IEventAggregator eventAggregator;

        public UpdateSynchronizedTaskPositionCommand(IEventAggregator eventAggregator)
        {
            this.eventAggregator = eventAggregator;
        }

        /// <summary>
        /// Each call makes a fresh ActionId; the undo args copy it so ExecuteUndo can remove the
        /// changelog entries this move wrote.
        /// </summary>
        public UpdateSynchronizedTaskPositionCommandArgs BuildCommandArgs(IObjectContext context, Guid userId, Guid boardId, Guid taskId, Guid columnId, Guid parentTaskId)
        {
            return new UpdateSynchronizedTaskPositionCommandArgs()
            {
                UserId = userId,
                BoardId = boardId,
                TaskId = taskId,
                ColumnId = columnId,
                ParentTaskId = parentTaskId,
                ActionId = Guid.NewGuid()
            };
        }

        public override UpdateSynchronizedTaskPositionUndoCommandArgs BuildUndoCommandArgs(IObjectContext context, UpdateSynchronizedTaskPositionCommandArgs args)
        {

            Board board = context.GetRepository<Board>().Single(o => o.Id.Equals(args.BoardId));
            Task syncTask = context.GetRepository<Task>().Single(o => o.Id.Equals(args.TaskId));
            // The column comes from the task's live board reference when it has one, otherwise
            // from its archived reference. The archived lookup uses Single, so a task with neither
            // reference cannot be recorded for undo.
            TaskReference searchRef = board.TaskReferences.SingleOrDefault(tr => tr.TaskId.Equals(args.TaskId));
            Guid taskColumnId;
            
            if (searchRef != null)
                taskColumnId = searchRef.ColumnId;
            else
            {
                ArchivedTaskReference aref = context.GetRepository<ArchivedTaskReference>().Single(o => o.TaskId.Equals(args.TaskId));
                taskColumnId = aref.ColumnId;
            }

            return new UpdateSynchronizedTaskPositionUndoCommandArgs()
            {
                UserId = args.UserId,
                BoardId = args.BoardId,
                TaskId = args.TaskId,
                ColumnId = taskColumnId,
                ParentTaskId = syncTask.ParentTaskId,
                ActionId = args.ActionId
            };
        }

        public override UpdateSynchronizedTaskPositionCommandArgs BuildRedoCommandArgs(IObjectContext context, UpdateSynchronizedTaskPositionCommandArgs oldArgs, UpdateSynchronizedTaskPositionUndoCommandArgs undoArgs)
        {
            // Redo replays the original target column and parent.
            return oldArgs;
        }

        public override void Execute(IObjectContext context, UpdateSynchronizedTaskPositionCommandArgs args)
        {
            Board board = context.GetRepository<Board>().Single(o => o.Id.Equals(args.BoardId));
            Task syncTask = context.GetRepository<Task>().Single(o => o.Id.Equals(args.TaskId));
            BoardColumn newColumn = context.GetRepository<BoardColumn>().Single(o => o.Id.Equals(args.ColumnId));
            // Either lookup may return null. A missing parent reference makes Execute change
            // nothing, and a missing task reference sends it to the archived reference instead.
            TaskReference parentTaskRef = board.TaskReferences.SingleOrDefault(o => o.TaskId.Equals(args.ParentTaskId));
            TaskReference taskRef = board.TaskReferences.SingleOrDefault(tr => tr.TaskId.Equals(args.TaskId));
            Guid? oldColumnId = null;

            if (parentTaskRef != null)
            {
                // Reparenting happens only when the requested parent differs from the task's
                // current one.
                if ((!args.ParentTaskId.Equals(syncTask.ParentTaskId)))
                    syncTask.ParentTask = parentTaskRef.Task;

                // When the parent's reference is not the master of its section row, the task's
                // reference is kept in archived form and the column is written to that archived
                // record.
                if (parentTaskRef.SectionRow.MasterTaskReference != parentTaskRef)
                {
                    if (taskRef == null)
                    {
                        
                        ArchivedTaskReference archivedRef = context.GetRepository<ArchivedTaskReference>().Single(o => o.TaskId.Equals(args.TaskId));
                        // oldColumnId stays null when the column is unchanged, which later
                        // suppresses the changelog entry.
                        if (!(args.ColumnId == archivedRef.ColumnId))
                        {
                            oldColumnId = archivedRef.ColumnId;
                            archivedRef.ColumnId = args.ColumnId;
                        }
                    }
                    else
                    {
                        // A live reference is first archived and removed from the board, then the
                        // returned archived record gets the new column.
                        ArchivedTaskReference archivedRef = ArchiveHelper.ArchiveAndRemoveTaskReference(context, args.UserId, null, taskRef);
                        if (!(args.ColumnId == archivedRef.ColumnId))
                        {
                            oldColumnId = archivedRef.ColumnId;
                            archivedRef.ColumnId = args.ColumnId;
                        }
                    }
                }
                
            }

            // Example: an archived column A and a requested column B set oldColumnId to A, and a
            // move from A to B is logged within the parent's row. A requested column A logs
            // nothing, and an old column missing from the repository also skips the log.
            if (oldColumnId.HasValue && parentTaskRef != null && parentTaskRef.SectionRow != null)
            {
                BoardColumn oldColumn = context.GetRepository<BoardColumn>().Find(o => o.Id.Equals(oldColumnId.Value)).SingleOrDefault();
                if (oldColumn != null) ChangelogHelper.LogArchivedTaskMoved(context, args.ActionId, syncTask.Id, syncTask.WorkspaceId, args.UserId, board.Id, oldColumn, newColumn, parentTaskRef.SectionRow.RowId, parentTaskRef.SectionRow.RowId, false);
               
            }
        }

        public override void ExecuteUndo(IObjectContext context, UpdateSynchronizedTaskPositionUndoCommandArgs undoArgs)
        {
            Board board = context.GetRepository<Board>().Single(o => o.Id.Equals(undoArgs.BoardId));
            Task syncTask = context.GetRepository<Task>().Single(o => o.Id.Equals(undoArgs.TaskId));
            BoardColumn oldColumn = context.GetRepository<BoardColumn>().Single(o => o.Id.Equals(undoArgs.ColumnId));
            // Unlike Execute, undo uses Single for the parent's reference, so the parent must
            // still be on the board.
            TaskReference parentTaskRef = board.TaskReferences.Single(o => o.TaskId.Equals(undoArgs.ParentTaskId));
            TaskReference taskRef = board.TaskReferences.SingleOrDefault(tr => tr.TaskId.Equals(undoArgs.TaskId));

            if ((!undoArgs.ParentTaskId.Equals(syncTask.ParentTaskId)))
                syncTask.ParentTask = parentTaskRef.Task;

            // Undo touches the task's reference only when the parent's reference is the master of
            // its row. It restores an archived reference if the board has none, then puts it back
            // in the recorded column.
            if (parentTaskRef.SectionRow.MasterTaskReference == parentTaskRef)
            {
                if (taskRef == null)
                {
                    ArchivedTaskReference archivedRef = context.GetRepository<ArchivedTaskReference>().Single(o => o.TaskId.Equals(undoArgs.TaskId));
                    taskRef = ArchiveHelper.RestoreTaskReference(context, archivedRef.Id);
                }

                taskRef.Column = oldColumn;

            }

            // Runs on every undo path and drops all changelog entries written under this action
            // id.
            ChangelogHelper.RemoveLogsForAction(context, undoArgs.ActionId);
        }

    }

}
