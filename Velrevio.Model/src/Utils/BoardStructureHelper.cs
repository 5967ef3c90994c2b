namespace Velrevio.Model.Utils
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Velrevio.Common.Utils;
    using Velrevio.Model.Data;


    /// <summary>
    /// Helper class to reduce and centralize code for all kind of board-structure-related handling.
    /// </summary>
    public static class BoardStructureHelper
    {
        #region Public methods

        /// <summary>
        /// Returns the ID of the current board column for a task by its Id.
        /// </summary>
        /// <param name="context">Current data context.</param>
        /// <returns>Guid of the column.</returns>
        public static Guid? GetColumnIdForTask(IObjectContext context, Guid taskId)
        {
            // Live references win over archived ones; SingleOrDefault throws if a task has more
            // than one live reference, while the archived lookup below tolerates duplicates by
            // taking the first.
            var taskReference = context.GetRepository<TaskReference>().Find(tr => tr.TaskId.Equals(taskId)).SingleOrDefault();
            if (taskReference != null)
            {
                return taskReference.ColumnId;
            }

            var archivedTaskReference = context.GetRepository<ArchivedTaskReference>().Find(tr => tr.TaskId.Equals(taskId)).FirstOrDefault();
            if (archivedTaskReference != null)
            {
                return archivedTaskReference.ColumnId;
            }

            // Null means the task has neither a live nor an archived reference.
            return null;
        }

        /// <summary>
        /// Gets the lane name for the column the task is currently in.
        /// </summary>
        /// <param name="context">Current data context.</param>
        /// <param name="task">The task to get the lane name for.</param>
        /// <returns>The current lane name of the task as string.</returns>
        public static string GetColumnNameForTask(IObjectContext context, Task task, TaskReference taskReference = null)
        {
            // Guid.Empty marks "no archived column found", so the column lookup below is skipped.
            Guid columnId = Guid.Empty;

            /* Avoids a slow DB call and returns directly if the information is already on the task reference. */
            if (taskReference == null)
            {
                var tr = context.GetRepository<TaskReference>().Find(t => t.TaskId.Equals(task.Id)).SingleOrDefault();
                if (tr != null)
                {
                    // A live reference found here returns its lane name directly and assumes
                    // Column and Lane are loaded; the archived fallback is never reached for it.
                    return tr.Column.Lane.Name;
                }
            }
            else if (taskReference.Column != null && taskReference.Column.Lane != null)
            {
                // A passed reference without a loaded column or lane falls through to the archived
                // lookup instead of returning.
                return taskReference.Column.Lane.Name;
            }

            // if the reference was not found in the repository, it might be possible
            // that the task is in its archived state...
            var archivedTaskReference = context.GetRepository<ArchivedTaskReference>().Find(tr => tr.TaskId.Equals(task.Id)).FirstOrDefault();
            if (archivedTaskReference != null)
            {
                columnId = archivedTaskReference.ColumnId;
            }

            // get the column on the current board based on the ID we can get from the archived task reference.
            if (columnId != Guid.Empty)
            {
                // The archived column ID may no longer exist on the board, so a missing column or
                // lane yields an empty string rather than an exception.
                var column =
                    context.GetRepository<BoardColumn>().Find(c => c.Id.Equals(columnId)).SingleOrDefault();
                if (column != null && column.Lane != null)
                {
                    return column.Lane.Name;
                }
            }

            // Empty string, not null, is returned when no lane name can be resolved.
            return string.Empty;
        }

        /// <summary>
        /// Updates an archived task reference entry for a child task.
        /// </summary>
        /// <param name="context">Current data context.</param>
        /// <param name="childId">The ID of the child task to update.</param>
        /// <param name="columnId">The ID of target column.</param>
        public static void UpdateArchivedReference(IObjectContext context, Guid childId, Guid columnId)
        {
            // Only an existing archived entry is changed; a task without one is left as is, and no
            // save happens here.
            var archivedReference = context.GetRepository<ArchivedTaskReference>().Find(tr => tr.TaskId.Equals(childId)).SingleOrDefault();
            if (archivedReference != null)
            {
                archivedReference.ColumnId = columnId;
            }
        }

        /// <summary>
        /// Collect all tasks from the board.
        /// </summary>
        /// <param name="board">The current board.</param>
        /// <returns>All tasks on the current board.</returns>
        public static IEnumerable<Task> GetBoardTasks(Board board)
        {
            // Only root tasks are walked, since CollectChildTasks reaches every descendant from
            // them.
            List<Task> tasks = new List<Task>();
            board.TaskReferences.Where(tr => !tr.Task.ParentTaskId.HasValue).Do(tr => BoardStructureHelper.CollectChildTasks(tr.Task, tasks));
            return tasks;
        }

        /// <summary>
        /// Gets the column id for child task.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="task">The task.</param>
        /// <returns></returns>
        public static Guid GetColumnIdForChildTask(IObjectContext context, Board board, Task task)
        {
            var columnId = Guid.Empty;
            // The starting column comes from the live reference first, then the archived one; it
            // stays Guid.Empty if neither exists.
            var taskReference = context.GetRepository<TaskReference>().Find(tr => tr.TaskId.Equals(task.Id)).SingleOrDefault();
            if (taskReference == null)
            {
                var archivedTaskReference = context.GetRepository<ArchivedTaskReference>().Find(atr => atr.TaskId.Equals(task.Id)).SingleOrDefault();
                if (archivedTaskReference != null)
                {
                    columnId = archivedTaskReference.ColumnId;
                }
            }
            else
            {
                columnId = taskReference.ColumnId;
            }

            // we need to check whether there are any lanes in the dedicated input section
            // that we would need to offset the index for.
            if (taskReference != null && taskReference.SectionRow != null && taskReference.SectionRow.Section != null && taskReference.SectionRow.Section.OrderedLanes.Count() > 1 &&
                taskReference.SectionRow.Section.OrderedLanes[1].OrderedColumns.Any())
            {
                // Index 1 is the second ordered lane of the task's section, so at least two lanes
                // are required, and that lane must have columns.
                columnId = taskReference.SectionRow.Section.OrderedLanes[1].OrderedColumns.First().Id;
            }
            else
            {
                // Without a live section row, the first subtask-enabled section's second lane is
                // used, but only when that lane has columns.
                if (board.Sections.Any(s => s.AllowSubtasks))
                {
                    var subtaskEnabledSection = board.Sections.First(s => s.AllowSubtasks);
                    if (subtaskEnabledSection.OrderedLanes.Count() > 1 && 
                        subtaskEnabledSection.OrderedLanes[1].OrderedColumns.Any())
                        columnId =
                            subtaskEnabledSection.OrderedLanes[1].OrderedColumns.First().Id;
                }
            }

            // The chosen column is resolved back to its section so the second-lane rule can be
            // reapplied to that section.
            var column = context.GetRepository<BoardColumn>().Find(c => c.Id.Equals(columnId)).FirstOrDefault();
            if (column != null)
            {
                var lane = context.GetRepository<BoardLane>().Find(l => l.Id.Equals(column.LaneId)).FirstOrDefault();
                if (lane != null)
                {
                    var section = context.GetRepository<BoardSection>().Find(s => s.Id.Equals(lane.SectionId)).FirstOrDefault();
                    if (section != null)
                    {
                        // if any section than the subtask-enabled section we assume we need to
                        // put any newly added subtask into the first lane (input lane).
                        if (column.IsMaster || section.OrderedLanes.Count() > 1)
                        {
                            // this updates the column id to point to the new input column
                            if (column.IsMaster && section.OrderedLanes.Count() > 1)
                            {
                                // A master column with at least two lanes in its section moves to
                                // the first column of the second lane; an empty lane keeps the
                                // current column.
                                var newColumn = section.OrderedLanes[1].OrderedColumns.FirstOrDefault();
                                if (newColumn != null)
                                    columnId = newColumn.Id;
                            }
                            // or we assume that the source task is within a section with
                            // any other state then the dedicated input state, so we put it just
                            // into the first lane of the same section. This is the last option to
                            // consider.
                            else
                            {
                                if (section.AllowSubtasks && section.OrderedLanes.Count() > 1)
                                {
                                    // An empty lane keeps the current column.
                                    var laneColumn = section.OrderedLanes[1].OrderedColumns.FirstOrDefault();
                                    if (laneColumn != null)
                                        columnId = laneColumn.Id;
                                }
                                else
                                {
                                    // Falls back to the first subtask-enabled section on the board
                                    // when the column's own section does not allow subtasks.
                                    var subtaskSection = board.Sections.FirstOrDefault(s => s.AllowSubtasks);
                                    if (subtaskSection != null && subtaskSection.OrderedLanes.Count() > 1)
                                    {
                                        var input = subtaskSection.OrderedLanes[1].OrderedColumns.FirstOrDefault();
                                        if (input != null)
                                        columnId = input.Id;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // May still be Guid.Empty when no reference or matching column was found.
            return columnId;
        }

        /// <summary>
        /// Gets the section row id for child task.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="task">The task.</param>
        /// <returns></returns>
        public static Guid GetSectionRowIdForChildTask(IObjectContext context, Task task)
        {
            var sectionRowId = Guid.Empty;
            var taskReference = context.GetRepository<TaskReference>().Find(tr => tr.TaskId.Equals(task.Id)).SingleOrDefault();
            if (taskReference == null)
            {
                var archivedTaskReference = context.GetRepository<ArchivedTaskReference>().Find(atr => atr.TaskId.Equals(task.Id)).SingleOrDefault();
                // A task with neither a live nor an archived reference keeps an empty id.
                if (archivedTaskReference != null)
                    sectionRowId = archivedTaskReference.SectionRowId;
            }
            else
            {
                sectionRowId = taskReference.SectionRowId;
            }

            return sectionRowId;
        }

        /// <summary>
        /// Recursively collect all tasks belonging to the current one.
        /// </summary>
        /// <param name="t">The task.</param>
        /// <param name="tasks">Contains the current list of tasks to extend.</param>
        public static void CollectChildTasks(Task t, List<Task> tasks)
        {
            // Contains prevents duplicates when the same task is reached twice, but children are
            // still walked again.
            if (!tasks.Contains(t))
            {
                tasks.Add(t);
            }

            // Recursion depth equals the depth of the subtask tree.
            foreach (Task child in t.ChildTasks)
            {
                CollectChildTasks(child, tasks);
            }
        }

        /// <summary>
        /// Walks through all sections of the current row to count
        /// the amount of task references it contains in all its section rows.
        /// </summary>
        /// <param name="row">The current row.</param>
        /// <returns>Number of tasks in the row.</returns>
        public static int GetTaskCountFromRow(BoardRow row)
        {
            // Counts task references across all section rows of the row, so a task referenced in
            // two section rows counts twice.
            return row.SectionRows.SelectMany(sr => sr.TaskReferences).Count();
        }

        /// <summary>
        /// Recursively collect all ids of child tasks belonging to the current task.
        /// </summary>
        /// <param name="task">The parent task.</param>
        /// <param name="childIds">List of child ids.</param>
        public static void CollectChildIds(Task task, List<Guid> childIds)
        {
            // Unlike CollectChildTasks, the parent itself is not added and duplicates are not
            // filtered; ids are added depth-first, each parent before its own children.
            for (int i = 0; i < task.ChildTasks.Count; i++)
            {
                childIds.Add(task.ChildTasks[i].Id);
                BoardStructureHelper.CollectChildIds(task.ChildTasks[i], childIds);
            }
        }

        /// <summary>
        /// Gets the guid of the default assignment if required.
        /// </summary>
        /// <param name="context">The workspace context.</param>
        /// <returns></returns>
        public static Guid? GetAssignmentIfRequired(IVelrevioWorkspaceContext context)
        {
            // check if the user wants to auto assign new tasks
            if (UserSettings.IsAutoAssignEnabled)
            {
                // check if the current user is a member of the board the task
                // will be added to
                var boardMember = context.Workspace.Members.SingleOrDefault(m => m.UserId.Equals(context.ClientContext.CurrentUser.Id));
                // Returns the member ID, not the user ID; SingleOrDefault throws if the user
                // appears twice among members.
                if (boardMember != null)
                    return boardMember.Id;
            }

            return null;
        }

        /// <summary>
        /// Retrieves all lane ids that are within the dedicated input lane of the input section.
        /// </summary>
        /// <param name="board">The board.</param>
        /// <returns>Servral guids of lanes.</returns>
        public static IEnumerable<Guid> GetLanesInInputIds(this Board board)
        {
            // Lanes are flattened in section order, then lane order, so returned IDs keep board
            // order.
            var lanes = board.OrderedSections.SelectMany(s => s.OrderedLanes);
            // this if-clause is required to handle only boards in which there are really 3 sections not just 2!
            if (lanes.Any(l => l.LaneState == (int)LaneState.Input) &&
                lanes.Any(l => l.LaneState == (int)LaneState.WIP) &&
                lanes.Any(l => l.LaneState == (int)LaneState.Closed))
            {
                // With all three lane states present, selection is by LaneState regardless of
                // which section a lane sits in.
                return lanes.Where(l => l.LaneState == (int)LaneState.Input).Select(l => l.Id).ToList();
            }

            // Otherwise every lane of the first section counts as input; First throws on a board
            // with no sections.
            return board.OrderedSections.First().OrderedLanes.Select(l => l.Id).ToList();
        }

        /// <summary>
        /// Retrieves all lane ids that are within the dedicated wip lane(s).
        /// </summary>
        /// <param name="board">The board.</param>
        /// <returns>Servral guids of lanes.</returns>
        public static IEnumerable<Guid> GetLanesInWipIds(this Board board)
        {
            var lanes = board.OrderedSections.SelectMany(s => s.OrderedLanes);
            // this if-clause is required to handle only boards in which there are really 3 sections not just 2!
            if (lanes.Any(l => l.LaneState == (int)LaneState.Input) &&
                lanes.Any(l => l.LaneState == (int)LaneState.WIP) &&
                lanes.Any(l => l.LaneState == (int)LaneState.Closed))
            {
                return lanes.Where(l => l.LaneState == (int)LaneState.WIP).Select(l => l.Id).ToList();
            }

            // Sections are compared by ID to drop the first and last; with two or fewer sections
            // the result is empty.
            var middleSections = board.OrderedSections.Where(s => !s.Id.Equals(board.OrderedSections.First().Id) && !s.Id.Equals(board.OrderedSections.Last().Id));

            return middleSections.SelectMany(s => s.OrderedLanes).Select(l => l.Id).ToList();
        }

        /// <summary>
        /// Retrieves all lane ids that are within the dedicated output lane of the last section.
        /// </summary>
        /// <param name="board">The board.</param>
        /// <returns>Servral guids of lanes.</returns>
        public static IEnumerable<Guid> GetLanesInClosedIds(this Board board)
        {
            var lanes = board.OrderedSections.SelectMany(s => s.OrderedLanes);
            // this if-clause is required to handle only boards in which there are really 3 sections not just 2!
            if (lanes.Any(l => l.LaneState == (int)LaneState.Input) &&
                lanes.Any(l => l.LaneState == (int)LaneState.WIP) &&
                lanes.Any(l => l.LaneState == (int)LaneState.Closed))
            {
                return lanes.Where(l => l.LaneState == (int)LaneState.Closed).Select(l => l.Id).ToList();
            }

            // Fallback treats every lane of the last section as closed; Last throws on a board
            // with no sections.
            return board.OrderedSections.Last().OrderedLanes.Select(l => l.Id).ToList();
        }

        #endregion
    }
}
