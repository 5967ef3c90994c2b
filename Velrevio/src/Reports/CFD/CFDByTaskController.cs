using Velrevio.BoardModule.ViewModels;
using Velrevio.Common;
using Velrevio.Common.Utils;
using Velrevio.Model;
using Velrevio.Reports.BurnDownChart;
using Velrevio.Reports.BurnDownChart.Models;
using Velrevio.Reports.CFD.ViewModels;
using Velrevio.Reports.CFD.Views;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velrevio.Reports.CFD
{
    public class CFDByTaskController : ReportControllerBase<CFDView, CFDViewModel>
    {
        public CFDByTaskController(IUnityContainer unity, IEventAggregator eventAggregator, IRegionService regionService, StatisticsController statisticsController) : base(unity, eventAggregator, regionService, statisticsController)
        {
            // Tells the base controller which region the chart view is shown in.
            CHART_REGION = RegionNames.CFD_REGION;
        }

        /// <summary>
        /// Stores the filter for the chart title and reuses the existing view model by clearing it,
        /// creating one only on the first call. The filter dates set here last only if the board
        /// rows fail to supply both a start and an end date in BuildTaskModeViewModel.
        /// </summary>
        protected override CFDViewModel BuildViewModel(ReportFilterViewModel reportFilterVM)
        {
            _reportFilterViewModel = reportFilterVM;
            if (ViewModel == null)
            {
                ViewModel = new CFDViewModel();
                ViewModel.EstimationMode = true;
            }
            else
                ViewModel.ClearVM();
            ViewModel.StartDate = reportFilterVM.FilterStartDate;
            ViewModel.EndDate = reportFilterVM.FilterEndDate;
            // With overrideStartEndDays false the two DateTime.Now arguments are ignored, and the
            // day range comes from the move logs and ViewModel.EndDate.
            ViewModel = BuildTaskModeViewModel(false, DateTime.Now, DateTime.Now);

            return ViewModel;

        }
        /// <summary>
        /// Returns an existing view model unchanged; a full build happens only when none exists
        /// yet.
        /// </summary>
        public CFDViewModel BuildTaskModeViewModel()
        {
            if (ViewModel != null)
            {

                return ViewModel;
            }
            ViewModel = new CFDViewModel();
            return BuildTaskModeViewModel(false, System.DateTime.Now, DateTime.Now);
        }
        /// <summary>
        /// The result depends on the fields rowIds, _currentBoard and _context being set before the
        /// call. When overrideStartEndDays is true, the given start is the first day shown and the
        /// end is pushed one day later.
        /// </summary>
        public CFDViewModel BuildTaskModeViewModel(bool overrideStartEndDays,
            System.DateTime startDateToOverride,
            System.DateTime endDateToOverride)
        {
            DateTime currentDay;
            ViewModel.HideChart = false;
            // The selected rows' own dates replace the filter range, but only when at least one
            // row has a start date and at least one has an end date.
            List<BoardRow> boardRows = _context.MemoryContext.GetRepository<BoardRow>().Find(r => rowIds.Contains(r.Id)).ToList();
            DateTime? minStartDate = null;
            DateTime? maxEndDate = null;
            minStartDate = boardRows.Where(r => r.StartDate != null).Select(r => r.StartDate).Min();
            maxEndDate = boardRows.Where(r => r.EndDate != null).Select(r => r.EndDate).Max();
            if (minStartDate != null && maxEndDate != null && !minStartDate.Value.Equals(null) && !maxEndDate.Equals(null))
            {
                ViewModel.StartDate = minStartDate.Value;
                ViewModel.EndDate = maxEndDate.Value;
            }
            ViewModel.YAxisTitle = Common.Localization.ResourceManager.Current.GetString("task_count");
            ViewModel.StoryPointMode = false;
            ViewModel.EstimationMode = false;
            ViewModel.TaskMode = true;
            ViewModel.ChartTitle = StatisticsUtilityMethods.GetCFDTitle(_context.MemoryContext, _reportFilterViewModel);

            var hasSubTasks = _currentBoard.CountSubTasks;
            var moveLogs = new List<TaskMoveLog>();

            if (categoryIds == null)
            {
                categoryIds = new List<Guid>();
            }

            if (hasSubTasks)//if board counts subtasks
            {
                // Keeps logs for this board that pass GetStateForMoveLog and that leave or enter
                // one of the selected rows. Sorting uses only the calendar date, so the time of
                // day does not change the order.
                moveLogs = _context.MemoryContext.GetRepository<TaskMoveLog>().Find(l =>
                 l.BoardId.Equals(_currentBoard.Id) && GetStateForMoveLog(l) &&
                (l.RowFromId.HasValue && rowIds.Contains(l.RowFromId.Value) || l.RowToId.HasValue && rowIds.Contains(l.RowToId.Value))).OrderBy(c => c.Date.Date).ToList();
            }
            else//board doesn't count subtasks
            {
                // Tasks that have a parent are left out, so subtasks add nothing to any band when
                // the board does not count them.
                var subTaskIds = _context.MemoryContext.GetRepository<Task>().Find(t => t.ParentTask != null).Select(t => t.Id);
                moveLogs = _context.MemoryContext.GetRepository<TaskMoveLog>().Find(l =>
                 l.BoardId.Equals(_currentBoard.Id) &&
                 !subTaskIds.Contains(l.TaskId) && GetStateForMoveLog(l) &&
                (l.RowFromId.HasValue && rowIds.Contains(l.RowFromId.Value) || l.RowToId.HasValue && rowIds.Contains(l.RowToId.Value))).OrderBy(c => c.Date.Date).ToList();
            }


            //Build Lane lists based on LaneState value.
            List<Guid> lanesActingAsClosedIds = _currentBoard.Sections.SelectMany(s => s.Lanes).Where(l => l.LaneState == (int)LaneState.Closed).Select(l => l.Id).ToList();
            // Lanes explicitly flagged Closed take precedence; without any, every lane of the last
            // ordered section counts as closed.
            if (lanesActingAsClosedIds.Count == 0)
                lanesActingAsClosedIds = _currentBoard.OrderedSections.Last().OrderedLanes.Select(l => l.Id).ToList();

            List<Guid> lanesActingAsWIPIds = _currentBoard.Sections.SelectMany(s => s.Lanes).Where(l => l.LaneState == (int)LaneState.WIP).Select(l => l.Id).ToList();
            // Without flagged WIP lanes, the lanes of all sections between the first and last
            // ordered section count as WIP, so a board with one or two sections gets no WIP lanes.
            if (lanesActingAsWIPIds.Count == 0)
                lanesActingAsWIPIds = _currentBoard.OrderedSections.Where(s => s != _currentBoard.OrderedSections.First() &&
                                                                          s != _currentBoard.OrderedSections.Last()).SelectMany(s => s.OrderedLanes).Select(l => l.Id).ToList();

            List<Guid> lanesActingAsTodoIds = _currentBoard.Sections.SelectMany(s => s.Lanes).Where(l => l.LaneState == (int)LaneState.Input).Select(l => l.Id).ToList();
            if (lanesActingAsTodoIds.Count == 0)
                lanesActingAsTodoIds = _currentBoard.OrderedSections.First().OrderedLanes.Select(l => l.Id).ToList();

            //if there is no data don't show the chart just return.
            if (moveLogs.Count() == 0)
            {
                ViewModel.HideChart = true;
                return ViewModel;
            }

            DateTime lastday, firstday;
            if (overrideStartEndDays)
            {
                firstday = startDateToOverride;
                lastday = endDateToOverride.AddDays(1);
            }
            else
            {
                lastday = moveLogs.Last().Date;
                firstday = moveLogs.First().Date;
                lastday = ViewModel.EndDate;
            }

            int count = 0;
            // Replay starts at the first log's date even when firstday is later. Counts therefore
            // build up over the whole history, and days before firstday are only left out of the
            // chart.
            currentDay = moveLogs.First().Date;
            List<Day> days = new List<Day>();
            int todoCt = 0, doingCt = 0, doneCt = 0;

            while (currentDay.Date <= lastday.Date)
            {
                List<TaskMoveLog> changesOnDay = moveLogs.Where(c => c.Date.Date == currentDay.Date).ToList();
                if (changesOnDay.Count > 0)
                {
                    // Moves whose source and target rows are both in the selection; only these can
                    // shift a task between bands.
                    var editsWithinBoard = changesOnDay.Where(c => c.RowFromId.HasValue && c.RowToId.HasValue && rowIds.Contains(c.RowFromId.Value) && rowIds.Contains(c.RowToId.Value));
                    // A log with a target lane but no source lane is a creation, and one with a
                    // source lane but no target lane is a removal.
                    var creations = changesOnDay.Where(c => !c.LaneFromId.HasValue && c.LaneToId.HasValue);
                    var createdInDoing = creations.Count(c => lanesActingAsWIPIds.Contains(c.LaneToId.Value));
                    var createdInDone = creations.Count(c => lanesActingAsClosedIds.Contains(c.LaneToId.Value));
                    var creationsCount = creations.Count();

                    // Moves from an unselected row into a selected one add tasks; the reverse move
                    // removes them.
                    var movedIn = changesOnDay.Where(c => c.RowFromId != c.RowToId && GetStateForMoveLog(c) && c.RowFromId.HasValue && !rowIds.Contains(c.RowFromId.Value) && c.RowToId.HasValue && rowIds.Contains(c.RowToId.Value));
                    var movedInCount = movedIn.Count();
                    var movedInCountDoing = movedIn.Count(c => c.LaneToId.HasValue && lanesActingAsWIPIds.Contains(c.LaneToId.Value));
                    var movedInCountDone = movedIn.Count(c => c.LaneToId.HasValue && lanesActingAsClosedIds.Contains(c.LaneToId.Value));

                    var removed = changesOnDay.Where(c => !c.LaneToId.HasValue && c.LaneFromId.HasValue);
                    var removedCount = removed.Count();
                    var removedCountDoing = removed.Count(c => lanesActingAsWIPIds.Contains(c.LaneFromId.Value));
                    var removedCountDone = removed.Count(c => lanesActingAsClosedIds.Contains(c.LaneFromId.Value));

                    var movedOut = changesOnDay.Where(c => c.RowFromId != c.RowToId && GetStateForMoveLog(c) && c.RowFromId.HasValue && rowIds.Contains(c.RowFromId.Value) && c.RowToId.HasValue && !rowIds.Contains(c.RowToId.Value));
                    var movedOutCount = movedOut.Count();
                    var movedOutCountDoing = movedOut.Count(c => c.LaneFromId.HasValue && lanesActingAsWIPIds.Contains(c.LaneFromId.Value));
                    var movedOutCountDone = movedOut.Count(c => c.LaneFromId.HasValue && lanesActingAsClosedIds.Contains(c.LaneFromId.Value));

                    var movedFromDone = editsWithinBoard.Count(c => c.LaneToId.HasValue && c.LaneFromId.HasValue && lanesActingAsClosedIds.Contains(c.LaneFromId.Value) && (lanesActingAsTodoIds.Contains(c.LaneToId.Value) || lanesActingAsWIPIds.Contains(c.LaneToId.Value)));
                    var movedToDone = editsWithinBoard.Count(c => c.LaneToId.HasValue && c.LaneFromId.HasValue && lanesActingAsClosedIds.Contains(c.LaneToId.Value) && (lanesActingAsTodoIds.Contains(c.LaneFromId.Value) || lanesActingAsWIPIds.Contains(c.LaneFromId.Value)));
                    var movedToTodo = editsWithinBoard.Count(c => c.LaneToId.HasValue && c.LaneFromId.HasValue && (lanesActingAsWIPIds.Contains(c.LaneFromId.Value) || lanesActingAsClosedIds.Contains(c.LaneFromId.Value)) && lanesActingAsTodoIds.Contains(c.LaneToId.Value));
                    var movedFromTodo = editsWithinBoard.Count(c => c.LaneToId.HasValue && c.LaneFromId.HasValue && lanesActingAsTodoIds.Contains(c.LaneFromId.Value) && (lanesActingAsWIPIds.Contains(c.LaneToId.Value) || lanesActingAsClosedIds.Contains(c.LaneToId.Value)));

                    //TODOCount
                    todoCt = todoCt + movedInCount + creationsCount - removedCount - movedOutCount;
                    //DOINGCount
                    doingCt = doingCt + movedInCountDoing + movedInCountDone + createdInDoing + createdInDone + movedFromTodo - removedCountDoing - removedCountDone - movedToTodo - movedOutCountDoing - movedOutCountDone;
                    //DONECount
                    doneCt = doneCt + createdInDone + movedInCountDone + movedToDone - removedCountDone - movedOutCountDone - movedFromDone;

                }
                // Weekends are neither added nor numbered when the board hides them, so
                // NumberInChart stays continuous over the days that are shown.
                if (currentDay.Date >= firstday.Date)
                {
                    if (!_currentBoard.ShowWeekendsInBurndowns && (currentDay.DayOfWeek == DayOfWeek.Saturday || currentDay.DayOfWeek == DayOfWeek.Sunday))
                    {
                        //Skip weekends if setting isn't checked.
                    }
                    else
                    {
                        if (changesOnDay.Count > 0)
                        {
                            if (todoCt < doneCt) todoCt = doneCt;
                            if (todoCt < doingCt) todoCt = doingCt;
                            days.Add(new Day { TODOValue = todoCt, DOINGValue = doingCt, DONEValue = doneCt, IsFakeDay = false, NumberInChart = count, Date = currentDay.Date });
                        }
                        else
                        {
                            // Days without changes keep their place on the x axis but have no
                            // values and are left out of the paths.
                            Day d = new Day { IsFakeDay = true, NumberInChart = count, Date = currentDay.Date };
                            days.Add(d);
                        }
                        count++;
                    }
                }
                currentDay = currentDay.AddDays(1);
            }

            // Hides the chart when no shown day had a change, for example when all activity fell
            // on hidden weekends or before firstday.
            if (days.Where(d => !d.IsFakeDay).Count() == 0)
            {
                ViewModel.HideChart = true;
                return ViewModel;
            }

            StatisticsUtilityMethods.BuildBurndownXAxisValues(ViewModel, days);

            double max = days.Max(c => c.TODOValue);
            ViewModel.YAxisValues = StatisticsUtilityMethods.GenerateBurnDownYAxisValues(max, true);

            // Each y axis value gets 40 units of chart height. max is then reset to the top axis
            // value so the paths scale to the axis instead of the data peak.
            double HEIGHT = 40 * ViewModel.YAxisValues.Count;
            max = ViewModel.YAxisValues.Max();

            // Each band is drawn from the real days only, reading its own value through the
            // selector.
            ViewModel.TodoPathCoordinates = StatisticsUtilityMethods.BuildCFDPathString(HEIGHT, max, days.Where(d => !d.IsFakeDay).ToList(), ViewModel.TodoPath, x => x.TODOValue);
            ViewModel.DoingPathCoordinates = StatisticsUtilityMethods.BuildCFDPathString(HEIGHT, max, days.Where(d => !d.IsFakeDay).ToList(), ViewModel.DoingPath, x => x.DOINGValue);
            ViewModel.DonePathCoordinates = StatisticsUtilityMethods.BuildCFDPathString(HEIGHT, max, days.Where(d => !d.IsFakeDay).ToList(), ViewModel.DonePath, x => x.DONEValue);

            ViewModel.EndPoint = ViewModel.TodoPath.Last().Left + 15;

            return ViewModel;
        }
    }
}
