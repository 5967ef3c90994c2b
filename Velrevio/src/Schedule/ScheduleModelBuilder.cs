/*
 * Turns a board and the current filter into the row and bar models that ScheduleRender draws.
 * BuildScheduleVM sets the day window, picks the rows, and for each row walks its task references
 * in date order. It keeps the tasks that match the category and overlap the window, clips each one
 * to the window and asks a per-row ScheduleLevelMatcher for its line. AddCommands gives each bar
 * commands that change the task and then call the caller's reload action to rebuild.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;
using Velrevio.BoardModule.Commands;
using Velrevio.Common;
using Velrevio.Common.Events;
using Velrevio.Common.Utils;
using Velrevio.Model;
using Velrevio.Model.Commands.TaskCommands;

namespace Velrevio.Schedule
{
    /// <summary>
    /// Fills a ScheduleVM from a board: the rows the filter's report mode picks, and in each row the
    /// tasks of the filter's category that have a start or due date inside the filter's days, each
    /// placed on the lowest free level of its row.
    /// </summary>
    public static class ScheduleModelBuilder
    {
        /// <summary>
        /// Overwrites StartDate, Days and Rows on the given vm, and reads its FilterViewModel,
        /// which must not be null.
        /// </summary>
        public static void BuildScheduleVM(Board board, ScheduleVM vm, IVelrevioWorkspaceContext ctx, IEventAggregator ea, Action reload, IUnityContainer unity)
        {
            var filter = vm.FilterViewModel;
            var start = filter.FilterStartDate.Date;
            var end = filter.FilterEndDate.Date;
            vm.StartDate = start;
            // Counts both ends of the window: start day 1 and end day 7 give 6 + 1 = 7 days. An
            // end before the start gives at least 1.
            vm.Days = Math.Max(1, (int)(end - start).TotalDays + 1);

            IEnumerable<BoardRow> rows = board.OrderedRows;
            // In SelectedRow mode with no row chosen, no row passes, so the schedule is empty.
            if (filter.ReportMode == ReportMode.SelectedRow)
                rows = rows.Where(r => filter.SelectedRow != null && r.Id == filter.SelectedRow.ID);
            else if (filter.ReportMode == ReportMode.SelectedBoard)
                rows = rows.Where(r => !r.IsHidden);

            vm.Rows = rows.Select(row =>
            {
                // A new matcher per row, so levels start again in every row.
                var matcher = new ScheduleLevelMatcher(start, end);
                var rowVM = new ScheduleRowVM { Name = row.Name };
                // Tasks reach the matcher ordered by start date, or by due date when there is no
                // start; a task with neither sorts first and is skipped below.
                foreach (var tr in board.TaskReferences.Where(t => t.SectionRow != null && t.SectionRow.RowId == row.Id && t.Task != null)
                                                       .OrderBy(t => t.Task.StartDate ?? t.Task.DueDate))
                {
                    var task = tr.Task;
                    if (!MatchesCategory(task, filter)) continue;
                    var from = task.StartDate ?? task.DueDate;
                    // A task with only one of the two dates becomes a single-day item on that
                    // date.
                    var to = task.DueDate ?? task.StartDate;
                    // Skips tasks with no date, with a due date before the start, or lying wholly
                    // outside the window.
                    if (from == null || to < from || to.Value.Date < start || from.Value.Date > end) continue;

                    var visibleFrom = from.Value.Date < start ? start : from.Value.Date;
                    // Clips to the window. For example, a task starting two days before the window
                    // and ending on its fourth day gets visibleFrom = start, VisibleStartIndex 0
                    // and length 4, and StartVisible is false.
                    var visibleTo = to.Value.Date > end ? end : to.Value.Date;
                    var item = new ScheduleItemVM
                    {
                        TaskId = task.Id,
                        Title = task.Name,
                        TfsId = task.SyncId,
                        StartDate = from.Value,
                        EndDate = to.Value,
                        IsIdVisible = UserSettings.ShowTaskID,
                        Color = task.Color,
                        IsCompleted = task.IsComplete,
                        StartVisible = from.Value.Date >= start,
                        EndVisible = to.Value.Date <= end,
                        AreDatesVisible = true,
                        VisibleStartIndex = (int)(visibleFrom - start).TotalDays,
                        VisibleLengthInDays = (int)(visibleTo - visibleFrom).TotalDays + 1,
                        Level = matcher.GetItemLevel(visibleFrom, visibleTo)
                    };
                    AddCommands(item, tr, ctx, ea, reload);
                    rowVM.Items.Add(item);
                }
                // Levels count from zero, so the line count is the highest level plus one; an
                // empty row still keeps one line.
                rowVM.Levels = rowVM.Items.Count == 0 ? 1 : rowVM.Items.Max(i => i.Level) + 1;
                return rowVM;
            }).ToList();
        }

        /// <summary>
        /// In SelectedCategory mode with no category chosen, every task matches; any other mode,
        /// apart from Uncategorized, lets all tasks through.
        /// </summary>
        private static bool MatchesCategory(Task task, ScheduleFilterViewModel filter)
        {
            switch (filter.CategoryMode)
            {
                case CategoryMode.SelectedCategory: return filter.SelectedCategory == null || task.CategoryId == filter.SelectedCategory.ID;
                case CategoryMode.Uncategorized: return task.CategoryId == null;
                default: return true;
            }
        }

        /// <summary>
        /// The lambdas capture tr and task, so each command acts on the reference and task it was
        /// built for, reading their fields when it runs.
        /// </summary>
        private static void AddCommands(ScheduleItemVM item, TaskReference tr, IVelrevioWorkspaceContext ctx, IEventAggregator ea, Action reload)
        {
            var task = tr.Task;
            item.ShowDetailsCommand = new DelegateCommand<object>(o =>
                ea.GetEvent<ShowTaskDetailsEvent>().Publish(new ShowTaskDetailsEventArgs { BoardId = tr.BoardId, TaskId = task.Id }));
            item.DeepLinkCommand = new DelegateCommand<object>(o => Clipboard.SetText(LinkHelper.GetTaskLink(ctx.WorkspaceUrl, task.ItemId)));
            Action<bool> complete = isComplete =>
            {
                // Re-sends every current field of the task unchanged except the completion flag,
                // then reloads so the schedule is rebuilt from the board.
                new UpdateTaskCI(ctx, ea).Do(tr.BoardId, task.Id, task.Name, task.Description, task.StoryPoints, task.Estimation, task.Color, task.Alert,
                    task.AssignedToId, task.CategoryId, isComplete, task.DueDate, task.StartDate, task.EndDate, true);
                reload();
            };
            item.CompleteTaskCommand = new DelegateCommand<object>(o => complete(true), o => !task.IsComplete);
            item.UncompleteTaskCommand = new DelegateCommand<object>(o => complete(false), o => task.IsComplete);
            // Archives by the task reference's Id rather than the task's, then reloads.
            item.ArchiveCommand = new DelegateCommand<object>(o => { new ArchiveTaskCI(ctx, ea).Do(tr.Id, true); reload(); });
        }
    }
}
