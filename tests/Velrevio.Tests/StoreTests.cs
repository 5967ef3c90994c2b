/*
 * Checks the stores as the model module sets them up. The entity model embedded in the model
 * assembly must map every registered repository type, and the local store is created in a new temp
 * folder, then written and read back through the command dispatcher. Attachments go through the
 * local attachments dispatcher and the attachments controller, and the server store's data service
 * client must build the expected request addresses. Each test gets a fresh container with
 * GaldetorModelModule initialized. CreateLocalStore must run before anything opens the local
 * store, since it points the connection string at the new folder and creates the database.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Mapping;
using System.Data.Metadata.Edm;
using System.Data.Objects;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml;
using System.Xml.Schema;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;
using Velrevio.BoardModule.Attachments;
using Velrevio.BoardModule.ViewModels;
using Velrevio.Common.FileCaching;
using Velrevio.Common.FileSystem;
using Velrevio.Model;
using Velrevio.Model.Attachments;
using Velrevio.Model.CeUpdater;
using Velrevio.Model.Commands.BoardCommands;
using Velrevio.Model.Commands.UserCommands;
using Velrevio.Model.Commands.WorkspaceCommands;
using Velrevio.Model.Data;
using Velrevio.Model.Queries;
using Xunit;

namespace Velrevio.Tests
{
    /// <summary>
    /// The stores as GaldetorModelModule configures them: the EF model of the local store (embedded in
    /// Velrevio.Model, named by the "Velrevio" connection string of App.config) and the data service client.
    /// The classes that read App.config share one collection: Mono's configuration reading is not safe
    /// across threads (WCF's binding section fails when read while another section loads).
    /// </summary>
    [Collection("App.config")]
    public class StoreTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so registrations and the connection string
        /// change stay within one test.
        /// </summary>
        readonly UnityContainer container = new UnityContainer();
        readonly IObjectContextConfiguration config;

        public StoreTests()
        {
            new GaldetorModelModule(container).Initialize();
            config = container.Resolve<IObjectContextConfiguration>();
        }

        static StoreTests()
        {
            // Mono's System.Data.Entity is built without its embedded XML schemas of the model files, so
            // reading any model fails there. EF is handed lax schemas of the four model namespaces instead
            // (any content passes the XML check); its own parsing and checks of the model still run.
            var efAssembly = typeof(ObjectContext).Assembly;
            // Where EF's assembly carries manifest resources, its own schemas are present and
            // nothing is patched.
            if (efAssembly.GetManifestResourceNames().Length > 0)
                return;
            // Builds a new set on each call. For each namespace it holds a schema whose root
            // element accepts any children and attributes without checking them.
            Func<XmlSchemaSet> lax = () =>
            {
                var set = new XmlSchemaSet();
                // Each entry is a namespace and its root element name, separated by a space.
                foreach (var root in new[] { "http://schemas.microsoft.com/ado/2006/04/edm/providermanifest ProviderManifest",
                    "http://schemas.microsoft.com/ado/2008/09/edm Schema", "http://schemas.microsoft.com/ado/2009/02/edm/ssdl Schema",
                    "http://schemas.microsoft.com/ado/2008/09/mapping/cs Mapping" }.Select(r => r.Split(' ')))
                    set.Add(XmlSchema.Read(new StringReader("<xs:schema xmlns:xs='http://www.w3.org/2001/XMLSchema' targetNamespace='" + root[0] +
                        "'><xs:element name='" + root[1] + "'><xs:complexType><xs:sequence><xs:any processContents='skip' minOccurs='0' " +
                        "maxOccurs='unbounded'/></xs:sequence><xs:anyAttribute processContents='skip'/></xs:complexType></xs:element></xs:schema>"), null));
                return set;
            };
            var flags = BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
            // The mapping loader takes its schema set from a static field, so the field is
            // replaced directly.
            efAssembly.GetType("System.Data.Mapping.StorageMappingItemLoader").GetField("s_mappingXmlSchema", flags).SetValue(null, lax());
            // Model schema sets are cached behind a memoizer. Its stored function is replaced by
            // one that ignores the key and calls lax, so every cache miss yields the lax set.
            var memo = efAssembly.GetType("System.Data.EntityModel.SchemaObjectModel.Schema+SomSchemaSetHelper").GetField("_cachedSchemaSets", flags).GetValue(null);
            var function = memo.GetType().GetField("_function", flags);
            function.SetValue(memo, Expression.Lambda(function.FieldType, Expression.Invoke(Expression.Constant(lax)),
                Expression.Parameter(function.FieldType.GetGenericArguments()[0])).Compile());
        }

        [Fact]
        public void EfModelMapsEveryRegisteredEntityClassAndItsNavigations()
        {
            // The three model files are read from the model assembly's resources by name. Building
            // the mapping collection checks the conceptual and store models against the mapping
            // and throws on a mismatch.
            var asm = typeof(Task).Assembly;
            Func<string, XmlReader[]> read = name => new[] { XmlReader.Create(asm.GetManifestResourceStream(name)) };
            var edm = new EdmItemCollection(read("Galdetor.csdl"));
            var store = new StoreItemCollection(read("Galdetor.ssdl"));
            new StorageMappingItemCollection(edm, store, read("Galdetor.msl"));
            var objects = new ObjectItemCollection();
            // Loads the CLR classes against the conceptual model, giving the object-side entity
            // types with their navigation properties.
            objects.LoadFromAssembly(asm, edm);
            var sets = edm.GetEntityContainer(config.DefaultContainerName).BaseEntitySets;

            // Repositories pairs each entity class with its entity set name. Each set must have
            // that class as its element type.
            foreach (var r in config.Repositories)
            {
                Assert.Equal(r.Key.Name, sets[r.Value].ElementType.Name);
                var mapped = objects.GetItem<EntityType>(r.Key.FullName);
                // A writable property counts as a navigation when its type is a registered entity
                // or an ObservableCollection of one. These names, sorted, must equal the model's
                // navigation properties, so a missing or extra mapping fails.
                var navigations = r.Key.GetProperties().Where(p => p.CanWrite && (IsEntity(p.PropertyType) ||
                    p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(ObservableCollection<>) && IsEntity(p.PropertyType.GetGenericArguments()[0])));
                Assert.Equal(navigations.Select(p => p.Name).OrderBy(n => n), mapped.NavigationProperties.Select(n => n.Name).OrderBy(n => n));
            }
        }

        bool IsEntity(Type type) => config.Repositories.ContainsKey(type);

        /// <summary>
        /// The start's path to the local store: App.config's connection string as the module reads it (its database
        /// folder a new one here), then CeUpdater.RunUpdates making the database.
        /// </summary>
        void CreateLocalStore()
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            // Swapping the module's database folder for the new one gives each test an empty
            // store.
            config.ConnectionString = GaldetorModelModule.ConnectionString.Replace(VelrevioFileSystem.DatabaseFolder, folder);
            // Registered before RunUpdates, which is handed the container.
            container.RegisterInstance<IEventAggregator>(new EventAggregator());
            CeUpdater.RunUpdates(config.ConnectionString, container);
        }

        /// <summary>A local workspace "ws" of one column, made through the local dispatcher by a new user.</summary>
        (VelrevioClientContext client, AddUserCommandArgs user, NewWorkspaceCommandArgs workspace) CreateLocalWorkspace()
        {
            CreateLocalStore();
            // A null address connects the client to the local store configured above.
            var client = new VelrevioClientContext(container, null);
            client.Connect(null);
            var dispatcher = client.CommandDispatcher;
            // The user is added first because its id goes into the workspace command; the first
            // test expects that user as the workspace's member.
            var user = dispatcher.ResolveCommand<AddUserCommand>().BuildCommandArgs(Guid.NewGuid(), "ann", "Ann", "Lee", "ann@example.org");
            Assert.True(dispatcher.ExecuteCommand<AddUserCommand, AddUserCommandArgs, AddUserUndoCommandArgs>(user).IsSuccessful);
            // A board of one section with one lane of one column, and one row. The task test
            // relies on there being a single column and a single section row.
            var args = dispatcher.ResolveCommand<NewWorkspaceCommand>().BuildCommandArgs(user.Id, Guid.NewGuid(), "ws",
                "<Board><Section Name='S' AllowSubtasks='false'><Lane Name='ToDo' Columns='1' LaneState='1'/></Section><Row Name='R1'/></Board>", null);
            var result = dispatcher.ExecuteCommand<NewWorkspaceCommand, NewWorkspaceCommandArgs>(args);
            // When the command fails, its exception text becomes the assertion message.
            Assert.True(result.IsSuccessful, result.Exception?.ToString());
            return (client, user, args);
        }

        [LocalStoreFact]
        public void LocalWorkspaceSavedThroughTheDispatcherIsReadBackByANewContext()
        {
            var (_, user, args) = CreateLocalWorkspace();

            // A new context resolved from the container reads the database, so whatever it finds
            // was written there.
            using (var context = container.Resolve<EfContext>())
            {
                var workspace = new GetWorkspaceJsonQuery().GetWorkspace(context, null, "ws");
                Assert.Equal(args.Id, workspace.Id);
                Assert.Equal("S", workspace.Boards.Single().Sections.Single().Name);
                Assert.Equal(user.Id, context.GetRepository<WorkspaceMember>().Find(m => m.WorkspaceId == args.Id).Single().UserId);
            }
        }

        [LocalStoreFact]
        public void LocalTasksAddedThroughTheDispatcherGetTheirOwnItemNumbersReadBackByANewContext()
        {
            var (client, user, ws) = CreateLocalWorkspace();
            var dispatcher = client.CommandDispatcher;

            var ids = new[] { Guid.NewGuid(), Guid.NewGuid() };
            // Each task is added with its own context, and ToList runs both adds in order before
            // the asserts. The two numbers must be nonzero, differ, and equal what GetTaskIdQuery
            // reads back by task id.
            var numbers = ids.Select(id =>
            {
                using (var context = container.Resolve<EfContext>())
                {
                    var args = dispatcher.ResolveCommand<AddTaskToBoardCommand>().BuildCommandArgs(context, user.Id, ws.Id, id, "t",
                        context.GetRepository<BoardColumn>().GetAll().Single().Id, context.GetRepository<BoardSectionRow>().GetAll().Single().Id,
                        null, null, null, null, null, null, null, -1, null, null, false, null, null, true);
                    var result = dispatcher.ExecuteCommand<AddTaskToBoardCommand, AddTaskToBoardCommandArgs, AddTaskToBoardUndoCommandArgs>(args);
                    Assert.True(result.IsSuccessful, result.Exception?.ToString());
                    // Read from the args after execution, so the command must write the assigned
                    // number back into them.
                    return args.ItemId;
                }
            }).ToList();

            Assert.DoesNotContain(0, numbers);
            Assert.NotEqual(numbers[0], numbers[1]);
            Assert.Equal(numbers, ids.Select(id => new GetTaskIdQuery().GetTaskItemId(client, id)));
        }

        [LocalStoreFact]
        public void LocalAttachmentIsStoredAndReadBack()
        {
            CreateLocalStore();
            // Opens the store created above through its connection string.
            var attachments = new AttachmentsDispatcherLocal(config.ConnectionString);
            var id = Guid.NewGuid();
            Assert.True(attachments.UploadFile(id, "a.txt", 3, new MemoryStream(new byte[] { 1, 2, 3 })));
            // The stored content is expected back as a MemoryStream holding the same bytes.
            attachments.DownloadFile(id, out Stream stored);
            Assert.Equal(new byte[] { 1, 2, 3 }, ((MemoryStream)stored).ToArray());
        }

        [LocalStoreFact]
        public void DownloadedAttachmentIsWatchedOnceWrittenAndNotWhileWritten()
        {
            CreateLocalStore();
            var attachments = new AttachmentsDispatcherLocal(config.ConnectionString);
            // Length twice the content's, so that only the download's completion reports 100.
            var vm = new AttachmentViewModel { Id = Guid.NewGuid(), ContentId = Guid.NewGuid(), Name = "a.txt", Length = 6 << 20 };
            // 3 << 20 bytes (3 MiB) are uploaded, half of the view model's 6 << 20 Length.
            Assert.True(attachments.UploadFile(vm.ContentId, vm.Name, 3 << 20, new MemoryStream(new byte[3 << 20])));
            var path = Path.Combine(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName, vm.Name);
            // The download writes over a file that already exists, and that write must not mark
            // the attachment as changed.
            File.WriteAllText(path, "an earlier download");
            var client = Fake<IVelrevioClientContext>.Of(new Dictionary<string, object> { { "AttachmentsDispatcher", attachments } });
            var context = Fake<IVelrevioWorkspaceContext>.Of(new Dictionary<string, object> { { "ClientContext", client } });
            var completed = new ManualResetEventSlim();

            new AttachmentsController(container, new EventAggregator()).DownloadAttachment(context, vm, p => { if (p == 100) completed.Set(); }, path, false, false);
            Assert.True(completed.Wait(5000));
            // The one-second pause lets any file events from the download itself arrive before
            // HasChanges is checked.
            Thread.Sleep(1000);
            Assert.False(vm.HasChanges);
            // An edit after the download must mark the attachment changed; SpinUntil polls for up
            // to five seconds.
            File.AppendAllText(path, "edited");
            Assert.True(SpinWait.SpinUntil(() => vm.HasChanges, 5000));
        }

        [LocalStoreFact]
        public void AttachmentsOfOneNameAreEachDownloadedToTheirOwnFile()
        {
            CreateLocalStore();
            var attachments = new AttachmentsDispatcherLocal(config.ConnectionString);
            var client = Fake<IVelrevioClientContext>.Of(new Dictionary<string, object> { { "AttachmentsDispatcher", attachments } });
            var context = Fake<IVelrevioWorkspaceContext>.Of(new Dictionary<string, object> { { "ClientContext", client } });
            var task = new Task();
            // Both attachments share one GUID-named file name, so their downloads would clash on a
            // single path.
            var name = Guid.NewGuid() + ".txt";
            // Each content is a single byte, 1 then 2, so every downloaded file shows which
            // attachment it holds.
            foreach (byte content in new byte[] { 1, 2 })
            {
                var attachment = new Attachment { Id = Guid.NewGuid(), ContentId = Guid.NewGuid(), FileName = name };
                Assert.True(attachments.UploadFile(attachment.ContentId, name, 1, new MemoryStream(new[] { content })));
                task.Attachments.Add(attachment);
            }

            var result = new AttachmentsController(container, new EventAggregator()).DownloadAllAttachmentsForTask(context, task).Result;
            Assert.Null(result.Exception);
            // FileUrls are expected in attachment order, each file holding its own byte.
            Assert.Equal(new byte[] { 1, 2 }, result.FileUrls.Select(f => File.ReadAllBytes(f).Single()));
        }

        [Fact]
        public void DownloadThatFailsPartWayIsNeitherCachedNorReportedComplete()
        {
            // Length matches the 4096 bytes DroppedDownload serves.
            var vm = new AttachmentViewModel { Id = Guid.NewGuid(), ContentId = Guid.NewGuid(), Name = "a.txt", Length = 4096 };
            var path = Path.Combine(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName, vm.Name);
            var download = new DroppedDownload();
            var client = Fake<IVelrevioClientContext>.Of(new Dictionary<string, object> { { "AttachmentsDispatcher", download } });
            var context = Fake<IVelrevioWorkspaceContext>.Of(new Dictionary<string, object> { { "ClientContext", client } });
            var completed = false;

            new AttachmentsController(container, new EventAggregator()).DownloadAttachment(context, vm, p => completed |= p == 100, path, false, false);
            Assert.True(download.Dropped.Wait(5000));
            // For two seconds, neither a progress of 100 nor a cache entry for this name and
            // content id may appear. A false from SpinUntil means neither did.
            Assert.False(SpinWait.SpinUntil(() => completed || AttachmentPathProvider.TryGetFromCache(out _, vm.Name, vm.ContentId), 2000));
        }

        /// <summary>
        /// A download whose connection drops after the first chunk has been read.
        /// </summary>
        class DroppedDownload : MemoryStream, IAttachmentsDispatcher
        {
            /// <summary>
            /// Set when a read past the start begins, so the test knows the failure has happened.
            /// </summary>
            public readonly ManualResetEventSlim Dropped = new ManualResetEventSlim();
            public DroppedDownload() : base(new byte[4096]) { }
            /// <summary>
            /// Only a read starting at position 0 returns data. Every later read sets Dropped and
            /// throws IOException, as a lost connection would.
            /// </summary>
            public override int Read(byte[] buffer, int offset, int count)
            {
                if (Position == 0)
                    return base.Read(buffer, offset, count);
                Dropped.Set();
                throw new IOException("connection lost");
            }
            public bool UploadFile(Guid id, string name, long length, Stream stream) { return false; }
            public bool UpdateFile(Guid id, string name, long length, Stream stream) { return false; }
            /// <summary>
            /// Hands out itself as the download stream.
            /// </summary>
            public void DownloadFile(Guid id, out Stream stream) { stream = this; }
        }

        [LocalStoreFact]
        public void ConnectionTestRunsAgainstTheAddressItIsGiven()
        {
            container.RegisterInstance<IEventAggregator>(new EventAggregator());
            var client = new VelrevioClientContext(container, null);
            // With a null address the client tries the local store, which succeeds.
            Assert.Equal(Common.ServerResponse.Success, client.TryConnect(null));
            // Nothing listens on port 1 of this machine.
            Assert.Equal(Common.ServerResponse.ConnectionFailed, client.TryConnect("http://127.0.0.1:1/Velrevio/"));
        }

        [Fact]
        public void ServerStoreAddressesEntitySetsAndOperationsOfTheDataService()
        {
            container.RegisterInstance<IEventAggregator>(new EventAggregator());
            var client = new VelrevioClientContext(container, null);
            // With an address the client gets a data service context. The query's ToString gives
            // its request URI without sending anything.
            client.Connect("http://srv/Velrevio/");
            var context = (ServiceContext)client.GetObjectContext();
            Assert.Equal("http://srv/Velrevio/DataService.svc/Task()?$filter=ItemId eq 7",
                context.GetRepository<Task>().AsQueryable().Where(t => t.ItemId == 7).ToString());

            Uri sent = null;
            // Throwing from SendingRequest stops the request once its URI is captured, and the
            // query is then expected to return 0.
            context.SendingRequest += (s, e) => { sent = e.Request.RequestUri; throw new WebException("stopped before sending"); };
            Assert.Equal(0, new GetWorkspacePermissionLevelQuery().GetWorkspacePermissionLevel(context, "Team #1", Guid.Empty, null));
            // The workspace name is quoted and escaped in the query string: the space becomes %20
            // and # becomes %23.
            Assert.Equal("http://srv/Velrevio/DataService.svc/GetWorkspacePermissionLevel?workspaceName='Team%20%231'", sent.AbsoluteUri);
        }
    }

    /// <summary>
    /// A test that opens the local store: skipped where the SQLite package serves no native engine (it serves
    /// linux-x64, osx-x64, win-x86 and win-x64).
    /// </summary>
    class LocalStoreFactAttribute : FactAttribute
    {
        /// <summary>
        /// Skip is set in the constructor, so xUnit reports the test as skipped. It runs on any x64
        /// process, and on x86 only under Windows.
        /// </summary>
        public LocalStoreFactAttribute()
        {
            var machine = RuntimeInformation.ProcessArchitecture;
            if (machine != Architecture.X64 && !(machine == Architecture.X86 && RuntimeInformation.IsOSPlatform(OSPlatform.Windows)))
                Skip = "no SQLite native is served for this machine";
        }
    }
}
