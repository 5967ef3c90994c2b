/*
 * Runs the report queries over a one-row, three-lane board built with commands in memory. The
 * board holds a single task whose move and alert logs get fixed times from the test, so lead,
 * cycle, blocked and tracked times can be worked out by hand. Commands stamp logs as they run, so
 * Dated overwrites the date of the move log a step has just written, and Flow lays down a fixed
 * history of just over a day. The remaining tests feed hand-made inputs to the chart helpers in
 * StatisticsUtilityMethods and to the day log.
 */
using System;
using System.Linq;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;
using Velrevio.Model;
using Velrevio.Model.Commands;
using Velrevio.Model.Commands.BoardCommands;
using Velrevio.Model.Commands.TaskCommands;
using System.Collections.Generic;
using Velrevio.Common;
using Velrevio.DayLogViewer;
using Velrevio.Events;
using Velrevio.Model.Commands.StatisticsCommands;
using Velrevio.Reports;
using Velrevio.Reports.BurnDownChart.Models;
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
        /// <summary>
        /// Base time for every dated log; the task enters the board at D0.
        /// </summary>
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

        /// <summary>
        /// Moves the task to the column of lane "to" and dates the log that leaves lane "from".
        /// </summary>
        void Move(int from, int to, DateTime date)
        {
            var tr = board.TaskReferences.Single(r => r.TaskId == task.Id);
            Do<MoveTaskCommand, MoveTaskCommandArgs, MoveTaskUndoCommandArgs>(dispatcher.ResolveCommand<MoveTaskCommand>()
                .BuildCommandArgs(m, user.Id, board.Id, task.Id, tr.Id, Column(to).Id, Cell().Id, 0, true));
            Dated(from, date);
        }

        void Alert(string from, string to, DateTime date)
        {
            // Writes a change log directly: AlertTo with a null AlertFrom opens a block, and
            // AlertFrom with a null AlertTo clears it.
            m.GetRepository<TaskChangeLog>().Add(new TaskChangeLog { Id = Guid.NewGuid(), TaskId = task.Id, BoardId = board.Id, AlertFrom = from, AlertTo = to, Date = date });
        }

        /// <summary>ToDo 08:00, Doing 10:00, blocked 12:00-14:00 and next day 06:00-07:00, Done next day 08:00.</summary>
        void Flow()
        {
            Move(0, 1, D0.AddHours(2));
            Move(1, 2, D0.AddDays(1));
            // Blocks of 2 hours (D0+4h to +6h) and 1 hour (+22h to +23h), 3 hours in all, both
            // inside the stay in Doing.
            Alert(null, "waiting", D0.AddHours(4));
            Alert("waiting", null, D0.AddHours(6));
            Alert(null, "parts", D0.AddHours(22));
            Alert("parts", null, D0.AddHours(23));
        }

        [Fact]
        public void LeadTimeRunsFromInputToClosedLessBlockedTimeWhenThatIsExcluded()
        {
            Flow();
            Assert.Equal(TimeSpan.FromHours(21), LeadCycleQueries.GetLeadTimeForTask(task.Id, board, m, true));
            Assert.Equal(TimeSpan.FromHours(24), LeadCycleQueries.GetLeadTimeForTask(task.Id, board, m));
        }

        [Fact]
        public void CycleTimeRunsThroughTheWipLanesLessBlockedTimeWhenThatIsExcluded()
        {
            Flow();
            // From Doing at D0+2h to Done at D0+24h is 22 hours; less 3 blocked hours gives 19.
            Assert.Equal(TimeSpan.FromHours(19), LeadCycleQueries.GetCycleTimeForTask(task.Id, board, m, true));
            Assert.Equal(TimeSpan.FromHours(22), LeadCycleQueries.GetCycleTimeForTask(task.Id, board, m));
            // The range from D0+2 days to +3 days lies after the task closed, so its cycle time
            // there is zero.
            Assert.Equal(TimeSpan.Zero, LeadCycleQueries.GetCycleTimeForTask(task.Id, board, m, D0.AddDays(2), D0.AddDays(3)));
        }

        [Fact]
        public void GridCellIsTheStayInTheLaneLessBlockedTimeAndTheBlockedTime()
        {
            Flow();
            var rows = board.Rows.Select(r => r.Id).ToList();
            // In Doing, over D0 to D0+1 day, the 22-hour stay less 3 blocked hours is 19, and the
            // 3 blocked hours are returned alongside it.
            Assert.Equal(Tuple.Create(TimeSpan.FromHours(19), TimeSpan.FromHours(3)),
                LeadCycleQueries.GetTaskTimeInColumn(m, task.Id, board.Id, Lane(1), D0, D0.AddDays(1), rows));
            // Done is entered exactly at the end of the range, so it gets no time within it.
            Assert.Equal(Tuple.Create(TimeSpan.Zero, TimeSpan.Zero),
                LeadCycleQueries.GetTaskTimeInColumn(m, task.Id, board.Id, Lane(2), D0, D0.AddDays(1), rows));
        }

        [Fact]
        public void BlockedTimeSkipsALeadingClearAndABlockStillOpen()
        {
            // Clearing x with no block open is skipped; a runs from 1h to 4h for 3 hours; b opens
            // at 5h, never closes and adds nothing.
            Alert("x", null, D0);
            Alert(null, "a", D0.AddHours(1));
            Alert("a", null, D0.AddHours(4));
            Alert(null, "b", D0.AddHours(5));
            Assert.Equal(TimeSpan.FromHours(3), LeadCycleQueries.GetBlockedTimeForTask(task.Id, m));
        }

        [Fact]
        public void TrackedTimeSumsTheActivitiesStartedInTheRange()
        {
            // Durations are in seconds: 1800 and 600 start within D0 to D0+1 day (the end counts),
            // giving 40 minutes; the 3600 at D0+9 days counts only with no range, for 100 minutes.
            foreach (var a in new[] { Tuple.Create(D0, 1800), Tuple.Create(D0.AddDays(1), 600), Tuple.Create(D0.AddDays(9), 3600) })
                m.GetRepository<LoggedActivity>().Add(new LoggedActivity { Id = Guid.NewGuid(), TaskId = task.Id, StartTime = a.Item1, EndTime = a.Item1, Duration = a.Item2 });
            Assert.Equal(TimeSpan.FromMinutes(40), TrackedTimeQueries.GetTrackedTimeForTask(task.Id, m, D0, D0.AddDays(1)));
            Assert.Equal(TimeSpan.FromMinutes(100), TrackedTimeQueries.GetTrackedTimeForTask(task.Id, m));
        }

        [Fact]
        public void DayLogDropsAnActivityRemovedFromIt()
        {
            // Registered before the controller is built; a fake with no values answers every
            // getter with null.
            container.RegisterInstance<IAuthenticationProvider>(Fake<IAuthenticationProvider>.Of(new Dictionary<string, object>()));
            // Starts today at 09:00 and lasts 600 seconds, so today's log shows 10 minutes.
            var activity = new LoggedActivity { Id = Guid.NewGuid(), TaskId = task.Id, UserId = user.Id, StartTime = DateTime.Today.AddHours(9), Duration = 600 };
            m.GetRepository<LoggedActivity>().Add(activity);
            var events = container.Resolve<IEventAggregator>();
            var dayLog = new DayLogController(events).DayLogVM;
            // Publishing WorkspaceOpenedEvent gives the day log the current user and memory
            // context, after which it is expected to show that user's activity.
            events.GetEvent<WorkspaceOpenedEvent>().Publish(Fake<IVelrevioWorkspaceContext>.Of(new Dictionary<string, object> {
                { "ClientContext", Fake<IVelrevioClientContext>.Of(new Dictionary<string, object> { { "CurrentUser", user } }) }, { "MemoryContext", m } }));
            Assert.Equal(TimeSpan.FromMinutes(10), dayLog.TotalTime);

            // Removing the activity by command is expected to reach the day log that is already
            // open, emptying its list and its total.
            Do<RemoveActivityCommand, RemoveActivityCommandArgs, RemoveActivityUndoCommandArgs>(dispatcher.ResolveCommand<RemoveActivityCommand>().BuildCommandArgs(m, activity.Id, ws.Id, null));

            Assert.Empty(dayLog.Activities);
            Assert.Equal(TimeSpan.Zero, dayLog.TotalTime);
        }

        [Fact]
        public void BurndownPathPlacesEachDayInTheMiddleOfItsColumnFromTheBottom()
        {
            // Days at chart columns 0 and 3 with values 120 and 40, drawn at height 300 against a
            // maximum of 120.
            var days = new List<Day> { new Day { NumberInChart = 0, Value = 120 }, new Day { NumberInChart = 3, Value = 40 } };
            var values = new List<PathValue>();
            // The expected x is 30 per column plus 15 to reach the middle (15 and 105); y is 300 -
            // value x 300 / 120 (0 and 200).
            Assert.Equal("M 15,0 105,200", StatisticsUtilityMethods.BuildPathString(300, 120, days, values));
            // Each PathValue's Top is its point's y less 20: -20 and 180.
            Assert.Equal(new[] { -20d, 180 }, values.Select(v => v.Top));
            // The CFD path closes the area: from the bottom-left corner through the points, down
            // to the bottom under the last point, and back to the start.
            Assert.Equal("M 0,300 15,0 105,200 105,300 0,300", StatisticsUtilityMethods.BuildCFDPathString(300, 120, days, null, d => d.Value));
        }

        [Fact]
        public void AxisGivesALastDayThatOpensAMonthAndAYearItsOwnCells()
        {
            var vm = new Reports.Burndowns.ViewModels.ChartViewModel();
            // Two days of one month and one of the next, which also opens a new year, so both
            // months and both years get a cell each, with month widths 58 and 28.
            StatisticsUtilityMethods.BuildBurndownXAxisValues(vm, new List<Day> { new Day { Date = new DateTime(2025, 12, 30) }, new Day { Date = new DateTime(2025, 12, 31) }, new Day { Date = new DateTime(2026, 1, 1) } });
            Assert.Equal(new[] { 58, 28 }, vm.XAxisMonths.Select(x => x.Width));
            Assert.Equal(new[] { "2025", "2026" }, vm.XAxisYears.Select(x => x.Value));
        }

        [Fact]
        public void VelocityIsThePointsBurntPerWeekOfRealDays()
        {
            // The third day is fake and is left out: 40 down to 25 over 14 days burns 15 points in
            // two weeks, 7.5 a week, with either flag.
            var days = new List<Day> { new Day { Date = D0, Value = 40 }, new Day { Date = D0.AddDays(14), Value = 25 }, new Day { Date = D0.AddDays(20), Value = 1, IsFakeDay = true } };
            Assert.Equal(7.5, StatisticsUtilityMethods.GetAverageDayVelocity(days, true));
            Assert.Equal(7.5, StatisticsUtilityMethods.GetAverageDayVelocity(days, false));
            // Over 7 days the same 15 points give 15 a week.
            days[1].Date = D0.AddDays(7);
            Assert.Equal(15, StatisticsUtilityMethods.GetAverageDayVelocity(days, false));
            // For a maximum of 50 the first three axis values are pinned as 55, 49 and 44.
            Assert.Equal(new[] { 55d, 49, 44 }, StatisticsUtilityMethods.GenerateBurnDownYAxisValues(50, true).Take(3));
        }

        [Fact]
        public void TaskIdsAreCollectedParentBeforeChildren()
        {
            var parent = new Task { Id = Guid.NewGuid() };
            var child = new Task { Id = Guid.NewGuid() };
            parent.ChildTasks.Add(child);
            var tasks = new List<Task>();
            // Ids and tasks come depth first, in input order: parent, its child, then the
            // constructor's task.
            Assert.Equal(new[] { parent.Id, child.Id, task.Id }, StatisticsUtilityMethods.CollectTaskIds(new[] { parent, task }, new List<Guid>(), tasks));
            Assert.Equal(new[] { parent, child, task }, tasks);
        }

        [Fact]
        public void ChartTitleNamesTheScopeOfEachReportMode()
        {
            var row = board.Rows.Single();
            // The setters switch the mode on the same filter; selected-row mode names the row in
            // quotes, and the three modes give three different titles.
            var filter = new ReportFilterViewModel { SelectedRowSetter = new FilterRowVM { ID = row.Id, RowName = row.Name }, ReportModeSetter = ReportMode.SelectedRow };
            var titles = new List<string> { StatisticsUtilityMethods.GetChartTitle(m, filter) };
            filter.ReportModeSetter = ReportMode.SelectedBoard;
            titles.Add(StatisticsUtilityMethods.GetChartTitle(m, filter));
            filter.ReportModeSetter = ReportMode.All;
            titles.Add(StatisticsUtilityMethods.GetChartTitle(m, filter));
            Assert.Contains("\"R1\"", titles[0]);
            Assert.Equal(3, titles.Distinct().Count());
        }
    }
}
