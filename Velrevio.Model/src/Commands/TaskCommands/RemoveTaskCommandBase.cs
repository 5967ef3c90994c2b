/*
 * Base command for removing a task reference from a board and for putting the task back on undo.
 * BuildCommandArgs records where the reference sits, using a master or a normal board source
 * depending on the column. It also notes whether the lane is in the board's last section, and adds
 * a fresh action id and mail data. BuildUndoCommandArgs snapshots the reference order in that
 * column and section row, and UpdateUndoArgsBeforeUndo recomputes the target if that section row
 * still exists. ExecuteUndo takes the tasks back from the archive, drops the change-log entries of
 * the action, puts the tasks back through a master or normal board target, saves, and refreshes
 * item ids.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using Velrevio.Common;
using Velrevio.Model.Commands.TaskCommands.Move;
using Velrevio.Model.Data;
using Velrevio.Model.Events;
using Velrevio.Model.Utils;
using Velrevio.Model.Commands.TaskCommands.CommandArgsModels;
using Microsoft.Practices.Prism.Events;

namespace Velrevio.Model.Commands.TaskCommands
{
    /// <summary>
    /// Forward arguments. SourceInfo holds the reference's position and contents as read before
    /// removal, and ActionId is the key under which change-log entries of this removal are later
    /// removed by undo.
    /// </summary>
    [DataContract]
    public class RemoveTaskCommandArgs : VelrevioCommandArgs
    {
        [DataMember]
        public BoardSourceInfo SourceInfo { get; set; }
        
        [DataMember]
        public Boolean IsInLastSection { get; set; }

        [DataMember]
        public Guid ActionId { get; set; }

    }

    /// <summary>
    /// Undo arguments. TargetInfo says where the task goes back, and TaskId and TaskReferenceId
    /// name what to take out of the archive. SourceInfo and ActionId are copied from the forward
    /// arguments.
    /// </summary>
    [DataContract]
    public class RemoveTaskCommandUndoArgs : VelrevioCommandUndoArgs
    {
        [DataMember]
        public BoardTargetInfo TargetInfo { get; set; }

        [DataMember]
        public BoardSourceInfo SourceInfo { get; set; }

        [DataMember]
        public Guid TaskId { get; set; }

        [DataMember]
        public Guid TaskReferenceId { get; set; }

        [DataMember]
        public Boolean IsInLastSection { get; set; }

        [DataMember]
        public Guid ActionId { get; set; }
    }

    public abstract class RemoveTaskCommandBase : VelrevioCommand<RemoveTaskCommandArgs, RemoveTaskCommandUndoArgs>
    {
        protected readonly IEventAggregator _eventAggregator;

        public RemoveTaskCommandBase(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
        }

        #region Command

        public RemoveTaskCommandArgs BuildCommandArgs(IObjectContext context,
                                                      Guid userId, Guid taskRefId,
                                                      bool isUserInvoked)
        {
            var taskReference = context.GetRepository<TaskReference>()
                .Single(tr => tr.Id.Equals(taskRefId));
            var column = taskReference.Column;

            BoardSourceInfo info = null;
            // The column of the reference picks the source: BoardMasterSource for a master column,
            // BoardSource otherwise. Both are called with the same flags.
            if (column.IsMaster)
            {
                // Master section's tasks are never shown in view,
                // they are only present there internally,
                // for the needs of operations
                var source = new BoardMasterSource();
                info = source.GetMoveInfo(context, taskReference, true, false);
            }
            else
            {
                var source = new BoardSource();
                info = source.GetMoveInfo(context, taskReference, true, false);
            }

            // IsInLastSection compares the last of the board's ordered sections with the section
            // of the column's lane. For example, with sections A, B and C, a reference in a lane
            // of C gives true. ActionId is made once here, and redo reuses these arguments, so it
            // stays the same across undo and redo.
            var commandArgs = new RemoveTaskCommandArgs
            {
                UserId = userId,
                SourceInfo = info,
                IsInLastSection = taskReference.Board.OrderedSections.Last().Id.Equals(column.Lane.SectionId),
                ActionId = Guid.NewGuid(),
                IsUserInvoked = isUserInvoked
            };
            // Virtual, so a derived command can attach a different message; this default uses the
            // task-deleted message and the recipients for a deleted task.
            BuildMailMessage(commandArgs, context, userId, taskReference.TaskId);            
            return commandArgs;
        }

        public override RemoveTaskCommandArgs BuildRedoCommandArgs(
                          IObjectContext context, RemoveTaskCommandArgs oldArgs,
                          RemoveTaskCommandUndoArgs undoArgs)
        {
            // Redo replays the first arguments unchanged, including SourceInfo and ActionId.
            return oldArgs;
        }

        public override RemoveTaskCommandUndoArgs BuildUndoCommandArgs(
                               IObjectContext context, RemoveTaskCommandArgs args)
        {
            // Will return to the position from which have been removed
            var taskReference = context.GetRepository<TaskReference>()
                .Single(tr1 => tr1.Id.Equals(args.SourceInfo.TaskReference.Id));

            // Order in position when delete was done
            var positionOrder = context.GetRepository<TaskReference>()
                .Find(tr => tr.ColumnId.Equals(taskReference.ColumnId)
                    && tr.SectionRowId.Equals(taskReference.SectionRowId))
                .OrderBy(tr => tr.Order);

            // The ids come from the repository, which still holds the reference since Single found
            // it above, so the list includes the reference itself. For example, R1, R2 and R3 with
            // orders 1, 2 and 3 and R2 being removed give [R1, R2, R3], which records the slot R2
            // goes back to.
            var positionForUndo = positionOrder.Select(tr => tr.Id).ToList();

            var cRow = taskReference.SectionRow;
            var cCol = taskReference.Column;

            var undoArgs = new RemoveTaskCommandUndoArgs
            {
                UserId = args.UserId,
                TargetInfo = new BoardTargetInfo
                {
                    // When adding new Task, you had added it to the
                    // position previous, and at the beginning
                    ColumnId = taskReference.ColumnId,
                    SectionRowId = taskReference.SectionRowId,
                    DesiredTaskReferenceList = positionForUndo
                },
                SourceInfo = args.SourceInfo,
                TaskId = taskReference.TaskId,
                TaskReferenceId = taskReference.Id,
                IsInLastSection = args.IsInLastSection,
                ActionId = args.ActionId,
            };

            // When removal also deleted the section row, undo has to recreate it. The row id and
            // the current order of section rows in that row are saved so the target can rebuild it
            // in the same place.
            if (args.SourceInfo.DeletedSectionRowId.HasValue)
            {
                var row = taskReference.SectionRow.Row;

                undoArgs.TargetInfo.CreateNewSectionRow = true;
                undoArgs.TargetInfo.RowId = row.Id;
                undoArgs.TargetInfo.DesiredSectionRowList =
                            row.OrderedSectionRows.Select(sr => sr.Id).ToList();
            }
            undoArgs.EmailMessage = MailHelper.GetUndoMessage(args.EmailMessage);
            undoArgs.Recipients = args.Recipients;

            return undoArgs;
        }

        /// <summary>
        /// TargetInfo is recomputed only when the saved section row still exists. With
        /// CreateNewSectionRow set, targetRow stays null and the stored target, including the row
        /// to recreate, is used unchanged.
        /// </summary>
        public override void UpdateUndoArgsBeforeUndo(IObjectContext context, RemoveTaskCommandUndoArgs args)
        {
            // In case there was some change since the command creation
            var targetRow = args.TargetInfo.CreateNewSectionRow? null:
                            context.GetRepository<BoardSectionRow>()
                            .Single(sr => sr.Id.Equals(args.TargetInfo.SectionRowId));
            // FirstOrDefault gives null for a column that no longer exists instead of throwing.
            var column = context.GetRepository<BoardColumn>()
                                .Find(c => c.Id.Equals(args.TargetInfo.ColumnId)).FirstOrDefault();
            
            // Source info should remain the same

            // TargetInfo
            // If model has changed and target is still in the model, try to undo into it
            // Otherwise, undo to default information (column may not exist anyway
            // when the section row is deleted)
            if (targetRow != null)
            {
                var target = new BoardTarget();
                // The saved reference order is passed as the desired list, and the result replaces
                // the whole TargetInfo rather than individual fields.
                var targetInfo = target.GetMoveInfo(context, column, targetRow, args.TaskReferenceId,
                                                    args.TargetInfo.DesiredTaskReferenceList, false);

                args.TargetInfo = targetInfo;
            }
        }

        public override void ExecuteUndo(IObjectContext context, RemoveTaskCommandUndoArgs args)
        {
            // Single requires that the user who removed the task still exists.
            var user = context.GetRepository<User>().Single(u => u.Id.Equals(args.UserId));
            var workspaceId = args.SourceInfo.Task.WorkspaceId;

            var rowId = args.TargetInfo.RowId;
            var column = context.GetRepository<BoardColumn>()
                                .Find(c => c.Id.Equals(args.TargetInfo.ColumnId)).FirstOrDefault();

            // When the board column is gone but an archived column with that id exists, the task
            // goes to the first column of the first lane of the first section of the board that
            // owns the row in TargetInfo.RowId.
            if (column == null)
            {
                if (context.GetRepository<ArchivedBoardColumn>()
                           .Find(c => c.Id.Equals(args.TargetInfo.ColumnId)).FirstOrDefault() != null)
                {
                    // In the commandArgs, archived column's Id is preserved in the TargetInfo instead of the Rollback's column Id
                    // If we can not find the board column, we need to find the rollback's column
                    var row = context.GetRepository<BoardRow>().Find(br => 
                        br.Id.Equals(args.TargetInfo.RowId)).FirstOrDefault();
                    column = context.GetRepository<Board>().Single(b => b.Id.Equals(row.BoardId))
                                .OrderedSections.First().OrderedLanes.First().OrderedColumns.First();
                }
            }
            
            // A notification undo also hands SourceInfo to TakeTasks; otherwise only the task and
            // reference ids and the master flag are passed.
            TaskMoveData moveData = null;
            // Take tasks from archive
            if (args.IsNotification)
            {
                moveData = new ArchiveSource().TakeTasks(context, args.SourceInfo, args.TaskId, args.TaskReferenceId, column.IsMaster);
            }
            else
            {
                moveData = new ArchiveSource().TakeTasks(context, args.TaskId, args.TaskReferenceId, column.IsMaster);
            }

            // Remove tasks that were saved in the change log since it has been taken back 
            ChangelogHelper.RemoveLogsForAction(context, args.ActionId);

            // Put the tasks back in to the board
            if (column.IsMaster)
            {
                // The two targets get the same flags except addChildReferences: the master target
                // adds child references, the normal board target does not.
                var target = new BoardMasterTarget();
                target.PutTasks(context, user, moveData, args.TargetInfo,
                                addTask: true, addTaskReference: true, addChildren: true, addChildReferences: true);
            }
            else
            {
                var target = new BoardTarget();
                target.PutTasks(context, user, moveData, args.TargetInfo,
                                addTask: true, addTaskReference: true, addChildren: true, addChildReferences: false);
            }
            // Changes are saved before the item ids are read back below, and the new values are
            // written into SourceInfo and its children.
            context.SaveChanges();            

            // Update item ids since they might have changed
            args.SourceInfo.Task.ItemId = GetTaskItemId(context, args.SourceInfo.Task.Id);
            args.SourceInfo.Children.Do(c => c.ItemId = GetTaskItemId(context, c.Id));
        }

        protected virtual void BuildMailMessage(RemoveTaskCommandArgs args, IObjectContext context, Guid userId, Guid taskId)
        {
            args.EmailMessage = MailHelper.GetTaskDeletedMessage(context, userId, taskId);
            args.Recipients = MailHelper.CollectRecipientsForDeleted(context, userId, taskId);
        }

        #endregion
    }
}
