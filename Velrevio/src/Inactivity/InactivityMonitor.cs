/*
 * A thread-pool timer calls Check once a second; Check compares the service's last activity with
 * the timeout and, once it has passed, stops the timer under the lock and posts InactivityEvent to
 * the UI scheduler. The timeout is read from UserSettings at construction and again whenever
 * InactivityTimeOutChangedEvent fires. StartMonitor, StopMonitor and Check share one lock, so
 * starting again after a timeout makes a fresh timer.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Practices.Prism.Events;
using Velrevio.Common.Events;
using Velrevio.Common.Utils;
using Velrevio.Events;

namespace Velrevio.Inactivity
{
    /// <summary>
    /// While started, checks every second when the user last gave input; after
    /// UserSettings.InactivityTimeout seconds without input it stops and publishes InactivityEvent
    /// with the time of that input, on the UI thread.
    /// </summary>
    public class InactivityMonitor
    {
        private readonly IEventAggregator eventAggregator;
        private readonly IInactivityService inactivityService;
        private readonly object sync = new object();
        private Timer timer;
        private TimeSpan timeout;

        public InactivityMonitor(IEventAggregator eventAggregator, IInactivityService inactivityService)
        {
            this.eventAggregator = eventAggregator;
            this.inactivityService = inactivityService;
            timeout = TimeSpan.FromSeconds(UserSettings.InactivityTimeout);
            eventAggregator.GetEvent<InactivityTimeOutChangedEvent>().Subscribe(o => timeout = TimeSpan.FromSeconds(UserSettings.InactivityTimeout), true);
        }

        public void StartMonitor()
        {
            lock (sync)
            {
                // A second StartMonitor while running does nothing, so no two timers run.
                if (timer == null)
                    timer = new Timer(o => Check(), null, 1000, 1000);
            }
        }

        public void StopMonitor()
        {
            lock (sync)
            {
                if (timer != null)
                    timer.Dispose();
                timer = null;
            }
        }

        private void Check()
        {
            DateTime lastActivity = inactivityService.GetLastActivity();
            if (DateTime.Now - lastActivity < timeout)
                return;
            lock (sync)
            {
                // Timer callbacks can overlap; a tick that finds the timer already gone returns
                // here, so one timeout publishes once.
                if (timer == null)
                    return;
                // StopMonitor takes the same lock again, which works because Monitor locks are
                // reentrant on one thread.
                StopMonitor();
            }
            Task.Factory.StartNew(() => eventAggregator.GetEvent<InactivityEvent>().Publish(lastActivity),
                CancellationToken.None, TaskCreationOptions.None, Common.SynchronizationContext.UIScheduler);
        }
    }
}
