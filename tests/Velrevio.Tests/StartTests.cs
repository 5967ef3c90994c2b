/*
 * Drives the start-up pieces without a window. The licence trial is checked by ageing the local
 * database file through WithDatabaseAge, which sets the file's times before the check and puts
 * them back afterwards. The login retry goes through a Unity container wired with shared
 * instances, and the inactivity monitor runs against an in-test activity source. The day log is
 * filled by publishing a workspace-opened event. Each test builds its own aggregator or container,
 * so no subscription carries over from one test to the next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Licensing;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;
using Velrevio.Common;
using Velrevio.Common.Login;
using Velrevio.Common.Events;
using Velrevio.Common.FileSystem;
using Velrevio.DayLogViewer;
using Velrevio.Events;
using Velrevio.Inactivity;
using Velrevio.Model;
using Velrevio.Ribbon.Services;
using Xunit;

namespace Velrevio.Tests
{
    /// <summary>The start chain below WPF: the licence check and the inactivity monitor.</summary>
    public class StartTests
    {
        /// <summary>Runs the check with the local database made the given number of days ago.</summary>
        static void WithDatabaseAge(int days, Action check)
        {
            // The times are saved only if the file exists, so the finally block either restores
            // them or removes the file this helper wrote; the directory created below stays either
            // way.
            string file = VelrevioFileSystem.DatabaseFile;
            bool existed = File.Exists(file);
            DateTime created = existed ? File.GetCreationTime(file) : default(DateTime), written = existed ? File.GetLastWriteTime(file) : default(DateTime);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            if (!existed) File.WriteAllText(file, "");
            // Mono reports the last write time as the creation time.
            File.SetCreationTime(file, DateTime.Now.AddDays(-days));
            File.SetLastWriteTime(file, DateTime.Now.AddDays(-days));
            // The check runs while the times are moved back, and the finally block undoes them
            // even when an assertion inside throws.
            try { check(); }
            finally
            {
                if (!existed) File.Delete(file);
                else { File.SetCreationTime(file, created); File.SetLastWriteTime(file, written); }
            }
        }

        [Fact]
        public void LicenceRefusedAfterTrialOf15Days()
        {
            WithDatabaseAge(20, () =>
            {
                var service = new LicenseService();
                // With a 15-day trial a 20-day-old database is 5 days past the end, yet the
                // expected count is 0, not a negative number.
                Assert.Equal(0, service.DaysLeft);
                Assert.False(service.HasValidLicense);
                Assert.True(service.IsTrial());
                // The key is refused after the trial, and the check after it shows that the failed
                // activation leaves the licence invalid.
                Assert.Throws<InvalidLicenseKeyException>(() => service.ActivateLicense("12345-67890"));
                Assert.False(service.HasValidLicense);
            });
        }

        [Fact]
        public void TrialValidOnItsLastDay()
        {
            WithDatabaseAge(14, () =>
            {
                var service = new LicenseService();
                // 15 days minus the 14 set here leaves 1 day, and that last day still counts as a
                // valid licence.
                Assert.Equal(1, service.DaysLeft);
                Assert.True(service.HasValidLicense);
            });
        }

        [Fact]
        public void FailedLoginReachesTheLoginDialogsSubscriber()
        {
            // The bootstrapper's registrations of the aggregator and the authentication provider.
            var container = new UnityContainer();
            // The container-controlled lifetime makes each registration a single shared instance,
            // so the aggregator resolved for the subscription below is the one this container
            // hands out every time.
            container.RegisterType<IEventAggregator, EventAggregator>(new ContainerControlledLifetimeManager());
            container.RegisterType<IAuthenticationProvider, AuthenticationProvider>(new ContainerControlledLifetimeManager());
            // The server rejects all but the credentials that the login dialog hands back.
            Func<object[], object> connect = a => ((System.Net.NetworkCredential)a[2]).UserName == "ann" ? ServerResponse.Success : ServerResponse.LoginFailed;
            container.RegisterInstance(Fake<IVelrevioClientContext>.Of(new Dictionary<string, object> { { "Connect", connect } }));
            LoginEventArgs asked = null;
            // The handler records the event arguments and writes a credential into them, so
            // Connect can succeed only if the provider raises this event and then tries again with
            // what the handler set.
            container.Resolve<IEventAggregator>().GetEvent<LoginFailedEvent>().Subscribe(a => { asked = a; a.NetworkCredential = new System.Net.NetworkCredential("ann", "pw"); });

            Assert.NotNull(container.Resolve<IAuthenticationProvider>().Connect("http://server.test/", true));
            // The null-conditional turns an event that was never raised into a failed equality
            // rather than a null reference error.
            Assert.Equal("http://server.test/", asked?.ServerUrl);
        }

        class Activity : IInactivityService
        {
            public DateTime Last = DateTime.Now;
            public DateTime GetLastActivity() => Last;
            public void SetLastActivity(DateTime time) => Last = time;
        }

        [Fact]
        public void InactivityEventAfterTimeoutOnly()
        {
            // An existing UI scheduler is kept; if none is set, the default scheduler lets work
            // queued to it run on the thread pool.
            if (Common.SynchronizationContext.UIScheduler == null)
                Common.SynchronizationContext.UIScheduler = TaskScheduler.Default;
            var events = new EventAggregator();
            var activity = new Activity();
            var raised = new ManualResetEventSlim();
            DateTime payload = default(DateTime);
            events.GetEvent<InactivityEvent>().Subscribe(d => { payload = d; raised.Set(); });
            var monitor = new InactivityMonitor(events, activity);
            monitor.StartMonitor();
            // For 2.5 seconds after the start the last activity is current, so no event may
            // arrive.
            Assert.False(raised.Wait(2500));
            // An activity one hour old is past the timeout, so the event must follow within 5
            // seconds and carry exactly this timestamp.
            activity.SetLastActivity(DateTime.Now.AddHours(-1));
            Assert.True(raised.Wait(5000));
            Assert.Equal(activity.Last, payload);
            monitor.StopMonitor();
        }

        [Fact]
        public void DayLogHoldsTodaysActivitiesOfTheCurrentUser()
        {
            var events = new EventAggregator();
            var user = new User { Id = Guid.NewGuid(), Name = "ann" };
            var memory = new WorkspaceMemoryContext("local://test");
            var activities = memory.GetRepository<LoggedActivity>();
            // Of the four entries only the first two are this user's and from today; one is from
            // yesterday and one belongs to another user.
            activities.Add(new LoggedActivity { Id = Guid.NewGuid(), UserId = user.Id, StartTime = DateTime.Today.AddHours(9), Duration = 600 });
            activities.Add(new LoggedActivity { Id = Guid.NewGuid(), UserId = user.Id, StartTime = DateTime.Today.AddHours(8), Duration = 1200 });
            activities.Add(new LoggedActivity { Id = Guid.NewGuid(), UserId = user.Id, StartTime = DateTime.Today.AddDays(-1), Duration = 60 });
            activities.Add(new LoggedActivity { Id = Guid.NewGuid(), UserId = Guid.NewGuid(), StartTime = DateTime.Today.AddHours(9), Duration = 60 });
            var context = Fake<IVelrevioWorkspaceContext>.Of(new Dictionary<string, object> {
                { "ClientContext", Fake<IVelrevioClientContext>.Of(new Dictionary<string, object> { { "CurrentUser", user } }) },
                { "MemoryContext", memory } });

            var dayLog = new DayLogController(events).DayLogVM;
            events.GetEvent<WorkspaceOpenedEvent>().Publish(context);
            // Ordered by start time, the 8:00 entry (1200) comes before the 9:00 one (600), and
            // 1200 + 600 seconds make the 30 minutes.
            Assert.Equal(new[] { 1200, 600 }, dayLog.Activities.Select(a => a.Duration));
            Assert.Equal(TimeSpan.FromMinutes(30), dayLog.TotalTime);
            events.GetEvent<WorkspaceClosedEvent>().Publish(null);
            Assert.Empty(dayLog.Activities);
        }
    }
}
