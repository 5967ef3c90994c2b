using System;
using System.Windows.Controls;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;
using Velrevio.Model;
using Velrevio.Common;
using Velrevio.Common.Localization;
using System.Linq;
using Velrevio.Common.Utils;
using Velrevio.Reports.BurnDownChart.Models;
using Velrevio.Reports.CFD.Views;
using Velrevio.Reports.CFD.ViewModels;
using System.Collections.Generic;

namespace Velrevio.Reports.CFD
{
    public class CFDControllerBase : ReportControllerBase<CFDView, CFDViewModel>
    {
        /// <summary>
        /// Selects which delta of a RemainingWorkChange is replayed (EstimationChange when true,
        /// StoryPointChange otherwise) and picks the Y-axis title.
        /// </summary>
        protected bool IsEstimationMode;
        /// <summary>
        /// Rebuilt on every build; ParseMoveLog and AddTaskToLifeTime look lanes up in these lists
        /// to decide a task's state, so the lists must be filled before any log is parsed.
        /// </summary>
        protected List<Guid> lanesActingAsClosedIds;
        protected List<Guid> lanesActingAsWIPIds;
        protected List<Guid> lanesActingAsTodoIds;
        /// <summary>
        /// Running totals for the current replay; reset to zero at the start of each build and read
        /// when each day's point is recorded.
        /// </summary>
        protected double TODOCumulative = 0;
        protected double DOINGCumulative = 0;
        protected double DONECumulative = 0;

        /// <summary>
        /// Holds one entry per task currently counted in the reported rows, with its lane state and
        /// accumulated effort; a task with no entry contributes nothing, and its work changes can't
        /// be applied yet.
        /// </summary>
        protected Dictionary<Guid, TaskLifeTimeAggregate> TasksLifeTimeRepository;

        public CFDControllerBase(IUnityContainer unity, IEventAggregator eventAggregator, IRegionService regionService, StatisticsController statisticsController)
            : base(unity, eventAggregator, regionService, statisticsController)
        {
            // Points the inherited chart region at the CFD region name.
            CHART_REGION = RegionNames.CFD_REGION;
        }

        /// <summary>
        /// Keeps the filter for the chart-title lookup, then either clears the existing view model
        /// or creates one set to the current mode. The filter's start and end dates are only a
        /// default, because the full build replaces them when the reported rows carry dates.
        /// </summary>
        protected override CFDViewModel BuildViewModel(ReportFilterViewModel reportFilterVM)
        {
            _reportFilterViewModel = reportFilterVM;

            if (ViewModel == null)
            {
                ViewModel = new CFDViewModel();
                ViewModel.EstimationMode = IsEstimationMode;
                ViewModel.StoryPointMode = !IsEstimationMode;
                ViewModel.TaskMode = false;
            }
            else
            {
                ViewModel.ClearVM();
            }

            ViewModel.StartDate = reportFilterVM.FilterStartDate;
            ViewModel.EndDate = reportFilterVM.FilterEndDate;
            // Every return path of the three-argument overload hands back this same ViewModel
            // instance, so this assignment keeps the object prepared above.
            ViewModel = BuildTaskModeViewModel(false, DateTime.Now, DateTime.Now);

            return ViewModel;
        }

        /// <summary>
        /// Returns an already built view model unchanged; only when none exists does it create one
        /// and run the full build with no date override.
        /// </summary>
        public CFDViewModel BuildTaskModeViewModel()
        {
            if (ViewModel != null)
                return ViewModel;
            else
            {
                ViewModel = new CFDViewModel();
                return BuildTaskModeViewModel(false, DateTime.Now, DateTime.Now);
            }
        }

        /// <summary>
        /// Reuses one dictionary across builds; clearing it means each replay starts with no task
        /// counted.
        /// </summary>
        protected void InitializeLifeTimeRepository()
        {
            if (TasksLifeTimeRepository == null)
                TasksLifeTimeRepository = new Dictionary<Guid, TaskLifeTimeAggregate>();
            else
                TasksLifeTimeRepository.Clear();
        }

        /// <summary>
        /// Returns null for a task with no lifetime, which callers read as "not counted in the
        /// reported rows". InitializeLifeTimeRepository must run first, since the dictionary is
        /// null until then.
        /// </summary>
        protected TaskLifeTimeAggregate GetTaskLifeTime(Guid id)
        {
            if (TasksLifeTimeRepository.ContainsKey(id)) return TasksLifeTimeRepository[id];
            else return null;
        }

        /// <summary>
        /// Replays history from its first event up to endDate, carrying totals and lifetimes across
        /// days, and records one point per shown day. With overrideStartEndDays the caller's range
        /// is used; otherwise points start at the earliest reported event and end at
        /// ViewModel.EndDate. The chart is hidden when there is no history or no day with real
        /// activity.
        /// </summary>
        public CFDViewModel BuildTaskModeViewModel(bool overrideStartEndDays, DateTime startDateToOverride, DateTime endDateToOverride)
        {
            DateTime currentDay;

            ViewModel.HideChart = false; //Needed beacuse if we have a scenario where we have access to the statistics but the button isn't visible and then we click export, this becomes hidden forever otherwise.

            // Only the rows listed in rowIds are reported; their dates set the view's range below.
            var rows = _context.MemoryContext.GetRepository<BoardRow>().Find(r => rowIds.Contains(r.Id)).ToList();

            DateTime? minStartDate = null;
            DateTime? maxEndDate = null;
            
            // Only dated rows take part; when there are none, Min and Max over the nullable values
            // give null and the view keeps the dates it already had.
            minStartDate = rows.Where(r => r.StartDate.HasValue).Select(r => r.StartDate).Min();
            maxEndDate = rows.Where(r => r.EndDate.HasValue).Select(r => r.EndDate).Max();

            // Must run before any parsing, since every parser reads the dictionary.
            InitializeLifeTimeRepository();

            // The range is replaced only when both ends exist, e.g. one row running day 3 to day
            // 10 and another day 5 to day 20 give day 3 to day 20.
            if (minStartDate != null && maxEndDate != null && !minStartDate.Value.Equals(null) && !maxEndDate.Equals(null))
            {
                ViewModel.StartDate = minStartDate.Value;
                ViewModel.EndDate = maxEndDate.Value;
            }

            if (IsEstimationMode) ViewModel.YAxisTitle = ResourceManager.Current.GetString("estimation");
            else ViewModel.YAxisTitle = ResourceManager.Current.GetString("complexity_points");

            ViewModel.StoryPointMode = !IsEstimationMode;
            ViewModel.EstimationMode = IsEstimationMode;
            ViewModel.TaskMode = false;

            ViewModel.ChartTitle = StatisticsUtilityMethods.GetCFDTitle(_context.MemoryContext, _reportFilterViewModel);

            // The board setting decides whether sub-task history counts; when it is off, move logs
            // and work changes of any task with a parent are excluded.
            bool countTheSubTasks = _currentBoard.CountSubTasks;
            List<TaskMoveLog> changelogs = new List<TaskMoveLog>();
            List<RemainingWorkChange> temporaryWorkChanges = new List<RemainingWorkChange>();
            List<RemainingWorkChange> originalWorkChanges = new List<RemainingWorkChange>();

            // Replaced by an empty list when null, so code reading categoryIds later sees no
            // categories rather than null.
            if (categoryIds == null)
            {
                categoryIds = new List<Guid>();
            }

            // Resets the totals so a rebuild doesn't start from the previous build's values.
            TODOCumulative = DOINGCumulative = DONECumulative = 0;

            if (countTheSubTasks)
            {
                // Keeps this board's logs that pass GetStateForMoveLog and leave or enter a
                // reported row. Sorting is by calendar day only, and OrderBy is stable, so logs
                // within one day keep their repository order; exact times are ordered later when
                // the day's events are merged.
                changelogs = _context.MemoryContext.GetRepository<TaskMoveLog>().Find(l =>
                                                                        l.BoardId.Equals(_currentBoard.Id) &&
                                                                         GetStateForMoveLog(l) &&
                                                                         (l.RowFromId.HasValue && rowIds.Contains(l.RowFromId.Value) || (l.RowToId.HasValue && rowIds.Contains(l.RowToId.Value)))
                                                                         ).OrderBy(c => c.Date.Date).ToList();

                // Takes work changes from every row; the reported-row filter is applied below.
                temporaryWorkChanges = _context.MemoryContext.GetRepository<RemainingWorkChange>().GetAll().ToList();
            }
            else
            {
                var subTaskIds = _context.MemoryContext.GetRepository<Task>().Find(t => t.ParentTask != null).Select(t => t.Id);

                changelogs = _context.MemoryContext.GetRepository<TaskMoveLog>().Find(l =>
                                                                        l.BoardId.Equals(_currentBoard.Id) &&
                                                                        !subTaskIds.Contains(l.TaskId) &&
                                                                         GetStateForMoveLog(l) &&
                                                                         (l.RowFromId.HasValue && rowIds.Contains(l.RowFromId.Value) || (l.RowToId.HasValue && rowIds.Contains(l.RowToId.Value)))
                                                                         ).OrderBy(c => c.Date.Date).ToList();

                temporaryWorkChanges = _context.MemoryContext.GetRepository<RemainingWorkChange>().Find(c => !subTaskIds.Contains(c.TaskId)).ToList();
            }

            // Only changes on reported rows are replayed, sorted by full timestamp. The unfiltered
            // list is still used for the empty check and as the starting day when there are no
            // move logs.
            originalWorkChanges = temporaryWorkChanges.Where(c => rowIds.Contains(c.RowId)).OrderBy(c => c.Date).ToList();

            // Explicit lane states take priority. A group with no explicit lanes falls back by
            // position: closed gets the last section's lanes, in-progress gets every section
            // between the first and last, and to-do gets the first section's lanes. Each group
            // falls back on its own, so a board that marks only closed lanes still gets positional
            // to-do and in-progress groups.
            lanesActingAsClosedIds = _currentBoard.Sections.SelectMany(s => s.Lanes).Where(l => l.LaneState == (int)LaneState.Closed).Select(l => l.Id).ToList();
            lanesActingAsClosedIds = lanesActingAsClosedIds.Count == 0 ? _currentBoard.OrderedSections.Last().OrderedLanes.Select(l => l.Id).ToList() : lanesActingAsClosedIds;

            lanesActingAsWIPIds = _currentBoard.Sections.SelectMany(s => s.Lanes).Where(l => l.LaneState == (int)LaneState.WIP).Select(l => l.Id).ToList();
            lanesActingAsWIPIds = lanesActingAsWIPIds.Count == 0 ? _currentBoard.OrderedSections.Where(s => s != _currentBoard.OrderedSections.First() && s != _currentBoard.OrderedSections.Last()).SelectMany(s => s.OrderedLanes).Select(l => l.Id).ToList() : lanesActingAsWIPIds;

            lanesActingAsTodoIds = _currentBoard.Sections.SelectMany(s => s.Lanes).Where(l => l.LaneState == (int)LaneState.Input).Select(l => l.Id).ToList();
            lanesActingAsTodoIds = lanesActingAsTodoIds.Count == 0 ? _currentBoard.OrderedSections.First().OrderedLanes.Select(l => l.Id).ToList() : lanesActingAsTodoIds;

            // With no move logs and no work changes at all, there is nothing to replay.
            if (changelogs.Count() == 0 && temporaryWorkChanges.Count() == 0)
            {
                ViewModel.HideChart = true;

                return ViewModel;
            }

            // Both keep the default DateTime value when neither branch below sets them; the loop
            // then runs for no day, because no event date is on or before that value.
            DateTime startDate = new DateTime();
            DateTime endDate = new DateTime();

            // The override end gets one extra day, so the loop's inclusive check also covers the
            // day after it, e.g. an end on day 10 replays through day 11.
            if (overrideStartEndDays)
            {
                startDate = startDateToOverride;
                endDate = endDateToOverride.AddDays(1);
            }
            else if (changelogs.Any() || originalWorkChanges.Any())
            {
                // The start is the earlier of the first move log and the first reported work
                // change. The end computed here is then replaced by ViewModel.EndDate, so the
                // shown range always ends at the view's end date.
                if (changelogs.Any())
                {
                    startDate = changelogs.First().Date;
                    endDate = changelogs.Last().Date;
                }

                if (originalWorkChanges.Any())
                {
                    startDate = startDate < originalWorkChanges.First().Date ? startDate : originalWorkChanges.First().Date;
                    endDate = endDate < originalWorkChanges.Last().Date ? originalWorkChanges.Last().Date : endDate;
                }

                endDate = ViewModel.EndDate;
            }

            // Gives the x position of the next recorded day. Days skipped for weekends or for
            // falling before startDate don't advance it, and leading empty days are cancelled by a
            // decrement.
            int workingDayNum = 0;

            // Replay starts at the earliest event even when startDate is later, so history before
            // the shown range still builds up totals and lifetimes.
            if (!changelogs.Any()) currentDay = temporaryWorkChanges.First().Date;
            else currentDay = changelogs.First().Date;

            List<Day> Days = new List<Day>();

            for (; currentDay.Date <= endDate.Date; currentDay = currentDay.AddDays(1))
            {
                List<TaskMoveLog> dayChangelogs = changelogs.Where(c => c.Date.Date == currentDay.Date).ToList();
                IEnumerable<Guid> dayMoveLogIds = dayChangelogs.Select(c => c.ActionId);
                List<RemainingWorkChange> dayWorkChanges = originalWorkChanges.Where(c => c.Date.Date == currentDay.Date).ToList();

                // Drops pairs that cancel out within one day: a change, together with every change
                // under the same ActionId whose value is its exact negation, is removed, e.g. +3
                // and -3 under one action leave nothing. The loop walks a copy so removals don't
                // disturb it. A change whose partner was already removed finds no match, and a
                // zero change matches itself (0 equals -0) and is dropped.
                foreach (var change in dayWorkChanges.ToList())
                {
                    IEnumerable<RemainingWorkChange> changesToRemove = null;

                    if (IsEstimationMode)
                    {
                        changesToRemove = dayWorkChanges.Where(c => c.ActionId.Equals(change.ActionId) && c.EstimationChange.HasValue && change.EstimationChange.HasValue && (c.EstimationChange.Value == -change.EstimationChange.Value)).ToList();
                    }
                    else
                    {
                        changesToRemove = dayWorkChanges.Where(c => c.ActionId.Equals(change.ActionId) && c.StoryPointChange.HasValue && change.StoryPointChange.HasValue && (c.StoryPointChange.Value == -change.StoryPointChange.Value)).ToList();
                    }

                    if (changesToRemove.Any())
                    {
                        dayWorkChanges.Remove(change);
                        changesToRemove.Do(d => dayWorkChanges.Remove(d));
                    }
                }

                // A day whose changes all cancelled and that has no move logs skips parsing and is
                // treated as quiet below.
                if (dayChangelogs.Any() || dayWorkChanges.Any())
                {
                    var chronoChanges = new List<ChronologicalChangelog>();

                    // Work changes are added before move logs; since OrderBy is stable, a work
                    // change and a move log with the same Date keep that order, so the work change
                    // is parsed first.
                    dayWorkChanges.Do(c => chronoChanges.Add(BuildChronoChange(c)));
                    dayChangelogs.Do(c => chronoChanges.Add(BuildChronoChange(c)));

                    chronoChanges = chronoChanges.OrderBy(c => c.Date).ToList(); //You can have 2 elements holding the same date

                    for (int i = 0; i < chronoChanges.Count; i++)
                    {
                        ChronologicalChangelog chr = chronoChanges[i];

                        if (chr.IsWorkChange) //If it's work change we always want to parse it before the tasks' movelogs
                        {
                            bool result = false;
                            if (IsEstimationMode)
                                result = ParseWorkChange(chr.WorkChange.TaskId, chr.WorkChange.EstimationChange);
                            else
                                result = ParseWorkChange(chr.WorkChange.TaskId, chr.WorkChange.StoryPointChange);

                            // A work change whose task has no lifetime yet is pushed past the next
                            // move log, so any later move log that creates the lifetime runs first;
                            // when no move logs remain after it, the change is left unapplied and
                            // the loop moves on. i-- makes the loop revisit this index, now
                            // holding the next element.
                            if (!result && chronoChanges.Skip(i).Any(c => !c.IsWorkChange) && !(i + 1 > chronoChanges.Count)) //In case we have movelogs for a task before its addition in our in-memory lifetime container
                            {
                                //So we keep re-inserting the element we removed right after the next movelog until it can be resolved when we get to it
                                //Basically, these ifs (1 in if, 1 in else-if statement) are here to make sure that related information/changes are kept and/or are processed/dealt with in the correct order
                                int nextMoveLogIndex = chronoChanges.FindIndex(i + 1, c => !c.IsWorkChange);
                                // For example, with [W, W2, M] at i = 0 the next move log is at 2.
                                // RemoveAt gives [W2, M] and Insert at 2 gives [W2, M, W], so W
                                // now sits right after M and the loop next processes W2 at index
                                // 0.
                                chronoChanges.RemoveAt(i);
                                chronoChanges.Insert(nextMoveLogIndex, chr);
                                i--; //The element that moved into this position still has to be processed
                            }
                        }
                        else
                        {
                            // A move log can create the lifetime that a deferred work change
                            // behind it needs.
                            ParseMoveLog(chr.MoveLog);
                        }
                    }
                }

                // Checked only after parsing, so events before the shown range still feed later
                // days' totals.
                if (currentDay.Date < startDate.Date)
                {
                    continue;
                }

                // When the board hides weekends, weekend days are replayed but not drawn and take
                // no x position; their events show up in the next drawn day's totals.
                if (!_currentBoard.ShowWeekendsInBurndowns && (currentDay.DayOfWeek == DayOfWeek.Saturday || currentDay.DayOfWeek == DayOfWeek.Sunday))
                {
                    continue;
                }

                if (dayChangelogs.Count > 0 || dayWorkChanges.Count > 0)
                {
                    //With the filters applied it sometimes happen that a sum of a small number should be larger than the biggest number
                    //I'm making sure that everything adds up here

                    if (TODOCumulative < DONECumulative) TODOCumulative = DONECumulative;
                    if (TODOCumulative < DOINGCumulative) TODOCumulative = DOINGCumulative;

                    // Records the running totals as they stand after the whole day, not that day's
                    // change.
                    Day newDay = new Day { TODOValue = TODOCumulative, DOINGValue = DOINGCumulative, DONEValue = DONECumulative, IsFakeDay = false, NumberInChart = workingDayNum, Date = currentDay.Date };

                    // A first point whose values are all zero is dropped and its x position
                    // reused, so the chart begins at the first day with effort.
                    if (Days.Count == 0 && newDay.Value == 0 && newDay.TODOValue == 0 && newDay.DOINGValue == 0 && newDay.DONEValue == 0) // To cut empty space in graph
                    {
                        workingDayNum--;
                    }
                    else
                        Days.Add(newDay);
                }
                else
                {
                    // Quiet days after the first point become placeholders that keep their x
                    // position. The paths below leave them out, so each line joins the
                    // neighbouring real days. Quiet days before any point are not stored, and
                    // their position is undone.
                    if (Days.Count != 0) // To cut empty space in graph
                    {
                        Day fakeDay = new Day { IsFakeDay = true, NumberInChart = workingDayNum, Date = currentDay.Date };
                        Days.Add(fakeDay);
                    }
                    else workingDayNum--; // To cut empty space in graph;
                }

                // Together with the decrements, a dropped day has no net effect, e.g. quiet,
                // quiet, active, quiet gives the active day position 0 and the placeholder after
                // it position 1.
                workingDayNum++;
            }

            // Only placeholders, or no days at all, leaves nothing to draw.
            if (Days.Where(d => !d.IsFakeDay).Count() == 0)
            {
                ViewModel.HideChart = true;

                return ViewModel;
            }

            // The X axis uses placeholders as well, so quiet days keep their space.
            StatisticsUtilityMethods.BuildBurndownXAxisValues(ViewModel, Days);

            double maxHeight = Days.Max(c => c.TODOValue);
            ViewModel.YAxisValues = StatisticsUtilityMethods.GenerateBurnDownYAxisValues(maxHeight, true);

            // Allows 40 units per Y-axis label, e.g. 6 labels give 240. maxHeight then becomes the
            // top label, so the paths scale to the axis rather than to the data peak.
            double graphHeight = 40 * ViewModel.YAxisValues.Count;
            maxHeight = ViewModel.YAxisValues.Max();
            ViewModel.TodoPathCoordinates = StatisticsUtilityMethods.BuildCFDPathString(graphHeight, maxHeight, Days.Where(d => !d.IsFakeDay).ToList(), ViewModel.TodoPath, (x => x.TODOValue));
            ViewModel.DoingPathCoordinates = StatisticsUtilityMethods.BuildCFDPathString(graphHeight, maxHeight, Days.Where(d => !d.IsFakeDay).ToList(), ViewModel.DoingPath, (x => x.DOINGValue));
            ViewModel.DonePathCoordinates = StatisticsUtilityMethods.BuildCFDPathString(graphHeight, maxHeight, Days.Where(d => !d.IsFakeDay).ToList(), ViewModel.DonePath, (x => x.DONEValue));
            // Places the end marker 15 units right of the to-do path's last point.
            ViewModel.EndPoint = ViewModel.TodoPath.Last().Left + 15;

            return ViewModel;
        }

        /// <summary>
        /// Wraps the change with its timestamp so it can be sorted together with move logs.
        /// </summary>
        protected ChronologicalChangelog BuildChronoChange(RemainingWorkChange change)
        {
            return new ChronologicalChangelog() { Date = change.Date, WorkChange = change };
        }

        protected ChronologicalChangelog BuildChronoChange(TaskMoveLog movelog)
        {
            return new ChronologicalChangelog() { Date = movelog.Date, MoveLog = movelog };
        }

        /// <summary>
        /// Applies one effort delta to the task's lifetime and to the totals its state counts in.
        /// It returns false only when the task has no lifetime and the delta is non-null, which
        /// makes the caller defer the change; a null delta returns true and changes nothing.
        /// </summary>
        protected bool ParseWorkChange(Guid taskId, double? change)
        {
            TaskLifeTimeAggregate aggregate = GetTaskLifeTime(taskId);

            if (aggregate != null && change != null)
            {
                switch (aggregate.State)
                {
                    case LaneState.NoState:
                        TODOCumulative += change.Value;
                        break;

                    case LaneState.Input:
                        TODOCumulative += change.Value;
                        break;

                    case LaneState.WIP:
                        TODOCumulative += change.Value;
                        DOINGCumulative += change.Value;
                        break;

                    case LaneState.Closed:
                        TODOCumulative += change.Value;
                        DOINGCumulative += change.Value;
                        DONECumulative += change.Value;
                        break;
                }
                // Kept up to date so later lane moves and removals shift the right amount.
                aggregate.Effort += change.Value;
            }

            return (aggregate != null || change == null); //If true, don't need to reprocess it again as it should be on the repository. In case change is null, it means that this is a 0 changes, that's why we don't care about it.
        }

        /// <summary>
        /// A log with no source lane, or a move from an unreported row into a reported one, adds
        /// the task. Any other log matters only for a task with a lifetime: leaving the reported
        /// rows or having no target lane removes it, and a lane change between groups moves its
        /// effort between totals.
        /// </summary>
        protected void ParseMoveLog(TaskMoveLog log)
        {
            // Fetched before any add, so it is only used by the branches that handle an already
            // counted task.
            var aggregate = GetTaskLifeTime(log.TaskId);

            if (log.LaneFromId == null)
            {
                AddTaskToLifeTime(log);
            }
            else if (log.RowFromId != log.RowToId && GetStateForMoveLog(log) && log.RowFromId.HasValue && !rowIds.Contains(log.RowFromId.Value) && log.RowToId.HasValue && rowIds.Contains(log.RowToId.Value))
            {
                AddTaskToLifeTime(log);
            }
            else
            {
                // Moves of a task that isn't counted change nothing.
                if (aggregate == null)
                    return;

                // A move from a reported row to an unreported one takes the task's effort out of
                // every total.
                if (log.RowFromId != log.RowToId && GetStateForMoveLog(log) && log.RowToId.HasValue && !rowIds.Contains(log.RowToId.Value) && log.RowFromId.HasValue && rowIds.Contains(log.RowFromId.Value))
                {
                    RemoveTaskFromLifeTime(log);
                }
                else
                {
                    // This code handles the cancellation of a task: for that we need to see what was the last lane it was on, so we need to keep track of where the task has already gone through
                    // This may mean that we update its state (from todo to doing to done) and account for that in the cumulative that we're calculating or just delete it once we reach the end
                    if (log.LaneToId == null)
                    {
                        RemoveTaskFromLifeTime(log);
                    }
                    else
                    {
                        // Leaving a closed lane for a to-do lane removes the effort from DONE and
                        // DOING; leaving for an in-progress lane removes it from DONE only. A move
                        // to a lane in neither group changes no totals and leaves the state
                        // Closed.
                        if (log.LaneToId != null && log.LaneFromId != null && lanesActingAsClosedIds.Contains(log.LaneFromId.Value) && !lanesActingAsClosedIds.Contains(log.LaneToId.Value))
                        {
                            if (lanesActingAsTodoIds.Contains(log.LaneToId.Value))
                            {
                                DONECumulative -= aggregate.Effort;
                                DOINGCumulative -= aggregate.Effort;
                                aggregate.State = LaneState.Input;
                            }
                            else if (lanesActingAsWIPIds.Contains(log.LaneToId.Value))
                            {
                                DONECumulative -= aggregate.Effort;
                                aggregate.State = LaneState.WIP;
                            }
                        }
                        else if (log.LaneToId != null && log.LaneFromId != null && lanesActingAsClosedIds.Contains(log.LaneToId.Value) && !lanesActingAsClosedIds.Contains(log.LaneFromId.Value))
                        {
                            // Entering a closed lane adds what the task didn't yet count: DOING
                            // and DONE when it comes from to-do, DONE only when it comes from
                            // in-progress. The state becomes Closed whichever lane it came from.
                            if (lanesActingAsTodoIds.Contains(log.LaneFromId.Value))
                            {
                                DONECumulative += aggregate.Effort;
                                DOINGCumulative += aggregate.Effort;
                            }
                            else if (lanesActingAsWIPIds.Contains(log.LaneFromId.Value))
                            {
                                DONECumulative += aggregate.Effort;
                            }

                            aggregate.State = LaneState.Closed;
                        }
                        else if (log.LaneToId != null && log.LaneFromId != null && lanesActingAsTodoIds.Contains(log.LaneFromId.Value) && lanesActingAsWIPIds.Contains(log.LaneToId.Value))
                        {
                            // A move from to-do to in-progress adds the effort to DOING, and the
                            // reverse move below removes it. Any other move, such as within one
                            // group, leaves totals and state unchanged.
                            DOINGCumulative += aggregate.Effort;

                            aggregate.State = LaneState.WIP;
                        }
                        else if (log.LaneToId != null && log.LaneFromId != null && lanesActingAsTodoIds.Contains(log.LaneToId.Value) && lanesActingAsWIPIds.Contains(log.LaneFromId.Value))
                        {
                            DOINGCumulative -= aggregate.Effort;

                            aggregate.State = LaneState.Input;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates a lifetime only when the task has none, so a repeated entry is ignored. RowToId
        /// and LaneToId must have values, since .Value throws InvalidOperationException otherwise.
        /// </summary>
        protected void AddTaskToLifeTime(TaskMoveLog log)
        {
            if (GetTaskLifeTime(log.TaskId) == null)
            {
                TaskLifeTimeAggregate aggregate = new TaskLifeTimeAggregate { Id = log.TaskId, LastAction = log.Date, RowId = log.RowToId.Value };

                // Checks to-do first, then in-progress, then closed, so a lane listed in more than
                // one group takes the first match; a lane in none gives NoState.
                if (lanesActingAsTodoIds.Contains(log.LaneToId.Value)) aggregate.State = LaneState.Input;
                else if (lanesActingAsWIPIds.Contains(log.LaneToId.Value)) aggregate.State = LaneState.WIP;
                else if (lanesActingAsClosedIds.Contains(log.LaneToId.Value)) aggregate.State = LaneState.Closed;
                else aggregate.State = LaneState.NoState;

                // A task that first appears on the board (no source lane) gets no effort here;
                // work changes parsed afterwards add to it. A task moved in from elsewhere carries
                // the story points recorded up to the move, and these are added to totals by
                // state; a no-state task adds to none.
                if (log.LaneFromId != null)
                {
                    aggregate.Effort = GetEffortUntilMoved(log.TaskId, log);

                    //If the task already had some effort when it is added then we need to fill this up into the right cumulative
                    //This happens when we delete half of a combined board, for example, which causes a lot of lifetimes to be deleted and re added in the middle of the graph
                    switch (aggregate.State)
                    {
                        case LaneState.NoState:
                            break;

                        case LaneState.Input:
                            TODOCumulative += aggregate.Effort;
                            break;

                        case LaneState.WIP:
                            TODOCumulative += aggregate.Effort;
                            DOINGCumulative += aggregate.Effort;
                            break;

                        case LaneState.Closed:
                            TODOCumulative += aggregate.Effort;
                            DOINGCumulative += aggregate.Effort;
                            DONECumulative += aggregate.Effort;
                            break;
                    }
                }

                TasksLifeTimeRepository.Add(log.TaskId, aggregate);
            }
        }

        /// <summary>
        /// Subtracts the task's effort from each total it counted in and drops its lifetime from
        /// the repository, so a later entry into the reported rows adds it again.
        /// </summary>
        protected void RemoveTaskFromLifeTime(TaskMoveLog log)
        {
            var aggregate = GetTaskLifeTime(log.TaskId);

            if (aggregate != null)
            {
                // Mirrors the additions, so each total loses exactly what the task's state put
                // into it.
                switch (aggregate.State)
                {
                    case LaneState.NoState:
                        break;

                    case LaneState.Input:
                        TODOCumulative -= aggregate.Effort;
                        break;

                    case LaneState.WIP:
                        TODOCumulative -= aggregate.Effort;
                        DOINGCumulative -= aggregate.Effort;
                        break;

                    case LaneState.Closed:
                        TODOCumulative -= aggregate.Effort;
                        DOINGCumulative -= aggregate.Effort;
                        DONECumulative -= aggregate.Effort;
                        break;
                }

                // With the entry gone, the task's later work changes fail in ParseWorkChange and
                // are deferred or left unapplied until a new add recreates it.
                TasksLifeTimeRepository.Remove(log.TaskId);
            }
        }

        /// <summary>
        /// Sums the task's story point deltas from every row, dated up to the move, using
        /// StoryPointChange whatever IsEstimationMode is; subclasses may override this. For
        /// example, changes of +3 and +2 before the move give 5.
        /// </summary>
        protected virtual double GetEffortUntilMoved(Guid taskId, TaskMoveLog moveLog)
        {
            var workChanges = _context.MemoryContext.GetRepository<RemainingWorkChange>().Find(c => c.TaskId.Equals(taskId) && c.Date <= moveLog.Date && c.StoryPointChange != null).ToList();

            // Also counts a change recorded under the move's own ActionId but timestamped after
            // it, e.g. +1 under the same action turns 5 into 6. SingleOrDefault throws when more
            // than one such change exists.
            if (workChanges.Where(c => c.ActionId.Equals(moveLog.ActionId)).Count() == 0)
            {
                RemainingWorkChange possibleChange = _context.MemoryContext.GetRepository<RemainingWorkChange>().Find(c => c.TaskId.Equals(taskId) && c.ActionId.Equals(moveLog.ActionId) && c.StoryPointChange != null).SingleOrDefault();

                if (possibleChange != null)
                    workChanges.Add(possibleChange);
            }

            return workChanges.Sum(c => c.StoryPointChange.Value);
        }
    }
}
