/*
 * Builds the weekly time-by-task report. BuildViewModel creates or reuses the ReportViewModel,
 * copies the layout setting and calls BuildDataForTaskView. BuildDataForTaskView walks whole weeks
 * covering the filter range and calls GetWeekTasksData for each week. For one week,
 * GetWeekTasksData loads the workspace's logged activities, leaving out the localized "Break" task
 * name and optionally matching the filter text. It then groups the activities into board rows,
 * tasks, days and users. It reads state from the base class: _context, _reportFilterViewModel,
 * rowIds, categoryIds, _IsUncategorized and IsTurnOffCategoriesFilter. It also appends each day's
 * activities to _loggedActivities.
 */
using Velrevio.Common;
using Velrevio.Common.Localization;
using Velrevio.Common.Utils;
using Velrevio.Model;
using Velrevio.Reports.TimeReport.Models;
using Velrevio.Reports.TimeReport.Views;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Velrevio.Reports.TimeReport
{
    public class TimeReportByTaskController : ReportControllerBase<TaskReportView, ReportViewModel>
    {
        public TimeReportByTaskController(IUnityContainer unity, IEventAggregator eventAggregator, IRegionService regionService, StatisticsController statisticsController) :
            base(unity, eventAggregator, regionService, statisticsController)
        {
            CHART_REGION = RegionNames.TIME_REPORTS;
        }

        protected override ReportViewModel BuildViewModel(ReportFilterViewModel reportFilterVM)
        {
            // The existing instance is reused, so repeated builds update the same object the view
            // may already be bound to.
            if (ViewModel == null)
                ViewModel = new ReportViewModel();

            ViewModel.IsHorizontal = UserSettings.IsReportsLayoutHorizontal;

            BuildDataForTaskView(reportFilterVM);
            return ViewModel;
        }

        /// <summary>
        /// Decides whether a task reference belongs in the report. In uncategorized mode it keeps
        /// only tasks with no Category. When the category filter is off, it keeps every task.
        /// Otherwise the task's CategoryId must be in categoryIds. A missing CategoryId is tested
        /// as Guid.Empty, so tasks without a category pass only if Guid.Empty is in the list.
        /// </summary>
        public bool GetStateForTaskReference(TaskReference t)
        {
            if (_IsUncategorized)
            {
                return t.Task.Category == null;
            }
            else if (IsTurnOffCategoriesFilter)
            {
                return true;
            }
            else
            {
                return categoryIds.Contains(!t.Task.CategoryId.HasValue ? Guid.Empty : t.Task.CategoryId.Value);
            }
        }

        /// <summary>
        /// Builds one week's report between weekStart and weekEnd, inclusive by date. Each board
        /// row in rowIds becomes a ReportRow. Each task with activity that week becomes a
        /// TaskReport with one ReportDay per date.
        /// </summary>
        public TaskReportWeek GetWeekTasksData(DateTime weekStart, DateTime weekEnd, string taskFilterText)
        {
            TaskReportWeek week = new TaskReportWeek();
            week.Rows = new List<ReportRow>();
            week.WeekDayTitles = StatisticsUtilityMethods.GetWeekDayTitles(_reportFilterViewModel, weekStart, weekEnd);
            var weekTotal = new TimeSpan();
            IEnumerable<LoggedActivity> weekStatistics = null;

            // Null or empty filter text means no name filter. Otherwise the match is a
            // case-insensitive substring test done through ToLower on both sides.
            if (!string.IsNullOrEmpty(taskFilterText))
            {
                weekStatistics =
                  _context.MemoryContext.GetRepository<LoggedActivity>()
                      .Find(
                          a =>
                              a.StartTime.Date >= weekStart.Date &&
                              a.StartTime.Date <= weekEnd.Date &&
                              a.WorkspaceId == _context.Workspace.Id &&
                              a.TaskName != ResourceManager.Current.GetString("Break") &&
                              a.TaskName.ToLower().Contains(taskFilterText.ToLower()));
            }
            else
            {
                weekStatistics =
                  _context.MemoryContext.GetRepository<LoggedActivity>()
                      .Find(
                          a =>
                              a.StartTime.Date >= weekStart.Date &&
                              a.StartTime.Date <= weekEnd.Date &&
                              a.WorkspaceId == _context.Workspace.Id &&
                              a.TaskName != ResourceManager.Current.GetString("Break"));
            }

            // categoryIds must not be null before GetStateForTaskReference calls Contains on it.
            // An empty list lets tasks through only when the category filter is off or
            // uncategorized mode is on.
            if (this.categoryIds == null)
            {
                categoryIds = new List<Guid>();
            }

            var rows =
                    _context.MemoryContext.GetRepository<BoardRow>()
                    .Find(r => rowIds.Contains(r.Id)).ToList();

            rows.Do(r =>
            {
                ReportRow row = new ReportRow();
                row.Tasks = new ObservableCollection<TaskReport>();
                row.TotalRow = new TimeSpan();

                // With a single row, the title is hidden; the name is still set in both branches.
                if (rowIds.Count() == 1)
                {
                    row.ShowRowTitle = false;
                    row.RowName = r.Name;
                }
                else
                {
                    row.ShowRowTitle = true;
                    row.RowName = r.Name;
                }

                List<Task> sectionTasks = new List<Task>();

                if (this.categoryIds == null)
                {
                    categoryIds = new List<Guid>();
                }

                // Takes the tasks referenced from this row's sections that pass the category test.
                sectionTasks = _context.MemoryContext.GetRepository<TaskReference>()
                                                     .Find(t => t.SectionRow.RowId == r.Id && GetStateForTaskReference(t))
                                                     .Select(t => t.Task)
                                                     .ToList();
                var tasksInRowIds = new List<Guid>();
                StatisticsUtilityMethods.CollectTaskIds(sectionTasks, tasksInRowIds, null);

                // Task ids that have activity this week in this row, ordered by task name, each id
                // taken once.
                var tasks = weekStatistics.Where(a => tasksInRowIds.Contains(a.TaskId))
                                          .OrderBy(t => t.TaskName)
                                          .Select(t => t.TaskId)
                                          .Distinct().ToList();

                // Starts true and is flipped before each task, so the first task gets false and
                // later tasks alternate true, false and so on.
                bool isEvenRow = true;

                tasks.Do(t =>
                {
                    ObservableCollection<ReportDay> reportDays = new ObservableCollection<ReportDay>();
                    var currentDate = weekStart;
                    var taskDaysTotal = 0;

                    isEvenRow = !isEvenRow;

                    // Runs until the day after weekEnd, so both ends are included; a week from one
                    // Monday to the following Sunday gives seven ReportDays.
                    for (; currentDate.Date != weekEnd.Date.AddDays(1); currentDate = currentDate.Date.AddDays(1))
                    {
                        var trackLogs = weekStatistics.Where(s => s.TaskId.Equals(t) && s.StartTime.Date == currentDate.Date).ToList();
                        // Appends every day's activities to the shared _loggedActivities list,
                        // which is not cleared here, so it grows across tasks and weeks.
                        _loggedActivities.AddRange(trackLogs);
                        // Durations are summed as whole seconds and later turned into TimeSpans
                        // with new TimeSpan(0, 0, seconds).
                        int totalTime = trackLogs.Select(s => s.Duration).Sum();

                        List<DayDetails> details = new List<DayDetails>();

                        var users = trackLogs.Select(tl => tl.UserId).Distinct();

                        // Builds a per-user breakdown for the day. A user id not found in the
                        // repository is titled with the localized "removed_member" text.
                        users.Do(uId =>
                        {
                            var user = _context.MemoryContext.GetRepository<User>().Find(u => u.Id.Equals(uId)).FirstOrDefault();
                            var title = user != null ? user.Firstname + " " + user.Lastname : ResourceManager.Current.GetString("removed_member");
                            details.Add(new DayDetails
                            {
                                TrackedTime = new TimeSpan(0, 0, trackLogs.Where(tl => tl.UserId.Equals(uId)).Select(tl => tl.Duration).Sum()),
                                Title = title
                            });
                        });

                        // Days outside the filter range still show their time but are marked
                        // disabled and left out of taskDaysTotal. For example, if the filter
                        // starts on a Wednesday and the week starts on Monday, Monday and Tuesday
                        // are disabled and their seconds reach no totals.
                        if (currentDate.Date >= _reportFilterViewModel.FilterStartDate.Date &&
                            currentDate.Date <= _reportFilterViewModel.FilterEndDate.Date)
                        {
                            taskDaysTotal = taskDaysTotal + totalTime;

                            reportDays.Add(new ReportDay
                            {
                                TrackedTime = new TimeSpan(0, 0, totalTime),
                                IsCurrentDay = currentDate.Date == DateTime.Now.Date,
                                IsDisabled = false,
                                Details = details
                            });
                        }
                        else
                            reportDays.Add(new ReportDay
                            {
                                TrackedTime = new TimeSpan(0, 0, totalTime),
                                IsCurrentDay = currentDate.Date == DateTime.Now.Date,
                                IsDisabled = true,
                                Details = details
                            });
                    }

                    var task = _context.MemoryContext.GetRepository<Task>().Find(tsk => tsk.Id.Equals(t)).FirstOrDefault();

                    // A task missing from the repository is treated as not complete.
                    bool isTaskComplete = task != null ? task.IsComplete : false;
                    string completedBy = ResourceManager.Current.GetString("unknown");
                    if (isTaskComplete)
                    {
                        // The completer is the user of this week's activity on the task with the
                        // latest EndTime. If that activity or its user is missing, the localized
                        // "unknown" text stays.
                        var lastTrack = weekStatistics.Where(st => st.TaskId.Equals(task.Id))
                            .OrderBy(st => st.EndTime).LastOrDefault();
                        if (lastTrack != null)
                        {
                            var endTrackUser = _context.MemoryContext.GetRepository<User>().Find(u => u.Id.Equals(lastTrack.UserId)).FirstOrDefault();
                            completedBy = endTrackUser != null ? endTrackUser.Firstname + " " + endTrackUser.Lastname : completedBy;
                        }
                    }
                    var taskReportInstance = new TaskReport
                    {
                        TaskName = task != null ? task.Name : weekStatistics.First(a => a.TaskId.Equals(t)).TaskName,
                        Day = reportDays,
                        IsEvenRow = isEvenRow,
                        DaysTotal = new TimeSpan(0, 0, taskDaysTotal),
                        IsComplete = isTaskComplete,
                        CompletedBy = completedBy
                    };

                    // Estimation is copied only when the task has one.
                    if (task != null && task.Estimation != null)
                        taskReportInstance.Estimation = task.Estimation.Value;

                    row.Tasks.Add(taskReportInstance);
                    // Week and row totals add only the in-range seconds held in taskDaysTotal.
                    weekTotal = weekTotal + new TimeSpan(0, 0, taskDaysTotal);
                    row.TotalRow = row.TotalRow + new TimeSpan(0, 0, taskDaysTotal);
                });

                row.EstimationTotal = row.Tasks.Sum(t => t.Estimation);

                week.Rows.Add(row);
            });

            week.WeekTotal = weekTotal;
            week.WeekNumber = StatisticsUtilityMethods.GetWeekNumber(weekStart);
            week.WeekDateStrip = StatisticsUtilityMethods.GetWeekDateStrip(weekStart, weekEnd);

            // True when at least one row holds at least one task.
            week.RowsHasData = week.Rows.SelectMany(r => r.Tasks).Count() > 0;
            week.EstimationTotal = week.Rows.Sum(r => r.EstimationTotal);

            return week;
        }

        /// <summary>
        /// Fills ViewModel with one TaskReportWeek per week of the range. The range and filter text
        /// come from _reportFilterViewModel, and TotalTrackedTime is accumulated from each week's
        /// total.
        /// </summary>
        public void BuildDataForTaskView(ReportFilterViewModel reportFilterVM)
        {
            // The range is widened to whole weeks: start is the week start of the filter start,
            // and end is the week end of the filter end.
            var start = StatisticsUtilityMethods.GetWeekStartDate(_reportFilterViewModel.FilterStartDate);
            ViewModel.TaskReportWeeks = new List<TaskReportWeek>();
            ViewModel.TotalTrackedTime = new TimeSpan();

            TaskReportWeek reportWeek = new TaskReportWeek();

            var end = StatisticsUtilityMethods.GetWeekEndDate(_reportFilterViewModel.FilterEndDate);

            var reportWeeks = new List<TaskReportWeek>();

            // Each pass builds the week containing start and then steps 7 days. A filter range
            // spanning two weeks runs twice; after the second step start passes end and the loop
            // stops.
            while (start < end)
            {
                reportWeek = GetWeekTasksData(StatisticsUtilityMethods.GetWeekStartDate(start), StatisticsUtilityMethods.GetWeekEndDate(start), _reportFilterViewModel.FilterText);
                ViewModel.TotalTrackedTime += reportWeek.WeekTotal;
                reportWeeks.Add(reportWeek);
                start = start.Date.AddDays(7);
            }

            // A new list instance is assigned, so the setter's reference check sees a change and
            // notifies the view.
            ViewModel.TaskReportWeeks = new List<TaskReportWeek>(reportWeeks);
            ViewModel.StartDate = _reportFilterViewModel.FilterStartDate.ToShortDateString();
            ViewModel.EndDate = _reportFilterViewModel.FilterEndDate.ToShortDateString();
        }
    }
}
