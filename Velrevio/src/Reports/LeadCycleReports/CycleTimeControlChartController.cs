/*
 * Supplies cycle-time values to the control chart built by ControlChartControllerBase. GetValues
 * first picks tasks that moved from a WIP lane into a closed lane within the filter dates and
 * selected rows. It then reads each task's full move history on the board. A task's value runs
 * from its first entry into WIP to its last exit from WIP, minus blocked time summed over paired
 * entries and exits, and becomes one TaskDetailsViewModel.
 */
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using Velrevio.Common;
using Velrevio.Common.Localization;
using Velrevio.Common.Utils;
using Velrevio.Model;
using Velrevio.Model.Utils;
using Velrevio.Reports.Queries;
using Velrevio.Reports.LeadCycleReports.ViewModels;

namespace Velrevio.Reports.LeadCycleReports
{
    public class CycleTimeControlChartController : ControlChartControllerBase
    {
        #region Constructor

        public CycleTimeControlChartController(IUnityContainer unity, IEventAggregator eventAggregator, IRegionService regionService, StatisticsController statisticsController) 
            : base(unity, eventAggregator, regionService, statisticsController)
        {
            // Runs after the base constructor and replaces its default lead-time region.
            CHART_REGION = RegionNames.CYCLETIME_REGION;
            _isLeadMode = false;
        }

        #endregion


        #region Protected methods

        /// <summary>
        /// Returns an empty list when no qualifying close move exists. Tasks without both a WIP
        /// entry and a WIP exit are left out.
        /// </summary>
        protected override List<TaskDetailsViewModel> GetValues(ReportFilterViewModel filterVM, IEnumerable<Guid> lanesInInputIds, IEnumerable<Guid> lanesInWipIds, IEnumerable<Guid> lanesInClosedIds)
        {
            var values = new List<TaskDetailsViewModel>();
            var moveLogs = new List<TaskMoveLog>();

            // categoryIds is non-null from here on.
            if (categoryIds == null) { categoryIds = new List<Guid>(); }

            // The end date comes from filterVM and the start from _reportFilterViewModel.
            // BuildViewModel assigns the latter first, so on that path both are the same filter.
            // Dates compare by day and include both ends.
            moveLogs = _context.MemoryContext.GetRepository<TaskMoveLog>().Find(
                     (l => l.BoardId.Equals(_currentBoardId)
                           && l.RowFromId != null
                           && l.Date.Date <= filterVM.FilterEndDate.Date
                           && l.Date.Date >= _reportFilterViewModel.FilterStartDate.Date
                           && l.RowToId != null
                           && rowIds.Contains((Guid)l.RowFromId)
                           && rowIds.Contains((Guid)l.RowToId)
                           && this.GetStateForMoveLog(l)
                           && l.LaneFromId != null
                           && lanesInWipIds.Contains((Guid) l.LaneFromId)
                           && l.LaneToId != null
                           && lanesInClosedIds.Contains((Guid) l.LaneToId))).ToList();

            if (moveLogs.Count == 0)
                return values;

            // Each task is processed once, even if it closed several times in the range.
            var taskIds = moveLogs.Select(l => l.TaskId).Distinct();

            foreach (var taskId in taskIds)
            {
                // The history is not limited by date, so a WIP entry before the start date still
                // sets the start.
                var taskMoveLogs = _context.MemoryContext.GetRepository<TaskMoveLog>().Find(
                    (l => l.BoardId.Equals(_currentBoardId) && l.TaskId.Equals(taskId))).ToList();

                //Get movelogs for the task where its moved from one of the input lanes to one of the wip lanes
                var taskToStarterLanes = taskMoveLogs
                    .Where(l => l.LaneToId != null && lanesInWipIds.Contains((Guid) l.LaneToId) && (l.LaneFromId == null || !lanesInWipIds.Contains((Guid) l.LaneFromId))).OrderBy(l => l.Date)
                    .ToList();

                //Get movelogs for the task where its moved from one of the wip lanes to one of the closed/input rows
                var taskToCloseLanes = taskMoveLogs
                    .Where(l => l.LaneFromId != null && lanesInWipIds.Contains((Guid) l.LaneFromId) && (l.LaneToId == null || !lanesInWipIds.Contains((Guid) l.LaneToId))).OrderBy(l => l.Date)
                    .ToList();
                
                int duration = 0;
                TimeSpan blockedTime = new TimeSpan(0, 0, 0);

                // A task with only entries or only exits has no measurable span and yields no
                // value.
                if (taskToCloseLanes.Count == 0 || taskToStarterLanes.Count == 0)
                    continue;

                var taskMovedToStarter = taskToStarterLanes.First().Date;
                var taskMovedToClose = taskToCloseLanes.Last().Date;

                // Pairs the k-th entry with the k-th exit in date order and adds each pair's
                // blocked time. Entries or exits beyond the shorter list add none. Duration is
                // rewritten each pass from the same outer span minus the running total, so after
                // the loop it is last exit − first entry − all blocked time, truncated to whole
                // minutes. E.g. 09:00 to 11:30 with 20 blocked minutes gives 130.
                while (taskToCloseLanes.Count != 0 && taskToStarterLanes.Count != 0)
                {
                    var taskMovedToStarterEvent = taskToStarterLanes.First();
                    var taskMovedToCloseEvent = taskToCloseLanes.First();

                    //BlockedTime is calculated only when task is in WIP columns - therefore if task is moved to starter lane there is no blocked time for this task
                    blockedTime = blockedTime.Add(LeadCycleQueries.GetBlockedTimeForTask(taskId, _context.MemoryContext, taskMovedToStarterEvent.Date, taskMovedToCloseEvent.Date));

                    //If blockedTime is more than total lead time set duration to 0
                    duration = ((int)(taskMovedToClose - taskMovedToStarter - blockedTime).TotalMinutes);

                    taskToStarterLanes.Remove(taskMovedToStarterEvent);
                    taskToCloseLanes.Remove(taskMovedToCloseEvent);
                }

                // SingleOrDefault gives null for a task that no longer exists, which the name
                // fallback below covers.
                var task = _context.MemoryContext.GetRepository<Task>().Find(t => t.Id.Equals(taskId)).SingleOrDefault();

                values.Add(new TaskDetailsViewModel()
                {
                    TaskName = task != null ? task.Name : ResourceManager.Current.GetString("deleted_task"),
                    Duration = (duration > 0) ? duration : 0,
                    MovedToFinal = taskMovedToClose,
                    MovedToStarter = taskMovedToStarter,
                    TaskId = taskId,
                    DurationTimeSpan = new TimeSpan(0, duration, 0),
                    BlockedTimeSpan = blockedTime,
                });
            }

            return values;
        }

        #endregion
    }
}
