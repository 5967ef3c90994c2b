/*
 * Holds two board commands: one moves a task's card between columns and section rows, the other
 * removes a card from the board into the archive. For a move, BuildCommandArgs gets source and
 * target info from the Move helpers and attaches mail text. BuildUndoCommandArgs and
 * BuildRedoCommandArgs each describe a compensating move back to where the card sat, and the
 * Update…Before… methods recompute that data against the current board just before it runs.
 * Execute and ExecuteUndo both go through PerformMove, which takes the tasks, puts them at the
 * target, writes or removes changelog entries by action id, and may reopen the task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Velrevio.Model.Commands.TaskCommands.Move;
using Velrevio.Model.Data;
using Velrevio.Model.Events;
using Velrevio.Model.Exceptions;
using Velrevio.Model.Utils;
using Microsoft.Practices.Prism.Events;
using Velrevio.Model.Commands.TaskCommands;
using Move = Velrevio.Model.Commands.TaskCommands.Move;

namespace Velrevio.Model.Commands.BoardCommands
{
    #region Move Commands

    public class MoveTaskCommand : VelrevioCommand<MoveTaskCommandArgs, MoveTaskUndoCommandArgs>
    {
        IEventAggregator eventAggregator;
        public MoveTaskCommand(IEventAggregator eventAggregator)
        {
            this.eventAggregator = eventAggregator;
        }

        /// <summary>
        /// Resolves the card, the source and target rows and columns, and the task, then asks the
        /// Move helpers for the source and target info.
        /// </summary>
        public MoveTaskCommandArgs BuildCommandArgs(IObjectContext context, Guid userId, Guid boardId, Guid taskId, Guid taskRefId, Guid columnId, Guid sectionRowId, int insertIndex, bool isUserInvoked)
        {
            TaskReference taskReference = context.GetRepository<TaskReference>().Single(tr => tr.Id.Equals(taskRefId)); //Task to move
            BoardSectionRow targetRow = context.GetRepository<BoardSectionRow>().Single(sr => sr.Id.Equals(sectionRowId));
            BoardColumn targetColumn = context.GetRepository<BoardColumn>().Single(c => c.Id.Equals(columnId));
            BoardSectionRow sourceRow = context.GetRepository<BoardSectionRow>().Single(sr => sr.Id.Equals(taskReference.SectionRowId));
            BoardColumn sourceColumn = taskReference.Column;
            Task task = context.GetRepository<Task>().Single(t => t.Id.Equals(taskId));
            var taskTitle = task.Name;            
            // A drop counts as same-row when the target row is the source row and one of these
            // holds: the row has no master card, the moving card is that master, or the target
            // column is not the first column of the section's first lane. For example, dropping a
            // non-master card into that first column of a row whose master is another card gives
            // false.
            Boolean isSameSectionRowDrop = (targetRow.Id.Equals(sourceRow.Id) &&
                ((sourceRow.MasterTaskReference == null || sourceRow.MasterTaskReference == taskReference) ||
                (sourceRow.Section.OrderedLanes.First().OrderedColumns.First() != targetColumn)));
            // True only when the drop stays in the same row and that row holds a single task
            // reference.
            Boolean moveOnlyColumn = isSameSectionRowDrop && targetRow.TaskReferences.Count() == 1;

            BoardSourceInfo sourceInfo = null;
            // A card leaving a master column always uses the master source, with true. Otherwise
            // the plain source is told whether the target column is a master column.
            if (sourceColumn.IsMaster)
                sourceInfo = new Move.BoardMasterSource().GetMoveInfo(context, taskReference, true, isSameSectionRowDrop);
            else
                sourceInfo = new Move.BoardSource().GetMoveInfo(context, taskReference, targetColumn.IsMaster, isSameSectionRowDrop);

            // Records the source row's RowId; the move message below passes it as the from-row.
            sourceInfo.RowFromId = sourceRow.RowId;
            // The target info gets the card's ref id and insertIndex, which decide where the card
            // is placed.
            BoardTargetInfo targetInfo = new Move.BoardTarget().GetMoveInfo(context, targetColumn, targetRow, taskRefId, insertIndex, isSameSectionRowDrop || moveOnlyColumn);

            MoveTaskCommandData commandData = new MoveTaskCommandData()
            {
                SourceInfo = sourceInfo,
                TargetInfo = targetInfo,                
            };

            // ActionId is a fresh Guid shared by this move, its changelog entries, and its undo
            // and redo arguments, which copy it. Undo later removes the logs by this id.
            MoveTaskCommandArgs args = new MoveTaskCommandArgs()
            {
                UserId = userId,
                Data = commandData,
                PreviousParentID = taskReference.Task.ParentTaskId,
                ActionId = Guid.NewGuid(),
                IsUserInvoked = isUserInvoked
            };            
            // The message names the task, the source row and column, and the target row and
            // column.
            args.EmailMessage = MailHelper.GetTaskMovedMessage(context, userId, taskTitle, task.ItemId, sourceInfo.RowFromId, sourceColumn.Id,
                targetInfo.RowId, targetInfo.ColumnId);
            args.Recipients = MailHelper.CollectRecipientsForMoved(context, userId, taskId);
            return args;
        }

        /// <summary>
        /// Builds a move whose target is the column and section row stored in originalData's
        /// source. DesiredTaskReferenceList is set to the ids of the cards now sharing the card's
        /// column and section row, ordered by Order. BuildUndoCommandArgs calls this on the forward
        /// data and BuildRedoCommandArgs on the undo data, so each side moves the card back to the
        /// place the other side recorded.
        /// </summary>
        private MoveTaskCommandData BuildCompensatingCommandData(IObjectContext context, MoveTaskCommandData originalData)
        {
            TaskReference taskReference;
            Task task;
            List<Guid> cardTaskRefList;
            taskReference = context.GetRepository<TaskReference>().Single(tr => tr.Id.Equals(originalData.SourceInfo.TaskReference.Id));
            task = context.GetRepository<Task>().Single(t => t.Id.Equals(originalData.SourceInfo.Task.Id));
            // This list of sibling ids, which includes the card itself, fixes the order the cards
            // should stand in when the card comes back.
            cardTaskRefList = context.GetRepository<TaskReference>().Find(tr => tr.ColumnId.Equals(taskReference.ColumnId) && tr.SectionRowId.Equals(taskReference.SectionRowId)).OrderBy(tr => tr.Order).Select(tr => tr.Id).ToList();

            MoveTaskCommandData compensationCommandData = new MoveTaskCommandData()
            {
                SourceInfo = new Move.BoardSourceInfo()
                {
                    TaskReference = Move.MoveHelpers.ConvertTaskReferenceToCommandArgsTaskReference(taskReference),
                    Task = Move.MoveHelpers.ConvertTaskToCommandArgsTask(task),
                },
                TargetInfo = new Move.BoardTargetInfo()
                {
                    SectionRowId = originalData.SourceInfo.TaskReference.SectionRowId,
                    ColumnId = originalData.SourceInfo.TaskReference.ColumnId,
                    DesiredTaskReferenceList = cardTaskRefList,
                }
            };
            return compensationCommandData;
        }

        /// <summary>
        /// Recomputes data's source and target info from the live board right before an undo or
        /// redo runs. It keeps only the target column, the section row and the desired card order
        /// from data. It returns without changes when the card no longer exists or the target
        /// column cannot be found.
        /// </summary>
        private void UpdateCompensatingCommandDataBeforeOperation(IObjectContext context, MoveTaskCommandData data)
        {
            TaskReference taskReference = context.GetRepository<TaskReference>().Find(tr => tr.Id.Equals(data.SourceInfo.TaskReference.Id)).SingleOrDefault();
            if (taskReference == null)
                return;
            BoardColumn oldColumn = taskReference.Column;
            BoardSectionRow oldSectionRow = taskReference.SectionRow;
            double? originalStoryPoint = taskReference.Task.StoryPoints;
            double? originalEstimation = taskReference.Task.Estimation;

            // Loads the row by SectionRowId when the navigation property is not set.
            if (oldSectionRow == null)
                oldSectionRow = context.GetRepository<BoardSectionRow>().Single(sr => sr.Id.Equals(taskReference.SectionRowId));

            // No row is looked up when the target asks for a new section row. Otherwise a row
            // missing from the repository is restored from the archive.
            BoardSectionRow newSectionRow = data.TargetInfo.CreateNewSectionRow ? null : context.GetRepository<BoardSectionRow>().Find(sr => sr.Id.Equals(data.TargetInfo.SectionRowId)).FirstOrDefault();

            if (!data.TargetInfo.CreateNewSectionRow && newSectionRow == null)
                newSectionRow = ArchiveHelper.RestoreBoardSectionRow(context, data.TargetInfo.SectionRowId, true);

            BoardColumn newColumn = context.GetRepository<BoardColumn>().GetAll().SingleOrDefault(c => c.Id.Equals(data.TargetInfo.ColumnId));

            if (newColumn == null)
                return;

            // As in the check when the move is built, a row with no master card counts as the same
            // row here.
            bool isSameSectionRowMove = newSectionRow != null && newSectionRow.Id.Equals(oldSectionRow.Id) &&
                ((oldSectionRow.MasterTaskReference == null || oldSectionRow.MasterTaskReference == taskReference) ||
                (oldSectionRow.Section.OrderedLanes.First().OrderedColumns.First() != oldColumn));
            bool moveOnlyColumn = isSameSectionRowMove && newSectionRow.TaskReferences.Count() == 1;

            BoardSourceInfo sourceInfo = null;
            if (oldColumn.IsMaster)
                sourceInfo = new Move.BoardMasterSource().GetMoveInfo(context, taskReference, true, isSameSectionRowMove);
            else
                sourceInfo = new Move.BoardSource().GetMoveInfo(context, taskReference, newColumn.IsMaster, isSameSectionRowMove);

            // This overload positions the card by the stored DesiredTaskReferenceList instead of
            // by an insert index.
            BoardTargetInfo targetInfo = new Move.BoardTarget().GetMoveInfo(context, newColumn, newSectionRow, taskReference.Id,
                data.TargetInfo.DesiredTaskReferenceList, isSameSectionRowMove || moveOnlyColumn);
            // Both infos are replaced on the same data object that the undo or redo then executes.
            data.TargetInfo = targetInfo;
            data.SourceInfo = sourceInfo;
        }

        /// <summary>
        /// Snapshots the task's category and SyncId, and through CollectEstimations the story
        /// points and estimation of the task and its descendants. These are stored alongside a
        /// compensating move built from the current board.
        /// </summary>
        public override MoveTaskUndoCommandArgs BuildUndoCommandArgs(IObjectContext context, MoveTaskCommandArgs args)
        {
            TaskReference tr = context.GetRepository<TaskReference>().Single(t => t.Id.Equals(args.Data.SourceInfo.TaskReference.Id));
            List<TaskEstimateAndComplexityMapping> list = new List<TaskEstimateAndComplexityMapping>();

            CollectEstimations(list, tr.Task);

            MoveTaskUndoCommandArgs undoArg = new MoveTaskUndoCommandArgs()
            {
                UserId = args.UserId,
                Data = BuildCompensatingCommandData(context, args.Data),
                ActionId = args.ActionId,
                CategoryId = tr.Task.CategoryId,
                SyncId = tr.Task.SyncId,
                Tecm = list
            };
            undoArg.EmailMessage = MailHelper.GetUndoMessage(args.EmailMessage);
            undoArg.Recipients = args.Recipients;
            return undoArg;
        }

        /// <summary>
        /// Adds the task's own mapping first and then recurses into ChildTasks, so a parent comes
        /// before its descendants in maps.
        /// </summary>
        private void CollectEstimations (List<TaskEstimateAndComplexityMapping> maps, Task t)
        {
            maps.Add(new TaskEstimateAndComplexityMapping(t.Id, t.StoryPoints, t.Estimation));
            t.ChildTasks.Do(ct => CollectEstimations(maps, ct));
        }

        public override void UpdateUndoArgsBeforeUndo(IObjectContext context, MoveTaskUndoCommandArgs args)
        {
            UpdateCompensatingCommandDataBeforeOperation(context, args.Data);

        }

        /// <summary>
        /// Redo args carry only the user, the action id and a compensating move built from the undo
        /// data. CategoryId and SyncId are not set here, so Execute skips the category and SyncId
        /// steps on redo.
        /// </summary>
        public override MoveTaskCommandArgs BuildRedoCommandArgs(IObjectContext context, MoveTaskCommandArgs oldArgs, MoveTaskUndoCommandArgs undoArgs)
        {
            return new MoveTaskCommandArgs()
            {
                UserId = undoArgs.UserId,
                Data = BuildCompensatingCommandData(context, undoArgs.Data),
                ActionId = undoArgs.ActionId
            };
        }

        public override void UpdateRedoArgsBeforeRedo(IObjectContext context, MoveTaskCommandArgs args)
        {
            UpdateCompensatingCommandDataBeforeOperation(context, args.Data);
        }

        public override void Execute(IObjectContext context, MoveTaskCommandArgs args)
        {
            // If the card no longer exists, the move does nothing.
            TaskReference taskReference = context.GetRepository<TaskReference>().Find(tr => tr.Id.Equals(args.Data.SourceInfo.TaskReference.Id)).SingleOrDefault();
            if (taskReference == null)
                return;
            // A null or empty CategoryId leaves the category unchanged; an empty SyncId likewise
            // leaves SyncId unchanged.
            if (args.CategoryId != null && args.CategoryId != Guid.Empty)
            {
                var cat = context.GetRepository<Category>().Single(o => o.Id.Equals(args.CategoryId.Value));
                taskReference.Task.Category = cat;
            }

            if (!string.IsNullOrEmpty(args.SyncId))
                taskReference.Task.SyncId = args.SyncId;
            
            // Forward move: isUndo is false and no estimation mappings are passed.
            PerformMove(context, args.UserId, args.IsNotification, args.ActionId, args.Data, false, null, args.IsUserInvoked);
        }

        public override void ExecuteUndo(IObjectContext context, MoveTaskUndoCommandArgs args)
        {
            // Unlike Execute, undo does not check for a missing card first; it looks the card up
            // with Single.
            TaskReference taskReference = context.GetRepository<TaskReference>().Single(tr => tr.Id.Equals(args.Data.SourceInfo.TaskReference.Id));
            if (args.CategoryId != null && args.CategoryId != Guid.Empty)
            {
                var cat = context.GetRepository<Category>().Single(o => o.Id.Equals(args.CategoryId.Value));
                taskReference.Task.Category = cat;
            }
            if (!string.IsNullOrEmpty(args.SyncId))
                taskReference.Task.SyncId = args.SyncId;


            // Passes the Tecm snapshot and always passes false for IsUserInvoked.
            PerformMove(context, args.UserId, args.IsNotification, args.ActionId, args.Data, true, args.Tecm, false);
        }

        /// <summary>
        /// Shared by do and undo. It takes the card and its related tasks from the source column
        /// and puts them into the target column, choosing master or non-master helpers for each
        /// side. When isNotification is set, the source and target built from the command args are
        /// used instead of the live board helpers. It returns before any change when the target
        /// column is missing.
        /// </summary>
        private void PerformMove(IObjectContext context, Guid userId, Boolean isNotification, Guid actionId, MoveTaskCommandData data, Boolean isUndo, List<TaskEstimateAndComplexityMapping> Tecm, bool isUserInvoked)
        {
            User user = context.GetRepository<User>().Single(u => u.Id.Equals(userId));
            TaskReference taskReference = context.GetRepository<TaskReference>().Single(tr => tr.Id.Equals(data.SourceInfo.TaskReference.Id));            
            BoardColumn tColumn = context.GetRepository<BoardColumn>().Find(c => c.Id.Equals(data.TargetInfo.ColumnId)).SingleOrDefault();

            if (tColumn == null)
                return;

            BoardColumn fromColumn = taskReference.Column;
            Board board = tColumn.Lane.Section.Board;
            // The from-row and completion state are read before TakeTasks changes the card, so the
            // changelog can compare before and after.
            Guid fromRowId = context.GetRepository<BoardSectionRow>().Single(sr => sr.Id.Equals(taskReference.SectionRowId)).RowId;
            Guid toRowId = data.TargetInfo.RowId;
            Boolean sourceComplete = taskReference.Task.IsComplete;
            TaskMoveData moveData = null;
            // The source helper depends on the column the card is in now, and each helper is told
            // whether the other side is a master column.
            if (fromColumn.IsMaster)
                moveData = new Move.BoardMasterSource().TakeTasks(context, taskReference, data.SourceInfo.DeletedSectionRowId.HasValue, false, false, false, !tColumn.IsMaster, true);
            else
            {
                if (isNotification)
                    moveData = new Move.CommandArgsBoardSource(data.SourceInfo.Children, data.SourceInfo.ChildReferences).TakeTasks(context, taskReference,
                        data.SourceInfo.DeletedSectionRowId.HasValue, false, false, false, true, tColumn.IsMaster); //User didn't take, user given list must be taken
                else   
                    moveData = new Move.BoardSource().TakeTasks(context, taskReference, data.SourceInfo.DeletedSectionRowId.HasValue, false, false, false, true, tColumn.IsMaster);
            }

            if (tColumn.IsMaster)
                new Move.BoardMasterTarget().PutTasks(context, user, moveData, data.TargetInfo, false, false, false, !fromColumn.IsMaster);
            else
            {
                if(isNotification)
                    new Move.CommandArgsBoardTarget().PutTasks(context, user, moveData, data.TargetInfo, false, false, false, fromColumn.IsMaster);
                else
                    new Move.BoardTarget().PutTasks(context, user, moveData, data.TargetInfo, false, false, false, fromColumn.IsMaster);
            }

            // Read after PutTasks, so it reflects any completion change the target applied.
            Boolean targetComplete = taskReference.Task.IsComplete;

            // Undo deletes the changelog entries written under this action id instead of logging a
            // reverse move.
            if (isUndo)
            {
                ChangelogHelper.RemoveLogsForAction(context, actionId);
            }
            else
            {
                ChangelogHelper.LogTaskMoved(context, actionId, taskReference.Task, taskReference.Task.WorkspaceId, userId, board, fromColumn, tColumn, fromRowId, toRowId, sourceComplete, targetComplete, true, isUserInvoked);
            }
            
            // Moving across sections reopens the task in two cases: it leaves the board's last
            // section, or it moves from a closed lane into a lane that is not closed. For example,
            // dragging a card from the last section to an earlier one sets IsComplete to false.
            if (tColumn.Lane.Section != fromColumn.Lane.Section)
            {
                if (fromColumn.Lane.Section == board.OrderedSections.Last()
                    || (tColumn.Lane.LaneState != (int)LaneState.Closed && fromColumn.Lane.LaneState == (int)LaneState.Closed))
                {
                    UndoEstimationsOnTask(Tecm, taskReference.Task, isUndo);
                }
            }
        }

        /// <summary>
        /// Only marks the task as not complete.
        /// </summary>
        private void UndoEstimationsOnTask(List<TaskEstimateAndComplexityMapping> mappings, Task t, Boolean isUndo)
        {            
            t.IsComplete = false;
        }
    }

    #endregion

    #region Delete Commands
    /// <summary>
    /// Removes a card from the board. It takes the card's tasks with the master or plain source
    /// helper, logs the removal, moves the tasks to the archive target and then announces the
    /// deletion.
    /// </summary>
    public class RemoveTaskFromBoardCommand : RemoveTaskCommandBase
    {
        public RemoveTaskFromBoardCommand(IEventAggregator eventAggregator)
            : base(eventAggregator)
        {
            
        }

        public override void Execute(IObjectContext context, RemoveTaskCommandArgs args)
        {
            User user = context.GetRepository<User>().Single(u => u.Id.Equals(args.UserId));
            TaskReference taskReference = context.GetRepository<TaskReference>().Single(tr => tr.Id.Equals(args.SourceInfo.TaskReference.Id));
            BoardSectionRow sectionRow = taskReference.SectionRow;
            BoardColumn column = taskReference.Column;
            Guid workspaceId = taskReference.Task.WorkspaceId;
            // The row and board are resolved before TakeTasks, while the card still points at its
            // section row.
            Guid rowId = context.GetRepository<BoardSectionRow>().Single(bsr => bsr.Id.Equals(taskReference.SectionRowId)).RowId;
            BoardRow row = context.GetRepository<BoardRow>().Single(r => r.Id.Equals(rowId));
            Board board = context.GetRepository<Board>().Single(b => b.Id.Equals(args.SourceInfo.TaskReference.BoardId));

            TaskMoveData moveData = null;
            if (column.IsMaster)
                moveData = new Move.BoardMasterSource().TakeTasks(context, taskReference, args.SourceInfo.DeletedSectionRowId.HasValue, true, true, true, true, true);
            else
                moveData = new Move.BoardSource().TakeTasks(context, taskReference, args.SourceInfo.DeletedSectionRowId.HasValue, true, true, true, false, true);

            // Logged before archiving, using the move data that TakeTasks returned.
            ChangelogHelper.LogTaskRemoved(context, args.ActionId, moveData, workspaceId, args.UserId, board, column, row, args.IsUserInvoked);

            new Move.ArchiveTarget().PutTasks(context, user, moveData, column.IsMaster);

            // Subscribers get the deleted task's id first, then a focus request with Guid.Empty.
            _eventAggregator.GetEvent<TaskDeletedEvent>().Publish(args.SourceInfo.Task.Id);
            _eventAggregator.GetEvent<Velrevio.Common.Events.TaskFocusRequestedEvent>().Publish(Guid.Empty);
        }

        
    }

    #endregion
}
