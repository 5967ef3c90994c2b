/*
 * Computes lead times for the lead-time histogram. It finds tasks that moved from a non-closed
 * lane into a closed lane within the filter dates. For each such task it measures the minutes from
 * first entering an input lane to its last move into a closed lane, minus blocked time. The list
 * returned by GetValues is what HistogramControllerBase.BuildViewModel rescales and groups into
 * columns.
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
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Velrevio.Reports.LeadCycleReports
{
    public class LeadTimeHistogramController : HistogramControllerBase
    {
        public LeadTimeHistogramController(IUnityContainer unity, IEventAggregator eventAggregator, IRegionService regionService, StatisticsController statisticsController) :
         base(unity, eventAggregator, regionService, statisticsController)
        {
            // Copied into the histogram view model as IsLeadMode on each build.
            _isLeadTime = true;
        }

        #region overrides

        protected override List<TaskDetailsViewModel> GetValues(ReportFilterViewModel filterVM, IEnumerable<Guid> lanesInInputIds, IEnumerable<Guid> lanesInWipIds, IEnumerable<Guid> lanesInClosedIds)
        {
            List<TaskDetailsViewModel> tasks = new List<TaskDetailsViewModel>();

            List<TaskMoveLog> moveLogs = new List<TaskMoveLog>();
            // Leaves categoryIds as an empty list rather than null for the rest of the controller.
            if (categoryIds == null)
            {
                categoryIds = new List<Guid>();
            }
            // Unlike the control chart query, both the source and the target row must be in
            // rowIds, so moves into or out of the selected rows are not counted. Dates are
            // compared by calendar day and are inclusive at both ends, and each move must also
            // pass GetStateForMoveLog.
            moveLogs = _context.MemoryContext.GetRepository<TaskMoveLog>().Find(l =>
                             l.BoardId.Equals(_currentBoardId) &&
                             l.RowFromId.HasValue &&
                             (l.Date).Date <= filterVM.FilterEndDate.Date &&
                             (l.Date).Date >= _reportFilterViewModel.FilterStartDate.Date &&
                             GetStateForMoveLog(l) &&
                             l.RowToId.HasValue && rowIds.Contains(l.RowFromId.Value) && rowIds.Contains(l.RowToId.Value) &&
                             l.LaneFromId.HasValue && !lanesInClosedIds.Contains(l.LaneFromId.Value) &&
                             l.LaneToId.HasValue && lanesInClosedIds.Contains(l.LaneToId.Value)).ToList();
            if (moveLogs.Count == 0)
                return tasks;

            // Distinct ids, so a task closed several times in the range yields only one entry.
            IEnumerable<Guid> tasksIds = moveLogs.Select(l => l.TaskId).Distinct();

            foreach (Guid taskId in tasksIds)
            {
                // Loads the task's whole move history on this board, so the start and finish are
                // not limited to the filter dates.
                List<TaskMoveLog> tasksTransactions = _context.MemoryContext.GetRepository<TaskMoveLog>().Find(l =>
                                                                  l.BoardId.Equals(_currentBoardId) &&
                                                                  l.TaskId.Equals(taskId)).ToList();
                // Start candidates are moves into an input lane from outside the input lanes or
                // from no lane. If there are none, the task's moves with no source lane serve as
                // the fallback.
                List<TaskMoveLog> firstTransactions = tasksTransactions.Where(l => l.LaneToId.HasValue && lanesInInputIds.Contains(l.LaneToId.Value) && (!l.LaneFromId.HasValue || !lanesInInputIds.Contains(l.LaneFromId.Value) || !l.LaneFromId.HasValue)).OrderBy(l => l.Date).ToList();

                if (firstTransactions.Count == 0)
                    firstTransactions = tasksTransactions.Where(l => !l.LaneFromId.HasValue).OrderBy(l => l.Date).ToList();

                // The latest move into a closed lane is the finish, so a reopened task is measured
                // to its final close.
                List<TaskMoveLog> lastTransactions = tasksTransactions.Where(l => (l.LaneFromId.HasValue && !lanesInClosedIds.Contains(l.LaneFromId.Value) && l.LaneToId.HasValue && lanesInClosedIds.Contains(l.LaneToId.Value))).OrderBy(l => l.Date).ToList();
                int duration = 0;
                // Tasks lacking either a start or a finish are skipped.
                if (firstTransactions.Count == 0 || lastTransactions.Count == 0)
                    continue;

                DateTime firstTransactionDate = firstTransactions.First().Date;
                DateTime lastTransactionDate = lastTransactions.Last().Date;
                TimeSpan blockedTime = LeadCycleQueries.GetBlockedTimeForTask(taskId, _context.MemoryContext, firstTransactionDate, lastTransactionDate);
                // Truncated to whole minutes after blocked time is removed. For example, 2 days 3
                // hours with 3 hours blocked gives 2880 minutes, which BuildViewModel shows as 2
                // days when the average exceeds a day.
                duration = (int)(lastTransactionDate - firstTransactionDate - blockedTime).TotalMinutes;

                // A task missing from the repository still gets a row, named with the localized
                // deleted_task text.
                Velrevio.Model.Task task = _context.MemoryContext.GetRepository<Velrevio.Model.Task>().Find(t => t.Id.Equals(taskId)).SingleOrDefault();
                // Negative durations are reported as 0, so they land in the histogram's zero
                // column.
                tasks.Add(new TaskDetailsViewModel()
                {
                    TaskName = task != null ? task.Name : ResourceManager.Current.GetString("deleted_task"),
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
        #endregion
    }
}
