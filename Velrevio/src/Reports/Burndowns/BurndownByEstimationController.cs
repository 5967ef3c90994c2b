/*
 * Burndown controller that runs the shared base logic in estimation mode and supplies the
 * estimated effort a task carried at the moment it was moved.
 */
using Velrevio.Common;
using Velrevio.Communications;
using Velrevio.Model;
using Velrevio.Reports.BurnDownChart.Models;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;
using System;
using System.Linq;

namespace Velrevio.Reports.Burndowns
{
    class BurndownByEstimationController : BurndownControllerBase
    {
        public BurndownByEstimationController(IUnityContainer unity, IEventAggregator eventAggregator, IRegionService regionService, StatisticsController statisticsController)
            : base(unity, eventAggregator, regionService, statisticsController)
        {
            IsEstimationMode = true;
        }

        protected override double GetEffortUntilMoved(Guid taskId, TaskMoveLog moveLog)
        {
            // Gathers every estimation change for the task dated on or before the move.
            var remainingWorkChanges = _context.MemoryContext.GetRepository<RemainingWorkChange>().Find(c => c.TaskId.Equals(taskId) && c.Date <= moveLog.Date && c.EstimationChange.HasValue).ToList();
            // If the change recorded under the move's own action is not in that set, for instance
            // because its date is later than the move, it is fetched by action id and added so the
            // move's own estimate still counts.
            if (remainingWorkChanges.Where(c => c.ActionId.Equals(moveLog.ActionId)).Count() == 0)
            {
                var workChange = _context.MemoryContext.GetRepository<RemainingWorkChange>().Find(c => c.TaskId.Equals(taskId) && c.ActionId.Equals(moveLog.ActionId) && c.EstimationChange.HasValue).SingleOrDefault();
                if (workChange != null)
                    remainingWorkChanges.Add(workChange);
            }
            // The result is the plain sum of the changes; for example, +8 then -3 gives 5, and
            // with no changes the sum is 0.
            return remainingWorkChanges.Sum(c => c.EstimationChange.Value);
        }
    }
}
