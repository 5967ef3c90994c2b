/*
 * Adds a task to one board cell, meaning a column plus a section row, by creating a task reference
 * or restoring an archived one, as an undoable command. BuildCommandArgs chooses the reference id
 * and asks BoardTarget for target info at the requested insert index. Execute builds or restores
 * the reference and places it through BoardTarget.PutTasks, then writes a changelog entry. Undo
 * args start with only the reference id, and UpdateUndoArgsBeforeUndo fills in the full source
 * position from the live reference. Redo replaces the insert index with the cell's order as it
 * stood after execution, so the reference goes back to the same slot.
 */
namespace Velrevio.Model.Commands.TaskCommands
{
    using System;
    using System.Linq;
    using Microsoft.Practices.Prism.Events;
    using Velrevio.Common.Utils;
    using Velrevio.Model.Commands.TaskCommands.Move;
    using Velrevio.Model.Data;
    using Velrevio.Model.Events;
    using Velrevio.Model.Utils;

    public class AddTaskReferenceCommand : VelrevioCommand<AddTaskReferenceCommandArgs, AddTaskReferenceUndoCommandArgs>
    {
        private readonly IEventAggregator eventAggregator;
        public AddTaskReferenceCommand(IEventAggregator eventAggregator)
        {
            this.eventAggregator = eventAggregator;
        }

        public AddTaskReferenceCommandArgs BuildCommandArgs(
            IObjectContext context,
            Guid userId,
            Guid workspaceId,
            Guid columnId, 
            Guid sectionRowId, 
            Guid taskId, 
            Guid? parentTaskiId, 
            int insertIndex,
            bool isUserInvoked)
        {
            // The section row and column must already exist, because target info is computed
            // against them.
            var section = context.GetRepository<BoardSectionRow>().Single(sr => sr.Id.Equals(sectionRowId));
            var column = context.GetRepository<BoardColumn>().Single(c => c.Id.Equals(columnId));
            var trId = Guid.NewGuid();
            // SingleOrDefault assumes a task has at most one archived reference and throws if it
            // finds several. Reusing the archived id means the target info is computed for the id
            // the reference already has, rather than for a new one.
            var archivedTaskreference = context.GetRepository<ArchivedTaskReference>().Find(tr => tr.TaskId.Equals(taskId)).SingleOrDefault();
            if (archivedTaskreference != null)
            {
                trId = archivedTaskreference.Id;
            }
            var references =
                context.GetRepository<TaskReference>().Find(tr => tr.ColumnId.Equals(columnId) && tr.SectionRowId.Equals(sectionRowId))
                    .OrderBy(tr => tr.Order);
            var list = ListMerger.BuildInsertList(references, r => r.Id, trId, insertIndex);
            // The target is worked out against the cell's current ordering with trId placed at
            // insertIndex. For example, with references A and B and insertIndex 1, the target
            // order is A, trId, B.
            var movetargetInfo = new BoardTarget().GetMoveInfo(
                                            context,
                                            column,
                                            section,
                                            trId,
                                            insertIndex,
                                            false);
            return new AddTaskReferenceCommandArgs{ UserId = userId, WorkspaceId = workspaceId, TaskId = taskId, TaskReferenceId = trId, TargetInfo =  movetargetInfo, IsUserInvoked = isUserInvoked };
        }

        /// <summary>
        /// Only the reference id is stored here. The full source position can only be read once the
        /// reference exists, so UpdateUndoArgsBeforeUndo fills it in later.
        /// </summary>
        public override AddTaskReferenceUndoCommandArgs BuildUndoCommandArgs(IObjectContext context, AddTaskReferenceCommandArgs args)
        {
            return new AddTaskReferenceUndoCommandArgs
                {
                    UserId = args.UserId,
                    SourceInfo = new BoardSourceInfo { TaskReference = new CommandArgsModels.CommandArgsTaskReference { Id = args.TaskReferenceId } }
                };
        }

        /// <summary>
        /// Replaces the id-only SourceInfo with BoardSource info for where the reference sits now,
        /// looked up by the id saved at build time.
        /// </summary>
        public override void UpdateUndoArgsBeforeUndo(IObjectContext context, AddTaskReferenceUndoCommandArgs args)
        {
            var taskReference = context.GetRepository<TaskReference>().Single(tr => tr.Id.Equals(args.SourceInfo.TaskReference.Id));
            var sourceInfo = new BoardSource().GetMoveInfo(context, taskReference, false, false);
            args.SourceInfo = sourceInfo;
        }


        public override AddTaskReferenceCommandArgs BuildRedoCommandArgs(IObjectContext context, AddTaskReferenceCommandArgs oldArgs, AddTaskReferenceUndoCommandArgs undoArgs)
        {
            // An empty reference id leaves nothing to look up, so the args are reused unchanged.
            if (oldArgs.TaskReferenceId == Guid.Empty)
                return oldArgs;
            var taskReference = context.GetRepository<TaskReference>().Single(tr => tr.Id.Equals(oldArgs.TaskReferenceId));
            // Snapshots the cell's order after execution so redo can rebuild the same position. If
            // R was inserted between A and B, the list is A, R, B.
            var taskReferencelist = context.GetRepository<TaskReference>()
                                           .Find(tr => tr.ColumnId.Equals(taskReference.ColumnId) && tr.SectionRowId.Equals(taskReference.SectionRowId))
                                           .OrderBy(tr => tr.Order)
                                           .ToList();
            var list = taskReferencelist.Select(l => l.Id).ToList();
            oldArgs.TargetInfo.DesiredTaskReferenceList = list;
            return oldArgs;
        }

        public override void UpdateRedoArgsBeforeRedo(IObjectContext context, AddTaskReferenceCommandArgs args)
        {
            // A target that asks for a new section row has no row to look up yet. The row then
            // stays null and the target info is kept as built.
            var taskSectionRow = args.TargetInfo.CreateNewSectionRow
                                     ? null
                                     : context.GetRepository<BoardSectionRow>()
                                              .Single(sr => sr.Id.Equals(args.TargetInfo.SectionRowId));

            var targetColumn = context.GetRepository<BoardColumn>().Single(c => c.Id.Equals(args.TargetInfo.ColumnId));

            if (taskSectionRow != null)
            {
                var bt = new BoardTarget();
                // Recomputes the target from the current board state, using the desired ordering
                // from BuildRedoCommandArgs instead of an insert index.
                var moveTargetInfo = bt.GetMoveInfo(context, targetColumn, taskSectionRow, args.TaskReferenceId, args.TargetInfo.DesiredTaskReferenceList, false);
                args.TargetInfo = moveTargetInfo;
            }
        }

        public override void Execute(IObjectContext context, AddTaskReferenceCommandArgs args)
        {
            var user = context.GetRepository<User>().Single(u => u.Id.Equals(args.UserId));
            var column = context.GetRepository<BoardColumn>().Single(c => c.Id.Equals(args.TargetInfo.ColumnId));
            var space = context.GetRepository<Workspace>().Single(w => w.Id.Equals(args.WorkspaceId));
            var task = space.Tasks.Single(t => t.Id == args.TaskId);
            TaskReference taskReference = null;
            // The archive is checked again at execution time, so a task archived after the args
            // were built is still restored rather than duplicated.
            var archivedTaskreference = context.GetRepository<ArchivedTaskReference>().Find(tr => tr.TaskId.Equals(task.Id)).SingleOrDefault();
            if (archivedTaskreference != null)
            {
                // The reference is rebuilt from the archive, and the archived row is deleted so
                // the task is not held in both places.
                taskReference = MoveHelpers.TaskReferenceFromArchive(context, archivedTaskreference, task);
                context.GetRepository<ArchivedTaskReference>().Delete(archivedTaskreference);

            }
            else
            {
                taskReference = new TaskReference
                                        {
                                            Id = args.TaskReferenceId,
                                            Task = task,
                                            Column = column,
                                            CreatedBy = user.Name,
                                            CreatedDate = DateTime.Now,
                                        };
            }
            var model = new TaskMoveData
                            {
                                Task = task,
                                References = new[] { taskReference }.ToList()
                            };
            
            // PutTasks places the single reference. The board is read from taskReference.BoardId
            // only after this call.
            new BoardTarget().PutTasks(context, user, model, args.TargetInfo, false, true, false, false);
            var board = context.GetRepository<Board>().Single(b => b.Id.Equals(taskReference.BoardId));
            var row = context.GetRepository<BoardRow>().Single(r => r.Id.Equals(args.TargetInfo.RowId));
            var actionId = Guid.NewGuid();
            // The entry is logged as if the task were newly appearing: every "from" value is null
            // or false, and every "to" value is the task's current field.
            ChangelogHelper.LogTaskUpdated(
                context,
                actionId,
                task.Id, 
                args.UserId,
                space.Id,
                board.Id,
                storyPointsFrom: null,
                storyPointsTo: task.StoryPoints,
                estimationFrom: null,
                estimationTo: task.Estimation,
                nameFrom: null,
                nameTo: task.Name,
                descriptionFrom: null,
                descriptionTo: task.Description,
                alertFrom: null,
                alertTo: task.Alert,
                isCompleteFrom: false,
                isCompleteTo: task.IsComplete,
                assignedFromId: null,
                assignedToIdFrom: task.AssignedToId,
                categoryFromId: null,
                categoryToId: task.CategoryId,
                isUserInvoked: args.IsUserInvoked,
                dueDateFrom: null,
                dueDateTo: task.DueDate);


        }

        public override void ExecuteUndo(IObjectContext context, AddTaskReferenceUndoCommandArgs args)
        {
        }
    }
}
