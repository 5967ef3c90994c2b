/*
 * Removes a task reference from a board by archiving it, and puts it back on undo.
 * BuildCommandArgs records where the reference sits, using the master or regular board source
 * depending on its column, and builds the mail data. BuildUndoCommandArgs reads the same
 * reference's column, section row and ordered siblings, so it must run while the reference is
 * still in the repository. Before undo, UpdateUndoArgsBeforeUndo rebuilds the target from the
 * current board when the section row still exists. ExecuteUndo then takes the task back from the
 * archive and places it, falling back to the board's first column when the original column was
 * archived.
 */
using System;
using System.Linq;
using Velrevio.Model.Commands.TaskCommands.Move;
using Velrevio.Model.Data;
using Velrevio.Model.Events;
using Velrevio.Model.Utils;
using Microsoft.Practices.Prism.Events;

namespace Velrevio.Model.Commands.TaskCommands
{
    public class RemoveTaskReferenceCommand : VelrevioCommand<RemoveTaskReferenceCommandArgs, RemoveTaskReferenceUndoCommandArgs>
    {
        private readonly IEventAggregator eventAggregator;  

        public RemoveTaskReferenceCommand(IEventAggregator eventAggregator)
        {
            this.eventAggregator = eventAggregator;
        }
        
        /// <summary>
        /// Single throws InvalidOperationException when no reference has taskRefId, so the
        /// reference must exist when the args are built.
        /// </summary>
        public RemoveTaskReferenceCommandArgs BuildCommandArgs(IObjectContext context, Guid userId, Guid taskRefId, Guid? parentTaskId)
        {
            var taskReference = context.GetRepository<TaskReference>().Single(tr => tr.Id.Equals(taskRefId));
            var column = taskReference.Column;
            // The source helper is chosen by the column's IsMaster flag, and both helpers get the
            // same two flags.
            var source = column.IsMaster ? new BoardMasterSource().GetMoveInfo(context, taskReference, true, false) :
                new BoardSource().GetMoveInfo(context, taskReference, true, false);
            var args = new RemoveTaskReferenceCommandArgs { UserId = userId, SourceInfo = source, ParentTaskId = parentTaskId };

            // The message and recipients are built from the task id before Execute removes the
            // reference.
            args.EmailMessage = MailHelper.GetTaskDeletedMessage(context, userId, taskReference.TaskId);
            args.Recipients = MailHelper.CollectRecipientsForDeleted(context, userId, taskReference.TaskId);
            return args;
        }

        public override RemoveTaskReferenceUndoCommandArgs BuildUndoCommandArgs(IObjectContext context, RemoveTaskReferenceCommandArgs args)
        {
            var taskReference = context.GetRepository<TaskReference>().Single(tr => tr.Id.Equals(args.SourceInfo.TaskReference.Id));
           
            // The siblings are read in Order and include the removed reference itself. For
            // example, with A(0), B(1) and C(2), removing B gives [A, B, C], which lets undo put B
            // back between A and C.
            var orderedTaskrefs = context.GetRepository<TaskReference>().Find(
                    tr => tr.ColumnId.Equals(taskReference.ColumnId) &&
                    tr.SectionRowId.Equals(taskReference.SectionRowId))
                .OrderBy(tr => tr.Order);
            var idList = orderedTaskrefs.Select(tr => tr.Id).ToList();

            var sectionRow = taskReference.SectionRow;
            var column = taskReference.Column;

            var undoArgs = new RemoveTaskReferenceUndoCommandArgs
            {
                UserId = args.UserId,
                TargetInfo = new BoardTargetInfo
                {
                    ColumnId = taskReference.ColumnId,
                    SectionRowId = taskReference.SectionRowId,
                    DesiredTaskReferenceList = idList
                },
                SourceInfo = args.SourceInfo,
                TaskId = taskReference.TaskId,
                TaskReferenceId = taskReference.Id,
            };

            // A set DeletedSectionRowId marks a removal that also deletes the section row, so undo
            // must create a new one. The parent row id and that row's ordered section row ids are
            // kept so the new section row can take its old slot.
            if (args.SourceInfo.DeletedSectionRowId.HasValue)
            {
                var newRow = taskReference.SectionRow.Row;
                undoArgs.TargetInfo.CreateNewSectionRow = true;
                undoArgs.TargetInfo.RowId = newRow.Id;
                undoArgs.TargetInfo.DesiredSectionRowList = newRow.OrderedSectionRows.Select(sr => sr.Id).ToList();
            }

            undoArgs.EmailMessage = MailHelper.GetUndoMessage(args.EmailMessage);
            undoArgs.Recipients = args.Recipients;

            return undoArgs;
        }

        public override void UpdateUndoArgsBeforeUndo(IObjectContext context, RemoveTaskReferenceUndoCommandArgs args)
        {
            // When a new section row is to be created there is nothing to look up, and TargetInfo
            // is left as BuildUndoCommandArgs built it.
            var targetSecRow = args.TargetInfo.CreateNewSectionRow ? null : context.GetRepository<BoardSectionRow>().Single(sr => sr.Id.Equals(args.TargetInfo.SectionRowId));
            // FirstOrDefault yields null when the column is no longer among the live columns.
            var column = context.GetRepository<BoardColumn>().Find(c=>c.Id.Equals(args.TargetInfo.ColumnId)).FirstOrDefault();

            if (targetSecRow != null)
            {
                // Replaces the whole stored target with one computed from the current board, still
                // passing the desired order list so the position is resolved against the siblings
                // now present.
                var target = new BoardTarget().GetMoveInfo(context, column, targetSecRow, args.TaskReferenceId, args.TargetInfo.DesiredTaskReferenceList, false);
                args.TargetInfo = target;
            }
        }

        public override RemoveTaskReferenceCommandArgs BuildRedoCommandArgs(IObjectContext context, RemoveTaskReferenceCommandArgs oldArgs, RemoveTaskReferenceUndoCommandArgs undoArgs)
        {
            // Redo reuses the original args unchanged, including the recorded source and mail
            // data.
            return oldArgs;
        }

        public override void Execute(IObjectContext context, RemoveTaskReferenceCommandArgs args)
        {
            var taskReference = context.GetRepository<TaskReference>().Single(tr => tr.Id.Equals(args.SourceInfo.TaskReference.Id));
            ArchiveHelper.ArchiveAndRemoveTaskReference(context, args.UserId, null, taskReference);
            // After the reference is archived, TaskFocusRequestedEvent is published with
            // Guid.Empty as its payload.
            eventAggregator.GetEvent<Velrevio.Common.Events.TaskFocusRequestedEvent>().Publish(Guid.Empty);
        }

        public override void ExecuteUndo(IObjectContext context, RemoveTaskReferenceUndoCommandArgs args)
        {
            var user = context.GetRepository<User>().Single(u => u.Id.Equals(args.UserId));

            var targetColumn = context.GetRepository<BoardColumn>().Find(c => c.Id.Equals(args.TargetInfo.ColumnId)).FirstOrDefault();

            // When the column is not live but exists as an ArchivedBoardColumn, the target becomes
            // the first column of the first lane of the first section of the board that owns the
            // recorded row.
            if (targetColumn == null)
            {
                var boardColumn = context.GetRepository<ArchivedBoardColumn>().Find(c => c.Id.Equals(args.TargetInfo.ColumnId)).FirstOrDefault();

                if (boardColumn != null)
                {
                    var row = context.GetRepository<BoardRow>().Find(br => br.Id.Equals(args.TargetInfo.RowId)).FirstOrDefault();
                    targetColumn = context.GetRepository<Board>().Single(b => b.Id.Equals(row.BoardId))
                        .OrderedSections.First().OrderedLanes.First().OrderedColumns.First();
                }
            }

            // IsNotification selects the TakeTasks overload that also receives the recorded
            // SourceInfo.
            var source = args.IsNotification ?
                new ArchiveSource().TakeTasks(context, args.SourceInfo, args.TaskId, args.TaskReferenceId, targetColumn.IsMaster) :
                new ArchiveSource().TakeTasks(context, args.TaskId, args.TaskReferenceId, targetColumn.IsMaster);

            // Master and regular targets get the same flags except the last, which is true only
            // for the master target.
            if (targetColumn.IsMaster)
                new BoardMasterTarget().PutTasks(context, user, source, args.TargetInfo, false, true, true, true);
            else
                new BoardTarget().PutTasks(context, user, source, args.TargetInfo, false, true, true, false);

            // The item ids of the restored task, and of each child through Do, are read back into
            // SourceInfo after this save.
            context.SaveChanges();

            args.SourceInfo.Task.ItemId = GetTaskItemId(context, args.SourceInfo.Task.Id);

            args.SourceInfo.Children.Do((c) => c.ItemId = GetTaskItemId(context, c.Id));
        }
    }
}
