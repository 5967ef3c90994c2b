using Velrevio.Model.Data;
using System;
using System.Linq;

namespace Velrevio.Reports.Queries
{
    /// <summary>
    /// Provides queries for tracked time
    /// </summary>
    public class TrackedTimeQueries
    {
        /// <summary>
        /// Calculates the amount of time a task has been recored as working on
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public static TimeSpan GetTrackedTimeForTask(Guid taskId, IObjectContext context)
        {
            // MinValue and MaxValue make the date filter take in every activity.
            return GetTrackedTimeForTask(taskId, context, DateTime.MinValue, DateTime.MaxValue);
        }

        /// <summary>
        /// Calculates the amount of time a task has been recored as working on
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public static TimeSpan GetTrackedTimeForTask(Guid taskId, IObjectContext context, DateTime startDate, DateTime endDate)
        {
            var thisTask = BoardStructureQueries.GetTask(context, taskId);
            // An activity is counted by the calendar day of its StartTime, inclusive at both ends,
            // so one starting inside the range counts in full even if it runs past endDate.
            var logs = context.GetRepository<Velrevio.Model.LoggedActivity>().Find(a => a.TaskId.Equals(taskId)).Where(a =>
                a.StartTime.Date >= startDate.Date && a.StartTime.Date <= endDate.Date).Sum(a => a.Duration);
            // The summed Duration values are read as seconds. Example: durations of 1800 and 600
            // give 40 minutes.
            return TimeSpan.FromSeconds(logs);
        }
    }
}
