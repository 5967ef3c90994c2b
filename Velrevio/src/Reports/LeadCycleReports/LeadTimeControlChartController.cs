/*
 * Computes lead times for the lead-mode control chart. It finds tasks that moved from a non-closed
 * lane into a closed lane within the filter dates. For each such task it measures the minutes from
 * entering an input lane to its last move into a closed lane, minus blocked time. GetValues
 * overrides the base hook and returns one TaskDetailsViewModel per task for which both a start and
 * a finish are found.
 */
using Velrevio.Common;
using Velrevio.Common.Events;
using Velrevio.Common.Localization;
using Velrevio.Common.Utils;
using Velrevio.Model;
using Velrevio.Model.Utils;
using Velrevio.Nui;
using Velrevio.Reports.LeadCycleReports.ViewModels;
using Velrevio.Reports.LeadCycleReports.Views;
using Velrevio.Reports.Queries;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Velrevio.Reports.LeadCycleReports
{
    public class LeadTimeControlChartController : ControlChartControllerBase
    {
        public LeadTimeControlChartController(IUnityContainer unity, IEventAggregator eventAggregator, IRegionService regionService, StatisticsController statisticsController) :
         base(unity, eventAggregator, regionService, statisticsController)
        {
            // Sets the inherited lead-mode flag before any values are built.
            _isLeadMode = true;
        }

        protected override List<TaskDetailsViewModel> GetValues(ReportFilterViewModel filterVM, IEnumerable<Guid> lanesInInputIds, IEnumerable<Guid> lanesInWipIds, IEnumerable<Guid> lanesInClosedIds)
        {
            List<TaskDetailsViewModel> tasks = new List<TaskDetailsViewModel>();

            List<TaskMoveLog> moveLogs = new List<TaskMoveLog>();
            // Leaves categoryIds as an empty list rather than null for the rest of the controller.
            if (categoryIds == null)
            {
                categoryIds = new List<Guid>();
            }
            // Selects this board's moves from a non-closed lane into a closed lane that fall
            // within the filter range, inclusive by calendar day, and that pass
            // GetStateForMoveLog. Both row ids must be present, and either the source or the
            // target row must be in rowIds.
            moveLogs = _context.MemoryContext.GetRepository<TaskMoveLog>().Find(l =>
                             l.BoardId.Equals(_currentBoardId) &&
                             (l.Date).Date <= filterVM.FilterEndDate.Date &&
                             (l.Date).Date >= _reportFilterViewModel.FilterStartDate.Date &&
                             GetStateForMoveLog(l) &&
                             l.RowToId.HasValue && l.RowFromId.HasValue && (rowIds.Contains(l.RowFromId.Value) || rowIds.Contains(l.RowToId.Value)) &&
                             l.LaneFromId.HasValue && !lanesInClosedIds.Contains(l.LaneFromId.Value) &&
                             l.LaneToId.HasValue && lanesInClosedIds.Contains(l.LaneToId.Value)).ToList();

            if (moveLogs.Count == 0)
                return tasks;

            // Each task is measured once, even if it was closed several times in the range.
            List<Guid> tasksIds = moveLogs.Select(l => l.TaskId).Distinct().ToList();

            foreach (var taskId in tasksIds)
            {
                // Loads the task's full move history on this board, so the start and finish may
                // lie outside the filter dates.
                List<TaskMoveLog> tasksTransactions = _context.MemoryContext.GetRepository<TaskMoveLog>().Find(l =>
                                                                  l.BoardId.Equals(_currentBoardId) &&
                                                                  l.TaskId.Equals(taskId)).ToList();
                // Start candidates are moves into an input lane from outside the input lanes or
                // from no lane. If there are none, the task's moves with no source lane are used
                // instead.
                List<TaskMoveLog> firstTransactions = tasksTransactions.Where(l => l.LaneToId.HasValue && lanesInInputIds.Contains(l.LaneToId.Value) && (!l.LaneFromId.HasValue || !lanesInInputIds.Contains(l.LaneFromId.Value) || !l.LaneFromId.HasValue)).OrderBy(l => l.Date).ToList();

                if (firstTransactions.Count == 0)
                    firstTransactions = tasksTransactions.Where(l => !l.LaneFromId.HasValue).OrderBy(l => l.Date).ToList();

                // The latest move into a closed lane is taken as the finish, so a task that was
                // reopened and closed again is measured to its final close.
                List<TaskMoveLog> lastTransactions = tasksTransactions.Where(l => (l.LaneFromId.HasValue && !lanesInClosedIds.Contains(l.LaneFromId.Value) && l.LaneToId.HasValue && lanesInClosedIds.Contains(l.LaneToId.Value))).OrderBy(l => l.Date).ToList();
                int duration = 0;
                // Tasks lacking either a start or a finish are left out of the result.
                if (firstTransactions.Count == 0 || lastTransactions.Count == 0)
                    continue;

                DateTime firstTransactionDate = firstTransactions.First().Date;
                DateTime lastTransactionDate = lastTransactions.Last().Date;

                TimeSpan blockedTime = LeadCycleQueries.GetBlockedTimeForTask(taskId, _context.MemoryContext, firstTransactionDate, lastTransactionDate);
                // Blocked time is subtracted and the result is truncated to whole minutes: a start
                // of 09:00, a finish of 11:30 and 30 minutes blocked give 120.
                duration = (int)(lastTransactionDate - firstTransactionDate - blockedTime).TotalMinutes;

                // A negative minute count is reported as 0 in Duration.
                tasks.Add(new TaskDetailsViewModel()
                {
                    TaskName = BoardStructureQueries.GetTaskName(_context.MemoryContext, taskId),
                    Duration = duration > 0 ? duration : 0,
                    MovedToFinal = lastTransactionDate,
                    MovedToStarter = firstTransactionDate,
                    TaskId = taskId,
                    DurationTimeSpan = new TimeSpan(0, duration, 0),
                    BlockedTimeSpan = blockedTime
                });

            }
            return tasks;
        }
    }
}
