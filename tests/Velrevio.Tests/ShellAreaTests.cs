/*
 * Drives the shell's features through their own classes, wired by hand. A time tracker controller
 * is built over an in-memory workspace with a fresh event aggregator, and its state and sync files
 * sit in new temp folders. The tracker tests catch the logged-activity arguments from
 * AddingLoggedActivityEvent and then throw, so the command never runs and each test sees exactly
 * what would have been logged. Other tests feed their own inputs to search, the recent and pinned
 * workspace lists, the schedule model builder and the board log Excel export, and delete the files
 * they write.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Practices.Unity;
using Velrevio.AwayDialog;
using Velrevio.Common.Events.TimeTracker;
using Velrevio.Events;
using Velrevio.Inactivity;
using Velrevio.Model.Commands.StatisticsCommands;
using Velrevio.Model.Events;
using Microsoft.Practices.Prism.Events;
using Velrevio.Model;
using Velrevio.Model.Commands;
using Velrevio.Model.Data;
using Velrevio.Common;
using Velrevio.Reports;
using Velrevio.ImportExport.IOSources;
using Velrevio.Model.Entities;
using OfficeOpenXml;
using Velrevio.Ribbon.Services;
using Velrevio.Schedule;
using Velrevio.Search;
using Velrevio.TimeTracker;
using Xunit;

namespace Velrevio.Tests
{
    /// <summary>
    /// The time tracker (its state file, the time it logs, the away adjustment), search, recent and
    /// pinned workspaces, the schedule model and the board log's Excel export, through the
    /// program's own classes.
    /// </summary>
    public class ShellAreaTests
    {
        /// <summary>A connected workspace context over an in-memory workspace.</summary>
        class MemoryWorkspaceContext : IVelrevioWorkspaceContext
        {
            /// <summary>
            /// The store that holds the tracked task. MemoryContext returns it, and NewTracker's
            /// dispatcher reads it through a lambda, so the dispatcher and the tracker work on this
            /// one instance.
            /// </summary>
            public WorkspaceMemoryContext Memory = new WorkspaceMemoryContext("local://test");
            /// <summary>
            /// Search reads this workspace's Tasks collection, and the search tests add their tasks
            /// to it directly.
            /// </summary>
            public Workspace Ws = new Workspace { Id = Guid.NewGuid(), Name = "test" };
            public System.Threading.Tasks.Task<Exception> Connect(string url) { return null; }
            public System.Threading.Tasks.Task<Exception> Connect(string url, bool requireValidUser) { return null; }
            public void Disconnect() { }
            public string WorkspaceUrl { get { return "local://test"; } }
            public bool IsLocalWorkspace { get { return true; } }
            /// <summary>
            /// Settable so that NewTracker can fill it and MemoryCommandDispatcher after the
            /// context is made; both stay null until then.
            /// </summary>
            public IVelrevioClientContext ClientContext { get; set; }
            public IObjectContext MemoryContext { get { return Memory; } }
            public ICommandDispatcher MemoryCommandDispatcher { get; set; }
            public Workspace Workspace { get { return Ws; } }
            public bool Connected { get { return true; } }
            public void SetPendingCommandItem(WorkspaceCommandItem item, bool isUndo) { }
            public void PendingCompleted(WorkspaceCommandItem item, CommandResult result, bool isUndo) { }
            public WorkspaceMember CurrentWorkspaceMember { get { return null; } }
        }

        /// <summary>
        /// Thrown from StartTracker's AddingLoggedActivityEvent handler so that the log goes no
        /// further. Tests expect it to surface from the Publish call that led to logging, so when
        /// no exception is thrown, nothing was logged.
        /// </summary>
        class NoActivityLogged : Exception { }

        /// <summary>Never inactive: the last input is always now.</summary>
        class Active : IInactivityService
        {
            /// <summary>
            /// Answers the current time on every call, so the inactivity monitor sees no idle gap
            /// while a test runs.
            /// </summary>
            public DateTime GetLastActivity() { return DateTime.Now; }
            public void SetLastActivity(DateTime time) { }
        }

        /// <summary>
        /// A tracker controller over an in-memory workspace holding the task; the sync file is
        /// written outside the watched folder, so no other copy's change is seen.
        /// </summary>
        static TimeTrackerController NewTracker(EventAggregator ea, TrackerStateHelper h, MemoryWorkspaceContext ctx, Task task)
        {
            // A fresh container for each tracker. It holds this test's aggregator and
            // authentication provider and is handed to both the local dispatcher and the
            // controller.
            var container = new UnityContainer();
            container.RegisterInstance<IEventAggregator>(ea);
            // The client context answers CurrentUser with a new user, and the authentication
            // provider made below returns this same context from Connect.
            ctx.ClientContext = Fake<IVelrevioClientContext>.Of(new Dictionary<string, object> { { "CurrentUser", new User { Id = Guid.NewGuid(), Name = "ann" } } });
            ctx.MemoryCommandDispatcher = new LocalCommandDispatcher(container, () => ctx.Memory);
            // The tracked task is put into the in-memory repository before the controller is
            // constructed.
            ctx.Memory.GetRepository<Task>().Add(task);
            var auth = Fake<IAuthenticationProvider>.Of(new Dictionary<string, object> { { "Connect", ctx.ClientContext } });
            container.RegisterInstance<IAuthenticationProvider>(auth);
            // Each call makes a new GUID-named folder under the temp path, so the state folder and
            // the sync file's folder differ, and tests running side by side never collide.
            Func<string> newFolder = () => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            h.STATE_URL = newFolder();
            h.STATE_SYNC_FILE = Path.Combine(newFolder(), "statesync.xml");
            // The controller is built last, after the helper's paths are set. The restore test
            // depends on construction reading the state already saved at STATE_BACKUP_FILE.
            return new TimeTrackerController(container, ea, auth, null, h, new InactivityMonitor(ea, new Active()));
        }

        /// <summary>
        /// Tracking of a task that started 90 minutes ago; the logged activity's args are caught as
        /// the command is about to be dispatched, and not stored.
        /// </summary>
        static TrackerViewModel StartTracker(EventAggregator ea, Action<AddLoggedActivityCommandArgs> logged)
        {
            var ctx = new MemoryWorkspaceContext();
            var task = new Task { Id = Guid.NewGuid(), Name = "Write" };
            var vm = NewTracker(ea, StateHelper(), ctx, task).TrackerVM;
            // The tracker is driven only through published events: the workspace is opened first,
            // then the task starts tracking.
            ea.GetEvent<WorkspaceOpenedEvent>().Publish(ctx);
            ea.GetEvent<TaskStartedTrackingEvent>().Publish(task);
            // Subscribed after tracking starts, so anything logged on start is not caught. The
            // handler records the args and then throws, which ends the publish that triggered
            // logging before the command runs.
            ea.GetEvent<AddingLoggedActivityEvent>().Subscribe(e => { logged(e.CommandArgs); throw new NoActivityLogged(); });
            // An exact segment: StartTime is 90 minutes before now and CurrentTime 90 minutes
            // after StartTime, so 5400 seconds, the duration the pause test expects.
            vm.StartTime = DateTime.Now.AddMinutes(-90);
            vm.CurrentTime = vm.StartTime.Value.AddMinutes(90);
            return vm;
        }

        [Fact]
        public void TrackingRestoredAfterALongGapStartsTheAwayFlowFromTheLastSavedTime()
        {
            var ea = new EventAggregator();
            var h = StateHelper();
            var task = new Task { Id = Guid.NewGuid(), Name = "Write" };
            // A saved state that started two hours ago and was last updated an hour ago. That
            // hour-long gap up to now is what the restore must treat as time away.
            var saved = new TrackerViewModel { TaskWorkspaceUrl = "local://test" };
            saved.StartTracking(task);
            saved.StartTime = DateTime.Now.AddHours(-2);
            saved.CurrentTime = DateTime.Now.AddHours(-1);
            h.SaveTrackerState(saved);
            DateTime? away = null;
            // The true argument keeps a strong reference to the lambda, so Prism does not drop
            // this subscription before the controller publishes.
            ea.GetEvent<InactivityEvent>().Subscribe(t => away = t, true);

            // Construction restores the saved state. The test expects tracking of the same task
            // and an InactivityEvent carrying the last saved CurrentTime.
            var vm = NewTracker(ea, h, new MemoryWorkspaceContext(), task).TrackerVM;
            // Nothing later in the test reads the file, so it is removed right after the restore.
            File.Delete(h.STATE_BACKUP_FILE);
            Assert.True(vm.IsTracking);
            Assert.Equal(task.Id, vm.ActiveTask.Id);
            // Compared in the sortable "s" form, to the second, so sub-second parts lost in saving
            // do not count.
            Assert.Equal(saved.CurrentTime.ToString("s"), away.Value.ToString("s"));
        }

        [Fact]
        public void TrackerLogsTheRunningSegmentWhenPaused()
        {
            var ea = new EventAggregator();
            AddLoggedActivityCommandArgs args = null;
            var vm = StartTracker(ea, a => args = a);
            Assert.True(vm.IsTracking);
            // Pausing logs the running segment. The exception that comes out of Publish shows that
            // a log was attempted, and args holds what it carried.
            Assert.Throws<NoActivityLogged>(() => ea.GetEvent<TaskPauseTrackingEvent>().Publish(null));
            Assert.Equal(vm.ActiveTask.Id, args.TaskId);
            // 90 * 60 = 5400 seconds, from StartTime to CurrentTime as set in StartTracker.
            Assert.Equal(90 * 60, args.DurationInSecond);
            Assert.Equal(vm.StartTime.Value, args.StartTime);
        }

        [Fact]
        public void AwayBreakIsTakenOffTheTrackedTime()
        {
            var ea = new EventAggregator();
            AddLoggedActivityCommandArgs args = null;
            var vm = StartTracker(ea, a => args = a);
            var end = vm.CurrentTime;
            // Break removes the offset from the end of the segment: 90 tracked minutes minus 30
            // away is logged as 3600 seconds, ending 30 minutes before the last current time.
            Assert.Throws<NoActivityLogged>(() => ea.GetEvent<AwayWindowClosedEvent>().Publish(new AwayWindowClosedEventData
                { AwayOption = AwayOption.Break, TimeOffsetToRemoveFromTracker = TimeSpan.FromMinutes(30) }));
            Assert.Equal(60 * 60, args.DurationInSecond);
            Assert.Equal(end.AddMinutes(-30), args.EndTime);
        }

        [Fact]
        public void AwayTimeAsPartOfTheTaskKeepsTracking()
        {
            var ea = new EventAggregator();
            AddLoggedActivityCommandArgs args = null;
            var vm = StartTracker(ea, a => args = a);
            // With PartOfTask and ContinueTracking the 30 minutes stay with the task. No exception
            // is thrown, args stays null and TrackedTime keeps the full 90 minutes.
            ea.GetEvent<AwayWindowClosedEvent>().Publish(new AwayWindowClosedEventData
                { AwayOption = AwayOption.PartOfTask, ContinueTracking = true, TimeOffsetToRemoveFromTracker = TimeSpan.FromMinutes(30) });
            Assert.Null(args);
            Assert.True(vm.IsTracking);
            Assert.Equal(TimeSpan.FromMinutes(90), vm.TrackedTime);
        }

        [Fact]
        public void BoardOpenedWhileTrackingGetsTheTrackedTask()
        {
            var ea = new EventAggregator();
            var vm = StartTracker(ea, a => { });
            TrackerStateUpdatedEventData? state = null;
            // As BoardModule: the board opened subscribes to the tracker state while the open is published.
            ea.GetEvent<OpenBoardEvent>().Subscribe(o => ea.GetEvent<TrackerStateUpdatedEvent>().Subscribe(s => state = s), true);
            // Passes only if the tracker publishes its state after the test's handler has
            // subscribed, within this same OpenBoardEvent publish.
            ea.GetEvent<OpenBoardEvent>().Publish(new OpenBoardArgs());
            Assert.True(state.Value.IsTracking);
            Assert.Equal(vm.ActiveTask.Id, state.Value.TaskId);
        }

        [Fact]
        public void BoardOpenedBeforeTheTrackerIsShownGetsNoState()
        {
            var ea = new EventAggregator();
            // The controller exists, but no workspace is opened and no tracking is started, so
            // opening a board must publish no tracker state.
            NewTracker(ea, StateHelper(), new MemoryWorkspaceContext(), new Task { Id = Guid.NewGuid(), Name = "Write" });
            var published = false;
            ea.GetEvent<TrackerStateUpdatedEvent>().Subscribe(s => published = true, true);
            ea.GetEvent<OpenBoardEvent>().Publish(new OpenBoardArgs());
            Assert.False(published);
        }

        /// <summary>
        /// Each helper gets its own GUID-named backup file under the temp path, so saves from
        /// different tests never overwrite one another; each caller deletes its file.
        /// </summary>
        static TrackerStateHelper StateHelper()
        {
            var h = new TrackerStateHelper();
            h.STATE_BACKUP_FILE = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            return h;
        }

        [Fact]
        public void TrackerStateSavedWhileTrackingIsRestored()
        {
            var h = StateHelper();
            // IsMinimized and TaskWorkspaceUrl are given non-default values so that the round trip
            // shows both are saved.
            var vm = new TrackerViewModel { IsMinimized = true, TaskWorkspaceUrl = "local://ws" };
            var task = new Task { Id = Guid.NewGuid(), Name = "Write" };
            vm.StartTracking(task);
            var start = vm.StartTime.Value;
            vm.CurrentTime = start.AddMinutes(5);
            h.SaveTrackerState(vm);

            // Restored into a fresh view model, so every value asserted below comes from the file.
            var back = h.RestoreTrackerViewModel(new TrackerViewModel());
            File.Delete(h.STATE_BACKUP_FILE);
            Assert.True(back.IsMinimized);
            Assert.True(back.IsTracking);
            Assert.Equal("local://ws", back.TaskWorkspaceUrl);
            Assert.Equal(task.Id, back.ActiveTask.Id);
            Assert.Equal("Write", back.ActiveTask.Name);
            Assert.Equal(start.ToString("s"), back.StartTime.Value.ToString("s"));
            // While tracking the offset is the last current time, from which the away flow starts.
            Assert.Equal(start.AddMinutes(5).ToString("s"), back.TimeOffset.Value.ToString("s"));
        }

        [Fact]
        public void TrackerStateWithoutTaskRestoresNoTask()
        {
            var h = StateHelper();
            // A default view model that never tracked; the file it leaves must restore to no task
            // at all.
            h.SaveTrackerState(new TrackerViewModel());
            var back = h.RestoreTrackerViewModel(new TrackerViewModel());
            File.Delete(h.STATE_BACKUP_FILE);
            Assert.Null(back.ActiveTask);
            Assert.False(back.IsTracking);
        }

        [Fact]
        public void SearchMatchesNameIdDescriptionCategoryAndAssignee()
        {
            var ctx = new MemoryWorkspaceContext();
            // The assignee is found by first and last name run together in lower case, as the
            // query below shows.
            var user = new User { Id = Guid.NewGuid(), Firstname = "Ann", Lastname = "Smith" };
            var member = new WorkspaceMember { Id = Guid.NewGuid(), User = user };
            ctx.Ws.Tasks.Add(new Task { Id = Guid.NewGuid(), ItemId = 1, Name = "Invoice export" });
            // The partial query "471" finds this task, so item numbers match by substring.
            ctx.Ws.Tasks.Add(new Task { Id = Guid.NewGuid(), ItemId = 4711, Name = "a" });
            // The match ignores case: "printer" finds the upper-case word in this description.
            ctx.Ws.Tasks.Add(new Task { Id = Guid.NewGuid(), ItemId = 2, Name = "b", Description = "Fix the PRINTER" });
            ctx.Ws.Tasks.Add(new Task { Id = Guid.NewGuid(), ItemId = 3, Name = "c", Category = new Category { Name = "Backend" } });
            ctx.Ws.Tasks.Add(new Task { Id = Guid.NewGuid(), ItemId = 5, Name = "d", AssignedTo = member });
            var search = new SearchViewModel();
            search.SetWorspaceContext(ctx, new EventAggregator());

            // Setting SearchText fills the results at once. find returns their titles in order.
            Func<string, string[]> find = text => { search.SearchText = text; return search.SearchResults.Select(r => r.TaskTitle).ToArray(); };
            Assert.Equal(new[] { "Invoice export" }, find("invoice"));
            Assert.Equal(new[] { "a" }, find("471"));
            Assert.Equal(new[] { "b" }, find("printer"));
            Assert.Equal(new[] { "c" }, find("backend"));
            Assert.Equal(new[] { "d" }, find("annsmith"));
            Assert.True(search.HasSearchResults);
            // Two characters or fewer search nothing.
            Assert.Empty(find("in"));
            Assert.False(search.HasSearchResults);
        }

        [Fact]
        public void SearchStopsAtTwentyFiveResults()
        {
            var ctx = new MemoryWorkspaceContext();
            // 30 tasks match the same word, five more than the 25 results the test expects.
            for (int i = 0; i < 30; i++)
                ctx.Ws.Tasks.Add(new Task { Id = Guid.NewGuid(), ItemId = i, Name = "same name" });
            var search = new SearchViewModel();
            search.SetWorspaceContext(ctx, new EventAggregator());
            search.SearchText = "same";
            Assert.Equal(25, search.SearchResults.Count);
        }

        [Fact]
        public void RecentWorkspacesComeNewestFirstWithoutRepeats()
        {
            var ea = new EventAggregator();
            string published = null;
            // The true argument keeps the lambda alive. After adding a, b, a, the last published
            // value must be a.
            ea.GetEvent<Velrevio.Ribbon.Events.RecentWorkspacesUpdatedEvent>().Subscribe(w => published = w, true);
            var recent = new RecentWorkspacesService(ea);
            // GUID suffixes keep these entries apart from any the service already lists. The test
            // removes both at the end.
            string a = "local://a" + Guid.NewGuid(), b = "local://b" + Guid.NewGuid();
            recent.AddWorkspace(a);
            recent.AddWorkspace(b);
            // Adding a again moves it to the front instead of listing it twice.
            recent.AddWorkspace(a);
            var list = recent.ListWorkspaces();
            Assert.Equal(a, list[0]);
            Assert.Equal(b, list[1]);
            Assert.Equal(1, list.Count(w => w == a));
            Assert.Equal(a, published);
            recent.RemoveWorkspace(a);
            recent.RemoveWorkspace(b);
            Assert.DoesNotContain(b, recent.ListWorkspaces());
        }

        [Fact]
        public void PinnedWorkspacesKeepPinOrder()
        {
            var pinned = new PinnedWorkspacesService();
            string a = "local://a" + Guid.NewGuid(), b = "local://b" + Guid.NewGuid();
            pinned.AddWorkspace(a);
            pinned.AddWorkspace(b);
            // Pinning a again leaves it first: pins keep the order they were first added in, while
            // recent workspaces move to the front.
            pinned.AddWorkspace(a);
            // Filtered down to this test's two entries, since the list may hold others.
            var list = pinned.ListWorkspaces().Where(w => w == a || w == b).ToList();
            Assert.Equal(new[] { a, b }, list);
            pinned.RemoveWorkspace(a);
            pinned.RemoveWorkspace(b);
            Assert.DoesNotContain(a, pinned.ListWorkspaces());
        }

        [Fact]
        public void ScheduleModelPlacesTasksOfTheChosenRowsAndCategoryOnFreeLevels()
        {
            var board = new Board { Id = Guid.NewGuid() };
            var day = new DateTime(2026, 3, 10);
            // R2 is hidden. The first build, for the selected board, leaves it out; the second,
            // with ReportMode.All, lists it.
            BoardRow r1 = new BoardRow { Id = Guid.NewGuid(), Name = "R1", Order = 0 }, r2 = new BoardRow { Id = Guid.NewGuid(), Name = "R2", Order = 1, IsHidden = true };
            board.Rows.Add(r1);
            board.Rows.Add(r2);
            // Every task except c has this category. c has none, so CategoryMode.Uncategorized
            // later keeps only c.
            var cat = Guid.NewGuid();
            Action<BoardRow, string, DateTime?, DateTime?, Guid?> add = (row, name, from, due, category) => board.TaskReferences.Add(new TaskReference
            {
                Id = Guid.NewGuid(), BoardId = board.Id, SectionRow = new BoardSectionRow { Id = Guid.NewGuid(), RowId = row.Id, Row = row },
                Task = new Task { Id = Guid.NewGuid(), Name = name, StartDate = from, DueDate = due, CategoryId = category }
            });
            // Dates count in days after the filter start: a spans days 1 to 4 and b days 3 to 5,
            // so they overlap on days 3 and 4.
            add(r1, "a", day.AddDays(1), day.AddDays(4), cat);
            add(r1, "b", day.AddDays(3), day.AddDays(5), cat);
            add(r1, "c", null, day.AddDays(8), null);
            // late falls after the window's last day (day 9) and undated has no dates, so neither
            // is placed.
            add(r1, "late", day.AddDays(30), day.AddDays(31), cat);
            add(r1, "undated", null, null, cat);
            add(r2, "hidden", day, day, cat);
            // A window from day 0 to day 9 inclusive, which gives Days = 10.
            var filter = new ScheduleFilterViewModel { FilterStartDateSetter = day, FilterEndDateSetter = day.AddDays(9), ReportModeSetter = ReportMode.SelectedBoard };
            var vm = new ScheduleVM { FilterViewModel = filter };

            // The builder fills vm in place. The same vm is rebuilt below after the filter
            // changes.
            ScheduleModelBuilder.BuildScheduleVM(board, vm, new MemoryWorkspaceContext(), new EventAggregator(), () => { }, null);
            Assert.Equal(10, vm.Days);
            var row1 = Assert.Single(vm.Rows);
            Assert.Equal(new[] { "a", "b", "c" }, row1.Items.Select(i => i.Title));
            var a = row1.Items[0]; var b = row1.Items[1]; var c = row1.Items[2];
            // a starts one day after the window start and runs 4 days through its due date, both
            // ends counted.
            Assert.Equal(1, a.VisibleStartIndex);
            Assert.Equal(4, a.VisibleLengthInDays);
            Assert.Equal(0, a.Level);
            Assert.Equal(1, b.Level);   // overlaps a
            Assert.Equal(0, c.Level);   // a due date alone is a one-day item after a
            // Two levels are in use, 0 and 1.
            Assert.Equal(2, row1.Levels);

            filter.ReportModeSetter = ReportMode.All;
            filter.CategoryModeSetter = CategoryMode.Uncategorized;
            ScheduleModelBuilder.BuildScheduleVM(board, vm, new MemoryWorkspaceContext(), new EventAggregator(), () => { }, null);
            // With ReportMode.All the hidden R2 is listed after R1.
            Assert.Equal(new[] { "R1", "R2" }, vm.Rows.Select(r => r.Name));
            Assert.Equal(new[] { "c" }, vm.Rows[0].Items.Select(i => i.Title));
            // The task on R2 has a category, so Uncategorized leaves that row empty.
            Assert.Empty(vm.Rows[1].Items);
        }

        [Fact]
        public void BoardLogExcelExportWritesARowPerLogWithItsItemLinksAndStateAfterTheDeepestHierarchy()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx");
            // The first log's two items are the deepest hierarchy here. Its item columns are
            // therefore 3 and 4, with State in column 5 and Changes in column 6 for every row.
            var logs = new[]
            {
                new BoardLog { Category = "c", State = "Done", Changes = "1. moved", Items = new[] { new ItemLog { Id = "7", Name = "Epic", Link = "http://x/7" }, new ItemLog { Id = "8", Name = "Story" } } },
                new BoardLog { Category = "d", State = "Doing", Items = new[] { new ItemLog { Id = "9", Name = "Bug" } } }
            };

            Assert.True(new XLSXSource().ExportBoardLogs(path, logs).IsSuccessful);

            using (var package = new ExcelPackage(new FileInfo(path)))
            {
                var ws = package.Workbook.Worksheets["Change log"];
                // Rows start at 4, and column 1 holds the log's number counted from 1.
                Assert.Equal(("1", "c", "Done", "1. moved"), (ws.Cells[4, 1].Text, ws.Cells[4, 2].Text, ws.Cells[4, 5].Text, ws.Cells[4, 6].Text));
                // An item with a link is written as a HYPERLINK formula whose text is its id and
                // name.
                Assert.Equal("HYPERLINK(\"http://x/7\",\"7 Epic\")", ws.Cells[4, 3].Formula);
                // The second log has a single item, so its second item column (4) has no formula,
                // and State still sits in column 5.
                Assert.Equal(("2", "d", "", "Doing"), (ws.Cells[5, 1].Text, ws.Cells[5, 2].Text, ws.Cells[5, 4].Formula, ws.Cells[5, 5].Text));
            }
            // Deleted only after the package is disposed and the file released.
            File.Delete(path);
        }
    }
}
