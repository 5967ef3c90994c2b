/*
 * Checks the TFS integration without a server. The board's config XML is deserialized and queried,
 * and sync ids are read and rewritten as key=value; strings. A board added through the local
 * command dispatcher is given that config, so the Linked subclass can call the protected drop and
 * delete checks. xUnit creates a new instance for each test, so every test gets a fresh container,
 * memory context, user and workspace from the constructor. Validation runs against an address with
 * no TFS server behind it, so every validating test ends at the login error.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;
using Velrevio.Model;
using Velrevio.Model.Commands;
using Velrevio.Model.Commands.BoardCommands;
using Velrevio.Model.Data;
using Velrevio.Model.Events;
using Velrevio.Ribbon.TemplateSelector;
using Velrevio.TFS;
using Velrevio.TFS.Config;
using Velrevio.TFS.TFS;
using Xunit;
using Task = Velrevio.Model.Task;

namespace Velrevio.Tests
{
    public class TfsTests
    {
        // A board's integration config as the board stores it and Integration.Initialize reads it.
        const string Config =
            "<Config TakeAllUsers=\"true\" CanRenameRows=\"true\">" +
            "<Rows><Row Key=\"R\" Type=\"{0}\" StructType=\"Iterations\" Name=\"System.Title\">" +
            "<Stories><Story Key=\"S\" ItemType=\"User Story\" Name=\"System.Title\" State=\"System.State\" Color=\"255\"" +
            " ParentAssociationType=\"Property\" ParentAssociationProperty=\"System.IterationPath\">" +
            "<StateToLaneMappings><StateToLaneMapping State=\"New\" LaneName=\"Backlog\" />" +
            "<StateToLaneMapping State=\"Active\" LaneName=\"Doing\" /><StateToLaneMapping State=\"Closed\" LaneName=\"Done\" /></StateToLaneMappings>" +
            "<Workflow><WorkflowItem StateFrom=\"New\" StateTo=\"Active\" /><WorkflowItem StateFrom=\"Active\" StateTo=\"Closed\" /></Workflow>" +
            "<Tasks><Task Key=\"T\" ItemType=\"Task\" ParentAssociationType=\"AssociationLink\" /></Tasks>" +
            "</Story></Stories></Row></Rows></Config>";

        [Fact]
        public void ConfigIsReadWithItsFieldsStatesAndWorkflow()
        {
            // The {0} placeholder is the row type; "Structure" is accepted, while the next test
            // shows that "Sprint" is rejected.
            var config = GenericXmlSerializer.Deserialize<IntegrationConfiguration>(string.Format(Config, "Structure"));

            // CanAddRows and IsRtfDescriptionsEnabled do not appear in the XML, so this pins their
            // defaults: false and true.
            Assert.True(config.TakeAllUsers && config.CanRenameRows && !config.CanAddRows && config.IsRtfDescriptionsEnabled);
            Assert.Equal(RowType.Structure, config.FindConfiguration<ConfigRow>("R").Type);
            var story = config.FindConfiguration<ConfigStory>("S");
            Assert.Equal(255, story.Color);
            Assert.Equal("System.IterationPath", story.ParentAssociationProperty);
            // The mappings work in both directions: the lane Doing gives the state Active, and the
            // state Closed gives the lane Done.
            Assert.Equal("Active", story.GetStateByLane("Doing"));
            Assert.Equal("Done", story.GetLaneByState("Closed"));
            // A move into Done from Active matches the Active-to-Closed workflow item. From New
            // there is no New-to-Closed item, so the lookup gives null.
            Assert.Equal("Closed", story.GetWorkflowByLaneName("Done", "Active").StateTo);
            Assert.Null(story.GetWorkflowByLaneName("Done", "New"));
            var task = config.FindConfiguration("T");
            Assert.IsType<ConfigTask>(task);
            // The task element sets no link type, yet this value is expected for a task whose
            // association type is AssociationLink.
            Assert.Equal("System.LinkTypes.Hierarchy", task.LinkType);
            // Asked for another type than the item's, the lookup gives nothing; an unknown key throws.
            Assert.Null(config.FindConfiguration<ConfigStory>("T"));
            Assert.Throws<InvalidOperationException>(() => config.FindConfiguration<ConfigRow>("X"));
        }

        [Fact]
        public void ConfigWithAnUnknownRowTypeIsRejected()
        {
            // The unknown row type already fails during deserialization, not at a later lookup.
            Assert.Throws<InvalidOperationException>(() => GenericXmlSerializer.Deserialize<IntegrationConfiguration>(string.Format(Config, "Sprint")));
        }
    
        [Fact]
        public void SyncIdsCarryThePartsTheIntegrationReadsBack()
        {
            var story = new SyncStory { SourceId = "12", ConfigKey = "S", ParentAssociationValue = @"Proj\Sprint 1", ChildAssociationValue = "12" };
            // SyncId is built from the story's properties; its SourceId part "12" reads back as
            // the integer 12.
            Assert.Equal(12, SyncHelpers.GetSyncParameter<int>(story.SyncId, SyncHelpers.SourceId));
            Assert.Equal("S", story.SyncId.GetSyncParameter("ConfigKey"));

            // A missing part reads as null; as a number it cannot be read at all.
            Assert.Null(SyncHelpers.GetSyncParameter("ConfigKey=A;", "SourceId"));
            // The typed overload throws on the missing part instead of returning a default such as
            // 0.
            Assert.ThrowsAny<Exception>(() => SyncHelpers.GetSyncParameter<int>("ConfigKey=A;", "SourceId"));
        }

        [Fact]
        public void SettingAPartStoredEmptyReplacesItsValue()
        {
            // As the expected string shows, CategoryPath names the AreaPath part. Its empty value
            // is filled in place, keeping SourceId first and the trailing semicolon.
            var syncId = SyncHelpers.SetSyncParameter("SourceId=12;AreaPath=;", SyncHelpers.CategoryPath, @"Proj\Web");
            Assert.Equal(@"SourceId=12;AreaPath=Proj\Web;", syncId);
            Assert.Equal(@"Proj\Web", syncId.GetSyncParameter(SyncHelpers.CategoryPath));
        }

        /// <summary>
        /// Three lanes in one section with lane states 1 to 3, plus a single row R1, whose name the
        /// card's sync id uses as its parent value.
        /// </summary>
        const string Template = "<Board><Section Name='S' AllowSubtasks='false'><Lane Name='Backlog' Columns='1' LaneState='1'/>" +
            "<Lane Name='Doing' Columns='1' LaneState='2'/><Lane Name='Done' Columns='1' LaneState='3'/></Section><Row Name='R1'/></Board>";

        readonly UnityContainer container = new UnityContainer();
        /// <summary>
        /// Shared by the constructor, LinkedBoard and the tests; the dispatcher's factory returns
        /// this same memory context for every command.
        /// </summary>
        readonly WorkspaceMemoryContext m = new WorkspaceMemoryContext("local://test");
        readonly LocalCommandDispatcher dispatcher;
        readonly User user = new User { Id = Guid.NewGuid(), Name = "ann" };
        readonly Workspace ws = new Workspace { Id = Guid.NewGuid(), Name = "ws" };

        public TfsTests()
        {
            container.RegisterInstance<IEventAggregator>(new EventAggregator());
            container.RegisterType<IAuthenticationProvider, AuthenticationProvider>(new ContainerControlledLifetimeManager());
            container.RegisterType<IBoardTemplateSerializer, BoardTemplateSerializer>();
            // The user and workspace are stored next, so the ids the tests pass to commands refer
            // to stored records.
            dispatcher = new LocalCommandDispatcher(container, () => m);
            m.GetRepository<User>().Add(user);
            m.GetRepository<Workspace>().Add(ws);
        }

        /// <summary>A board linked as the template selector adds one: its lanes, and the config above.</summary>
        Board LinkedBoard()
        {
            var args = dispatcher.ResolveCommand<AddBoardCommand>().BuildCommandArgs(m, user.Id, ws.Id, "B", null, Template, -1);
            args.UserId = user.Id;
            Assert.True(dispatcher.ExecuteCommand<AddBoardCommand, AddBoardCommandArgs, AddBoardUndoCommandArgs>(args).IsSuccessful);
            var board = m.GetRepository<Board>().Exact(args.NewBoardId);
            // The integration type and config are written onto the stored board directly, after
            // the add command and outside any command.
            board.IntegrationType = "tfs";
            board.IntegrationConfig = string.Format(Config, "Structure");
            return board;
        }

        [Fact]
        public void ALinkedBoardLetsACardMoveOnlyAlongTheWorkflowAndDeleteOnlyWhatIsOnIt()
        {
            var board = LinkedBoard();
            // The board has one section and one row, so Single picks them. The cell is the row's
            // only section row, where the card is placed and dropped.
            var lanes = board.OrderedSections.Single().OrderedLanes;
            var cell = board.OrderedRows.Single().OrderedSectionRows.Single();

            var taskId = Guid.NewGuid();
            // The card starts in the first column of Backlog, which maps to the state New. Its
            // sync id names the story config S and the row R1 as parent.
            var taskArgs = dispatcher.ResolveCommand<AddTaskToBoardCommand>().BuildCommandArgs(m, user.Id, ws.Id, taskId, "story", lanes[0].OrderedColumns.First().Id, cell.Id,
                null, null, "SourceId=12;ConfigKey=S;ParentAssociationValue=R1;ChildAssociationValue=12;", null, null, null, null, -1, null, null, false, null, null, false);
            taskArgs.UserId = user.Id;
            Assert.True(dispatcher.ExecuteCommand<AddTaskToBoardCommand, AddTaskToBoardCommandArgs, AddTaskToBoardUndoCommandArgs>(taskArgs).IsSuccessful);
            var task = m.GetRepository<Task>().Exact(taskId);
            var reference = board.TaskReferences.Single(tr => tr.TaskId == taskId);

            // Linked loads the config in its constructor, so building it contacts no server.
            var integration = new Linked(board, new Context(m), container);
            Func<int, bool> drop = lane =>
            {
                // Each drop targets the first column of the given lane in the same cell, and the
                // check writes its verdict to Result.
                var args = new CanDropTaskEventArgs { BoardId = board.Id, Task = task, TaskReferenceId = reference.Id, TargetColumn = lanes[lane].OrderedColumns.First(), TargetSectionRow = cell };
                integration.Drop(args);
                return args.Result;
            };
            Assert.True(drop(1));   // New -> Active is a workflow step
            Assert.False(drop(2));  // New -> Closed is not
            Assert.True(drop(0));   // the same lane keeps the state

            // Changing the ConfigKey part makes the same card read as a different item type.
            task.SyncId = "SourceId=12;ConfigKey=T;";
            Assert.False(drop(1));  // a child item type belongs in a detail column
            task.SyncId = "SourceId=12;ConfigKey=X;";
            Assert.False(drop(1));  // an item type the config does not know

            var delete = new CanDeleteTaskEventArgs { BoardId = board.Id, TaskReferenceId = reference.Id };
            integration.Delete(delete);
            // The card's own reference may be deleted; an id with no reference on this board may
            // not.
            Assert.True(delete.Result);
            delete = new CanDeleteTaskEventArgs { BoardId = board.Id, TaskReferenceId = Guid.NewGuid() };
            integration.Delete(delete);
            Assert.False(delete.Result);
        }

        [Fact]
        public void ValidatingAConfigReportsItsParseErrorAndTheFailedLogin()
        {
            var integration = new TfsIntegration(LinkedBoard(), new Context(m), container);

            // This config uses the rejected "Sprint" row type, so the parse error and the login
            // failure are both collected.
            var errors = integration.ValidateConfiguration("http://tfs.example:8080/tfs/Coll/Proj", string.Format(Config, "Sprint"));

            // The parse error comes first and names the bad type; the login error comes second.
            Assert.Equal(2, errors.Count);
            Assert.Contains("Sprint", errors[0]);
            Assert.Equal("Authentication to 'http://tfs.example:8080/tfs/Coll/Proj' failed.", errors[1]);
        }

        [Fact]
        public void TheShippedTfsTemplateLinksItsBoardWithAConfigTheIntegrationReads()
        {
            // Single fails if the TFS group is missing or holds more than one template.
            var template = TemplateHelper.LoadGroupedTemplates().Single(g => g.GroupName == "TFS").Templates.Single();
            string text = File.ReadAllText(template.TemplateFileUrl);
            var serializer = container.Resolve<IBoardTemplateSerializer>();
            Assert.True(serializer.IsIntegration(text));
            Assert.Equal("tfs", serializer.IntegrationType(text));

            // The board the compatibility check makes of it, and its config as Integration.Initialize reads it.
            var board = serializer.BoardFromTemplate(null, text);
            // The board built from the template text carries its config as a string, read here as
            // Initialize would.
            var config = GenericXmlSerializer.Deserialize<IntegrationConfiguration>(board.IntegrationConfig);
            var row = config.Rows.Single();
            Assert.Equal(RowType.Structure, row.Type);
            Assert.Equal(StructureType.Iterations, row.StructType);
            var story = config.FindConfiguration<ConfigStory>(row.Stories.Single().Key);
            // Taken in lane order, each lane name maps through the story config to New, Active and
            // Closed, so the lanes and the config match.
            Assert.Equal(new[] { "New", "Active", "Closed" }, board.OrderedSections.Single().OrderedLanes.Select(l => story.GetStateByLane(l.Name)));

            // With no TFS server, validating it stops at the login, as adding a board from it does.
            var errors = new TfsIntegration(board, new Context(m), container).ValidateConfiguration("http://tfs.example:8080/tfs/Coll/Proj", board.IntegrationConfig);
            // Only the login error is expected, which shows that the shipped config parses without
            // error.
            Assert.Equal(new[] { "Authentication to 'http://tfs.example:8080/tfs/Coll/Proj' failed." }, errors);
        }

        /// <summary>The TFS integration with the config its board holds, as Initialize reads it; no server is asked.</summary>
        class Linked : TfsIntegration
        {
            public Linked(Board board, IVelrevioWorkspaceContext context, IUnityContainer container) : base(board, context, container)
            {
                // Initialize is not called: the config is deserialized straight from the board
                // into the base class's configuration field.
                configuration = GenericXmlSerializer.Deserialize<IntegrationConfiguration>(board.IntegrationConfig);
            }

            /// <summary>
            /// Exposes the protected checks so the tests can call them with prepared event args.
            /// </summary>
            public void Drop(CanDropTaskEventArgs args) { CanDropTask(args); }

            public void Delete(CanDeleteTaskEventArgs args) { CanDeleteTask(args); }
        }

        class Context : IVelrevioWorkspaceContext
        {
            /// <summary>
            /// Only MemoryContext carries data; both Connect overloads throw NotSupportedException,
            /// and the other members return constants or null.
            /// </summary>
            public Context(IObjectContext memory) { MemoryContext = memory; }
            public IObjectContext MemoryContext { get; }
            public Task<Exception> Connect(string workspaceUrl) { throw new NotSupportedException(); }
            public Task<Exception> Connect(string workspaceUrl, bool requireValidUser) { throw new NotSupportedException(); }
            public void Disconnect() { }
            public string WorkspaceUrl { get { return "local://test"; } }
            public bool IsLocalWorkspace { get { return true; } }
            public IVelrevioClientContext ClientContext { get { return null; } }
            public ICommandDispatcher MemoryCommandDispatcher { get { return null; } }
            public Workspace Workspace { get { return null; } }
            public bool Connected { get { return true; } }
            public void SetPendingCommandItem(WorkspaceCommandItem item, bool isUndo) { }
            public void PendingCompleted(WorkspaceCommandItem item, CommandResult result, bool isUndo) { }
            public WorkspaceMember CurrentWorkspaceMember { get { return null; } }
        }
    }
}
