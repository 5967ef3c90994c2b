using System;
using System.Linq;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;
using Velrevio.Model;
using Velrevio.Model.Commands;
using Velrevio.Model.Commands.BoardCommands;
using Velrevio.Model.Commands.TaskCommands;
using Velrevio.Reports.Queries;
using Xunit;

namespace Velrevio.Tests
{
    /// <summary>
    /// The report computations on a workspace built by the program's commands (board, tasks, moves),
    /// with the logs dated by the test. The report controllers are views' controllers (their base
    /// names a WPF UserControl) and cannot load under Mono, so their queries are tested here.
    /// </summary>
    public class ReportTests
    {
        const string Template = "<Board><Section Name='S' AllowSubtasks='false'><Lane Name='ToDo' Columns='1' LaneState='1'/>" +
            "<Lane Name='Doing' Columns='1' LaneState='2'/><Lane Name='Done' Columns='1' LaneState='3'/></Section><Row Name='R1'/></Board>";
        static readonly DateTime D0 = new DateTime(2026, 3, 2, 8, 0, 0);

        readonly UnityContainer container = new UnityContainer();
        readonly WorkspaceMemoryContext m = new WorkspaceMemoryContext("local://reports");
        readonly LocalCommandDispatcher dispatcher;
        readonly User user = new User { Id = Guid.NewGuid(), Name = "ann" };
        readonly Workspace ws = new Workspace { Id = Guid.NewGuid(), Name = "ws" };
        readonly Board board;
        readonly Task task;

        public ReportTests()
        {
            container.RegisterInstance<IEventAggregator>(new EventAggregator());
            container.RegisterType<IBoardTemplateSerializer, BoardTemplateSerializer>();
            dispatcher = new LocalCommandDispatcher(container, () => m);
            var member = new WorkspaceMember { Id = Guid.NewGuid(), UserId = user.Id, User = user, PermissionLevel = 6 };
            ws.Members.Add(member);
            m.GetRepository<User>().Add(user);
            m.GetRepository<Workspace>().Add(ws);
            m.GetRepository<WorkspaceMember>().Add(member);

            var boardArgs = dispatcher.ResolveCommand<AddBoardCommand>().BuildCommandArgs(m, user.Id, ws.Id, "B", null, Template, -1);
            Do<AddBoardCommand, AddBoardCommandArgs, AddBoardUndoCommandArgs>(boardArgs);
            board = m.GetRepository<Board>().Exact(boardArgs.NewBoardId);
            var id = Guid.NewGuid();
            Do<AddTaskToBoardCommand, AddTaskToBoardCommandArgs, AddTaskToBoardUndoCommandArgs>(dispatcher.ResolveCommand<AddTaskToBoardCommand>()
                .BuildCommandArgs(m, user.Id, ws.Id, id, "t1", Column(0).Id, Cell().Id, null, null, null, "d", 2, 8, null, -1, null, null, false, null, null, true));
            task = m.GetRepository<Task>().Exact(id);
            Dated(null, D0);
        }

        void Do<TC, TA, TU>(TA args) where TC : VelrevioCommand<TA, TU> where TA : VelrevioCommandArgs where TU : VelrevioCommandUndoArgs
        {
            args.UserId = user.Id;
            var result = dispatcher.ExecuteCommand<TC, TA, TU>(args);
            Assert.True(result.IsSuccessful, result.Exception?.ToString());
        }

        BoardColumn Column(int lane) { return board.OrderedSections.First().OrderedLanes[lane].OrderedColumns.First(); }
        BoardSectionRow Cell() { return board.OrderedRows.First().OrderedSectionRows.First(); }
        Guid Lane(int lane) { return board.OrderedSections.First().OrderedLanes[lane].Id; }

        /// <summary>The task's newest move log (or the one into the board when from is null) gets the date.</summary>
        void Dated(int? from, DateTime date)
        {
            var logs = m.GetRepository<TaskMoveLog>().GetAll().Where(l => l.TaskId == task.Id);
            (from == null ? logs.Single(l => l.LaneFromId == null) : logs.Single(l => l.LaneFromId == Lane(from.Value))).Date = date;
        }

        void Move(int from, int to, DateTime date)
        {
            var tr = board.TaskReferences.Single(r => r.TaskId == task.Id);
            Do<MoveTaskCommand, MoveTaskCommandArgs, MoveTaskUndoCommandArgs>(dispatcher.ResolveCommand<MoveTaskCommand>()
                .BuildCommandArgs(m, user.Id, board.Id, task.Id, tr.Id, Column(to).Id, Cell().Id, 0, true));
            Dated(from, date);
        }

        void Alert(string from, string to, DateTime date)
        {
            m.GetRepository<TaskChangeLog>().Add(new TaskChangeLog { Id = Guid.NewGuid(), TaskId = task.Id, BoardId = board.Id, AlertFrom = from, AlertTo = to, Date = date });
        }

        /// <summary>ToDo 08:00, Doing 10:00, blocked 12:00-14:00, Done next day 08:00.</summary>
        void Flow()
        {
            Move(0, 1, D0.AddHours(2));
            Move(1, 2, D0.AddDays(1));
            Alert(null, "waiting", D0.AddHours(4));
            Alert("waiting", null, D0.AddHours(6));
        }

        [Fact]
        public void LeadTimeRunsFromInputToClosedLessBlockedTime()
        {
            Flow();
            Assert.Equal(TimeSpan.FromHours(22), LeadCycleQueries.GetLeadTimeForTask(task.Id, board, m));
        }

        [Fact]
        public void CycleTimeRunsThroughTheWipLanesLessBlockedTime()
        {
            Flow();
            Assert.Equal(TimeSpan.FromHours(20), LeadCycleQueries.GetCycleTimeForTask(task.Id, board, m));
            Assert.Equal(TimeSpan.Zero, LeadCycleQueries.GetCycleTimeForTask(task.Id, board, m, D0.AddDays(2), D0.AddDays(3)));
        }

        [Fact]
        public void GridCellIsTheStayInTheLaneLessBlockedTimeAndTheBlockedTime()
        {
            Flow();
            var rows = board.Rows.Select(r => r.Id).ToList();
            Assert.Equal(Tuple.Create(TimeSpan.FromHours(20), TimeSpan.FromHours(2)),
                LeadCycleQueries.GetTaskTimeInColumn(m, task.Id, board.Id, Lane(1), D0, D0.AddDays(1), rows));
            Assert.Equal(Tuple.Create(TimeSpan.Zero, TimeSpan.Zero),
                LeadCycleQueries.GetTaskTimeInColumn(m, task.Id, board.Id, Lane(2), D0, D0.AddDays(1), rows));
        }

        [Fact]
        public void BlockedTimeSkipsALeadingClearAndABlockStillOpen()
        {
            Alert("x", null, D0);
            Alert(null, "a", D0.AddHours(1));
            Alert("a", null, D0.AddHours(4));
            Alert(null, "b", D0.AddHours(5));
            Assert.Equal(TimeSpan.FromHours(3), LeadCycleQueries.GetBlockedTimeForTask(task.Id, m));
        }

        [Fact]
        public void TrackedTimeSumsTheActivitiesStartedInTheRange()
        {
            foreach (var a in new[] { Tuple.Create(D0, 1800), Tuple.Create(D0.AddDays(1), 600), Tuple.Create(D0.AddDays(9), 3600) })
                m.GetRepository<LoggedActivity>().Add(new LoggedActivity { Id = Guid.NewGuid(), TaskId = task.Id, StartTime = a.Item1, EndTime = a.Item1, Duration = a.Item2 });
            Assert.Equal(TimeSpan.FromMinutes(40), TrackedTimeQueries.GetTrackedTimeForTask(task.Id, m, D0, D0.AddDays(1)));
            Assert.Equal(TimeSpan.FromMinutes(100), TrackedTimeQueries.GetTrackedTimeForTask(task.Id, m));
        }
    }
}
