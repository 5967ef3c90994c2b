/*
 * Builds a task-count burndown chart for the board rows chosen in the report filter.
 * BuildViewModel stores the filter and creates or clears the shared ViewModel, then hands off to
 * BuildTaskModeViewModel. That method reads row dates and task move logs from the in-memory
 * context and picks a date range. It then walks the logs day by day, counting tasks that enter or
 * leave the selected rows and the lanes treated as closed, and builds a daily open-task series and
 * a cumulative series. StatisticsUtilityMethods turns both series into axis values, path strings,
 * an optional straight estimate line and an average velocity.
 */
using Velrevio.Common;
using Velrevio.Common.Utils;
using Velrevio.Model;
using Velrevio.Reports.BurnDownChart.Models;
using Velrevio.Reports.Burndowns.ViewModels;
using Velrevio.Reports.Burndowns.Views;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velrevio.Reports.Burndowns
{
    /// <summary>
    /// Report controller that plots how many tasks remain in the selected rows over time, counting
    /// tasks rather than story points or estimates.
    /// </summary>
    public class BurndownByTaskController : ReportControllerBase<ChartView, ChartViewModel>
    {
        public BurndownByTaskController(IUnityContainer unity, IEventAggregator eventAggregator, IRegionService regionService, StatisticsController statisticsController)
            : base(unity, eventAggregator, regionService, statisticsController)
        {
            CHART_REGION = RegionNames.BURNDOWN_REGION;
        }

        /// <summary>
        /// Keeps the filter in _reportFilterViewModel, which BuildTaskModeViewModel later reads for
        /// the chart title. The first call creates the view model; later calls clear and reuse the
        /// same instance.
        /// </summary>
        protected override Velrevio.Reports.Burndowns.ViewModels.ChartViewModel BuildViewModel(ReportFilterViewModel reportFilterVM)
        {
            _reportFilterViewModel = reportFilterVM;
            if (ViewModel == null)
            {
                ViewModel = new ChartViewModel();    
                ViewModel.TaskMode = true;
            }
            else
            {
                this.ViewModel.ClearVM();
            }
            
                // Seeds the range from the filter. BuildTaskModeViewModel may overwrite these
                // dates with row dates or move-log dates.
                ViewModel.StartDate = reportFilterVM.FilterStartDate;
                ViewModel.EndDate = reportFilterVM.FilterEndDate;
            ViewModel = BuildTaskModeViewModel(reportFilterVM.ShowDatesFilter, reportFilterVM.FilterStartDate, reportFilterVM.FilterEndDate);
            return ViewModel;
        }

        /// <summary>
        /// Needs ViewModel already set, as BuildViewModel does. Returns early with HideChart set
        /// when there are no move logs or no day with activity in the range.
        /// </summary>
        public ChartViewModel BuildTaskModeViewModel(bool overrideStartEndDays, DateTime startDateToOverride, DateTime endDateToOverride)
        {

            DateTime firstDay;
            DateTime lastDay;
            DateTime currentDay;

            ViewModel.IsBurndownChartWithTimeStamp = false;
            ViewModel.HideChart = false;

            // Rows without a start or end date are skipped. If no row has one, Min or Max yields
            // null and the range later comes from the move logs.
            List<BoardRow> rows = _context.MemoryContext.GetRepository<BoardRow>().Find(r => rowIds.Contains(r.Id)).ToList();
            DateTime? minRow = rows.Where(r => r.StartDate.HasValue).Select(r => r.StartDate).Min();
            DateTime? maxRow = rows.Where(r => r.EndDate.HasValue).Select(r => r.EndDate).Max();

            // When the filter shows its own dates, they replace the row dates.
            if (overrideStartEndDays)
            {
                minRow = startDateToOverride;
                maxRow = endDateToOverride;
            }            

            // Only a range with both bounds switches on time-stamp mode, which later adds the
            // estimate line and uses these dates as the chart range.
            if (minRow.HasValue && maxRow.HasValue && minRow.Value != null && maxRow != null)
            {
                ViewModel.IsBurndownChartWithTimeStamp = true;
                ViewModel.StartDate = minRow.Value;
                ViewModel.EndDate = maxRow.Value;
            }         

            ViewModel.YAxisTitle = Common.Localization.ResourceManager.Current.GetString("task_count");
            ViewModel.StoryPointMode = false;
            ViewModel.EstimationMode = false;
            ViewModel.TaskMode = true;

            ViewModel.ChartTitle = StatisticsUtilityMethods.GetChartTitle(_context.MemoryContext, _reportFilterViewModel);

            var countSubTasks = _currentBoard.CountSubTasks; 

            List<TaskMoveLog> moveLogsData = new List<TaskMoveLog>(); 

            if(categoryIds == null)            
                categoryIds = new List<Guid>();           
            
            
            // When the board counts subtasks, every move log of the board that touches a selected
            // row is used. Logs are ordered by calendar day, so First and Last give the earliest
            // and latest activity.
            if (countSubTasks)
                moveLogsData = _context.MemoryContext.GetRepository<TaskMoveLog>().Find(l =>
                   l.BoardId.Equals(_currentBoard.Id) &&
                   GetStateForMoveLog(l) &&
                   ((l.RowFromId.HasValue && rowIds.Contains(l.RowFromId.Value)) ||
                                   (l.RowToId.HasValue && rowIds.Contains(l.RowToId.Value))))
                   .OrderBy(c => c.Date.Date).ToList();
            else
            {                
                // Otherwise, logs for any task that has a parent task are left out.
                IEnumerable<Guid> subTaskIds = _context.MemoryContext.GetRepository<Task>().Find(t => t.ParentTask != null).Select(t => t.Id);

                moveLogsData = _context.MemoryContext.GetRepository<TaskMoveLog>().Find(l =>
                   l.BoardId.Equals(_currentBoard.Id) &&
                   !subTaskIds.Contains(l.TaskId) &&
                   GetStateForMoveLog(l) &&
                   ((l.RowFromId.HasValue && rowIds.Contains(l.RowFromId.Value)) ||
                                   (l.RowToId.HasValue && rowIds.Contains(l.RowToId.Value))))
                   .OrderBy(c => c.Date.Date).ToList();
            }

            // Lanes whose LaneState is Closed count as done lanes. If there are none, every lane
            // of the last ordered section is used instead.
            List<Guid> lanesActingAsClosedIds = _currentBoard.Sections.SelectMany(s => s.Lanes).Where(l => l.LaneState == (int)LaneState.Closed).Select(l => l.Id).ToList();
            lanesActingAsClosedIds = lanesActingAsClosedIds.Count == 0 ? _currentBoard.OrderedSections.Last().OrderedLanes.Select(l => l.Id).ToList() : lanesActingAsClosedIds;
            // With no logs there is nothing to plot.
            if (moveLogsData.Count() == 0)
            {
                ViewModel.HideChart = true;
                return ViewModel;
            }

            firstDay = new DateTime();
            lastDay = new DateTime();

            // With no override and no time-stamp mode, the range runs from the first log to the
            // end of the month of the last log. For example, a last log on the 14th of a 30-day
            // month gives a lastDay on the 30th.
            if (overrideStartEndDays)
            {                
                firstDay = startDateToOverride;
                lastDay = endDateToOverride;
            }
            else
            {
                lastDay = moveLogsData.Last().Date;

                if (!ViewModel.IsBurndownChartWithTimeStamp)
                {
                    firstDay = moveLogsData.First().Date;
                    lastDay = new DateTime(lastDay.Year, lastDay.Month, 1);
                    lastDay = lastDay.AddMonths(1).AddDays(-1); 
                }
                else
                {
                    firstDay = ViewModel.StartDate;
                    lastDay = ViewModel.EndDate;
                }

                ViewModel.StartDate = firstDay;
                ViewModel.EndDate = lastDay;
            }          

            // yesterday carries the running open-task count and yesterdayCumulative carries the
            // cumulative line. day is the x index and advances only for plotted days.
            int yesterday = 0;
            int yesterdayCumulative = 0;
            int day = 0;
            // Starts at the earliest log, which can fall before firstDay, so earlier days still
            // build the running counts without being plotted.
            currentDay = moveLogsData.First().Date;            
            List<Day> chartDays = new List<Day>();
            List<Day> cumulativeDays = new List<Day>();

            // Counts over the whole range: tasks entering the selected rows outside closed lanes,
            // tasks leaving a closed lane for an open one, and tasks first placed (LaneFromId
            // null) in an open lane. This total is the scope added once to the cumulative line.
            int curTasksDoneCount = (from c in moveLogsData
                                     where c.Date >= firstDay.Date && c.Date <= lastDay.Date &&
                                     c.RowFromId != c.RowToId &&
                                     GetStateForMoveLog(c) &&
                                     c.RowFromId != null && !rowIds.Contains((Guid)c.RowFromId) &&
                                     c.RowToId != null && rowIds.Contains((Guid)c.RowToId) &&
                                     c.LaneToId != null && !lanesActingAsClosedIds.Contains((Guid)c.LaneToId) &&
                                      c.LaneFromId != null && !lanesActingAsClosedIds.Contains((Guid)c.LaneFromId)
                                     select c).Count();
            int curChangeOfScopeCount = (from c in moveLogsData where c.Date.Date >= firstDay.Date && c.Date.Date <= lastDay.Date && c.LaneFromId != c.LaneToId && c.LaneFromId != null && c.LaneToId != null && lanesActingAsClosedIds.Contains((Guid)c.LaneFromId) && !lanesActingAsClosedIds.Contains((Guid)c.LaneToId) select c).Count();
            int curRemoval = (from c in moveLogsData where c.Date.Date >= firstDay.Date && c.Date.Date <= lastDay.Date && c.LaneFromId == null && c.LaneToId != null && !lanesActingAsClosedIds.Contains((Guid)c.LaneToId) select c).Count();
            int cumValueToday = curRemoval + curTasksDoneCount + curChangeOfScopeCount;
            cumValueToday = cumValueToday < 0 ? 0 : cumValueToday;

            for (; currentDay.Date <= lastDay.Date; currentDay = currentDay.AddDays(1))
            {
                // Gathers the logs for this calendar day. The counts below each apply one rule to
                // this day's logs.
                List<TaskMoveLog> moveLogDayData = moveLogsData.Where(c => c.Date.Date == currentDay.Date).ToList();

                // Additions are a new task placed in an open lane, a task entering the selected
                // rows, and a task moving out of a closed lane into an open one.
                int addedRow = (from c in moveLogDayData where c.LaneFromId == null && c.LaneToId != null && !lanesActingAsClosedIds.Contains((Guid)c.LaneToId) select c).Count();
                int tasksDone = (from c in moveLogDayData
                                 where c.RowFromId != c.RowToId && 
                                 GetStateForMoveLog(c) &&
                                 c.RowFromId != null && !rowIds.Contains((Guid)c.RowFromId) &&
                                 c.RowToId != null && rowIds.Contains((Guid)c.RowToId) &&
                                 c.LaneToId != null && !lanesActingAsClosedIds.Contains((Guid)c.LaneToId) &&
                                 c.LaneFromId != null && !lanesActingAsClosedIds.Contains((Guid)c.LaneFromId)
                                 select c).Count();
                int moveFromAnotherLane = (from c in moveLogDayData where c.LaneFromId != c.LaneToId && c.LaneFromId != null && c.LaneToId != null && lanesActingAsClosedIds.Contains((Guid)c.LaneFromId) && !lanesActingAsClosedIds.Contains((Guid)c.LaneToId) select c).Count();
                // Subtractions are a task taken out of an open lane (LaneToId null), a task moving
                // from an open lane into a closed one, and a task leaving the selected rows from
                // an open lane.
                int removedRow = (from c in moveLogDayData where c.LaneFromId != null && c.LaneToId == null && !lanesActingAsClosedIds.Contains((Guid)c.LaneFromId) select c).Count();
                int movedToAnotherLane = (from c in moveLogDayData where c.LaneToId != c.LaneFromId && c.LaneFromId != null && c.LaneToId != null && lanesActingAsClosedIds.Contains((Guid)c.LaneToId) && !lanesActingAsClosedIds.Contains((Guid)c.LaneFromId) select c).Count();
                int stateChange = (from l in moveLogDayData 
                                   where l.RowFromId != l.RowToId &&
                                   GetStateForMoveLog(l) &&
                                   l.RowFromId != null && rowIds.Contains((Guid)l.RowFromId) &&
                                   l.RowToId != null && !rowIds.Contains((Guid)l.RowToId) &&
                                   l.LaneToId != null && l.LaneFromId != null && !lanesActingAsClosedIds.Contains((Guid)l.LaneFromId)
                                   select l).Count();

                // For example, yesterday 5 with 2 added and 1 moved into a closed lane gives 6.
                long value = addedRow + tasksDone + moveFromAnotherLane - removedRow - movedToAnotherLane - stateChange + yesterday;
                yesterday = (int)value;               

                // The running count is floored at zero.
                yesterday = yesterday < 0 ? 0 : (int)value;

                // Inside the range, the first plotted day adds the whole range scope once and then
                // zeroes it. After that the cumulative line only loses removals. For example, 0 +
                // 8 − 1 moved to closed − 1 removed = 6, floored at zero.
                if (currentDay.Date >= firstDay.Date)
                {
                    yesterdayCumulative += cumValueToday;
                    cumValueToday = 0;
                    yesterdayCumulative = Math.Max(yesterdayCumulative - removedRow - movedToAnotherLane - stateChange, 0);
                    
                    // When weekends are hidden, Saturdays and Sundays get no point and day does
                    // not advance. Their logs have already changed the running count.
                    if (!_currentBoard.ShowWeekendsInBurndowns && ((currentDay.DayOfWeek == DayOfWeek.Saturday) || (currentDay.DayOfWeek == DayOfWeek.Sunday)))//do nothing
                    {

                    }
                    else
                    {
                        // A day with logs gets a real point in both series. A day without logs
                        // gets one shared fake Day that only reserves an x slot.
                        if (moveLogDayData.Count > 0)
                        {
                            chartDays.Add(new Day() { Value = yesterday, IsFakeDay = false, NumberInChart = day, Date = currentDay.Date });
                            cumulativeDays.Add(new Day() { IsFakeDay = false, Value = yesterdayCumulative, NumberInChart = day, Date = currentDay.Date});
                        }
                        else
                        {
                            Day d = new Day() { IsFakeDay = true, NumberInChart = day, Date = currentDay.Date};
                            chartDays.Add(d);
                            cumulativeDays.Add(d);
                        }

                        day++;
                    }
                }
                else
                {
                    // Before the range, the cumulative carry follows the running count. So the
                    // first plotted day starts from the open count then, plus the range scope.
                    yesterdayCumulative = yesterday;
                }
            }
            // If every kept day is fake, there is no point to draw.
            if (chartDays.Where(d => !d.IsFakeDay).Count() == 0)
            {
                ViewModel.HideChart = true;
                return ViewModel;
            }

            StatisticsUtilityMethods.BuildBurndownXAxisValues(ViewModel, chartDays);

            // The y axis is scaled to the larger of the two series' maxima.
            double yAxisMaxValue = cumulativeDays.Max(c => c.Value);
            yAxisMaxValue = chartDays.Max(d => d.Value) > yAxisMaxValue ? chartDays.Max(d => d.Value) : yAxisMaxValue;
            ViewModel.YAxisValues = StatisticsUtilityMethods.GenerateBurnDownYAxisValues(yAxisMaxValue, true);

            // The origin line sits 40 units per y-axis value. The maximum is then replaced by the
            // largest generated axis value so the paths match the drawn axis.
            double yOriginLine = 40 * ViewModel.YAxisValues.Count;
            yAxisMaxValue = ViewModel.YAxisValues.Max();

            // Only real days become path points. Fake days affect the line only through the
            // NumberInChart gaps they leave.
            ViewModel.PathCoordinates = StatisticsUtilityMethods.BuildPathString(yOriginLine, yAxisMaxValue, chartDays.Where(d => !d.IsFakeDay).ToList(),ViewModel.PathValues);
            ViewModel.CumulativeBurndownCoordinates = StatisticsUtilityMethods.BuildPathString(yOriginLine, yAxisMaxValue, cumulativeDays.Where(d => !d.IsFakeDay).ToList(), ViewModel.CumulativePathValues);
            // The end marker sits 15 units right of the last entry in PathValues.
            ViewModel.EndPoint = ViewModel.PathValues.Last().Left + 15;


            // In time-stamp mode a straight line runs from the first real cumulative value down to
            // zero at the last slot. That last slot may be a fake day.
            if (ViewModel.IsBurndownChartWithTimeStamp)
            {
                List<Day> estimateDays = new List<Day>();
                estimateDays.Add(new Day() { NumberInChart = cumulativeDays.Where(d => !d.IsFakeDay).First().NumberInChart, Value = cumulativeDays.Where(d => !d.IsFakeDay).First().Value });
                estimateDays.Add(new Day() { NumberInChart = cumulativeDays.Last().NumberInChart, Value = 0 });
                ViewModel.EstimatePathCoordinates = StatisticsUtilityMethods.BuildPathString(yOriginLine, yAxisMaxValue, estimateDays);
            }

            // Velocity comes from the cumulative series, taking the weekend setting into account.
            ViewModel.Velocity = StatisticsUtilityMethods.GetAverageDayVelocity(cumulativeDays, _currentBoard.ShowWeekendsInBurndowns);
            return ViewModel;
        }

    }
}
