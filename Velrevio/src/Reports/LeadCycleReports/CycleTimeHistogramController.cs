/*
 * Computes one cycle-time value per task for the histogram built by HistogramControllerBase, using
 * the same selection and duration rules as the cycle-time control chart. GetValues picks tasks
 * that moved from a WIP lane to a closed lane inside the filter dates and selected rows. It then
 * scans each task's whole move history on the board. A task's value runs from its first entry into
 * WIP to its last exit from WIP, less the blocked time summed over its paired entries and exits.
 */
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
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;

namespace Velrevio.Reports.LeadCycleReports
{
    class CycleTimeHistogramController : HistogramControllerBase
    {
        #region Constructor

        public CycleTimeHistogramController(IUnityContainer unity, IEventAggregator eventAggregator, IRegionService regionService, StatisticsController statisticsController)
            : base(unity, eventAggregator, regionService, statisticsController)
        {

            // Set after the base constructor so this histogram uses its own region.
            CHART_REGION = RegionNames.CYCLETIMEHISTOGRAM_REGION;
            _isLeadTime = false;
        }

        #endregion


        #region Protected methods

        /// <summary>
        /// Returns an empty list when no qualifying close move exists. Tasks lacking either a WIP
        /// entry or a WIP exit are skipped.
        /// </summary>
        protected override List<TaskDetailsViewModel> GetValues(ReportFilterViewModel filterVM, IEnumerable<Guid> lanesInInputIds, IEnumerable<Guid> lanesInWipIds, IEnumerable<Guid> lanesInClosedIds)
        {
            var values = new List<TaskDetailsViewModel>();
            var moveLogs = new List<TaskMoveLog>();

            // categoryIds is non-null from here on.
            if (categoryIds == null) { categoryIds = new List<Guid>(); }

            // A move qualifies if it is on the same board, both rows are in rowIds,
            // GetStateForMoveLog is true, it goes from a WIP lane into a closed lane, and it falls
            // between the start and end days inclusive. The start is read from
            // _reportFilterViewModel rather than filterVM, so that field must already hold the
            // current filter.
            moveLogs = _context.MemoryContext.GetRepository<TaskMoveLog>().Find(
                     (l => l.BoardId.Equals(_currentBoardId)
                           && l.RowFromId != null
                           && l.Date.Date <= filterVM.FilterEndDate.Date && l.Date.Date >= _reportFilterViewModel.FilterStartDate.Date
                           && this.GetStateForMoveLog(l)
                           && l.RowToId != null && rowIds.Contains((Guid)l.RowFromId) && rowIds.Contains((Guid)l.RowToId)
                           && l.LaneFromId != null && lanesInWipIds.Contains((Guid)l.LaneFromId) && l.LaneToId != null && lanesInClosedIds.Contains((Guid)l.LaneToId))).ToList();

            if (moveLogs.Count == 0)
                return values;

            // Distinct, so a task closed more than once in range still yields one value.
            var taskIds = moveLogs.Select(l => l.TaskId).Distinct();

            foreach (var taskId in taskIds)
            {
                // The full history without the date filter, so a WIP entry before the range still
                // sets the start.
                var taskMoveLogs = _context.MemoryContext.GetRepository<TaskMoveLog>().Find(
                    (l => l.BoardId.Equals(_currentBoardId) && l.TaskId.Equals(taskId))).ToList();

                //Get movelogs for the task where its moved from one of the input lanes to one of the wip lanes
                var taskToStarterLanes = taskMoveLogs.Where(
                    l => l.LaneToId != null && lanesInWipIds.Contains((Guid)l.LaneToId) && (l.LaneFromId == null || !lanesInWipIds.Contains((Guid)l.LaneFromId))).OrderBy(l => l.Date)
                    .ToList();

                //Get movelogs for the task where its moved from one of the wip lanes to one of the closed/input rows
                var taskToCloseLanes = taskMoveLogs.Where(
                    l => l.LaneFromId != null && lanesInWipIds.Contains((Guid)l.LaneFromId) && (l.LaneToId == null || !lanesInWipIds.Contains((Guid)l.LaneToId))).OrderBy(l => l.Date)
                    .ToList();

                int duration = 0;
                TimeSpan blockedTime = new TimeSpan(0, 0, 0);

                // Without both an entry and an exit there is no span to measure.
                if (taskToCloseLanes.Count == 0 || taskToStarterLanes.Count == 0)
                    continue;

                var taskMovedToStarter = taskToStarterLanes.First().Date;
                var taskMovedToClose = taskToCloseLanes.Last().Date;

                // Each pass pairs the earliest remaining entry with the earliest remaining exit
                // and adds their blocked time; the loop stops at the shorter list. Duration keeps
                // the outer span minus the running blocked total. E.g. a first entry at 08:00, a
                // last exit at 10:00 and two pairs blocked 15 and 25 minutes give 80.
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

                // A missing task gives null and is labelled with the deleted-task string; more
                // than one match makes SingleOrDefault throw.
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
