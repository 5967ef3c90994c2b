/*
 * Builds a small board in an in-memory workspace by running the model's own commands through a
 * local dispatcher, then checks the board module's rules against it: limit overflow, the member,
 * category and text filter, the task and day change logs, copy and paste, subtask order, moving to
 * another board and opening a search hit. xUnit makes a new instance for each test, so the
 * constructor's user, member and board are fresh each time. CopyPasteController is static, so its
 * clipboard is shared between tests. Do, Lane, Cell and AddTask wrap the command calls so each
 * test reads as steps on the board.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;
using Velrevio.BoardModule;
using Velrevio.BoardModule.BoardUtils;
using Velrevio.BoardModule.ViewModels;
using Velrevio.Common.Events;
using Velrevio.Model;
using Velrevio.Model.Commands;
using Velrevio.Model.Commands.BoardCommands;
using Velrevio.Model.Commands.TaskCommands;
using Xunit;

namespace Velrevio.Tests
{
    /// <summary>
    /// The board module's rules over a board built by the model's commands in memory: overflow of
    /// limits, the board filter, the task change log and copy/paste.
    /// </summary>
    public class BoardTests
    {
        const string Template = "<Board><Section Name='S' AllowSubtasks='false'><Lane Name='ToDo' Columns='1' LaneState='1'/>" +
            "<Lane Name='Doing' Columns='1' LaneState='2'/><Lane Name='Done' Columns='1' LaneState='3'/></Section><Row Name='R1'/><Row Name='R2'/></Board>";

        readonly UnityContainer container = new UnityContainer();
        readonly EventAggregator events = new EventAggregator();
        /// <summary>
        /// Every repository lives in this memory context; commands write it and the checks read it
        /// back directly, with nothing stored elsewhere.
        /// </summary>
        readonly WorkspaceMemoryContext m = new WorkspaceMemoryContext("local://test");
        readonly LocalCommandDispatcher dispatcher;
        /// <summary>
        /// The first and last names are what the change log shows as "Ann Lee" and what the text
        /// search is expected to match.
        /// </summary>
        readonly User user = new User { Id = Guid.NewGuid(), Name = "ann", Firstname = "Ann", Lastname = "Lee" };
        readonly Workspace ws = new Workspace { Id = Guid.NewGuid(), Name = "ws" };
        readonly WorkspaceMember member;
        readonly IVelrevioWorkspaceContext context;
        readonly Board board;

        public BoardTests()
        {
            // The dispatcher is built on this container, so the aggregator and the template
            // serializer are registered before it is created.
            container.RegisterInstance<IEventAggregator>(events);
            container.RegisterType<IBoardTemplateSerializer, BoardTemplateSerializer>();
            dispatcher = new LocalCommandDispatcher(container, () => m);
            // The member ties the test user to the workspace; its Id is what tasks are assigned to
            // and what the filter compares with the current user.
            member = new WorkspaceMember { Id = Guid.NewGuid(), UserId = user.Id, User = user, PermissionLevel = 6 };
            ws.Members.Add(member);
            m.GetRepository<User>().Add(user);
            m.GetRepository<Workspace>().Add(ws);
            m.GetRepository<WorkspaceMember>().Add(member);
            // The fake contexts answer only the listed getters; any other getter returns null.
            var client = Fake<IVelrevioClientContext>.Of(new Dictionary<string, object> { { "CurrentUser", user } });
            context = Fake<IVelrevioWorkspaceContext>.Of(new Dictionary<string, object> { { "MemoryContext", m }, { "ClientContext", client }, { "Workspace", ws } });
            // Builds the board from the template, then reads it back by the NewBoardId the args
            // carry.
            var args = dispatcher.ResolveCommand<AddBoardCommand>().BuildCommandArgs(m, user.Id, ws.Id, "B", null, Template, -1);
            Do<AddBoardCommand, AddBoardCommandArgs, AddBoardUndoCommandArgs>(args);
            board = m.GetRepository<Board>().Exact(args.NewBoardId);
        }

        /// <summary>
        /// Runs one command as the test user; UserId is overwritten even where the builder set it,
        /// and a failed result fails the test with the command's exception text as the message.
        /// </summary>
        void Do<TC, TA, TU>(TA args) where TC : VelrevioCommand<TA, TU> where TA : VelrevioCommandArgs where TU : VelrevioCommandUndoArgs
        {
            args.UserId = user.Id;
            var result = dispatcher.ExecuteCommand<TC, TA, TU>(args);
            Assert.True(result.IsSuccessful, result.Exception?.ToString());
        }

        BoardLane Lane(int i) { return board.OrderedSections.Single().OrderedLanes[i]; }
        /// <summary>
        /// Each row crosses the single section once, so its only section row is the cell that tasks
        /// go into.
        /// </summary>
        BoardSectionRow Cell(int row) { return board.OrderedRows[row].OrderedSectionRows.Single(); }

        /// <summary>
        /// Adds a task to the first column of the given lane in the given row's cell, optionally
        /// assigned to a member, and returns it from the repository.
        /// </summary>
        Task AddTask(string name, int lane = 0, int row = 0, Guid? assignedMemberId = null)
        {
            var id = Guid.NewGuid();
            Do<AddTaskToBoardCommand, AddTaskToBoardCommandArgs, AddTaskToBoardUndoCommandArgs>(dispatcher.ResolveCommand<AddTaskToBoardCommand>().BuildCommandArgs(m, user.Id, ws.Id, id, name,
                Lane(lane).OrderedColumns.First().Id, Cell(row).Id, assignedMemberId, null, null, "d", 2, 8, null, -1, null, null, false, null, null, true));
            return m.GetRepository<Task>().Exact(id);
        }

        /// <summary>
        /// A lane view model with only the ids of the lane and its columns, which is all these
        /// tests give the validator.
        /// </summary>
        LaneViewModel LaneVM(int i)
        {
            var vm = new LaneViewModel { Id = Lane(i).Id };
            Lane(i).OrderedColumns.ToList().ForEach(c => vm.Columns.Add(new ColumnViewModel { Id = c.Id }));
            return vm;
        }

        [Fact]
        public void SectionAndRowOverflowCountTheChangeAndSkipHiddenRows()
        {
            var validator = new OverflowValidator(context, board, null);
            var section = new SectionViewModel { Id = board.OrderedSections.Single().Id };
            section.Lanes.Add(LaneVM(0));
            section.Lanes.Add(LaneVM(2));
            AddTask("a");
            AddTask("b", 2);
            AddTask("c", 0, 1);

            // The arguments read as limit, then change: three tasks under a limit of 3 stay
            // within, and one more makes 4, which exceeds 3 and is the ActualCount recorded.
            Assert.False(validator.EvaluateOverflow(section, 3, 0));
            Assert.True(validator.EvaluateOverflow(section, 3, 1));
            Assert.Equal(4, section.ActualCount);

            // Row R1 holds a and b, so with a limit of 2 a change of 0 stays within and a change
            // of 1 overflows.
            var row = new RowViewModel { Id = board.OrderedRows[0].Id };
            row.LimitSetter = 2;
            Assert.False(validator.EvaluateOverflow(row, 0));
            Assert.True(validator.EvaluateOverflow(row, 1));
            Assert.False(validator.EvaluateOverflow(row, null, 5));

            // Tasks of a hidden row do not count toward a section's limit.
            Do<ChangeRowVisibilityCommand, ChangeRowVisibilityCommandArgs, ChangeRowVisibilityUndoCommandArgs>(
                dispatcher.ResolveCommand<ChangeRowVisibilityCommand>().BuildCommandArgs(m, board.OrderedRows[1].Id, true));
            // With R2 hidden, task c drops out: a and b give 2, which is not over a limit of 2.
            Assert.False(validator.EvaluateOverflow(section, 2, 0));
            Assert.Equal(2, section.ActualCount);
        }

        [Fact]
        public void LaneOverflowsOnThePersonalLimitOnlyForTheCurrentUsersTasks()
        {
            var validator = new OverflowValidator(context, board, null);
            var lane = LaneVM(1);
            lane.PersonalLimit = 1;
            // Only "mine" is assigned to the current user's member; "other" is unassigned, so the
            // personal count starts at 1.
            AddTask("mine", 1, 0, member.Id);
            AddTask("other", 1);

            // No lane limit and a change of 1: two tasks give an ActualCount of 3, and with the
            // last flag false the added task is not counted as the user's, so PersonalCount stays
            // 1 and the personal limit of 1 holds.
            Assert.False(validator.EvaluateOverflow(lane, null, 1, false));
            Assert.Equal(new[] { 3, 1 }, new[] { lane.ActualCount, lane.PersonalCount });
            // With the flag true the personal count becomes 2, over the personal limit of 1.
            Assert.True(validator.EvaluateOverflow(lane, null, 1, true));
            // A lane limit of 2 holds the two tasks, while a limit of 1 does not.
            Assert.False(validator.EvaluateOverflow(lane, 2, 0, false));
            Assert.True(validator.EvaluateOverflow(lane, 1, 0, false));
        }

        /// <summary>
        /// Creates a visible card in the given cell and registers it in the cache by id; the filter
        /// gets both the tree and the cache through ViewModelService.
        /// </summary>
        TaskViewModel Card(SectionRowColumnViewModel cell, TasksVmCache cache, string name, WorkspaceMember assignee = null, Category category = null)
        {
            var vm = new TaskViewModel { Id = Guid.NewGuid(), Name = name, AssignedTo = assignee, Category = category, IsVisible = true };
            cache[vm.Id] = vm;
            cell.Tasks.Add(vm);
            return vm;
        }

        [Fact]
        public void FilterByMemberCategoryAndSearchTextShowsOnlyMatchingCards()
        {
            // The view tree is built by hand down to one column cell that holds every top-level
            // card.
            var boardVM = new BoardViewModel();
            var cache = new TasksVmCache();
            var filter = new BoardFilter(context, events, board, boardVM, new ViewModelService(boardVM, cache));
            var cell = new SectionRowColumnViewModel();
            var lane = new SectionRowLaneViewModel();
            lane.Columns.Add(cell);
            var sectionRow = new SectionRowViewModel();
            sectionRow.Lanes.Add(lane);
            var rowSection = new RowSectionViewModel();
            rowSection.SectionRows.Add(sectionRow);
            var row = new RowViewModel();
            row.Sections.Add(rowSection);
            boardVM.Rows.Add(row);

            // Api is a child of Backend, so choosing Backend is expected to match cards in Api;
            // Docs stands apart.
            var parent = new Category { Id = Guid.NewGuid(), Name = "Backend" };
            var child = new Category { Id = Guid.NewGuid(), Name = "Api", ParentCategory = parent };
            var other = new Category { Id = Guid.NewGuid(), Name = "Docs" };
            new[] { parent, child, other }.ToList().ForEach(c => m.GetRepository<Category>().Add(c));
            var mine = Card(cell, cache, "login page", member, child);
            var docs = Card(cell, cache, "manual", null, other);
            var bare = Card(cell, cache, "cleanup");
            // sub is a child of docs and is assigned to the member, while docs itself is
            // unassigned; sub is in the cache and under docs, but not in the cell.
            var sub = new TaskViewModel { Id = Guid.NewGuid(), Name = "sub", AssignedTo = member, ParentTask = new Task { Id = docs.Id } };
            cache[sub.Id] = sub;
            docs.ChildTasks.Add(sub);
            Func<bool[]> visible = () => new[] { mine.IsVisible, docs.IsVisible, bare.IsVisible };

            // mine matches by its own assignee; bare has no assignee and is hidden.
            filter.UserFilterSelected(user.Id);
            // A visible subtask keeps its parent card shown.
            Assert.Equal(new[] { true, true, false }, visible());
            // Guid.Empty selects unassigned cards: docs and bare show and mine hides.
            filter.UserFilterSelected(Guid.Empty);
            Assert.Equal(new[] { false, true, true }, visible());

            // A category choice drops the member selection and filters by the category.
            filter.CategoriesFilterSelected(parent.Id);
            // Backend matches mine through its child category Api; docs (Docs) and bare (no
            // category) hide.
            Assert.Equal(new[] { true, false, false }, visible());
            // Clearing the member filter first gives the same result, so the category alone
            // decides.
            filter.UserFilterSelected(null);
            filter.CategoriesFilterSelected(parent.Id);
            Assert.Equal(new[] { true, false, false }, visible());
            // Guid.Empty selects cards with no category, leaving only bare.
            filter.CategoriesFilterSelected(Guid.Empty);
            Assert.Equal(new[] { false, false, true }, visible());
            // null clears the category filter and every card shows again.
            filter.CategoriesFilterSelected(null);
            Assert.Equal(new[] { true, true, true }, visible());

            IEnumerable<Guid> found = null;
            // TasksFilteredEvent carries the ids the search matched; found stays null until it is
            // published.
            events.GetEvent<TasksFilteredEvent>().Subscribe(ids => found = ids);
            // A search naming another board's id publishes nothing.
            filter.FilterTasksBySearchText(new SearchTextFilterEventArgs { ActiveBoardId = Guid.NewGuid(), SearchString = "zzz" });
            Assert.Null(found);
            // "ANNLEE" is in neither title, yet it is expected to pick mine and sub, both assigned
            // to Ann Lee, in that order; only mine's card stays shown.
            filter.FilterTasksBySearchText(new SearchTextFilterEventArgs { ActiveBoardId = board.Id, SearchString = "ANNLEE" });
            Assert.Equal(new[] { true, false, false }, visible());
            Assert.Equal(new[] { mine.Id, sub.Id }, found);
        }

        [Fact]
        public void TaskChangeLogListsTheEditsAndMovesNewestFirst()
        {
            var task = AddTask("t1");
            var move = dispatcher.ResolveCommand<MoveTaskCommand>().BuildCommandArgs(m, user.Id, board.Id, task.Id, board.TaskReferences.Single().Id, Lane(2).OrderedColumns.First().Id, Cell(1).Id, 0, true);
            Do<MoveTaskCommand, MoveTaskCommandArgs, MoveTaskUndoCommandArgs>(move);
            // Renames t1 to t2, sets the alert text and assigns the member, which gives three
            // entries besides the move and the add.
            Do<UpdateTaskCommand, UpdateTaskCommandArgs, UpdateTaskUndoCommandArgs>(dispatcher.ResolveCommand<UpdateTaskCommand>().BuildCommandArgs(m, user.Id, task.Id,
                "t2", task.Description, task.StoryPoints, task.Estimation, task.Color, "stuck", member.Id, null, false, task.DueDate, null, null, true));

            // The entries are built from the task's logs, with the acting user shown by full name.
            var log = ChangeLogProvider.BuildTaskChangelogs(task, context);

            var actions = log.Select(l => l.Action).ToList();
            Assert.Contains("Alert added", actions);
            Assert.Contains("Assigned to Ann Lee", actions);
            Assert.Contains("Title changed: t1 -> t2", actions);
            Assert.Contains("Moved from column ToDo to Done and from row R1 to R2", actions);
            Assert.Contains("Added to board B", actions);
            Assert.All(log, l => Assert.Equal("Ann Lee", l.Username));
            // The list must already be newest first, so sorting it again by ChangeDate leaves the
            // order unchanged.
            Assert.Equal(log.OrderByDescending(l => l.ChangeDate).Select(l => l.Action), actions);
        }

        [Fact]
        public void TheDaysBoardLogGivesATasksRowMovesAsOnePathFromItsFirstRowToItsLast()
        {
            // Adds R3 at index 2, after R1 and R2.
            Do<AddRowCommand, AddRowCommandArgs, AddRowUndoCommandArgs>(dispatcher.ResolveCommand<AddRowCommand>().BuildCommandArgs(m, user.Id, board.Id, "R3", null, null, null, false, 2));
            var task = AddTask("t1");
            foreach (var row in new[] { 1, 2 })
                Do<MoveTaskCommand, MoveTaskCommandArgs, MoveTaskUndoCommandArgs>(dispatcher.ResolveCommand<MoveTaskCommand>().BuildCommandArgs(m, user.Id, board.Id, task.Id,
                    board.TaskReferences.Single().Id, Lane(0).OrderedColumns.First().Id, Cell(row).Id, 0, true));

            var args = new Model.Events.GetBoardLogsEventArgs { BoardId = board.Id };
            // Fills args.Logs with one entry for the task, whose row path names each row once, in
            // order.
            ChangeLogProvider.OnGetBoardLogs(args, board, events, context);
            Assert.Contains("Row changes: R1 => R2 => R3", args.Logs.Single().Changes);
        }

        [Fact]
        public void CopyKeepsATreeOfTheTaskAndItsChildrenApartFromTheOriginal()
        {
            var task = new Task { Id = Guid.NewGuid(), Name = "root", Estimation = 3, AssignedToId = member.Id };
            var child = new Task { Id = Guid.NewGuid(), Name = "child" };
            child.ChildTasks.Add(new Task { Id = Guid.NewGuid(), Name = "grandchild" });
            task.ChildTasks.Add(child);

            // Copy takes a snapshot of the tree: renaming the root and clearing the child's
            // children afterwards must not reach the pasted copy.
            CopyPasteController.Copy(task);
            task.Name = "renamed";
            child.ChildTasks.Clear();
            // The copy has an empty Id but keeps the name, estimation and assignee; CanPaste is
            // still true after Paste, so pasting does not empty the clipboard.
            var copy = CopyPasteController.Paste();

            Assert.True(CopyPasteController.CanPaste());
            Assert.Equal(new object[] { "root", 3.0, member.Id, Guid.Empty }, new object[] { copy.Name, copy.Estimation, copy.AssignedToId, copy.Id });
            var copiedChild = copy.ChildTasks.Single();
            Assert.Equal("child", copiedChild.Name);
            Assert.NotSame(child, copiedChild);
            Assert.Equal("grandchild", copiedChild.ChildTasks.Single().Name);
        }

        [Fact]
        public void SubtaskDroppedFirstComesFirstUnderItsParent()
        {
            var story = AddTask("story");
            // Adds a, b and c under story in that order; ToList runs the commands now rather than
            // whenever subs is read.
            var subs = new[] { "a", "b", "c" }.Select(name =>
            {
                var id = Guid.NewGuid();
                Do<AddTaskCommand, AddTaskCommandArgs, AddTaskUndoCommandArgs>(dispatcher.ResolveCommand<AddTaskCommand>().BuildCommandArgs(m, user.Id, board.Id, ws.Id, id, name, story.Id,
                    board.OrderedRows.First().Id, Lane(0).OrderedColumns.First().Id, Cell(0).Id, null, null, null, null, null, null, null, false, null, null, false, -1, null, null, true));
                return m.GetRepository<Task>().Exact(id);
            }).ToList();

            // Moves c to position 0 among its siblings, which shifts a and b down by one.
            Do<RearrangeSubtaskCommand, RearrangeSubtaskCommandArgs, RearrangeSubtaskUndoCommandArgs>(dispatcher.ResolveCommand<RearrangeSubtaskCommand>().BuildCommandArgs(m, user.Id, subs[2].Id, 0));

            Assert.Equal(new[] { "c", "a", "b" }, story.OrderedChildTasks.Select(t => t.Name).ToArray());
        }

        [Fact]
        public void CardDroppedOnAnotherBoardMovesToThatBoard()
        {
            var task = AddTask("t1");
            var args = dispatcher.ResolveCommand<AddBoardCommand>().BuildCommandArgs(m, user.Id, ws.Id, "B2", null, Template, -1);
            Do<AddBoardCommand, AddBoardCommandArgs, AddBoardUndoCommandArgs>(args);
            var other = m.GetRepository<Board>().Exact(args.NewBoardId);

            // The source board loses its reference to the task and the target gains exactly one.
            Do<MoveTaskToBoardCommand, MoveTaskToBoardCommandArgs, MoveTaskToBoardUndoCommandArgs>(dispatcher.ResolveCommand<MoveTaskToBoardCommand>().BuildCommandArgs(m, other.Id, task.Id, user.Id, true));

            Assert.Empty(board.TaskReferences);
            Assert.Equal(task.Id, other.TaskReferences.Single().TaskId);
        }

        [Fact]
        public void SearchResultOpensTheTaskItShows()
        {
            // -1 shows that no OpenTaskEvent has arrived.
            int opened = -1;
            // The true argument keeps the lambda strongly referenced, so the captured local is
            // still updated when the event is published.
            events.GetEvent<OpenTaskEvent>().Subscribe(id => opened = id, true);
            var task = AddTask("invoice export");
            // The search is given the test's context and aggregator, so its results and events
            // come from this workspace.
            var search = new Velrevio.Search.SearchViewModel();
            search.SetWorspaceContext(context, events);
            // Setting SearchText is expected to search at once and find only the invoice task.
            search.SearchText = "invoice";

            var result = search.SearchResults.Single();
            // The event carries the task's numeric ItemId, not its Guid Id.
            result.OpenTaskCommand.Execute(result.TaskId);

            Assert.Equal(task.ItemId, opened);
        }
    }
}
