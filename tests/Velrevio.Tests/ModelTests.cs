/*
 * Runs the model's commands against an in-memory workspace and checks the entities they leave in
 * it. The constructor registers the event aggregator, the template serializer and one shared
 * authentication provider in a Unity container. It builds a LocalCommandDispatcher that always
 * works on the context m and seeds m with one user who is a member of workspace ws. Do takes a
 * command's undo args before executing it and returns them for Undo. AddBoard sets the board
 * field, which Column, Cell, AddTask and RefOf then read, so most tests begin with AddBoard.
 */
using System;
using System.Linq;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;
using Velrevio.Model;
using Velrevio.Model.Commands;
using System.Collections.Generic;
using Velrevio.Model.Commands.BoardCommands;
using Velrevio.Model.Commands.CategoryCommands;
using Velrevio.Model.Commands.StatisticsCommands;
using Velrevio.Model.Commands.WorkspaceCommands;
using Velrevio.Model.DTOs;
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
        /// <summary>
        /// One section S with subtasks off holds three lanes of one column each, with LaneState 1,
        /// 2 and 3, and the board has one row R1. Tests that need subtasks swap AllowSubtasks to
        /// 'true' in this text.
        /// </summary>
        const string Template = "<Board><Section Name='S' AllowSubtasks='false'><Lane Name='ToDo' Columns='1' LaneState='1'/>" +
            "<Lane Name='Doing' Columns='1' LaneState='2'/><Lane Name='Done' Columns='1' LaneState='3'/></Section><Row Name='R1'/></Board>";

        readonly UnityContainer container = new UnityContainer();
        /// <summary>
        /// The dispatcher's context factory returns this one instance, so every command and every
        /// assertion sees the same in-memory data.
        /// </summary>
        readonly WorkspaceMemoryContext m = new WorkspaceMemoryContext("local://test");
        readonly LocalCommandDispatcher dispatcher;
        readonly User user = new User { Id = Guid.NewGuid(), Name = "ann" };
        readonly Workspace ws = new Workspace { Id = Guid.NewGuid(), Name = "ws" };
        readonly WorkspaceMember member;
        /// <summary>
        /// Set by AddBoard to the board added last; Column and Cell read this field, so after a
        /// second AddBoard they refer to the second board.
        /// </summary>
        Board board;

        public ModelTests()
        {
            container.RegisterInstance<IEventAggregator>(new EventAggregator());
            container.RegisterType<IBoardTemplateSerializer, BoardTemplateSerializer>();
            // ContainerControlledLifetimeManager makes every resolve return the same provider
            // instance.
            container.RegisterType<IAuthenticationProvider, AuthenticationProvider>(new ContainerControlledLifetimeManager());
            dispatcher = new LocalCommandDispatcher(container, () => m);
            // The same member object goes into ws.Members and into m's repository, so it is found
            // through either path.
            member = new WorkspaceMember { Id = Guid.NewGuid(), UserId = user.Id, User = user, PermissionLevel = 6 };
            ws.Members.Add(member);
            m.GetRepository<User>().Add(user);
            m.GetRepository<Workspace>().Add(ws);
            m.GetRepository<WorkspaceMember>().Add(member);
        }

        /// <summary>
        /// Sets the acting user on args first, then takes the undo args from m before the command
        /// executes, so they describe the state the command is about to change. A failed result
        /// fails the test with the exception as its message, and the undo args are returned for
        /// Undo.
        /// </summary>
        TU Do<TC, TA, TU>(TA args) where TC : VelrevioCommand<TA, TU> where TA : VelrevioCommandArgs where TU : VelrevioCommandUndoArgs
        {
            args.UserId = user.Id;
            var undo = dispatcher.ResolveCommand<TC>().BuildUndoCommandArgs(m, args);
            var result = dispatcher.ExecuteCommand<TC, TA, TU>(args);
            Assert.True(result.IsSuccessful, result.Exception?.ToString());
            return undo;
        }

        /// <summary>
        /// Calls UpdateUndoArgsBeforeUndo on m with the stored args first and then executes the
        /// undo, in that order; a failed result fails the test.
        /// </summary>
        void Undo<TC, TA, TU>(TU undo) where TC : VelrevioCommand<TA, TU> where TA : VelrevioCommandArgs where TU : VelrevioCommandUndoArgs
        {
            dispatcher.ResolveCommand<TC>().UpdateUndoArgsBeforeUndo(m, undo);
            var result = dispatcher.ExecuteUndoCommand<TC, TA, TU>(undo);
            Assert.True(result.IsSuccessful, result.Exception?.ToString());
        }

        T Cmd<T>() { return dispatcher.ResolveCommand<T>(); }

        Board AddBoard(string template = Template)
        {
            // Builds args for a board named "B" in ws from the given template; the args carry the
            // new board's id, which is then used to fetch the board from m.
            var args = Cmd<AddBoardCommand>().BuildCommandArgs(m, user.Id, ws.Id, "B", null, template, -1);
            Do<AddBoardCommand, AddBoardCommandArgs, AddBoardUndoCommandArgs>(args);
            // Stores the new board in the shared field as well as returning it.
            return board = m.GetRepository<Board>().Exact(args.NewBoardId);
        }

        BoardColumn Column(int lane) { return board.OrderedSections.First().OrderedLanes[lane].OrderedColumns.First(); }
        /// <summary>
        /// Section-row of the board's first row in its first section: the cell where AddTask places
        /// cards.
        /// </summary>
        BoardSectionRow Cell() { return board.OrderedRows.First().OrderedSectionRows.First(); }

        Task AddTask(string name, int lane = 0)
        {
            var id = Guid.NewGuid();
            // The task id is chosen here so the task can be fetched afterwards. Among the fixed
            // arguments is description "d", and the 8 shows up as the task's first
            // RemainingWorkChange (see the next test).
            var args = Cmd<AddTaskToBoardCommand>().BuildCommandArgs(m, user.Id, ws.Id, id, name, Column(lane).Id, Cell().Id, null, null, null, "d", 2, 8, null, -1, null, null, false, null, null, true);
            Do<AddTaskToBoardCommand, AddTaskToBoardCommandArgs, AddTaskToBoardUndoCommandArgs>(args);
            return m.GetRepository<Task>().Exact(id);
        }

        /// <summary>
        /// Single throws unless the current board holds exactly one card for the task.
        /// </summary>
        TaskReference RefOf(Task t) { return board.TaskReferences.Single(tr => tr.TaskId == t.Id); }

        [Fact]
        public void AddBoardBuildsItsStructureFromTheTemplate()
        {
            AddBoard();
            Assert.Same(board, ws.OrderedBoards.Single());
            Assert.Equal(new[] { "ToDo", "Doing", "Done" }, board.OrderedSections.Single().OrderedLanes.Select(l => l.Name));
            // Lane 1 is Doing, whose template LaneState '2' equals LaneState.WIP.
            Assert.Equal((int)LaneState.WIP, board.OrderedSections.Single().OrderedLanes[1].LaneState);
            Assert.Equal("R1", board.OrderedRows.Single().Name);
            // A row's section-rows point back to the board's sections, here the single section S.
            Assert.Same(board.OrderedSections.Single(), Cell().Section);
        }

        [Fact]
        public void AddTaskPutsACardInTheCellAndLogsIt()
        {
            AddBoard();
            var task = AddTask("t1");
            var tr = RefOf(task);
            // The card lands in column 0 and the single cell, and the task belongs to ws.
            Assert.Equal(new object[] { "t1", ws.Id, Column(0).Id, Cell().Id }, new object[] { task.Name, task.WorkspaceId, tr.ColumnId, tr.SectionRowId });
            Assert.Contains(task, ws.Tasks);
            // Adding a task with estimate 8 records a RemainingWorkChange of +8 for it.
            Assert.Contains(m.GetRepository<RemainingWorkChange>().GetAll(), c => c.TaskId == task.Id && c.EstimationChange == 8);
        }

        [Fact]
        public void MoveTaskChangesItsColumnLogsTheMoveAndUndoPutsItBack()
        {
            AddBoard();
            var task = AddTask("t1");
            var tr = RefOf(task);
            // The target is Column(2), the Done lane; the move's ActionId is set on the args and
            // is used below to find its log entry.
            var args = Cmd<MoveTaskCommand>().BuildCommandArgs(m, user.Id, board.Id, task.Id, tr.Id, Column(2).Id, Cell().Id, 0, true);
            var undo = Do<MoveTaskCommand, MoveTaskCommandArgs, MoveTaskUndoCommandArgs>(args);
            Assert.Equal(Column(2).Id, RefOf(task).ColumnId);
            var log = m.GetRepository<TaskMoveLog>().GetAll().Single(l => l.ActionId == args.ActionId);
            Assert.Equal(new Guid?[] { Column(0).Lane.Id, Column(2).Lane.Id }, new[] { log.LaneFromId, log.LaneToId });

            Undo<MoveTaskCommand, MoveTaskCommandArgs, MoveTaskUndoCommandArgs>(undo);
            Assert.Equal(Column(0).Id, RefOf(task).ColumnId);
            // Undo moves the card back and also deletes the log entry that carries the move's
            // ActionId.
            Assert.DoesNotContain(m.GetRepository<TaskMoveLog>().GetAll(), l => l.ActionId == args.ActionId);
        }
        [Fact]
        public void WorkspaceMembersAreAddedUpdatedAndRemoved()
        {
            var bob = new User { Id = Guid.NewGuid(), Name = "bob" };
            m.GetRepository<User>().Add(bob);
            // bob exists in m as a user but becomes a member of ws only through
            // AddWorkspaceUserCommand.
            Do<AddWorkspaceUserCommand, AddWorkspaceUserCommandArgs, AddWorkspaceUserUndoCommandArgs>(Cmd<AddWorkspaceUserCommand>().BuildCommandArgs(m, user.Id, ws.Id, bob.Id));
            var bobMember = ws.Members.Single(x => x.UserId == bob.Id);
            Do<UpdateWorkspaceMemberCommand, UpdateWorkspaceMemberCommandArgs, UpdateWorkspaceMemberUndoCommandArgs>(
                Cmd<UpdateWorkspaceMemberCommand>().BuildCommandArgs(m, user.Id, bobMember.Id, 4, false, "b@x", 1, 0.5, true, false, true));
            // Of the update's arguments, 4 becomes PermissionLevel, false IsVisibleInTeam, "b@x"
            // Email and 0.5 EffortFactor.
            Assert.Equal(new object[] { 4, false, "b@x", 0.5 }, new object[] { bobMember.PermissionLevel, bobMember.IsVisibleInTeam, bobMember.Email, bobMember.EffortFactor });

            AddBoard();
            var task = AddTask("t1");
            // Assigns the task to bob's membership so that the removal below has an assignment to
            // clear.
            Do<AssignTaskCommand, AssignTaskCommandArgs, AssignTaskUndoCommandArgs>(Cmd<AssignTaskCommand>().BuildCommandArgs(m, board.Id, user.Id, task.Id, bobMember.Id, ws.Id, true));
            Do<RemoveWorkspaceUserCommand, RemoveWorkspaceUserCommandArgs, RemoveWorkspaceUserUndoCommandArgs>(Cmd<RemoveWorkspaceUserCommand>().BuildCommandArgs(m, user.Id, ws.Id, bob.Id));
            Assert.DoesNotContain(bobMember, ws.Members);
            // Removing bob's membership clears the task's assignment in both the navigation
            // property and the foreign key.
            Assert.Null(task.AssignedTo);
            Assert.Null(task.AssignedToId);

            Do<UpdateWorkspaceCommand, UpdateWorkspaceCommandArgs, UpdateWorkspaceUndoCommandArgs>(Cmd<UpdateWorkspaceCommand>().BuildCommandArgs(m, user.Id, ws.Id, true, "renamed"));
            // UpdateWorkspace sets both the name and ForcePermissions in one command.
            Assert.Equal(new object[] { "renamed", true }, new object[] { ws.Name, ws.ForcePermissions });
        }

        [Fact]
        public void UndoingAMemberRemovalBringsTheMemberBackWithTheirTasks()
        {
            var bob = new User { Id = Guid.NewGuid(), Name = "bob" };
            m.GetRepository<User>().Add(bob);
            Do<AddWorkspaceUserCommand, AddWorkspaceUserCommandArgs, AddWorkspaceUserUndoCommandArgs>(Cmd<AddWorkspaceUserCommand>().BuildCommandArgs(m, user.Id, ws.Id, bob.Id));
            var bobMemberId = ws.Members.Single(x => x.UserId == bob.Id).Id;
            AddBoard();
            var task = AddTask("t1");
            Do<AssignTaskCommand, AssignTaskCommandArgs, AssignTaskUndoCommandArgs>(Cmd<AssignTaskCommand>().BuildCommandArgs(m, board.Id, user.Id, task.Id, bobMemberId, ws.Id, true));
            // The undo args are taken while bob is still a member and the task is still assigned
            // to him.
            var undo = Do<RemoveWorkspaceUserCommand, RemoveWorkspaceUserCommandArgs, RemoveWorkspaceUserUndoCommandArgs>(Cmd<RemoveWorkspaceUserCommand>().BuildCommandArgs(m, user.Id, ws.Id, bob.Id));

            Undo<RemoveWorkspaceUserCommand, RemoveWorkspaceUserCommandArgs, RemoveWorkspaceUserUndoCommandArgs>(undo);
            // The member comes back with the same Id and linked to the same User object, not a new
            // one.
            Assert.Same(bob, ws.Members.Single(x => x.Id == bobMemberId).User);
            // The task's assignment points at the restored membership again.
            Assert.Equal(bobMemberId, task.AssignedTo.Id);
        }

        [Fact]
        public void RenamingAWorkspaceKeepsItsMembersPermissionLevels()
        {
            var bob = new User { Id = Guid.NewGuid(), Name = "bob" };
            m.GetRepository<User>().Add(bob);
            Do<AddWorkspaceUserCommand, AddWorkspaceUserCommandArgs, AddWorkspaceUserUndoCommandArgs>(Cmd<AddWorkspaceUserCommand>().BuildCommandArgs(m, user.Id, ws.Id, bob.Id));
            Do<UpdateWorkspaceCommand, UpdateWorkspaceCommandArgs, UpdateWorkspaceUndoCommandArgs>(Cmd<UpdateWorkspaceCommand>().BuildCommandArgs(m, user.Id, ws.Id, true, "renamed"));
            // Renaming leaves the owner's level 6 and bob's level 4 from AddWorkspaceUser
            // untouched.
            Assert.Equal(new[] { 6, 4 }, new[] { member.PermissionLevel, ws.Members.Single(x => x.UserId == bob.Id).PermissionLevel });
        }

        [Fact]
        public void BoardsAreMovedAndArchived()
        {
            var first = AddBoard();
            var second = AddBoard();
            // Moving the second board to position 0 puts it ahead of the first in OrderedBoards.
            Do<MoveBoardCommand, MoveBoardCommandArgs, MoveBoardUndoCommandArgs>(Cmd<MoveBoardCommand>().BuildCommandArgs(m, ws.Id, user.Id, second.Id, 0));
            Assert.Equal(new[] { second, first }, ws.OrderedBoards.ToArray());
            Do<RemoveBoardCommand, RemoveBoardCommandArgs, RemoveBoardUndoCommandArgs>(Cmd<RemoveBoardCommand>().BuildCommandArgs(m, user.Id, ws.Id, first.Id));
            Assert.Equal(new[] { second }, ws.Boards.ToArray());
            // The removed board is kept as an ArchivedBoard, and its columns are deleted from m.
            Assert.Contains(m.GetRepository<ArchivedBoard>().GetAll(), b => b.Id == first.Id);
            Assert.DoesNotContain(m.GetRepository<BoardColumn>().GetAll(), c => c.Lane.Section.BoardId == first.Id);
        }

        [Fact]
        public void ATaskMovedToABoardWhoseRowsAreAllHiddenLandsInItsFirstColumn()
        {
            AddBoard();
            var task = AddTask("t1");
            var target = AddBoard();
            // Hides the target board's only row, so it has no visible row for the card.
            Do<ChangeRowVisibilityCommand, ChangeRowVisibilityCommandArgs, ChangeRowVisibilityUndoCommandArgs>(Cmd<ChangeRowVisibilityCommand>().BuildCommandArgs(m, target.OrderedRows.Single().Id, true));
            Do<MoveTaskToBoardCommand, MoveTaskToBoardCommandArgs, MoveTaskToBoardUndoCommandArgs>(Cmd<MoveTaskToBoardCommand>().BuildCommandArgs(m, target.Id, task.Id, user.Id, true));
            // Column reads the board field, which AddBoard set to target, so this is target's
            // first column: the card lands there even though its only row is hidden.
            Assert.Equal(Column(0).Id, target.TaskReferences.Single(tr => tr.TaskId == task.Id).ColumnId);
        }

        [Fact]
        public void RowsAreAddedHiddenMovedAndRemovedWithTheirTasks()
        {
            AddBoard();
            // Adds row "R0"; the final 0 is its position.
            var args = Cmd<AddRowCommand>().BuildCommandArgs(m, user.Id, board.Id, "R0", null, null, null, false, 0);
            Do<AddRowCommand, AddRowCommandArgs, AddRowUndoCommandArgs>(args);
            // Position 0 puts R0 ahead of R1.
            var r0 = board.OrderedRows.First();
            Assert.Equal("R0", r0.Name);
            // A new row gets one section-row for each section of the board.
            Assert.Equal(board.OrderedSections.Count(), r0.OrderedSectionRows.Count());
            Do<ChangeRowVisibilityCommand, ChangeRowVisibilityCommandArgs, ChangeRowVisibilityUndoCommandArgs>(Cmd<ChangeRowVisibilityCommand>().BuildCommandArgs(m, r0.Id, true));
            Assert.True(r0.IsHidden);
            // Moving R0 to position 2 of two rows puts it last.
            Do<MoveRowCommand, MoveRowCommandArgs, MoveRowUndoCommandArgs>(Cmd<MoveRowCommand>().BuildCommandArgs(m, user.Id, board.Id, r0.Id, 2));
            Assert.Equal(new[] { "R1", "R0" }, board.OrderedRows.Select(r => r.Name));

            // Cell() reads the first row, which after the move is R1, so the task is placed in R1.
            var task = AddTask("t1");
            var r1 = board.OrderedRows.First();
            // Removing R1 removes its task from the Task repository and keeps it as an
            // ArchivedTask.
            Do<RemoveRowCommand, RemoveRowCommandArgs, RemoveRowUndoCommandArgs>(Cmd<RemoveRowCommand>().BuildCommandArgs(m, user.Id, board.Id, r1.Id, true));
            Assert.Equal(new[] { r0 }, board.Rows.ToArray());
            Assert.DoesNotContain(task, m.GetRepository<Task>().GetAll());
            Assert.Contains(m.GetRepository<ArchivedTask>().GetAll(), t => t.Id == task.Id);
        }

        [Fact]
        public void UndoingARowRemovalBringsBackTheStorysSubtasksWithAndWithoutACard()
        {
            AddBoard(Template.Replace("AllowSubtasks='false'", "AllowSubtasks='true'"));
            var story = AddTask("story");
            // Adds two subtasks under the story: one with the flag that gives it a card and one
            // without.
            foreach (var (name, card) in new[] { ("card", true), ("plain", false) })
                Do<AddTaskCommand, AddTaskCommandArgs, AddTaskUndoCommandArgs>(Cmd<AddTaskCommand>().BuildCommandArgs(m, user.Id, board.Id, ws.Id, Guid.NewGuid(), name, story.Id, board.OrderedRows.First().Id, Column(1).Id, Cell().Id,
                    null, null, null, null, null, null, null, card, null, null, false, -1, null, null, true));
            // The undo args are taken while both subtasks still exist.
            var undo = Do<RemoveRowCommand, RemoveRowCommandArgs, RemoveRowUndoCommandArgs>(Cmd<RemoveRowCommand>().BuildCommandArgs(m, user.Id, board.Id, board.OrderedRows.First().Id, true));
            Undo<RemoveRowCommand, RemoveRowCommandArgs, RemoveRowUndoCommandArgs>(undo);
            // Names are sorted so the check does not depend on the order in which the children
            // come back.
            Assert.Equal(new[] { "card", "plain" }, m.GetRepository<Task>().Exact(story.Id).ChildTasks.Select(t => t.Name).OrderBy(n => n));
        }

        [Fact]
        public void SectionsAreAddedMovedAndRemoved()
        {
            AddBoard();
            // Adds section "S2" with limit 3.
            Do<AddSectionCommand, AddSectionCommandArgs, AddSectionUndoCommandArgs>(Cmd<AddSectionCommand>().BuildCommandArgs(m, user.Id, board.Id, "S2", 3, false, -1));
            var s2 = board.OrderedSections.Last();
            Assert.Equal(new object[] { "S2", 3 }, new object[] { s2.Name, s2.Limit });
            // The existing row gets a section-row for the new section.
            Assert.Contains(board.OrderedRows.Single().OrderedSectionRows, sr => sr.SectionId == s2.Id);
            Do<MoveSectionCommand, MoveSectionCommandArgs, MoveSectionUndoCommandArgs>(Cmd<MoveSectionCommand>().BuildCommandArgs(m, user.Id, board.Id, s2.Id, 0));
            Assert.Same(s2, board.OrderedSections.First());
            Do<RemoveSectionCommand, RemoveSectionCommandArgs, RemoveSectionUndoCommandArgs>(Cmd<RemoveSectionCommand>().BuildCommandArgs(m, user.Id, board.Id, s2.Id));
            Assert.Equal(new[] { "S" }, board.Sections.Select(s => s.Name));
            // Removing the section also removes its section-row from the row.
            Assert.DoesNotContain(board.OrderedRows.Single().OrderedSectionRows, sr => sr.SectionId == s2.Id);
        }

        [Fact]
        public void LanesAndMemberLimitsAreManaged()
        {
            AddBoard();
            var section = board.OrderedSections.Single();
            // Adds lane "Test" with limit 2 and one column; the next line finds it at index 1.
            Do<AddLaneCommand, AddLaneCommandArgs, AddLaneUndoCommandArgs>(Cmd<AddLaneCommand>().BuildCommandArgs(m, user.Id, section.Id, "Test", 2, 1));
            var lane = section.OrderedLanes[1];
            Assert.Equal(new object[] { "Test", 2, 1 }, new object[] { lane.Name, lane.Limit, lane.Columns.Count });
            Do<UpdateLaneCommand, UpdateLaneCommandArgs, UpdateLaneUndoCommandArgs>(Cmd<UpdateLaneCommand>().BuildCommandArgs(m, user.Id, lane.Id, "Check", 4, 2, 1, true, (int)LaneState.WIP, "dod", "#fff"));
            // The 2 and 1 after limit 4 in the update add up to the lane's 3 columns.
            Assert.Equal(new object[] { "Check", 4, 3, (int)LaneState.WIP }, new object[] { lane.Name, lane.Limit, lane.Columns.Count, lane.LaneState });
            // Position 4 is past the last lane, and the lane ends up last.
            Do<MoveLaneCommand, MoveLaneCommandArgs, MoveLaneUndoCommandArgs>(Cmd<MoveLaneCommand>().BuildCommandArgs(m, user.Id, board.Id, section.Id, section.Id, lane.Id, 4));
            Assert.Same(lane, section.OrderedLanes.Last());

            // Sets a member limit of 2 on the lane for the owner's membership.
            var limitArgs = Cmd<AddLaneMemberLimitCommand>().BuildCommandArgs(m, user.Id, member.Id, lane.Id, 2);
            Do<AddLaneMemberLimitCommand, AddLaneMemberLimitCommandArgs, AddLaneMemberLimitCommandUndoArgs>(limitArgs);
            var limit = lane.MemberLimits.Single();
            Do<UpdateMemberLaneLimitCommand, UpdateMemberLaneLimitCommandArgs, UpdateMemberLaneLimitCommandUndoArgs>(Cmd<UpdateMemberLaneLimitCommand>().BuildCommandArgs(m, user.Id, limit.Id, 5));
            Assert.Equal(5, limit.Limit);
            Do<RemoveMemberLaneLimitCommand, RemoveMemberLaneLimitCommandArgs, RemoveMemberLaneLimitCommandUndoArgs>(Cmd<RemoveMemberLaneLimitCommand>().BuildCommandArgs(m, user.Id, limit.Id));
            Assert.Empty(lane.MemberLimits);

            // Removing the lane keeps it as an ArchivedBoardLane and leaves the template's three
            // lanes.
            Do<RemoveLaneCommand, RemoveLaneCommandArgs, RemoveLaneUndoCommandArgs>(Cmd<RemoveLaneCommand>().BuildCommandArgs(m, user.Id, section.Id, lane.Id));
            Assert.Equal(new[] { "ToDo", "Doing", "Done" }, section.OrderedLanes.Select(l => l.Name));
            Assert.Contains(m.GetRepository<ArchivedBoardLane>().GetAll(), l => l.Id == lane.Id);
        }

        [Fact]
        public void ALaneGivenMoreWorkAndQueueColumnsGetsTheColumnIdsItAskedFor()
        {
            AddBoard();
            var lane = Column(1).Lane;
            var args = Cmd<UpdateLaneCommand>().BuildCommandArgs(m, user.Id, lane.Id, "Doing", 4, 2, 1, true, (int)LaneState.WIP, "dod", "#fff");
            Do<UpdateLaneCommand, UpdateLaneCommandArgs, UpdateLaneUndoCommandArgs>(args);
            // BuildCommandArgs fills DesiredList with the ids of the columns the lane should have;
            // after the command runs, the lane's ordered columns have exactly those ids in that
            // order.
            Assert.Equal(args.DesiredList, lane.OrderedColumns.Select(c => c.Id));
        }

        [Fact]
        public void RenameAssignAndUnassignATask()
        {
            AddBoard();
            var task = AddTask("t1");
            Do<RenameTaskCommand, RenameTaskCommandArgs, RenameTaskUndoCommandArgs>(Cmd<RenameTaskCommand>().BuildCommandArgs(m, user.Id, task.Id, board.Id, "t2", true, true));
            Assert.Equal("t2", task.Name);
            // The rename is logged as a TaskChangeLog with the old and new names.
            Assert.Contains(m.GetRepository<TaskChangeLog>().GetAll(), l => l.TaskId == task.Id && l.NameFrom == "t1" && l.NameTo == "t2");
            Do<AssignTaskCommand, AssignTaskCommandArgs, AssignTaskUndoCommandArgs>(Cmd<AssignTaskCommand>().BuildCommandArgs(m, board.Id, user.Id, task.Id, member.Id, ws.Id, true));
            Assert.Same(member, task.AssignedTo);
            // Assignment updates both sides: the task points at the member and the member's Tasks
            // holds the task.
            Assert.Contains(task, member.Tasks);
            Do<UnassignTaskCommand, UnassignTaskCommandArgs, UnassignTaskUndoCommandArgs>(Cmd<UnassignTaskCommand>().BuildCommandArgs(m, board.Id, task.Id, ws.Id, user.Id, true));
            Assert.Null(task.AssignedToId);
            // Unassigning clears the foreign key and removes the task from the member's Tasks.
            Assert.DoesNotContain(task, member.Tasks);
        }

        [Fact]
        public void ArchiveATaskAndUndoIt()
        {
            AddBoard();
            var task = AddTask("t1");
            var tr = RefOf(task);
            // ArchiveTaskCommand uses the same args types as RemoveTaskFromBoardCommand and is
            // given the card's id, not the task's.
            var undo = Do<ArchiveTaskCommand, RemoveTaskCommandArgs, RemoveTaskCommandUndoArgs>(Cmd<ArchiveTaskCommand>().BuildCommandArgs(m, user.Id, tr.Id, true));
            Assert.DoesNotContain(task, m.GetRepository<Task>().GetAll());
            Assert.Empty(board.TaskReferences);
            // The task leaves the Task repository and the board's cards. The ArchivedTask has
            // IsDeleted true, and the card is kept as an ArchivedTaskReference.
            Assert.True(m.GetRepository<ArchivedTask>().Exact(task.Id).IsDeleted);
            Assert.Contains(m.GetRepository<ArchivedTaskReference>().GetAll(), a => a.Id == tr.Id);

            Undo<ArchiveTaskCommand, RemoveTaskCommandArgs, RemoveTaskCommandUndoArgs>(undo);
            var back = m.GetRepository<Task>().Exact(task.Id);
            // Undo brings the task back with a card in its original column and removes the
            // ArchivedTask.
            Assert.Equal(Column(0).Id, RefOf(back).ColumnId);
            Assert.Null(m.GetRepository<ArchivedTask>().ExactOrNull(task.Id));
        }

        [Fact]
        public void DeleteATaskKeepsItHiddenAndRestoreBringsAnArchivedOneBack()
        {
            AddBoard();
            var deleted = AddTask("gone");
            Do<RemoveTaskFromBoardCommand, RemoveTaskCommandArgs, RemoveTaskCommandUndoArgs>(Cmd<RemoveTaskFromBoardCommand>().BuildCommandArgs(m, user.Id, RefOf(deleted).Id, true));
            // RemoveTaskFromBoardCommand leaves an ArchivedTask with IsDeleted false, the opposite
            // of ArchiveTaskCommand above.
            Assert.False(m.GetRepository<ArchivedTask>().Exact(deleted.Id).IsDeleted);
            Assert.Null(m.GetRepository<Task>().ExactOrNull(deleted.Id));

            var task = AddTask("t1");
            Do<ArchiveTaskCommand, RemoveTaskCommandArgs, RemoveTaskCommandUndoArgs>(Cmd<ArchiveTaskCommand>().BuildCommandArgs(m, user.Id, RefOf(task).Id, true));
            // The empty arrays stand for an archived task with no subtasks, comments, attachments
            // or logged activity.
            var dto = new ArchivedTaskDetailsDto
            {
                ArchivedTask = m.GetRepository<ArchivedTask>().Exact(task.Id), ArchivedTasks = new ArchivedTask[0],
                Comments = new ArchivedComment[0], Attachments = new ArchivedAttachment[0], LoggedActivities = new ArchivedLoggedActivity[0]
            };
            Do<RestoreTaskFromArchiveCommand, RestoreTaskFromArchiveArgs, RestoreTaskFromArchiveUndoArgs>(Cmd<RestoreTaskFromArchiveCommand>().BuildCommandArgs(m, ws.Id, user.Id, dto, board.Id));
            var back = m.GetRepository<Task>().Exact(task.Id);
            Assert.Equal("t1", back.Name);
            // The restored task gets exactly one card on the board given to the restore.
            Assert.Single(board.TaskReferences, tr => tr.TaskId == task.Id);
            Assert.Null(m.GetRepository<ArchivedTask>().ExactOrNull(task.Id));
        }

        [Fact]
        public void SubtasksGoUnderTheirStory()
        {
            AddBoard(Template.Replace("AllowSubtasks='false'", "AllowSubtasks='true'"));
            var story = AddTask("story");
            var id = Guid.NewGuid();
            // The subtask is given the story as its parent and placed in the first row, in Doing's
            // column and Cell().
            var args = Cmd<AddTaskCommand>().BuildCommandArgs(m, user.Id, board.Id, ws.Id, id, "sub", story.Id, board.OrderedRows.First().Id, Column(1).Id, Cell().Id,
                null, null, null, null, null, null, null, true, null, null, false, -1, null, null, true);
            Do<AddTaskCommand, AddTaskCommandArgs, AddTaskUndoCommandArgs>(args);
            var sub = m.GetRepository<Task>().Exact(id);
            Assert.Same(story, sub.ParentTask);
            // The story's OrderedChildTasks then holds only the subtask.
            Assert.Equal(new[] { sub }, story.OrderedChildTasks.ToArray());
            // The subtask has its own card in the column given to it.
            Assert.Equal(Column(1).Id, RefOf(sub).ColumnId);
        }

        [Fact]
        public void MovingAStoryToAnotherBoardTakesItsSubtasksWorkOffOnce()
        {
            // The work of a card in a board's last section is not counted, so the board gets a second one.
            AddBoard(Template.Replace("<Row", "<Section Name='Done' AllowSubtasks='false'><Lane Name='Closed' Columns='1' LaneState='3'/></Section><Row"));
            var story = AddTask("story");
            var subId = Guid.NewGuid();
            // The subtask starts in column 0 of the first section, which is not the last section,
            // so its work is counted on this board.
            Do<AddTaskCommand, AddTaskCommandArgs, AddTaskUndoCommandArgs>(Cmd<AddTaskCommand>().BuildCommandArgs(m, user.Id, board.Id, ws.Id, subId, "sub", story.Id, board.OrderedRows.First().Id, Column(0).Id, Cell().Id,
                null, null, null, null, 1, 3, null, false, null, null, false, -1, null, null, true));
            var other = AddBoard();
            Do<MoveTaskToBoardCommand, MoveTaskToBoardCommandArgs, MoveTaskToBoardUndoCommandArgs>(Cmd<MoveTaskToBoardCommand>().BuildCommandArgs(m, other.Id, story.Id, user.Id, true));
            // Moving the story to the other board takes the subtask's work off with exactly one
            // negative RemainingWorkChange.
            Assert.Single(m.GetRepository<RemainingWorkChange>().GetAll(), c => c.TaskId == subId && c.EstimationChange < 0);
        }

        [Fact]
        public void CustomFieldsCommentsAndTheNotifyList()
        {
            AddBoard();
            var task = AddTask("t1");
            var fields = new List<TaskField> { new TaskField { Id = Guid.NewGuid(), Name = "Risk", Type = "string", Value = "high" } };
            Do<UpdateTaskAdditionalFieldsCommand, UpdateTaskAdditionalFieldsCommandArgs, UpdateTaskAdditionalFieldsUndoCommandArgs>(
                Cmd<UpdateTaskAdditionalFieldsCommand>().BuildCommandArgs(m, user.Id, task.Id, fields, false));
            // Field looks up the custom field by name.
            Assert.Equal("high", task.Field("Risk").Value);

            var commentId = Guid.NewGuid();
            // Arguments in order: content, acting user, author membership, task and the comment's
            // chosen id, which the edit and removal below use.
            Do<AddCommentCommand, AddCommentCommandArgs, AddCommentUndoCommandArgs>(Cmd<AddCommentCommand>().BuildCommandArgs(m, "hello", user.Id, member.Id, task.Id, commentId));
            Assert.Equal("hello", task.Comments.Single().Content);
            Do<EditCommentCommand, EditCommentCommandArgs, EditCommentUndoCommandArgs>(Cmd<EditCommentCommand>().BuildCommandArgs(m, commentId, "bye"));
            Assert.Equal("bye", task.Comments.Single().Content);
            Do<RemoveCommentCommand, RemoveCommentCommandArgs, RemoveCommentUndoCommandArgs>(Cmd<RemoveCommentCommand>().BuildCommandArgs(m, user.Id, commentId));
            Assert.Empty(task.Comments);

            Do<AddMemberToNotifyListCommand, AddMemberToNotifyListCommandArgs, AddMemberToNotifyListUndoCommandArgs>(Cmd<AddMemberToNotifyListCommand>().BuildCommandArgs(m, user.Id, Guid.NewGuid(), member.Id, task.Id));
            // The notify list is kept as the task's MemberMaps, each one pointing at a workspace
            // member.
            Assert.Same(member, task.MemberMaps.Single().WorkspaceMember);
            // Removal is by member and task, not by the map id passed when adding.
            Do<RemoveMemberFromNotifyListCommand, RemoveMemberFromNotifyListCommandArgs, RemoveMemberToNotifyListUndoCommandArgs>(Cmd<RemoveMemberFromNotifyListCommand>().BuildCommandArgs(m, user.Id, member.Id, task.Id));
            Assert.Empty(task.MemberMaps);
        }

        [Fact]
        public void AMemberAddedTwiceToTheNotifyListHasOneMap()
        {
            AddBoard();
            var task = AddTask("t1");
            for (int i = 0; i < 2; i++)
                Do<AddMemberToNotifyListCommand, AddMemberToNotifyListCommandArgs, AddMemberToNotifyListUndoCommandArgs>(Cmd<AddMemberToNotifyListCommand>().BuildCommandArgs(m, user.Id, Guid.NewGuid(), member.Id, task.Id));
            // Two adds with two fresh ids still leave one NotifyMap, both in m and on the task.
            Assert.Single(m.GetRepository<NotifyMap>().GetAll());
            Assert.Single(task.MemberMaps);
        }

        [Fact]
        public void CategoriesFormATreeAndTasksTakeThem()
        {
            AddBoard();
            var task = AddTask("t1");
            // Both categories are created top-level, with null parent; the id each gets is read
            // back from its args.
            var parentArgs = Cmd<CreateCategoryCommand>().BuildCommandArgs(m, user.Id, ws.Id, "Parent", null, null, "#f00");
            Do<CreateCategoryCommand, CreateCategoryCommandArgs, CreateCategoryUndoCommandArgs>(parentArgs);
            var childArgs = Cmd<CreateCategoryCommand>().BuildCommandArgs(m, user.Id, ws.Id, "Child", null, null, "#0f0");
            Do<CreateCategoryCommand, CreateCategoryCommandArgs, CreateCategoryUndoCommandArgs>(childArgs);
            var parent = m.GetRepository<Category>().Exact(parentArgs.CategoryId);
            var child = m.GetRepository<Category>().Exact(childArgs.CategoryId);
            // MoveCategory's args need no context; parent.Id places child under parent.
            Do<MoveCategoryCommand, MoveCategoryCommandArgs, MoveCategoryUndoCommandArgs>(Cmd<MoveCategoryCommand>().BuildCommandArgs(user.Id, child.Id, parent.Id));
            Assert.Same(parent, child.ParentCategory);
            Do<RenameCategoryCommand, RenameCategoryCommandArgs, RenameCategoryCommandUndoArgs>(Cmd<RenameCategoryCommand>().BuildCommandArgs(user.Id, child.Id, "Kid"));
            Assert.Equal("Kid", child.Name);

            // Gives the task the child category, now renamed "Kid".
            Do<AssignTaskCategoryCommand, AssignTaskCategoryCommandArgs, AssignTaskCategoryUndoCommandArgs>(Cmd<AssignTaskCategoryCommand>().BuildCommandArgs(m, board.Id, task.Id, child.Id, user.Id, false, true));
            Assert.Same(child, task.Category);
        }

        [Fact]
        public void ACategoryDroppedOnTheRootBecomesTopLevelAndTheTreeIsTold()
        {
            var parentArgs = Cmd<CreateCategoryCommand>().BuildCommandArgs(m, user.Id, ws.Id, "Parent", null, null, "#f00");
            Do<CreateCategoryCommand, CreateCategoryCommandArgs, CreateCategoryUndoCommandArgs>(parentArgs);
            // The second null after the name is the parent, so child starts under parent.
            var childArgs = Cmd<CreateCategoryCommand>().BuildCommandArgs(m, user.Id, ws.Id, "Child", null, parentArgs.CategoryId, "#0f0");
            Do<CreateCategoryCommand, CreateCategoryCommandArgs, CreateCategoryUndoCommandArgs>(childArgs);
            var child = m.GetRepository<Category>().Exact(childArgs.CategoryId);
            var movedToTop = new List<Guid>();
            // The aggregator from the container is the instance registered in the constructor, so
            // events published during commands reach this list.
            container.Resolve<IEventAggregator>().GetEvent<Velrevio.Common.Events.CategoryMovedToTopEvent>().Subscribe(movedToTop.Add);

            // A null parent moves the category to the root.
            Do<MoveCategoryCommand, MoveCategoryCommandArgs, MoveCategoryUndoCommandArgs>(Cmd<MoveCategoryCommand>().BuildCommandArgs(user.Id, child.Id, null));
            Assert.Null(child.ParentCategory);
            Assert.Null(child.ParentCategoryId);
            // Exactly one CategoryMovedToTopEvent arrives, carrying the child's id.
            Assert.Equal(new[] { child.Id }, movedToTop);
        }

        [Fact]
        public void TimeIsLoggedEditedAndRemoved()
        {
            AddBoard();
            var task = AddTask("t1");
            var start = new DateTime(2026, 1, 5, 9, 0, 0);
            // Logs 3600 seconds from 09:00 to 10:00; the activity's id is set on the args.
            var args = Cmd<AddLoggedActivityCommand>().BuildCommandArgs(task.Id, task.Name, user.Id, ws.Id, start, 3600, start.AddHours(1), null);
            Do<AddLoggedActivityCommand, AddLoggedActivityCommandArgs, AddLoggedActivityUndoCommandArgs>(args);
            var activity = m.GetRepository<LoggedActivity>().Exact(args.Id);
            Assert.Equal(3600, activity.Duration);
            Do<EditLoggedActivityCommand, EditLoggedActivityCommandArgs, EditLoggedActivityUndoCommandArgs>(Cmd<EditLoggedActivityCommand>().BuildCommandArgs(m, activity.Id, start.AddHours(1), 5400, ws.Id, null));
            // The edit sets start 10:00 and duration 5400 s, so the end is 10:00 + 1.5 h = 11:30,
            // that is start.AddHours(2.5).
            Assert.Equal(new[] { start.AddHours(1), start.AddHours(2.5) }, new[] { activity.StartTime, activity.EndTime });
            Do<RemoveActivityCommand, RemoveActivityCommandArgs, RemoveActivityUndoCommandArgs>(Cmd<RemoveActivityCommand>().BuildCommandArgs(m, activity.Id, ws.Id, null));
            Assert.Empty(m.GetRepository<LoggedActivity>().GetAll());
        }

        [Fact]
        public void ClearReportingDataDropsTheBoardsMoveLogsOrWorkChanges()
        {
            AddBoard();
            var task = AddTask("t1");
            // With 0, move logs are cleared and the +8 RemainingWorkChange from AddTask remains.
            Do<ClearReportingDataCommand, ClearReportingDataCommandArgs, ClearReportingDataUndoCommandArgs>(Cmd<ClearReportingDataCommand>().BuildCommandArgs(m, board.Id, 0));
            Assert.Empty(m.GetRepository<TaskMoveLog>().GetAll());
            Assert.NotEmpty(m.GetRepository<RemainingWorkChange>().GetAll());
            // With 1, the RemainingWorkChange entries are cleared.
            Do<ClearReportingDataCommand, ClearReportingDataCommandArgs, ClearReportingDataUndoCommandArgs>(Cmd<ClearReportingDataCommand>().BuildCommandArgs(m, board.Id, 1));
            Assert.Empty(m.GetRepository<RemainingWorkChange>().GetAll());
        }
        [Fact]
        public void OpeningAWorkspaceCopiesItIntoMemoryAndLinksTheCopies()
        {
            AddBoard();
            var task = AddTask("t1");
            // The assignment and the two-level category tree give the copy links to rebuild.
            Do<AssignTaskCommand, AssignTaskCommandArgs, AssignTaskUndoCommandArgs>(Cmd<AssignTaskCommand>().BuildCommandArgs(m, board.Id, user.Id, task.Id, member.Id, ws.Id, true));
            var parentArgs = Cmd<CreateCategoryCommand>().BuildCommandArgs(m, user.Id, ws.Id, "Parent", null, null, "#f00");
            Do<CreateCategoryCommand, CreateCategoryCommandArgs, CreateCategoryUndoCommandArgs>(parentArgs);
            var childArgs = Cmd<CreateCategoryCommand>().BuildCommandArgs(m, user.Id, ws.Id, "Child", null, parentArgs.CategoryId, "#0f0");
            Do<CreateCategoryCommand, CreateCategoryCommandArgs, CreateCategoryUndoCommandArgs>(childArgs);

            // A second, empty in-memory context receives the copies; it is not linked to m.
            var copyContext = new WorkspaceMemoryContext("local://test");
            var bindings = new Velrevio.Model.Data.LateBindingContext();
            var modelCopy = new ModelCopy(copyContext, bindings);
            var copy = modelCopy.CopyWorkspace(ws);
            var group = new Group { Id = Guid.NewGuid(), Name = "Administrators" };
            group.Users.Add(user);
            // ResolveBindings is called only after both the workspace and the group are in
            // copyContext.
            copyContext.GetRepository<Group>().Add(modelCopy.CopyGroup(group));
            var resolved = bindings.ResolveBindings();

            // The test expects ResolveBindings to return Tuple (0, 1).
            Assert.Equal(Tuple.Create(0, 1), resolved);
            var copiedTask = copy.Tasks.Single();
            // The task is a new object in the copy, and its assignment points at the copied
            // member, not the original.
            Assert.NotSame(task, copiedTask);
            Assert.Same(copy.Members.Single(), copiedTask.AssignedTo);
            // The member's User is the copy held in copyContext's User repository.
            Assert.Same(copyContext.GetRepository<User>().Exact(user.Id), copy.Members.Single().User);
            var copiedRef = copy.Boards.Single().TaskReferences.Single();
            Assert.Same(copiedTask, copiedRef.Task);
            // The copied card points at the copied task and at the column with the same id in
            // copyContext.
            Assert.Same(copyContext.GetRepository<BoardColumn>().Exact(Column(0).Id), copiedRef.Column);
            var child = copyContext.GetRepository<Category>().Exact(childArgs.CategoryId);
            // The parent link between categories also resolves to the copy in copyContext.
            Assert.Same(copyContext.GetRepository<Category>().Exact(parentArgs.CategoryId), child.ParentCategory);
        }
    }
}
