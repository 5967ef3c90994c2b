using System;
using System.Linq;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;
using Velrevio.Model;
using Velrevio.Model.Commands;
using Velrevio.Model.Commands.BoardCommands;
using Velrevio.Model.Commands.TaskCommands;
using Xunit;

namespace Velrevio.Tests
{
    /// <summary>
    /// The commands run as the program runs them on the in-memory workspace: args built by the
    /// command, undo args taken before, then LocalCommandDispatcher on a WorkspaceMemoryContext.
    /// </summary>
    public class ModelTests
    {
        const string Template = "<Board><Section Name='S' AllowSubtasks='false'><Lane Name='ToDo' Columns='1' LaneState='1'/>" +
            "<Lane Name='Doing' Columns='1' LaneState='2'/><Lane Name='Done' Columns='1' LaneState='3'/></Section><Row Name='R1'/></Board>";

        readonly UnityContainer container = new UnityContainer();
        readonly WorkspaceMemoryContext m = new WorkspaceMemoryContext("local://test");
        readonly LocalCommandDispatcher dispatcher;
        readonly User user = new User { Id = Guid.NewGuid(), Name = "ann" };
        readonly Workspace ws = new Workspace { Id = Guid.NewGuid(), Name = "ws" };
        readonly WorkspaceMember member;
        Board board;

        public ModelTests()
        {
            container.RegisterInstance<IEventAggregator>(new EventAggregator());
            container.RegisterType<IBoardTemplateSerializer, BoardTemplateSerializer>();
            dispatcher = new LocalCommandDispatcher(container, () => m);
            member = new WorkspaceMember { Id = Guid.NewGuid(), UserId = user.Id, User = user, PermissionLevel = 6 };
            ws.Members.Add(member);
            m.GetRepository<User>().Add(user);
            m.GetRepository<Workspace>().Add(ws);
            m.GetRepository<WorkspaceMember>().Add(member);
        }

        TU Do<TC, TA, TU>(TA args) where TC : VelrevioCommand<TA, TU> where TA : VelrevioCommandArgs where TU : VelrevioCommandUndoArgs
        {
            args.UserId = user.Id;
            var undo = dispatcher.ResolveCommand<TC>().BuildUndoCommandArgs(m, args);
            var result = dispatcher.ExecuteCommand<TC, TA, TU>(args);
            Assert.True(result.IsSuccessful, result.Exception?.ToString());
            return undo;
        }

        void Undo<TC, TA, TU>(TU undo) where TC : VelrevioCommand<TA, TU> where TA : VelrevioCommandArgs where TU : VelrevioCommandUndoArgs
        {
            dispatcher.ResolveCommand<TC>().UpdateUndoArgsBeforeUndo(m, undo);
            var result = dispatcher.ExecuteUndoCommand<TC, TA, TU>(undo);
            Assert.True(result.IsSuccessful, result.Exception?.ToString());
        }

        T Cmd<T>() { return dispatcher.ResolveCommand<T>(); }

        Board AddBoard()
        {
            var args = Cmd<AddBoardCommand>().BuildCommandArgs(m, user.Id, ws.Id, "B", null, Template, -1);
            Do<AddBoardCommand, AddBoardCommandArgs, AddBoardUndoCommandArgs>(args);
            return board = m.GetRepository<Board>().Exact(args.NewBoardId);
        }

        BoardColumn Column(int lane) { return board.OrderedSections.First().OrderedLanes[lane].OrderedColumns.First(); }
        BoardSectionRow Cell() { return board.OrderedRows.First().OrderedSectionRows.First(); }

        Task AddTask(string name, int lane = 0)
        {
            var id = Guid.NewGuid();
            var args = Cmd<AddTaskToBoardCommand>().BuildCommandArgs(m, user.Id, ws.Id, id, name, Column(lane).Id, Cell().Id, null, null, null, "d", 2, 8, null, -1, null, null, false, null, null, true);
            Do<AddTaskToBoardCommand, AddTaskToBoardCommandArgs, AddTaskToBoardUndoCommandArgs>(args);
            return m.GetRepository<Task>().Exact(id);
        }

        TaskReference RefOf(Task t) { return board.TaskReferences.Single(tr => tr.TaskId == t.Id); }

        [Fact]
        public void AddBoardBuildsItsStructureFromTheTemplate()
        {
            AddBoard();
            Assert.Same(board, ws.OrderedBoards.Single());
            Assert.Equal(new[] { "ToDo", "Doing", "Done" }, board.OrderedSections.Single().OrderedLanes.Select(l => l.Name));
            Assert.Equal((int)LaneState.WIP, board.OrderedSections.Single().OrderedLanes[1].LaneState);
            Assert.Equal("R1", board.OrderedRows.Single().Name);
            Assert.Same(board.OrderedSections.Single(), Cell().Section);
        }

        [Fact]
        public void AddTaskPutsACardInTheCellAndLogsIt()
        {
            AddBoard();
            var task = AddTask("t1");
            var tr = RefOf(task);
            Assert.Equal(new object[] { "t1", ws.Id, Column(0).Id, Cell().Id }, new object[] { task.Name, task.WorkspaceId, tr.ColumnId, tr.SectionRowId });
            Assert.Contains(task, ws.Tasks);
            Assert.Contains(m.GetRepository<RemainingWorkChange>().GetAll(), c => c.TaskId == task.Id && c.EstimationChange == 8);
        }

        [Fact]
        public void MoveTaskChangesItsColumnLogsTheMoveAndUndoPutsItBack()
        {
            AddBoard();
            var task = AddTask("t1");
            var tr = RefOf(task);
            var args = Cmd<MoveTaskCommand>().BuildCommandArgs(m, user.Id, board.Id, task.Id, tr.Id, Column(2).Id, Cell().Id, 0, true);
            var undo = Do<MoveTaskCommand, MoveTaskCommandArgs, MoveTaskUndoCommandArgs>(args);
            Assert.Equal(Column(2).Id, RefOf(task).ColumnId);
            var log = m.GetRepository<TaskMoveLog>().GetAll().Single(l => l.ActionId == args.ActionId);
            Assert.Equal(new Guid?[] { Column(0).Lane.Id, Column(2).Lane.Id }, new[] { log.LaneFromId, log.LaneToId });

            Undo<MoveTaskCommand, MoveTaskCommandArgs, MoveTaskUndoCommandArgs>(undo);
            Assert.Equal(Column(0).Id, RefOf(task).ColumnId);
            Assert.DoesNotContain(m.GetRepository<TaskMoveLog>().GetAll(), l => l.ActionId == args.ActionId);
        }
    }
}
