/*
 * Writes audit records for task work on a board into repositories of an IObjectContext: move logs
 * for adds, removals and moves between lanes and rows, change logs for field edits, and
 * remaining-work entries that add or subtract a task's story points and estimation. The public
 * methods decide which tasks of a subtree get which record, and all move logs go through the
 * private _addMoveLog. Every record is stamped with the action id passed in, which is how
 * RemoveLogsForAction finds all records of one action. Callers here pass sign +1 when work enters
 * a board and -1 when it leaves.
 */
using Velrevio.Model.Commands.TaskCommands.Move;
using Velrevio.Model.Data;
using Velrevio.Model.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velrevio.Model.Commands
{
    public static class ChangelogHelper
    {
        /// <summary>
        /// Records one remaining-work entry for data.Task and one for each entry of data.Children,
        /// skipping any whose story points and estimation are both zero. Example: estimation 8 and
        /// story points 0 with sign -1 gives EstimationChange -8 and StoryPointChange 0.
        /// </summary>
        public static void LogRemainingWorkChanges(IObjectContext context, Guid actionId, Guid rowId, TaskMoveData data, Guid userId, int sign)
        {
            // Single throws unless exactly one entry of data.References belongs to data.Task.
            var taskReference = data.References.Single(tr => tr.TaskId.Equals(data.Task.Id));
            if (data.Task.StoryPoints != 0 || data.Task.Estimation != 0)
            {
                context.GetRepository<RemainingWorkChange>().Add(new RemainingWorkChange
                {
                    Id = Guid.NewGuid(),
                    Date = DateTime.Now,
                    RowId = rowId,
                    EstimationChange = sign * data.Task.Estimation,
                    StoryPointChange = sign * data.Task.StoryPoints,
                    TaskId = data.Task.Id,
                    UserId = userId,
                    WorkspaceId = data.Task.WorkspaceId,
                    ActionId = actionId
                });
            }
            // Children are taken from the list as given; this loop does not descend into their own
            // ChildTasks.
            foreach (var childTask in data.Children)
            {
                if (childTask.StoryPoints != 0 || childTask.Estimation != 0)
                {
                    context.GetRepository<RemainingWorkChange>().Add(new RemainingWorkChange
                    {
                        Id = Guid.NewGuid(),
                        Date = DateTime.Now,
                        RowId = rowId,
                        EstimationChange = sign * childTask.Estimation,
                        StoryPointChange = sign * childTask.StoryPoints,
                        TaskId = childTask.Id,
                        UserId = userId,
                        WorkspaceId = childTask.WorkspaceId,
                        ActionId = actionId
                    });
                }
            }
        }

        /// <summary>
        /// Walks a task and all its descendants depth-first through ChildTasks. It adds an entry
        /// for every task with nonzero story points or estimation; a task with both at zero is
        /// skipped, but its children are still visited.
        /// </summary>
        private static void LogRemainingWorkChanges(IObjectContext context, Task task, Guid rowId, Guid userId, Guid actionId, int sign)
        {
            if (task.StoryPoints != 0 || task.Estimation != 0)
            {
                context.GetRepository<RemainingWorkChange>().Add(new RemainingWorkChange
                {
                    Id = Guid.NewGuid(),
                    Date = DateTime.Now,
                    RowId = rowId,
                    EstimationChange = sign * task.Estimation,
                    StoryPointChange = sign * task.StoryPoints,
                    TaskId = task.Id,
                    UserId = userId,
                    WorkspaceId = task.WorkspaceId,
                    ActionId = actionId,
                });
            }

            task.ChildTasks.Do(t => LogRemainingWorkChanges(context, t, rowId, userId, actionId, sign));
        }

        /// <summary>
        /// Records remaining work for the whole subtree of a board reference. Nothing is recorded
        /// when the reference sits in the board's last ordered section or in a column whose lane is
        /// closed. The row is looked up by the reference's own SectionRowId, and Single throws if
        /// no such row exists; the entries are still stamped with the rowId argument.
        /// </summary>
        public static void LogRemainingWorkChanges(IObjectContext context, Guid actionId, Guid rowId, TaskReference taskRef, Guid userId, int sign)
        {
            var row = context.GetRepository<BoardSectionRow>().Single(sr => sr.Id.Equals(taskRef.SectionRowId));
            var task = taskRef.Task;

            if (taskRef.Board.OrderedSections.Last() == row.Section ||
                (taskRef.Column != null && taskRef.Column.Lane != null && taskRef.Column.Lane.LaneState == (int)LaneState.Closed))
            {
                return;
            }

            LogRemainingWorkChanges(context, task, rowId, userId, actionId, sign);
        }
        /// <summary>
        /// Records a single entry for this task only, with no descent into children. It returns
        /// early when neither value is positive; otherwise both products are stored. Example: story
        /// points 3, estimation 2 and sign -1 give StoryPointChange -3 and EstimationChange -2.
        /// </summary>
        public static void LogRemainingWorkChange(IObjectContext context, Guid actionId, Guid rowId, Task task, int sign, Guid userId)
        {
            double? storyPointChange;
            double? estimationChange;
            if ((task.StoryPoints == null || task.StoryPoints <= 0) &&
                (task.Estimation == null || task.Estimation <= 0))
            {
                return;
            }

            storyPointChange = task.StoryPoints * sign;
            estimationChange = task.Estimation * sign;
            if (storyPointChange != 0.0 || estimationChange != 0.0)
            {
                context.GetRepository<RemainingWorkChange>().Add(new RemainingWorkChange
                {
                    Id = Guid.NewGuid(),
                    Date = DateTime.Now,
                    RowId = rowId,
                    EstimationChange = estimationChange,
                    StoryPointChange = storyPointChange,
                    TaskId = task.Id,
                    UserId = userId,
                    WorkspaceId = task.WorkspaceId,
                    ActionId = actionId
                });
            }

        }
        /// <summary>
        /// Logs a task and, recursively, every descendant as added to rowTo with no origin lane,
        /// plus a +1 remaining-work entry for each. Children go into childColumn when colTo is a
        /// master column and into colTo otherwise. A null childColumn falls back to colTo, so the
        /// children then share the parent's column.
        /// </summary>
        public static void LogTaskAdded(IObjectContext context, Guid actionId, Task task, Guid workspaceId, Guid userId, Board board, BoardColumn colTo, BoardColumn childColumn, BoardRow rowTo, bool isUserInvoked)
        {
            _addMoveLog(context, actionId, task.Id, userId, workspaceId, board.Id, null, colTo, null, rowTo.Id, isUserInvoked);
            LogRemainingWorkChange(context, actionId, rowTo.Id, task, 1, userId);
            if (childColumn is null)
            {
                childColumn = colTo;
            }

            task.ChildTasks.Do(ct => LogTaskAdded(context, actionId, ct, workspaceId, userId, board, colTo.IsMaster ? childColumn : colTo, childColumn, rowTo, isUserInvoked));
        }

        /// <summary>
        /// Removal path for move data: remaining-work entries with sign -1 for the task and
        /// data.Children, then a move log with no destination for the task and for each entry of
        /// data.Children, all from colFrom and rowFrom.
        /// </summary>
        public static void LogTaskRemoved(IObjectContext context, Guid actionId, TaskMoveData data, Guid workspaceId, Guid userId, Board board, BoardColumn colFrom, BoardRow rowFrom, bool isUserInvoked)
        {
            LogRemainingWorkChanges(context, actionId, rowFrom.Id, data, userId, -1);
            _addMoveLog(context, actionId, data.Task.Id, userId, workspaceId, board.Id, colFrom, null, rowFrom.Id, null, isUserInvoked);
            data.Children.Do(t =>
            {
                _addMoveLog(context, actionId, t.Id, userId, workspaceId, board.Id, colFrom, null, rowFrom.Id, null, isUserInvoked);
            });
        }

        /// <summary>
        /// Subtracts remaining work for the reference's whole subtree, with the last-section and
        /// closed-lane exemption. It writes a move log only for the reference's own task, taken
        /// from the reference's current column.
        /// </summary>
        public static void LogTaskRemovedNoChilds(IObjectContext context, Guid actionId, TaskReference taskReference, Guid rowId, Guid userId, Board board, bool isMaster, bool isUserInvoked)
        {
            LogRemainingWorkChanges(context, actionId, rowId, taskReference, userId, -1);

            var taskComplete = taskReference.Task.IsComplete;
            

            _addMoveLog(context, actionId, taskReference.TaskId, userId, board.WorkspaceId, board.Id, taskReference.Column, null, rowId, null, isUserInvoked);
        }

        /// <summary>
        /// Recursive removal for a plain task: every task in the subtree gets its own -1
        /// remaining-work entry and a move log from column. Unlike the reference overload, there is
        /// no last-section or closed-lane check.
        /// </summary>
        public static void LogTaskRemoved(IObjectContext context, Guid actionId, Task task, Guid rowId, BoardColumn column, Guid userId, Board board, bool isMaster, bool isUserInvoked)
        {
            LogRemainingWorkChange(context, actionId, rowId, task, -1, userId);
            _addMoveLog(context, actionId, task.Id, userId, board.WorkspaceId, board.Id, column, null, rowId, null, isUserInvoked);
            task.ChildTasks.Do(t => LogTaskRemoved(context, actionId, t, rowId, column, userId, board, !t.ParentTaskId.HasValue, isUserInvoked));
        }

        /// <summary>
        /// The reference itself goes first, with remaining work for its whole subtree. Each
        /// collected child then gets only a move log against the same column and row.
        /// </summary>
        public static void LogTaskRemoved(IObjectContext context, Guid actionId, TaskReference taskReference, Guid rowId, Guid userId, Board board, bool isUserInvoked)
        {
            LogTaskRemovedNoChilds(context, actionId, taskReference, rowId, userId, board, !taskReference.Task.ParentTaskId.HasValue, isUserInvoked);
            var children = new List<Task>();
            ArchiveHelper.CollectChildTasks(taskReference.Task, children);
            children.Do(t => _addMoveLog(context, actionId, t.Id, userId, board.WorkspaceId, board.Id, taskReference.Column, null, rowId, null, isUserInvoked));
        }

        /// <summary>
        /// Logs every task on a removed board row. Section rows without a master reference
        /// contribute all their task references, and section rows with one contribute only that
        /// master reference. Union drops repeated references, so each is logged once. Each goes
        /// through LogTaskRemovedNoChilds, which subtracts remaining work for its subtree and
        /// writes one move log.
        /// </summary>
        public static void LogRowRemoved(IObjectContext context, Guid actionId, Board board, Guid userId, BoardRow row, bool isUserInvoked)
        {

            var tasks = row.SectionRows.Where(sr => sr.MasterTaskReference == null)
                .SelectMany(sr => sr.TaskReferences)
                .Union(row.SectionRows.Where(sr => sr.MasterTaskReference != null)
                    .Select(sr => sr.MasterTaskReference)).ToList();

            tasks.Do(tr => LogTaskRemovedNoChilds(context, actionId, tr, row.Id, userId, board, tr.Task.ParentTask == null, isUserInvoked));
        }

        /// <summary>
        /// Writes a move log only: no remaining-work entry and no change to the task's completion
        /// flag.
        /// </summary>
        public static void LogArchivedTaskMoved(IObjectContext context, Guid actionId, Guid taskId, Guid workspaceId, Guid userId, Guid boardId,
            BoardColumn colFrom, BoardColumn colTo, Guid rowFromId, Guid rowToId, bool isUserInvoked)
        {
            _addMoveLog(context, actionId, taskId, userId, workspaceId, boardId, colFrom, colTo, rowFromId, rowToId, isUserInvoked);
        }

        /// <summary>
        /// Writes move logs for a task and its subtree. When the board has AutoClearEstimations on,
        /// it also flips IsComplete as the task crosses into or out of a finished place.
        /// </summary>
        public static void LogTaskMoved(IObjectContext context, Guid actionId, Task task, Guid workspaceId, Guid userId, Board board,
            BoardColumn colFrom, BoardColumn colTo, Guid rowFromId, Guid rowToId, bool isCompleteBefore, bool isCompleteAfter, bool isTopLevelMove, bool isUserInvoked)
        {
            // A move counts as finishing when it changes section (or, for a subtask, changes lane)
            // and either lands in the board's last ordered section or goes from an open lane to a
            // closed one. Example: with AutoClearEstimations on, moving a top-level task from a
            // middle section into the last section sets IsComplete to true.
            bool temporaryComplete = 
                (board.AutoClearEstimations && 
                (colTo.Lane.Section != colFrom.Lane.Section || (task.ParentTaskId != null && colTo.Lane != colFrom.Lane)) ? 
                    (colTo.Lane.Section == board.OrderedSections.Last() || (colFrom.Lane.LaneState != (int)LaneState.Closed && colTo.Lane.LaneState == (int)LaneState.Closed)) : false);

            if (temporaryComplete)
            {
                task.IsComplete = true;
            }
            else
            {
                // This is the mirror case: leaving the last section, or going from a closed lane
                // to an open one, clears IsComplete. It is only checked when the move did not
                // finish the task, so a single call never both sets and clears the flag.
                bool recoverComplete = 
                    (board.AutoClearEstimations && 
                    (colTo.Lane.Section != colFrom.Lane.Section || (task.ParentTaskId != null && colTo.Lane != colFrom.Lane)) ?
                        (colFrom.Lane.Section == board.OrderedSections.Last() || (colTo.Lane.LaneState != (int)LaneState.Closed && colFrom.Lane.LaneState == (int)LaneState.Closed)) : false);

                if (recoverComplete)
                {
                    task.IsComplete = false;
                }
            }

            // For a subtask, these hold the column ids that BoardStructureHelper returns for its
            // parent and for the task itself. Both stay null for a top-level task.
            Guid? colFromParentId = null, colToParentId = null;
            if (task.ParentTaskId != null)
            {
                colFromParentId = BoardStructureHelper.GetColumnIdForTask(context, task.ParentTaskId.Value);
                colToParentId = BoardStructureHelper.GetColumnIdForTask(context, task.Id);
            }
            // A move log is written for a task without a parent, for the top-level call, or for a
            // task that has a grandparent when its column id, its parent's column id and colTo's
            // id all match.
            if ((task.ParentTask == null || (colFromParentId == colToParentId && colFromParentId.Equals(colTo.Id)  && task.ParentTask != null && task.ParentTask.ParentTask != null ))
                || (isTopLevelMove))
            {

                _addMoveLog(context, actionId, task.Id, userId, workspaceId, board.Id, colFrom, colTo, rowFromId, rowToId, isUserInvoked);
            }
            // Children get isTopLevelMove false and the same columns and rows, so each one meets
            // the log condition above on its own terms. Each child's own IsComplete is passed as
            // its before state.
            task.ChildTasks.Do(t =>
            {
                LogTaskMoved(context, actionId, t, workspaceId, userId, board, colFrom, colTo, rowFromId, rowToId, t.IsComplete, isCompleteAfter, false, isUserInvoked);
            });
        }

        /// <summary>
        /// Deletes every move log, change log and remaining-work entry stamped with actionId. Each
        /// query is turned into a list before any Delete call, so the deletions run after the
        /// lookup has finished.
        /// </summary>
        public static void RemoveLogsForAction(IObjectContext context, Guid actionId)
        {
            var moveLogs = context.GetRepository<TaskMoveLog>().Find(l => l.ActionId.Equals(actionId)).ToList();
            moveLogs.Do(l => context.GetRepository<TaskMoveLog>().Delete(l));
            context.GetRepository<TaskChangeLog>().Find(l => l.ActionId.Equals(actionId)).ToList().Do(l => context.GetRepository<TaskChangeLog>().Delete(l));

            var workLogs = context.GetRepository<RemainingWorkChange>().Find(l => l.ActionId.Equals(actionId)).ToList();
            workLogs.Do(l => context.GetRepository<RemainingWorkChange>().Delete(l));
        }

        /// <summary>
        /// Builds and adds one move log. A null colFrom leaves LaneFromId unset and a null colTo
        /// leaves LaneToId unset, which marks additions and removals. Row ids are stored as given
        /// and may be null. The date is local time from DateTime.Now.
        /// </summary>
        private static TaskMoveLog _addMoveLog(IObjectContext context, Guid actionId, Guid taskId, Guid userId, Guid workspaceId, Guid boardId, BoardColumn colFrom, BoardColumn colTo, Guid? rowFromId, Guid? rowToId, bool isUserInvoked)
        {
            var moveLog = new TaskMoveLog();
            moveLog.ActionId = actionId;
            moveLog.BoardId = boardId;
            if (colFrom != null)
            {
                moveLog.LaneFromId = colFrom.LaneId;
            }
            if (colTo != null)
            {
                moveLog.LaneToId = colTo.LaneId;
            }
            moveLog.Date = DateTime.Now;
            moveLog.Id = Guid.NewGuid();
            moveLog.RowFromId = rowFromId;
            moveLog.RowToId = rowToId;
            moveLog.TaskId = taskId;
            moveLog.UserId = userId;
            moveLog.WorkspaceId = workspaceId;
            moveLog.IsUserInvoked = isUserInvoked;
            context.GetRepository<TaskMoveLog>().Add(moveLog);
            return moveLog;
        }

        /// <summary>
        /// Writes one change log holding the before and after values of a task's fields, and
        /// returns it.
        /// </summary>
        public static TaskChangeLog LogTaskUpdated(IObjectContext context, Guid actionId, Guid taskId, Guid userId, Guid workspaceId, Guid boardId,
             double? storyPointsFrom, double? storyPointsTo, double? estimationFrom, double? estimationTo, string nameFrom, string nameTo,
              string descriptionFrom, string descriptionTo, string alertFrom, string alertTo, bool isCompleteFrom, bool isCompleteTo,
             Guid? assignedFromId, Guid? assignedToIdFrom, Guid? categoryFromId, Guid? categoryToId, bool isUserInvoked, DateTime? dueDateFrom, DateTime? dueDateTo)
        {
            // Null descriptions become empty strings, so a null description and an empty one count
            // as equal.
            descriptionFrom = descriptionFrom != null ? descriptionFrom : string.Empty;
            descriptionTo = descriptionTo != null ? descriptionTo : string.Empty;
            // A changed description is stored only as the markers "1" and "2", not as its text; an
            // unchanged one is kept in full on both sides.
            if (descriptionFrom != descriptionTo)
            {
                descriptionFrom = "1";
                descriptionTo = "2";
            }

            // An unchanged name or alert is stored as empty strings on both sides.
            if (nameFrom == nameTo)
            {
                nameFrom = String.Empty;
                nameTo = string.Empty;
            }

            if (alertFrom == alertTo)
            {
                alertFrom = String.Empty;
                alertTo = String.Empty;
            }

            var tch = new TaskChangeLog
            {
                ActionId = actionId,
                AlertFrom = alertFrom,
                AlertTo = alertTo,
                AssignedToIdFrom = assignedFromId,
                AssignedToIdTo = assignedToIdFrom,
                BoardId = boardId,
                CategoryIdFrom = categoryFromId,
                CategoryIdTo = categoryToId,
                Date = DateTime.Now,
                DescriptionFrom = descriptionFrom,
                DescriptionTo = descriptionTo,
                EstimationFrom = estimationFrom,
                EstimationTo = estimationTo,
                Id = Guid.NewGuid(),
                IsCompleteFrom = isCompleteFrom,
                IsCompleteTo = isCompleteTo,
                NameFrom = nameFrom,
                NameTo = nameTo,
                StoryPointsFrom = storyPointsFrom,
                StoryPointsTo = storyPointsTo,
                TaskId = taskId,
                UserId = userId,
                WorkspaceId = workspaceId,
                IsUserInvoked = isUserInvoked,
                DueDateFrom = dueDateFrom,
                DueDateTo = dueDateTo
            };
            context.GetRepository<TaskChangeLog>().Add(tch);
            return tch;
        }

        /// <summary>
        /// Writes a change log for a category change only. The parameters named assignedFromId and
        /// assignedToId fill the category fields, and both descriptions are set to empty strings.
        /// </summary>
        public static void LogTaskCategoryUpdated(IObjectContext context, Guid actionid, Guid boardId, Guid taskId,
            Guid workspaceId, Guid? assignedFromId, Guid? assignedToId,
            Guid userId, bool isUserInvoked)
        {
            var tch = new TaskChangeLog
            {
                Id = Guid.NewGuid(),
                ActionId = actionid,
                Date = DateTime.Now,
                TaskId = taskId,
                UserId = userId,
                WorkspaceId = workspaceId,
                CategoryIdFrom = assignedFromId,
                CategoryIdTo = assignedToId,
                BoardId = boardId,
                DescriptionFrom = string.Empty,
                DescriptionTo = string.Empty,
                IsUserInvoked = isUserInvoked
            };
            context.GetRepository<TaskChangeLog>().Add(tch);
        }

        /// <summary>
        /// Writes a change log for an assignee change only. The new assignee comes before the
        /// previous one in the parameter list, the reverse of LogTaskCategoryUpdated, and unlike
        /// that method this one returns the log.
        /// </summary>
        public static TaskChangeLog LogTaskAssignUpdated(IObjectContext context, Guid actionId, Guid boardId, Guid taskId, Guid workspaceId, Guid userId, Guid? assignedToId, Guid? assignedFromId, bool isUserInvoked)
        {
            var tch = new TaskChangeLog
            {
                Id = Guid.NewGuid(),
                ActionId = actionId,
                Date = DateTime.Now,
                TaskId = taskId,
                UserId = userId,
                WorkspaceId = workspaceId,
                AssignedToIdFrom = assignedFromId,
                AssignedToIdTo = assignedToId,
                BoardId = boardId,
                DescriptionFrom = string.Empty,
                DescriptionTo = string.Empty,
                IsUserInvoked = isUserInvoked
            };
            context.GetRepository<TaskChangeLog>().Add(tch);
            return tch;
        }
    }
}
