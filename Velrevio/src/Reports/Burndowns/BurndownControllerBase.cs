/*
 * Builds a burndown chart and a cumulative scope line for the current board by replaying task move
 * logs and remaining-work changes day by day. BuildViewModel(filter) creates or clears the view
 * model and hands off to the three-argument BuildViewModel. That method picks the date span, sorts
 * lanes into to do, in progress and closed, and walks each day from the first logged event to the
 * end date. Within a day, events are merged by time and passed to ParseMoveLog and
 * ParseWorkChange, which keep a per-task lifetime dictionary and the running Actual and Cumulative
 * totals in step. Each plotted day snapshots those totals into the parallel burndownDays and
 * cumulativeDays lists, from which the axis values, path strings, an ideal estimate line and a
 * velocity are produced. The totals, lane lists and dictionary are reset on every build and must
 * be set up before any parse method runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Velrevio.Reports;
using Velrevio.Reports.Burndowns.ViewModels;
using Velrevio.Reports.Burndowns.Views;

using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;

using Velrevio.Reports.BurnDownChart.Models;
using Velrevio.Common;
using Velrevio.Reports.CFD.ViewModels;
using Velrevio.Common.Utils;
using Velrevio.Model;
using Velrevio.Common.Localization;

namespace Velrevio.Reports.Burndowns
{
    public class BurndownControllerBase : ReportControllerBase<ChartView, ChartViewModel>
    {
        #region Backing variables
        /// <summary>
        /// Chooses which field of each RemainingWorkChange is read: EstimationChange when true,
        /// StoryPointChange when false. It also selects the Y-axis title and the view model's mode
        /// flags. It is not assigned in this class, so it stays false unless a derived class sets
        /// it.
        /// </summary>
        protected bool IsEstimationMode;

        /// <summary>
        /// Lane ids treated as done, in progress and to do. BuildViewModel fills all three before
        /// any move log is parsed, and ParseMoveLog and AddTaskToLifeTime read them to decide a
        /// task's state.
        /// </summary>
        protected List<Guid> lanesActingAsClosedIds;
        protected List<Guid> lanesActingAsWIPIds;
        protected List<Guid> lanesActingAsTodoIds;

        /// <summary>
        /// Tasks currently inside the tracked rows, keyed by task id, with their state and
        /// accumulated effort. An entry is added when a task is created in those rows or moved into
        /// them, and removed when the task is deleted or leaves them. A work change for a task that
        /// has no entry cannot be applied yet.
        /// </summary>
        protected Dictionary<Guid, TaskLifeTimeAggregate> TasksLifeTimeRepository;

        /// <summary>
        /// Actual is the running remaining work of tasks not in a closed state, and Cumulative is
        /// the running total drawn as the scope line. Both are zeroed at the start of each build
        /// and copied into a Day at the end of every plotted day with activity.
        /// </summary>
        protected double Actual = 0;
        protected double Cumulative = 0;

        /// <summary>
        /// Parallel lists with one entry per plotted day that share NumberInChart values. A
        /// placeholder day is the same object in both lists.
        /// </summary>
        protected List<Day> burndownDays = new List<Day>();
        protected List<Day> cumulativeDays = new List<Day>();
        #endregion

        #region Constructor

        public BurndownControllerBase(IUnityContainer unity, IEventAggregator eventAggregator, IRegionService regionService,
            StatisticsController statisticsController)
            : base(unity, eventAggregator, regionService, statisticsController)
        {
            // Places this report's chart in the burndown region.
            CHART_REGION = RegionNames.BURNDOWN_REGION;
        }
        #endregion

        #region BuildModels

        /// <summary>
        /// Override the original BuildViewModel and delegate to BuildVM with an argument that tells
        /// the method whether to use the start and end days in filter.
        /// </summary>
        /// <param name="reportFilterVM"></param>
        /// <returns></returns>
        protected override ChartViewModel BuildViewModel(ReportFilterViewModel reportFilterVM)
        {
            // Stored before the build because the three-argument BuildViewModel reads
            // _reportFilterViewModel for the chart title.
            _reportFilterViewModel = reportFilterVM;

            // The view model is created once and reused. Later builds reset it with ClearVM
            // instead, and the mode flags are set again inside the build either way.
            if (ViewModel == null)
            {
                ViewModel = new ChartViewModel();
                ViewModel.EstimationMode = IsEstimationMode;
                ViewModel.StoryPointMode = !IsEstimationMode;
                ViewModel.TaskMode = false;
            }
            else
            {
                ViewModel.ClearVM();
            }

            // These dates are only a starting point: the build may replace them with the rows' own
            // dates or with a range derived from the events.
            ViewModel.StartDate = reportFilterVM.FilterStartDate;
            ViewModel.EndDate = reportFilterVM.FilterEndDate;

            // ShowDatesFilter decides whether the filter's dates override the rows' start and end
            // dates.
            ViewModel = BuildViewModel(_reportFilterViewModel.ShowDatesFilter, _reportFilterViewModel.FilterStartDate, _reportFilterViewModel.FilterEndDate);

            return ViewModel;
        }

        /// <summary>
        /// Category filter for move logs. With the filter turned off every log passes. In
        /// uncategorized mode only logs of tasks without a category pass. Otherwise the task's
        /// category must be in categoryIds.
        /// </summary>
        protected override bool GetStateForMoveLog(TaskMoveLog l)
        {
            if (IsTurnOffCategoriesFilter)
                return true;

            if (_IsUncategorized)
            #region Uncategorized

            {
                return !GetTaskById(l.TaskId).CategoryId.HasValue;
            }
            #endregion
            else
            #region Specific category

            {
                // A task with no category is looked up as Guid.Empty. Any other task is looked up
                // under its own category.
                return categoryIds.Contains(!GetTaskById(l.TaskId).CategoryId.HasValue ? Guid.Empty : GetTaskById(l.TaskId).CategoryId.Value);
            }
            #endregion
        }

        /// <summary>
        /// Called once per build so that lifetimes from an earlier build are not carried over. An
        /// existing dictionary instance is kept and emptied.
        /// </summary>
        protected void InitializeLifeTimeRepository()
        {
            if (TasksLifeTimeRepository == null)
                TasksLifeTimeRepository = new Dictionary<Guid, TaskLifeTimeAggregate>();
            else
                TasksLifeTimeRepository.Clear();
        }

        /// <summary>
        /// Returns null for a task that is not tracked, and callers treat that as the task being
        /// outside the tracked rows or not created yet.
        /// </summary>
        protected TaskLifeTimeAggregate GetTaskLifeTime(Guid id)
        {
            if (TasksLifeTimeRepository.ContainsKey(id))
                return TasksLifeTimeRepository[id];
            else
                return null;
        }

        //--------------------------------------------------------------------- [start build]   
        public ChartViewModel BuildViewModel(bool overrideStartEndDays, DateTime startDateToOverride, DateTime endDateToOverride)
        {
            // Everything the day loop accumulates is reset first, so a rebuild on the same view
            // model starts from an empty chart.
            ViewModel.IsBurndownChartWithTimeStamp = false;
            ViewModel.HideChart = false;

            burndownDays.Clear();
            cumulativeDays.Clear();

            ViewModel.CumulativePathValues.Clear();
            ViewModel.CumulativeBurndownCoordinates = string.Empty;
            ViewModel.EstimatePathCoordinates = string.Empty;

            // Only rows in rowIds take part, and their earliest start and latest end give the
            // sprint span. Min and Max over nullable values return null when no row has a date,
            // which leaves the chart without a time stamp.
            var boardRows = _context.MemoryContext.GetRepository<BoardRow>().Find(r => rowIds.Contains(r.Id)).ToList();

            DateTime? firstStartDate = null;
            DateTime? lastEndDate = null;

            firstStartDate = boardRows.Where(r => r.StartDate.HasValue).Select(r => r.StartDate).Min();
            lastEndDate = boardRows.Where(r => r.EndDate.HasValue).Select(r => r.EndDate).Max();

            // When the filter's dates are shown they replace the row dates, so the time stamp is
            // then always set.
            if (overrideStartEndDays)
            {
                firstStartDate = startDateToOverride;
                lastEndDate = endDateToOverride;
            }

            InitializeLifeTimeRepository();

            // ----------
            // time stamp is set when both a start and an end date are known
            if (firstStartDate.HasValue && lastEndDate.HasValue)
            {
                ViewModel.IsBurndownChartWithTimeStamp = true;
                ViewModel.StartDate = firstStartDate.Value;
                ViewModel.EndDate = lastEndDate.Value;
            }
            if (IsEstimationMode)
                ViewModel.YAxisTitle = ResourceManager.Current.GetString("estimation");
            else
                ViewModel.YAxisTitle = ResourceManager.Current.GetString("complexity_points");

            ViewModel.StoryPointMode = !IsEstimationMode;
            ViewModel.EstimationMode = IsEstimationMode;
            ViewModel.TaskMode = false;
            // ----------

            ViewModel.ChartTitle = StatisticsUtilityMethods.GetChartTitle(_context.MemoryContext, _reportFilterViewModel);
            // CountSubTasks decides whether sub-task events count toward the totals.
            bool IsTaskMoveLogsEnabled = _currentBoard.CountSubTasks;
            List<TaskMoveLog> notOrderedMoveLogs = new List<TaskMoveLog>();
            List<RemainingWorkChange> notOrderedWorkChanges = new List<RemainingWorkChange>();
            List<RemainingWorkChange> allWorkChanges = new List<RemainingWorkChange>();

            if (categoryIds == null)
            {
                categoryIds = new List<Guid>();
            }

            // The running totals restart from zero. The day loop replays history from the first
            // event, so the totals at startDate already include everything before it.
            Cumulative = Actual = 0;

            if (IsTaskMoveLogsEnabled)
            {
                // A move log counts when it belongs to this board, passes the category filter, and
                // starts or ends in a tracked row, so moves both into and out of the rows are
                // seen. Sorting by Date.Date keeps the repository order within a day, and exact
                // times are sorted later, one day at a time.
                notOrderedMoveLogs = _context.MemoryContext
                    .GetRepository<TaskMoveLog>().Find(l => l.BoardId.Equals(_currentBoard.Id) 
                    && GetStateForMoveLog(l) && ((l.RowFromId.HasValue && rowIds.Contains(l.RowFromId.Value)) || (l.RowToId.HasValue && rowIds.Contains(l.RowToId.Value)))).OrderBy(c => c.Date.Date).ToList();

                // All work changes are taken here. The row filter is applied below when
                // allWorkChanges is built.
                notOrderedWorkChanges = _context.MemoryContext
                    .GetRepository<RemainingWorkChange>().GetAll().ToList();
            }
            else
            {
                // Sub-tasks are tasks with a ParentTask. Their ids are left out of both the move
                // logs and the work changes.
                IEnumerable<Guid> subTaskIds = _context.MemoryContext.GetRepository<Task>().Find(t => t.ParentTask != null).Select(t => t.Id);

                notOrderedMoveLogs = _context.MemoryContext
                    .GetRepository<TaskMoveLog>().Find(l =>
                    l.BoardId.Equals(_currentBoard.Id) &&
                    !subTaskIds.Contains(l.TaskId) &&
                    GetStateForMoveLog(l) &&
                    ((l.RowFromId.HasValue && rowIds.Contains(l.RowFromId.Value)) || (l.RowToId.HasValue && rowIds.Contains(l.RowToId.Value)))).OrderBy(c => c.Date.Date).ToList();

                notOrderedWorkChanges = _context.MemoryContext
                    .GetRepository<RemainingWorkChange>().Find(c => !subTaskIds.Contains(c.TaskId)).ToList();
            }

            // Only changes recorded on tracked rows are replayed, ordered by calendar day.
            allWorkChanges = notOrderedWorkChanges
                .Where(c => rowIds.Contains(c.RowId)).OrderBy(c => c.Date.Date).ToList();

            // Lanes with an explicit Closed state count as done. If none are marked, every lane of
            // the last section is used instead.
            lanesActingAsClosedIds = _currentBoard.Sections.SelectMany(s => s.Lanes).Where(l => l.LaneState == (int)LaneState.Closed).Select(l => l.Id).ToList();
            lanesActingAsClosedIds = lanesActingAsClosedIds.Count == 0 ? _currentBoard.OrderedSections.Last().OrderedLanes.Select(l => l.Id).ToList() : lanesActingAsClosedIds;

            // Without explicit WIP lanes, every lane of the sections between the first and the
            // last counts as in progress. With one or two sections this list stays empty.
            lanesActingAsWIPIds = _currentBoard.Sections.SelectMany(s => s.Lanes).Where(l => l.LaneState == (int)LaneState.WIP).Select(l => l.Id).ToList();
            lanesActingAsWIPIds = lanesActingAsWIPIds.Count == 0 ? _currentBoard.OrderedSections.Where(s => s != _currentBoard.OrderedSections.First() && s != _currentBoard.OrderedSections.Last()).SelectMany(s => s.OrderedLanes).Select(l => l.Id).ToList() : lanesActingAsWIPIds;

            // Without explicit Input lanes, the lanes of the first section count as to do.
            lanesActingAsTodoIds = _currentBoard.Sections.SelectMany(s => s.Lanes).Where(l => l.LaneState == (int)LaneState.Input).Select(l => l.Id).ToList();
            lanesActingAsTodoIds = lanesActingAsTodoIds.Count == 0 ? _currentBoard.OrderedSections.First().OrderedLanes.Select(l => l.Id).ToList() : lanesActingAsTodoIds;

            // ----------

            if (notOrderedMoveLogs.Count() == 0 && notOrderedWorkChanges.Count() == 0)
            {
                // Nothing to replay, so the chart is hidden. This check uses the work-change list
                // from before the row filter, so work changes that exist only on other rows still
                // let the build continue.
                ViewModel.HideChart = true;
                return ViewModel;
            }

            #region 1350

            #region 1351
            // [START] ------------------------------------------------
            // --------------------------------------------------------

            DateTime startDate = default(DateTime);
            // The plotted range comes from the filter when overriding, from the rows' dates when
            // both are known, and otherwise from the logged events.
            DateTime endDate = default(DateTime);

            if (overrideStartEndDays)
            {
                // override design-time values with filter criterias' start and end day
                startDate = startDateToOverride;
                endDate = endDateToOverride;
            }
            else
            {
                // design-time value for days
                if (!ViewModel.IsBurndownChartWithTimeStamp)
                {
                    // Without row dates, the range runs from the first to the last event, since
                    // both lists are sorted by day. The work changes can only widen it.
                    if (notOrderedMoveLogs.Any())
                    {
                        startDate = notOrderedMoveLogs.First().Date;
                        endDate = notOrderedMoveLogs.Last().Date;
                    }
                    if (allWorkChanges.Any())
                    {
                        startDate = startDate < allWorkChanges.First().Date ? startDate : allWorkChanges.First().Date;
                        endDate = endDate < allWorkChanges.Last().Date ? allWorkChanges.Last().Date : endDate;
                    }
                    // end day = last day of the month of the last change

                    DateTime firstMonth = new DateTime(endDate.Year, endDate.Month, 1);
                    // Rounds endDate up to the last day of its month. For a last event on the 10th
                    // of a 30-day month, the first of that month plus one month minus one day
                    // gives the 30th.
                    firstMonth = firstMonth.AddMonths(1);
                    endDate = firstMonth.AddDays(-1);
                }
                else
                {
                    startDate = ViewModel.StartDate;
                    endDate = ViewModel.EndDate;
                }


                // The derived range is written back so the view shows it. When overriding, the
                // view keeps the filter dates that were set earlier.
                ViewModel.StartDate = startDate;
                ViewModel.EndDate = endDate;
            }


            #endregion

            #region 1354


            // Start ---------
            int numInChart = 0;

            // The loop starts at the first event even when that is before startDate, so earlier
            // history builds up the totals without being plotted. With no move logs, the first
            // entry of the unfiltered work-change list is used, and the check above ensures that
            // list has one.
            DateTime currentDay;
            if (notOrderedMoveLogs.Count > 0)
                currentDay = notOrderedMoveLogs.First().Date;
            else
                currentDay = notOrderedWorkChanges.First().Date;

            #endregion

            #region 1355

            // Any exception inside the loop ends it without a message, and the chart is built from
            // the days collected up to that point.
            try
            {
                // Walks calendar days up to and including endDate. Each step applies that day's
                // events and then may record a Day.
                for (; currentDay.Date <= endDate.Date; currentDay = currentDay.AddDays(1))
                {
                    #region 1356 CR and TL

                    List<TaskMoveLog> moveLogs = notOrderedMoveLogs.Where(c => c.Date.Date == currentDay.Date).ToList();
                    IEnumerable<Guid> actionIds = moveLogs.Select(c => c.ActionId);

                    // Work changes of the current day, compared by calendar day only.
                    List<RemainingWorkChange> dayWorkChanges = allWorkChanges.Where(c => c.Date.Date == currentDay.Date).ToList();

                    // A change cancels out against another with the same ActionId and the negated
                    // value, and both are dropped: +5 and -5 under one action leave nothing. A
                    // zero change matches itself and is dropped too. The loop runs over a copy so
                    // that removing items is allowed.
                    foreach (RemainingWorkChange change in dayWorkChanges.ToList())
                    {
                        List<RemainingWorkChange> duplicate = null;
                        if (IsEstimationMode)
                        {
                            duplicate = dayWorkChanges.Where(c => c.ActionId.Equals(change.ActionId) && c.EstimationChange.HasValue && change.EstimationChange.HasValue && -c.EstimationChange.Value == change.EstimationChange.Value).ToList();
                        }
                        else
                        {
                            duplicate = dayWorkChanges.Where(c => c.ActionId.Equals(change.ActionId) && c.StoryPointChange.HasValue && change.StoryPointChange.HasValue && -c.StoryPointChange.Value == change.StoryPointChange.Value).ToList();
                        }

                        if (duplicate.Any())
                        {
                            dayWorkChanges.Remove(change);
                            duplicate.Do(d => dayWorkChanges.Remove(d));
                        }
                    }
                    #endregion

                    #region 1357

                    if (moveLogs.Any() || dayWorkChanges.Any())
                    {
                        // Work changes and move logs of the day are merged and sorted by full time
                        // stamp, so they are applied in the order they happened.
                        List<ChronologicalChangelog> chronoChanges = new List<ChronologicalChangelog>();
                        dayWorkChanges.Do(c => chronoChanges.Add(BuildChronoChange(c)));
                        moveLogs.Do(c => chronoChanges.Add(BuildChronoChange(c)));
                        chronoChanges = chronoChanges.OrderBy(c => c.Date).ToList();

                        // work changes of tasks not known yet are moved behind the next move log
                        int i = 0;
                        while (i < chronoChanges.Count)
                        {
                            ChronologicalChangelog chronoChange = chronoChanges[i];
                            // ParseWorkChange returns false when the task is not tracked yet.
                            if (chronoChange.IsWorkChange)
                            {
                                bool result = false;

                                if (IsEstimationMode)
                                    result = ParseWorkChange(chronoChange.WorkChange.TaskId, chronoChange.WorkChange.EstimationChange);
                                else
                                    result = ParseWorkChange(chronoChange.WorkChange.TaskId, chronoChange.WorkChange.StoryPointChange);

                                if (!result)
                                {
                                    // A work change that could not be applied is moved to just
                                    // after the next move log, which may be the log that creates
                                    // its task. Removing at i shifts that log back one place, so
                                    // inserting at its old index puts the change right behind it.
                                    // i is not advanced, so the element now at i is handled next.
                                    // With no later move log the change is skipped.
                                    if (chronoChanges.Skip(i).Any(c => !c.IsWorkChange) && i + 1 <= chronoChanges.Count)
                                    {
                                        int add = chronoChanges.IndexOf(chronoChanges.Skip(i).First(c => !c.IsWorkChange));
                                        chronoChanges.RemoveAt(i);
                                        chronoChanges.Insert(add, chronoChange);
                                        continue;
                                    }
                                }
                            }
                            else
                            {
                                // A move log is always applied and may create, remove or
                                // reclassify a lifetime entry.
                                ParseMoveLog(chronoChange.MoveLog);
                            }
                            i++;
                        }
                    }

                    #endregion

                    #region 1358

                    // Days before startDate only update the totals. On boards that hide weekends,
                    // Saturday and Sunday are neither plotted nor counted in numInChart.
                    if (currentDay.Date >= startDate.Date)
                    {
                        if (!_currentBoard.ShowWeekendsInBurndowns && (currentDay.DayOfWeek == DayOfWeek.Saturday || currentDay.DayOfWeek == DayOfWeek.Sunday))
                        {
                            // Skip!
                        }
                        else
                        {
                            // A day with events records both running totals. Leading days where
                            // both totals are still zero are not plotted, and the decrement
                            // cancels the increment below so numInChart stays in place.
                            if (moveLogs.Any() || dayWorkChanges.Any())
                            {
                                Day day = new Day() { Value = Actual, IsFakeDay = false, NumberInChart = numInChart, Date = currentDay.Date };
                                Day cd = new Day() { Value = Cumulative, IsFakeDay = false, NumberInChart = numInChart, Date = currentDay.Date };

                                if (burndownDays.Count == 0 && day.Value == 0 && cd.Value == 0)
                                {
                                    // Skip this day!
                                    numInChart--;
                                }
                                else
                                {
                                    burndownDays.Add(day);
                                    cumulativeDays.Add(cd);
                                }
                            }
                            else
                            {
                                // A day without events after the chart has started gets one
                                // placeholder Day, shared by both lists, that keeps its place on
                                // the X axis. Before the first plotted day such a day is skipped
                                // the same way.
                                if (burndownDays.Count != 0)
                                {
                                    // Dummy
                                    Day d = new Day() { IsFakeDay = true, NumberInChart = numInChart, Date = currentDay.Date };
                                    burndownDays.Add(d);
                                    cumulativeDays.Add(d);

                                }
                                else
                                    numInChart--;
                            }

                            numInChart++;
                        }
                    }

                    #endregion
                }
            }
            catch
            {
            }
            #endregion

            #region 1359

            // If only placeholders were recorded there is no line to draw, so the chart is hidden.
            if (burndownDays.Where(d => !d.IsFakeDay).Count() == 0)
            {
                ViewModel.HideChart = true;
                return ViewModel;
            }
            #endregion

            #region 1360

            // store result in VM...
            // fill viewmodel just before returning it
            StatisticsUtilityMethods.BuildBurndownXAxisValues(ViewModel, burndownDays);

            #region 1361

            // The Y axis is sized from the highest cumulative value. yMaxValue is then replaced by
            // the top generated axis value, so both paths are scaled to the axis rather than to
            // the data.
            double yMaxValue = cumulativeDays.Max(c => c.Value);
            ViewModel.YAxisValues = StatisticsUtilityMethods.GenerateBurnDownYAxisValues(yMaxValue, true);

            // The width is 40 per Y-axis value, so six axis values give 240.
            double width = 40 * ViewModel.YAxisValues.Count;
            yMaxValue = ViewModel.YAxisValues.Max();

            // Placeholder days are left out of both paths. PathValues is passed in here and read
            // back just below for the end point.
            ViewModel.PathCoordinates = StatisticsUtilityMethods.BuildPathString(width, yMaxValue, burndownDays.Where(d => !d.IsFakeDay).ToList(), ViewModel.PathValues);
            ViewModel.CumulativeBurndownCoordinates = StatisticsUtilityMethods.BuildPathString(width, yMaxValue, cumulativeDays.Where(d => !d.IsFakeDay).ToList(), ViewModel.CumulativePathValues);

            // EndPoint sits 15 units to the right of the last plotted point.
            ViewModel.EndPoint = ViewModel.PathValues.Last().Left + 15;
            #endregion

            #region 1362

            // When a sprint span is known, an ideal line runs straight from the first real
            // cumulative value at its position to zero at the last recorded day, which may be a
            // placeholder.
            if (ViewModel.IsBurndownChartWithTimeStamp)
            {
                List<Day> est = new List<Day>();
                est.Add(new Day() { NumberInChart = cumulativeDays.Where(d => !d.IsFakeDay).First().NumberInChart, Value = cumulativeDays.Where(d => !d.IsFakeDay).First().Value });
                est.Add(new Day() { NumberInChart = cumulativeDays.Last().NumberInChart, Value = 0 });
                ViewModel.EstimatePathCoordinates = StatisticsUtilityMethods.BuildPathString(width, yMaxValue, est);
            }
            #endregion

            #region 1363

            // Day velocity - the average decrease of complexity point per day
            ViewModel.Velocity = StatisticsUtilityMethods.GetAverageDayVelocity(cumulativeDays, _currentBoard.ShowWeekendsInBurndowns);
            #endregion

            // On this path HideChart stays false; only the two early returns above set it to true.
            return ViewModel;

            #endregion

            #endregion
        }
        //----------------------------------------------------------------------- [stop build]

        //--------------------------------------------------------------------- [start calc]
        // CR & TL


        #region CR

        // 1353
        protected ChronologicalChangelog BuildChronoChange(RemainingWorkChange change)
        {
            // Wraps a work change with its time so that it sorts together with move logs in the
            // day loop.
            return new ChronologicalChangelog() { Date = change.Date, WorkChange = change };
        }

        /// <summary>
        /// A positive change raises every cumulative day already recorded, so the scope line shows
        /// the added work from the chart's start. A negative change never rewrites past days. With
        /// updateCurrent set, the running Cumulative moves too. For example, days at 10 and 12 with
        /// +3 become 13 and 15.
        /// </summary>
        protected void UpdateCumulativeValues(double change, bool updateCurrent)
        {
            if (change > 0)
            {
                cumulativeDays.Do(d => d.Value += change);
            }

            if (updateCurrent)
                Cumulative += change;
        }
        #endregion

        #region TL

        // 1364
        protected ChronologicalChangelog BuildChronoChange(TaskMoveLog movelog)
        {
            // Wraps a move log with its time for the same merged ordering.
            return new ChronologicalChangelog() { Date = movelog.Date, MoveLog = movelog };
        }

        /// <summary>
        /// Applies an effort change to a tracked task. In any state but Closed it moves both
        /// running totals. The task's Effort always grows by the change, so a task that is reopened
        /// later adds it back. Returns false only for a change with a value on an untracked task,
        /// which the day loop retries after the next move log. A change without a value counts as
        /// handled.
        /// </summary>
        protected bool ParseWorkChange(Guid taskId, double? change)
        {
            TaskLifeTimeAggregate life = GetTaskLifeTime(taskId);

            if (life != null && change.HasValue)
            {
                switch (life.State)
                {
                    case LaneState.NoState:
                        Actual += change.Value;
                        UpdateCumulativeValues(change.Value, true);
                        break;
                    case LaneState.Input:
                        Actual += change.Value;
                        UpdateCumulativeValues(change.Value, true);
                        break;
                    case LaneState.WIP:
                        Actual += change.Value;
                        UpdateCumulativeValues(change.Value, true);
                        break;
                    case LaneState.Closed:
                        break;
                }
                life.Effort += change.Value;
            }
            return life != null || !change.HasValue;
        }

        // 1365
        protected void ParseMoveLog(TaskMoveLog log)
        {
            // Cases are checked in this order: creation, entry into the tracked rows, untracked
            // task ignored, exit from the tracked rows, deletion, and then lane transitions.
            TaskLifeTimeAggregate life = GetTaskLifeTime(log.TaskId);

            if (log.LaneFromId == null)
            {
                // New Task
                AddTaskToLifeTime(log);
                return;
            }
            else if (log.RowFromId != log.RowToId && GetStateForMoveLog(log) && log.RowFromId.HasValue && rowIds.Contains(log.RowFromId.Value) == false && log.RowToId.HasValue && rowIds.Contains(log.RowToId.Value))
            {
                // Moved from another row
                AddTaskToLifeTime(log);
                return;
            }
            else if (life == null)
            {
                // Any other log of an untracked task cannot change the totals.
                return;
            }

            // A task that leaves the tracked rows is treated as removed. Its lifetime entry is
            // taken out of the repository.
            if (log.RowFromId != log.RowToId && GetStateForMoveLog(log) && log.RowToId.HasValue && rowIds.Contains(log.RowToId.Value) == false && log.RowFromId.HasValue && rowIds.Contains(log.RowFromId.Value))
            {
                // Moved to another row
                RemoveTaskFromLifeTime(log);
                return;
            }

            // A log without a target lane is a deletion.
            if (log.LaneToId == null)
            {
                // Removed
                RemoveTaskFromLifeTime(log);
                return;
            }

            // Moved from closed
            if (log.LaneToId != null && log.LaneFromId != null && lanesActingAsClosedIds.Contains(log.LaneFromId.Value) && !lanesActingAsClosedIds.Contains(log.LaneToId.Value))
            {
                // State = Todo | Progress

                // Moved from Done
                if (lanesActingAsTodoIds.Contains(log.LaneToId.Value))
                {
                    // Todo
                    life.State = LaneState.Input;
                }
                else if (lanesActingAsWIPIds.Contains(log.LaneToId.Value))
                {
                    // Progress
                    life.State = LaneState.WIP;
                }
                // Leaving a closed lane puts the task's effort back into remaining work and into
                // the running cumulative total.
                Actual += life.Effort;
                UpdateCumulativeValues(life.Effort, true);
            }
            // Moved to closed
            else if (log.LaneToId != null && log.LaneFromId != null && lanesActingAsClosedIds.Contains(log.LaneToId.Value) && !lanesActingAsClosedIds.Contains(log.LaneFromId.Value))
            {
                // State = Closed
                if (lanesActingAsTodoIds.Contains(log.LaneFromId.Value) || lanesActingAsWIPIds.Contains(log.LaneFromId.Value))
                {
                    // Closing a task takes its effort out of both running totals, so closing a
                    // task with effort 5 lowers Actual from 20 to 15. A task coming from a lane in
                    // neither the to-do nor the WIP list is marked Closed without subtracting.
                    Actual -= life.Effort;
                    UpdateCumulativeValues(-life.Effort, true);
                }
                // A closed task keeps its effort. ParseWorkChange still adds to it while leaving
                // the totals alone, and reopening adds it back.
                life.State = LaneState.Closed;
            }
                // Moved from Todo to Progress
            else if (log.LaneToId != null && log.LaneFromId != null && lanesActingAsTodoIds.Contains(log.LaneFromId.Value) && lanesActingAsWIPIds.Contains(log.LaneToId.Value))
            {
                // State = Progress
                life.State = LaneState.WIP;
            }
            // Moved from Progress to Todo
            else if (log.LaneToId != null && log.LaneFromId != null && lanesActingAsTodoIds.Contains(log.LaneToId.Value) && lanesActingAsWIPIds.Contains(log.LaneFromId.Value))
            {
                // State = Todo
                life.State = LaneState.Input;
            }
        }

        // 1366
        protected void AddTaskToLifeTime(TaskMoveLog log)
        {
            // A task is added only once. Adding it again while it is still tracked does nothing.
            if (GetTaskLifeTime(log.TaskId) == null)
            {
                // Creates the lifetime entry with the state given by the destination lane. A lane
                // in none of the three lists gives NoState.
                TaskLifeTimeAggregate a = new TaskLifeTimeAggregate()
                {
                    Id = log.TaskId,
                    LastAction = log.Date,
                    RowId = log.RowToId.Value
                };

                if (lanesActingAsTodoIds.Contains(log.LaneToId.Value))
                    a.State = LaneState.Input;
                else if (lanesActingAsWIPIds.Contains(log.LaneToId.Value))
                    a.State = LaneState.WIP;
                else if (lanesActingAsClosedIds.Contains(log.LaneToId.Value))
                    a.State = LaneState.Closed;
                else
                {
                    a.State = LaneState.NoState;
                }

                // Only a task moved in from another row has earlier history, and its effort is the
                // story-point total up to this move. An open task adds it to both totals, while a
                // closed one only raises past cumulative days and not the running total. For a
                // newly created task no effort is summed here; later work changes build it up.
                if (log.LaneFromId.HasValue)
                {
                    a.Effort = GetEffortUntilMoved(log.TaskId, log);

                    if (a.State == LaneState.Input || a.State == LaneState.WIP)
                    {
                        Actual += a.Effort;
                        UpdateCumulativeValues(a.Effort, true);
                    }
                    else if (a.State == LaneState.Closed)
                        UpdateCumulativeValues(a.Effort, false);
                }

                // Dictionary.Add would throw on a duplicate key, which the null check above rules
                // out.
                TasksLifeTimeRepository.Add(log.TaskId, a);
            }
        }

        // 1367
        protected void RemoveTaskFromLifeTime(TaskMoveLog log)
        {
            // Removing an open task takes its effort out of both running totals. A NoState task
            // changes nothing.
            TaskLifeTimeAggregate a = GetTaskLifeTime(log.TaskId);
            if (a != null)
            {
                // We may move individual tasks and not whole branches, but the task needs to be added back and forth
                // into Done if we wish to keep the Cumulative diagram in sync. When we add the task back will also
                // depend on were on the board the task is placed.

                switch (a.State)
                {
                    case LaneState.NoState:
                        break;
                    case LaneState.Input:
                        Actual -= a.Effort;
                        UpdateCumulativeValues(-a.Effort, true);
                        // Still inside Cumulative
                        break;
                    case LaneState.WIP:
                        Actual -= a.Effort;
                        UpdateCumulativeValues(-a.Effort, true);
                        // Still inside Cumulative
                        break;
                    case LaneState.Closed:
                        // Remove from Cumulative
                        UpdateCumulativeValues(-a.Effort, false);
                        break;
                }

                // The entry is dropped, so later logs of the task are ignored until it enters the
                // tracked rows again.
                TasksLifeTimeRepository.Remove(log.TaskId);
            }
        }

        /// <summary>
        /// Gets the sum of the complexity-changes for the task until it's moved.
        /// The sum will be zero if the task has not changed its complexity until it's been moved.
        /// </summary>
        /// <param name="taskId">id of the task</param>
        /// <param name="moveLog">the current move log for the task</param>
        protected virtual double GetEffortUntilMoved(Guid taskId, TaskMoveLog moveLog)
        {
            // Collects story-point changes of the task dated at or before the move. If none of
            // them share the move's ActionId, the one change recorded under that action is added
            // even if it is dated later, and SingleOrDefault throws if there are several.
            // StoryPointChange is read in both modes. For example, changes of 3 and 2 before the
            // move give 5, and no changes give 0.
            List<RemainingWorkChange> changes = _context.MemoryContext.GetRepository<RemainingWorkChange>().Find(c =>
                c.TaskId.Equals(taskId) &&
                c.Date <= moveLog.Date &&
                c.StoryPointChange.HasValue).ToList();

            if (changes.Where(c => c.ActionId.Equals(moveLog.ActionId)).Count() == 0)
            {
                RemainingWorkChange estimate = _context.MemoryContext.GetRepository<RemainingWorkChange>().Find(c =>
                    c.TaskId.Equals(taskId) &&
                    c.ActionId.Equals(moveLog.ActionId) &&
                    c.StoryPointChange.HasValue
                    ).SingleOrDefault();

                if (estimate != null)
                    changes.Add(estimate);
            }

            // Calculate total accumulated effort
            return changes.Sum(c => c.StoryPointChange.Value);
        }
        #endregion

        // end calc
        //--------------------------------------------------------------------- [stop calc]

        #endregion
    }
}
