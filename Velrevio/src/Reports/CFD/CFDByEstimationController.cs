using Velrevio.Model;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velrevio.Reports.CFD
{
    /// <summary>
    /// Counts work by estimate rather than story points.
    /// </summary>
    public class CFDByEstimationController : CFDControllerBase
    {
        public CFDByEstimationController(IUnityContainer unity, IEventAggregator eventAggregator, Common.IRegionService regionService, StatisticsController statisticsController)
          : base(unity, eventAggregator, regionService, statisticsController)
        {
            IsEstimationMode = true;
        }

        /// <summary>
        /// Sums every estimate change on the task dated up to the move, plus the change recorded
        /// with the move itself; no changes gives 0.
        /// </summary>
        protected override double GetEffortUntilMoved(Guid taskId, TaskMoveLog moveLog)
        {
            //Get all changes until and including the record which has a value for estimation.
            List<RemainingWorkChange> estimationChanges = _context.MemoryContext.GetRepository<RemainingWorkChange>().Find(c => c.TaskId.Equals(taskId) && c.Date <= moveLog.Date && c.EstimationChange.HasValue).ToList();

            //check if one doesnt exist with same action id.
            if (estimationChanges.Where(c => c.ActionId.Equals(moveLog.ActionId)).Count() == 0)
            {
                //Find one matching this task and action and get an estimation change.
                var singleOrDefault = _context.MemoryContext.GetRepository<RemainingWorkChange>().Find(c => c.TaskId.Equals(taskId) && c.ActionId.Equals(moveLog.ActionId) && c.EstimationChange.HasValue).SingleOrDefault();
                // Added only when the date filter missed it, so the move's own change is never
                // counted twice; more than one match makes SingleOrDefault throw.
                if (singleOrDefault != null)
                    estimationChanges.Add(singleOrDefault);
            }

            // Value is safe because both queries keep only changes with an estimate.
            return estimationChanges.Sum(c => c.EstimationChange.Value);
        }
    }
}
