using Velrevio.BoardModule.ViewModels;
using Velrevio.Common;
using Velrevio.Common.Events;
using Velrevio.Common.Localization;
using Velrevio.Common.Utils;
using Velrevio.Model;
using Velrevio.Model.Data;
using Velrevio.Model.Utils;
using Microsoft.Practices.Prism.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace Velrevio.BoardModule.BoardUtils
{
    /// <summary>
    /// Computes work-in-progress counts for rows, sections and lanes and asks the user before a
    /// move pushes one past its limit. Counts include only tasks whose row is not hidden.
    /// </summary>
    public class OverflowValidator
    {
        readonly IVelrevioWorkspaceContext _workspace;
        readonly Board _board;
        readonly BoardViewModel _boardVM;

        public OverflowValidator(IVelrevioWorkspaceContext workspace, Board board, BoardViewModel boardVM)
        {
            _workspace = workspace;
            _board = board;
            _boardVM = boardVM;
        }

        public void RowLimitChanged(RowViewModel rowVM, Model.BoardRow row)
        {
            // Only recomputes the overflow flag when the limit actually changed, using the new
            // limit with no pending change.
            if (rowVM.Limit != row.Limit)
                rowVM.RowCapacityOverflow = EvaluateOverflow(rowVM, row.Limit, 0);
            // Shows "count/limit", e.g. "7/5" for seven tasks against a limit of five; blank when
            // the row has no limit.
            rowVM.ActualComparedToLimit = row.Limit == null ? string.Empty : string.Format("{0}/{1}", BoardStructureHelper.GetTaskCountFromRow(row), row.Limit.Value);
        }

        /// <summary>
        /// Returns null when the move does not flip the section's overflow state, true if the user
        /// accepts the overflow and false if the move is refused.
        /// </summary>
        public bool? CheckForSectionOverflow(SectionViewModel sectionVM, int change, string message)
        {
            // A prompt appears only when the overflow state would change, so a section already
            // over its limit takes further tasks without asking.
            if (EvaluateOverflow(sectionVM, change) != sectionVM.SectionCapacityOverflow)
            {
                var overFlow = ShowOverflowPrompt(message);
                // EvaluateOverflow already added the change to ActualCount, so a refused move has
                // to take it back out.
                if (!overFlow)
                    sectionVM.ActualCount -= change;
                return overFlow;
            }
            return null;
        }


        public void RefreshBoardOverflows()
        {
            foreach (var sectionVM in _boardVM.Sections)
            {
                sectionVM.SectionCapacityOverflow = EvaluateOverflow(sectionVM, 0);
                foreach (LaneViewModel laneVM in sectionVM.Lanes)
                    laneVM.LaneCapacityOverflow = EvaluateOverflow(laneVM, 0, false);
            }
        }

        /// <summary>
        /// Disables animation before the message box appears. When the board allows overflow, the
        /// user chooses Yes or No. Otherwise the box only informs and the move is always refused.
        /// </summary>
        bool ShowOverflowPrompt(string message)
        {
            _boardVM.DisableAnimation = true;
            if (_board.AllowOverFlow)
            {
                if (MessageBox.Show(message, ResourceManager.Current.GetString("BoardController.AreYouSure"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    return true;
                else
                    return false;
            }
            MessageBox.Show(message, ResourceManager.Current.GetString("BoardController.Overflow"));
            return false;
        }

        /// <summary>
        /// Unlike the section and lane checks, this does not adjust any count when the user
        /// refuses.
        /// </summary>
        public bool? CheckForRowOverflow(RowViewModel rowVM, int change, string message)
        {
            if (EvaluateOverflow(rowVM, change) != rowVM.RowCapacityOverflow)
                return ShowOverflowPrompt(message);
            return null;
        }

        /// <summary>
        /// Returns true rather than null when the state does not flip, so callers cannot tell "no
        /// prompt shown" from "user accepted".
        /// </summary>
        public bool CheckForLaneOverflow(LaneViewModel laneVM, int change, bool isAssignedToCurrentuser, string message)
        {
            if (EvaluateOverflow(laneVM, change, isAssignedToCurrentuser) != laneVM.LaneCapacityOverflow)
            {
                var overFlow = ShowOverflowPrompt(message);
                if (!overFlow)
                {
                    laneVM.ActualCount -= change;
                    // Both counts are rolled back, even though only the personal count added the
                    // change when the task was assigned to the current user.
                    laneVM.PersonalCount -= change;

                }
                return overFlow;
            }
            return true;
        }

        /// <summary>
        /// Counts the amount of tasks in the row and checks if the row limit is exceeded.
        /// </summary>
        public bool EvaluateOverflow(RowViewModel rowVM, Guid newTaskId)
        {
            // A null row is treated as not overflowing. If no reference with newTaskId exists yet,
            // the task is new and counts as one extra.
            if (rowVM == null)
                return false;

            var taskReferenceRepository = _workspace.MemoryContext.GetRepository<TaskReference>();
            var taskReferences = _workspace.MemoryContext.GetRepository<BoardRow>().Exact(rowVM.Id).OrderedSectionRows.SelectMany(sr => sr.TaskReferences);
            ChangeRowVisibility(rowVM);
            // Every row count also refreshes the row's collapsed state as a side effect.
            var count = taskReferences.Count();
            if (!taskReferenceRepository.Find(tr => tr.TaskId.Equals(newTaskId)).Any())
                count++;
            return rowVM.Limit.HasValue && count > rowVM.Limit.Value;
        }

        /// <summary>
        /// Counts the amount of tasks in the row and checks if the row limit is exceeded.
        /// </summary>
        public bool EvaluateOverflow(RowViewModel rowVM, int change)
        {
            return EvaluateOverflow(rowVM, rowVM.Limit, change);

        }

        /// <summary>
        /// Counts the amount of tasks in the row and checks if the row limit is exceeded.
        /// </summary>
        public bool EvaluateOverflow(RowViewModel rowVM, int? actualLimit, int change)
        {
            // A row missing from the memory context is treated as not overflowing, and its
            // visibility is not refreshed.
            var row = _workspace.MemoryContext.GetRepository<BoardRow>().Find(sr => sr.Id.Equals(rowVM.Id)).SingleOrDefault();

            if (row == null)
                return false;

            var taskReferences = row.OrderedSectionRows.SelectMany(sr => sr.TaskReferences);
            ChangeRowVisibility(rowVM);
            // Example: 4 stored tasks, change 1 and limit 4 gives 5 > 4, so the row overflows. A
            // null limit never overflows.
            return actualLimit.HasValue && taskReferences.Count() + change > actualLimit.Value;
        }

        public void ChangeRowVisibility(RowViewModel rowVM)
        {
            // With HideEmptyRows off, rows are always expanded. With it on, a row collapses only
            // when none of its tasks is visible, so filtering also collapses rows.
            if (!UserSettings.HideEmptyRows)
                rowVM.IsCollapsed = false;
            else
            {
                var tasks = rowVM.Sections.SelectMany(s => s.SectionRows).SelectMany(sr => sr.Lanes).SelectMany(l => l.Columns).SelectMany(c => c.Tasks);
                rowVM.IsCollapsed = !tasks.Any(t => t.IsVisible);
            }
        }

        /// <summary>
        /// Counts the amount of tasks in the section and checks if the section limit is exceeded.
        /// The task with the given id is counted or added for this evaluation.
        /// </summary>
        public bool EvaluateOverflow(SectionViewModel sectionVM, Guid newTaskId)
        {
            var taskReferenceRepository = _workspace.MemoryContext.GetRepository<TaskReference>();
            var tasks = GetTasksFor(sectionVM);

            var count = tasks.Count();
            // If no reference with this task id exists yet, the task is new and counts as one
            // extra. An existing task is assumed to be counted already.
            if (!taskReferenceRepository.Find(tr => tr.TaskId.Equals(newTaskId)).Any())
                count++;

            sectionVM.ActualCount = count;
            return sectionVM.Limit.HasValue && count > sectionVM.Limit.Value;
        }

        /// <summary>
        /// Counts the amount of tasks in the section and checks if the section limit is exceeded.
        /// </summary>
        public bool EvaluateOverflow(SectionViewModel sectionVM, int change)
        {
            return EvaluateOverflow(sectionVM, sectionVM.Limit, change);

        }

        /// <summary>
        /// Counts the amount of tasks in the section and checks if the section limit is exceeded.
        /// </summary>
        public bool EvaluateOverflow(SectionViewModel sectionVM, int? actualLimit, int change)
        {
            // The count also reflects the pending change. Because it is written back to
            // ActualCount, refusing callers have to subtract it again.
            var tasksInSection = GetTasksFor(sectionVM).Count() + change;
            sectionVM.ActualCount = tasksInSection;
            return actualLimit.HasValue && tasksInSection > actualLimit.Value;

        }

        /// <summary>
        /// Counts the amount of tasks in the lane and checks if the cell limit is exceeded.
        /// </summary>
        public bool EvaluateOverflow(LaneViewModel laneVM, int change, bool isAssignedToCurrentUser)
        {
            return EvaluateOverflow(laneVM, laneVM.Limit, change, isAssignedToCurrentUser);
        }

        /// <summary>
        /// Counts the amount of tasks in the lane and checks if the cell limit is exceeded.
        /// </summary>
        public bool EvaluateOverflow(LaneViewModel laneVM, int? currentLimit, int change, bool isAssignedToCurrentUser)
        {
            var tasksInCell = GetTasksFor(laneVM);

            int count = tasksInCell.Count() + change;
            // The personal count covers tasks assigned to the current user. The change applies to
            // it only when the moved task belongs to that user. Tasks with a null Task are
            // skipped.
            var counting = tasksInCell.Where(tr => tr.Task != null && tr.Task.AssignedTo != null && tr.Task.AssignedTo.UserId.Equals(_workspace.ClientContext.CurrentUser.Id)).Count() + (isAssignedToCurrentUser ? change : 0);
            laneVM.PersonalCount = counting;
            laneVM.ActualCount = count;

            // The lane overflows if either its total limit or the current user's personal limit is
            // exceeded. Each limit is ignored when null.
            if ((currentLimit.HasValue && count > currentLimit.Value) || (laneVM.PersonalLimit.HasValue && counting > laneVM.PersonalLimit.Value))
                return true;
            return false;
        }

        /// <summary>
        /// Counts the amount of tasks in the lane and checks if the cell limit is exceeded. 
        /// The task with the given id is counted or added for this calculation.
        /// </summary>
        public bool EvaluateOverflow(LaneViewModel laneVM, Guid newTaskId, bool isAssignedToCurrentUser)
        {
            var tasksInCell = GetTasksFor(laneVM);
            var count = 0;
            var personalCount = 0;
            // As in the int overload, references with a null Task are skipped.
            var personalTasksInCell = tasksInCell.Where(tr => tr.Task != null && tr.Task.AssignedTo != null && tr.Task.AssignedTo.UserId.Equals(_workspace.ClientContext.CurrentUser.Id));

            // An existing task adds nothing. A new task adds one to the total, and one to the
            // personal count only if it is assigned to the current user.
            if (_workspace.MemoryContext.GetRepository<TaskReference>().Find(tr => tr.TaskId.Equals(newTaskId)).Any())
            {
                count = tasksInCell.Count();
                personalCount = personalTasksInCell.Count();
            }
            else
            {
                count = tasksInCell.Count() + 1;
                personalCount = personalTasksInCell.Count() + (isAssignedToCurrentUser ? 1 : 0);
            }
            laneVM.ActualCount = count;
            laneVM.PersonalCount = personalCount;
            if ((laneVM.Limit.HasValue && count > laneVM.Limit.Value) || (laneVM.PersonalLimit.HasValue && personalCount > laneVM.PersonalLimit.Value))
                return true;
            return false;

        }

        IEnumerable<TaskReference> GetTasksFor(LaneViewModel laneVM)
        {
            return GetTasksFor(laneVM.Columns.Select(c => c.Id));
        }

        IEnumerable<TaskReference> GetTasksFor(SectionViewModel sectionVM)
        {
            // A null section or one with no lanes counts as having zero tasks.
            if (sectionVM == null || sectionVM.Lanes == null)
                return new List<TaskReference>();
            return GetTasksFor(sectionVM.Lanes.SelectMany(l => l.Columns).Select(c => c.Id));
        }

        IEnumerable<TaskReference> GetTasksFor(IEnumerable<Guid> columnIds)
        {
            // Materialised once, so the query tests against a fixed list of rows. Tasks in hidden
            // rows never count toward any limit.
            var visibleRowIds = _board.Rows.Where(r => !r.IsHidden).Select(r => r.Id).ToList();

            var taskReferences = _workspace.MemoryContext.GetRepository<TaskReference>().Find(tr => columnIds.Contains(tr.ColumnId) && visibleRowIds.Contains(tr.SectionRow.RowId));

            return taskReferences;
        }
    }
}
