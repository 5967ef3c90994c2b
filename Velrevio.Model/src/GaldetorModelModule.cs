/*
 * Sets up the model layer in a Unity container as a Prism module. Initialize builds an
 * object-context configuration from the "Velrevio" connection string, registers each entity type
 * and a named repository for it, and then registers the configuration, EfContext as
 * IObjectContext, and the board template serializer and client and workspace context types.
 * Repositories are resolved through a factory that first resolves a context, so each
 * IRepository<T> comes from an EfContext built for that resolve. ServerInitialize does the same
 * setup and adds a LocalCommandDispatcher that obtains EfContext instances through a delegate.
 */
using System;
using System.Configuration;
using System.Linq;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Unity;
using Velrevio.Model.Data;
using Velrevio.Common.FileSystem;
using Velrevio.Model.Commands;

namespace Velrevio.Model
{
    public class GaldetorModelModule : IModule
    {
        private readonly IUnityContainer container;
        /// <summary>
        /// Created in Initialize and read by RegisterEntities and RegisterRepositories, which
        /// therefore must run after it is assigned.
        /// </summary>
        IObjectContextConfiguration contextConfiguration;

        /// <summary>
        /// Static, so the resolved string is cached once per AppDomain and shared by every module
        /// instance.
        /// </summary>
        private static string _connString;

        public GaldetorModelModule(IUnityContainer container)
        {
            this.container = container;
        }

        public static string ConnectionString
        {
            get
            {
                // A null or empty cache triggers a fresh read from configuration, so the lookup
                // happens on first use rather than at load.
                if (string.IsNullOrEmpty(_connString))
                {
                    // If there is no "Velrevio" entry, the indexer returns null and reading
                    // ConnectionString from it throws NullReferenceException.
                    _connString = ConfigurationManager.ConnectionStrings["Velrevio"].ConnectionString;
                    // Example: "Data Source=|DataDirectory|\x.db" becomes the same string with the
                    // token swapped for VelrevioFileSystem.DatabaseFolder; strings without the
                    // token are kept as read.
                    if (_connString.Contains("|DataDirectory|"))
                        _connString = _connString.Replace("|DataDirectory|",
                            VelrevioFileSystem.DatabaseFolder);
                }
                return _connString;
            }
        }

        public void Initialize()
        {
            // The parameterless overload comes from IModule and runs the setup without the command
            // dispatcher that ServerInitialize adds.
            Initialize(false);
        }

        public void Initialize(bool isServer)
        {
            // A new configuration is built on every call, so calling Initialize twice registers a
            // fresh configuration instance in the container.
            contextConfiguration = new ObjectContextConfiguration();
            contextConfiguration.ConnectionString = "name=Velrevio";
            contextConfiguration.DefaultContainerName = "GaldetorContainer";
            contextConfiguration.ConnectionString = ConnectionString;
            
            // Entity types are registered before repositories, and both go into
            // contextConfiguration before it is handed to the container at the next registration.
            RegisterEntities();
            RegisterRepositories();

            container.RegisterInstance<IObjectContextConfiguration>(contextConfiguration);
            // No lifetime manager is given, so Unity builds a new EfContext each time
            // IObjectContext is resolved.
            container.RegisterType<IObjectContext, EfContext>();

            container
                .RegisterType<IBoardTemplateSerializer, BoardTemplateSerializer>();

            container
                .RegisterType<IVelrevioClientContext, VelrevioClientContext>();
            container
                .RegisterType<IVelrevioWorkspaceContext, VelrevioWorkspaceContext>();
        }

        public void ServerInitialize()
        {
            Initialize(true);
            // RegisterInstance keeps this single dispatcher for all resolves; its delegate
            // resolves EfContext from the container each time it is invoked, not once here.
            container.RegisterInstance<ICommandDispatcher>(
                new LocalCommandDispatcher(container,
                    () => container.Resolve<EfContext>()));
        }

        /// <summary>
        /// Registers 39 entity types; the list matches RegisterRepositories entry for entry, so a
        /// new entity needs a line in both.
        /// </summary>
        void RegisterEntities()
        {
            contextConfiguration.RegisterEntityType<Group>();
            contextConfiguration.RegisterEntityType<User>();
            contextConfiguration.RegisterEntityType<Workspace>();
            contextConfiguration.RegisterEntityType<Board>();
            contextConfiguration.RegisterEntityType<BoardSection>();
            contextConfiguration.RegisterEntityType<BoardLane>();
            contextConfiguration.RegisterEntityType<BoardColumn>();
            contextConfiguration.RegisterEntityType<ArchivedBoard>();
            contextConfiguration.RegisterEntityType<ArchivedBoardColumn>();
            contextConfiguration.RegisterEntityType<ArchivedBoardLane>();
            contextConfiguration.RegisterEntityType<ArchivedBoardRow>();
            contextConfiguration.RegisterEntityType<ArchivedBoardSection>();
            contextConfiguration.RegisterEntityType<ArchivedBoardSectionRow>();
            contextConfiguration.RegisterEntityType<ArchivedGroup>();
            contextConfiguration.RegisterEntityType<ArchivedTask>();
            contextConfiguration.RegisterEntityType<ArchivedTaskReference>();
            contextConfiguration.RegisterEntityType<ArchivedUser>();
            contextConfiguration.RegisterEntityType<ArchivedWorkspace>();
            contextConfiguration.RegisterEntityType<ArchivedWorkspaceMember>();
            contextConfiguration.RegisterEntityType<LoggedActivity>();
            contextConfiguration.RegisterEntityType<RemainingWorkChange>();
            contextConfiguration.RegisterEntityType<TaskChangeLog>();
            contextConfiguration.RegisterEntityType<TaskMoveLog>();
            contextConfiguration.RegisterEntityType<TaskField>();
            contextConfiguration.RegisterEntityType<ArchivedTaskField>();
            contextConfiguration.RegisterEntityType<NotifyMap>();
            contextConfiguration.RegisterEntityType<ArchivedNotifyMap>();
            contextConfiguration.RegisterEntityType<LaneMemberLimit>();
            contextConfiguration.RegisterEntityType<Task>();
            contextConfiguration.RegisterEntityType<TaskReference>();
            contextConfiguration.RegisterEntityType<Category>();
            contextConfiguration.RegisterEntityType<Comment>();
            contextConfiguration.RegisterEntityType<Attachment>();
            contextConfiguration.RegisterEntityType<WorkspaceMember>();
            contextConfiguration.RegisterEntityType<BoardRow>();
            contextConfiguration.RegisterEntityType<BoardSectionRow>();
            contextConfiguration.RegisterEntityType<ArchivedAttachment>();
            contextConfiguration.RegisterEntityType<ArchivedComment>();
            contextConfiguration.RegisterEntityType<ArchivedLoggedActivity>();
        }

        /// <summary>
        /// Each repository name is the type's own class name as a string.
        /// </summary>
        void RegisterRepositories()
        {
            RegisterRepository<Group>("Group");
            RegisterRepository<User>("User");
            RegisterRepository<Workspace>("Workspace");
            RegisterRepository<Board>("Board");
            RegisterRepository<BoardSection>("BoardSection");
            RegisterRepository<BoardLane>("BoardLane");
            RegisterRepository<BoardColumn>("BoardColumn");
            RegisterRepository<ArchivedBoard>("ArchivedBoard");
            RegisterRepository<ArchivedBoardColumn>("ArchivedBoardColumn");
            RegisterRepository<ArchivedBoardLane>("ArchivedBoardLane");
            RegisterRepository<ArchivedBoardRow>("ArchivedBoardRow");
            RegisterRepository<ArchivedBoardSection>("ArchivedBoardSection");
            RegisterRepository<ArchivedBoardSectionRow>("ArchivedBoardSectionRow");
            RegisterRepository<ArchivedGroup>("ArchivedGroup");
            RegisterRepository<ArchivedTask>("ArchivedTask");
            RegisterRepository<ArchivedTaskReference>("ArchivedTaskReference");
            RegisterRepository<ArchivedUser>("ArchivedUser");
            RegisterRepository<ArchivedWorkspace>("ArchivedWorkspace");
            RegisterRepository<ArchivedWorkspaceMember>("ArchivedWorkspaceMember");
            RegisterRepository<LoggedActivity>("LoggedActivity");
            RegisterRepository<RemainingWorkChange>("RemainingWorkChange");
            RegisterRepository<TaskChangeLog>("TaskChangeLog");
            RegisterRepository<TaskMoveLog>("TaskMoveLog");
            RegisterRepository<TaskField>("TaskField");
            RegisterRepository<ArchivedTaskField>("ArchivedTaskField");
            RegisterRepository<NotifyMap>("NotifyMap");
            RegisterRepository<ArchivedNotifyMap>("ArchivedNotifyMap");
            RegisterRepository<LaneMemberLimit>("LaneMemberLimit");
            RegisterRepository<Task>("Task");
            RegisterRepository<TaskReference>("TaskReference");
            RegisterRepository<Category>("Category");
            RegisterRepository<Comment>("Comment");
            RegisterRepository<Attachment>("Attachment");
            RegisterRepository<WorkspaceMember>("WorkspaceMember");
            RegisterRepository<BoardRow>("BoardRow");
            RegisterRepository<BoardSectionRow>("BoardSectionRow");
            RegisterRepository<ArchivedAttachment>("ArchivedAttachment");
            RegisterRepository<ArchivedComment>("ArchivedComment");
            RegisterRepository<ArchivedLoggedActivity>("ArchivedLoggedActivity");
        }

        /// <summary>
        /// Registers the repository name with the configuration and installs a Unity factory for
        /// IRepository&lt;T&gt;. With no lifetime manager given, the factory runs on every resolve.
        /// Each run resolves IObjectContext (the EF store, registered in Initialize) first.
        /// </summary>
        void RegisterRepository<T>(string name) where T : class
        {
            // The name goes into the configuration now, while the factory below runs only later,
            // at resolve time.
            contextConfiguration.RegisterRepository<T>(name);
            container.RegisterType<IRepository<T>>(
                new InjectionFactory(
                    c =>
                    {
                        IObjectContext oc = c.Resolve<IObjectContext>();
                        // The repository is taken from the context resolved just above, so two
                        // repositories resolved separately are backed by different contexts.
                        IRepository<T> r = oc.GetRepository<T>();
                        return r;
                    }
                ));
        }
    }
}
