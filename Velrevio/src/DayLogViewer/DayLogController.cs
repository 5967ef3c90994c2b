/*
 * Rebuilds the day log on the UI thread whenever a workspace opens or closes, or an activity is
 * added or updated. Each refresh empties the activity list and refills it from the workspace's
 * in-memory LoggedActivity repository, keeping only entries that belong to the current user and
 * fall on today, ordered by start time.
 */
using System;
using System.Linq;
using Microsoft.Practices.Prism.Events;
using Velrevio.Common.Events;
using Velrevio.Common.Events.TimeTracker;
using Velrevio.Events;
using Velrevio.Model;
using Velrevio.Model.Events;

namespace Velrevio.DayLogViewer
{
    /// <summary>
    /// Keeps the day log of the open workspace: today's activities of the current user, reloaded
    /// when a workspace opens and after each activity is logged, edited or removed.
    /// </summary>
    public class DayLogController
    {
        /// <summary>
        /// Set by WorkspaceOpenedEvent and cleared by WorkspaceClosedEvent. While it is null,
        /// Refresh leaves the list empty and the total at zero.
        /// </summary>
        private IVelrevioWorkspaceContext context;

        public DayLogController(IEventAggregator eventAggregator)
        {
            DayLogVM = new DayLogViewModel();
            // The final true keeps a strong reference to each handler, so these lambdas stay
            // subscribed for the controller's lifetime.
            eventAggregator.GetEvent<WorkspaceOpenedEvent>().Subscribe(c => { context = c; Refresh(); }, ThreadOption.UIThread, true);
            eventAggregator.GetEvent<WorkspaceClosedEvent>().Subscribe(o => { context = null; Refresh(); }, ThreadOption.UIThread, true);
            eventAggregator.GetEvent<AddingLoggedActivityEvent>().Subscribe(a => Refresh(), ThreadOption.UIThread, true);
            eventAggregator.GetEvent<ActivitiesUpdatedEvent>().Subscribe(t => Refresh(), ThreadOption.UIThread, true);
        }

        public DayLogViewModel DayLogVM { get; private set; }

        private void Refresh()
        {
            // The date is reset on every refresh, so the first refresh after midnight moves the
            // log to the new day.
            DayLogVM.Date = DateTime.Today;
            DayLogVM.Activities.Clear();
            if (context != null && context.ClientContext.CurrentUser != null)
            {
                Guid userId = context.ClientContext.CurrentUser.Id;
                foreach (var activity in context.MemoryContext.GetRepository<LoggedActivity>()
                    .Find(a => a.UserId == userId && a.StartTime.Date == DayLogVM.Date).OrderBy(a => a.StartTime))
                    DayLogVM.Activities.Add(activity);
            }
            // Durations are summed as seconds. For example, 1800 and 2700 give 4500, which is 1 h
            // 15 min. An empty list gives TimeSpan.Zero.
            DayLogVM.TotalTime = TimeSpan.FromSeconds(DayLogVM.Activities.Sum(a => a.Duration));
        }
    }
}
