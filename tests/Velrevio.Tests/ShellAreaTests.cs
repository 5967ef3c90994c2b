using System;
using System.IO;
using System.Linq;
using Microsoft.Practices.Prism.Events;
using Velrevio.Model;
using Velrevio.Model.Commands;
using Velrevio.Model.Data;
using Velrevio.Ribbon.Services;
using Velrevio.Search;
using Velrevio.TimeTracker;
using Xunit;

namespace Velrevio.Tests
{
    /// <summary>
    /// Tracker state file, search, recent and pinned workspaces, through the program's own classes.
    /// </summary>
    public class ShellAreaTests
    {
        /// <summary>A connected workspace context over an in-memory workspace.</summary>
        class MemoryWorkspaceContext : IVelrevioWorkspaceContext
        {
            public WorkspaceMemoryContext Memory = new WorkspaceMemoryContext("local://test");
            public Workspace Ws = new Workspace { Id = Guid.NewGuid(), Name = "test" };
            public System.Threading.Tasks.Task<Exception> Connect(string url) { return null; }
            public System.Threading.Tasks.Task<Exception> Connect(string url, bool requireValidUser) { return null; }
            public void Disconnect() { }
            public string WorkspaceUrl { get { return "local://test"; } }
            public bool IsLocalWorkspace { get { return true; } }
            public IVelrevioClientContext ClientContext { get; set; }
            public IObjectContext MemoryContext { get { return Memory; } }
            public ICommandDispatcher MemoryCommandDispatcher { get; set; }
            public Workspace Workspace { get { return Ws; } }
            public bool Connected { get { return true; } }
            public void SetPendingCommandItem(WorkspaceCommandItem item, bool isUndo) { }
            public void PendingCompleted(WorkspaceCommandItem item, CommandResult result, bool isUndo) { }
            public WorkspaceMember CurrentWorkspaceMember { get { return null; } }
        }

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
            var vm = new TrackerViewModel { IsMinimized = true, TaskWorkspaceUrl = "local://ws" };
            var task = new Task { Id = Guid.NewGuid(), Name = "Write" };
            vm.StartTracking(task);
            var start = vm.StartTime.Value;
            vm.CurrentTime = start.AddMinutes(5);
            h.SaveTrackerState(vm);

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
            var user = new User { Id = Guid.NewGuid(), Firstname = "Ann", Lastname = "Smith" };
            var member = new WorkspaceMember { Id = Guid.NewGuid(), User = user };
            ctx.Ws.Tasks.Add(new Task { Id = Guid.NewGuid(), ItemId = 1, Name = "Invoice export" });
            ctx.Ws.Tasks.Add(new Task { Id = Guid.NewGuid(), ItemId = 4711, Name = "a" });
            ctx.Ws.Tasks.Add(new Task { Id = Guid.NewGuid(), ItemId = 2, Name = "b", Description = "Fix the PRINTER" });
            ctx.Ws.Tasks.Add(new Task { Id = Guid.NewGuid(), ItemId = 3, Name = "c", Category = new Category { Name = "Backend" } });
            ctx.Ws.Tasks.Add(new Task { Id = Guid.NewGuid(), ItemId = 5, Name = "d", AssignedTo = member });
            var search = new SearchViewModel();
            search.SetWorspaceContext(ctx, new EventAggregator());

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
            ea.GetEvent<Velrevio.Ribbon.Events.RecentWorkspacesUpdatedEvent>().Subscribe(w => published = w, true);
            var recent = new RecentWorkspacesService(ea);
            string a = "local://a" + Guid.NewGuid(), b = "local://b" + Guid.NewGuid();
            recent.AddWorkspace(a);
            recent.AddWorkspace(b);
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
            pinned.AddWorkspace(a);
            var list = pinned.ListWorkspaces().Where(w => w == a || w == b).ToList();
            Assert.Equal(new[] { a, b }, list);
            pinned.RemoveWorkspace(a);
            pinned.RemoveWorkspace(b);
            Assert.DoesNotContain(a, pinned.ListWorkspaces());
        }
    }
}
