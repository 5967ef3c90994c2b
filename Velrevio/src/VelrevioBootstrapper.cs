/*
 * Starts the desktop application by extending Prism's Unity bootstrapper. The constructor makes
 * sure the database folder exists and captures the UI task scheduler. Prism's Run then calls
 * CreateModuleCatalog, ConfigureContainer, CreateShell and InitializeShell in that order, and
 * initializes the catalog's modules last. ConfigureContainer registers most services and
 * controllers as container singletons and then starts the service agents and controllers, so they
 * are running before the shell window is shown. The exception handlers move work onto the UI
 * thread, where ProcessUnhandledException logs and reports the error and may shut the application
 * down.
 */
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.UnityExtensions;
using Microsoft.Practices.Unity;
using Velrevio.AwayDialog;
using Velrevio.Common;
using Velrevio.Common.VelrevioConsole;
using Velrevio.Common.FileSystem;
using Velrevio.Common.ServiceContracts;
using Velrevio.Common.Undo;
using Velrevio.Common.Utils;
using Velrevio.Communications;
using Velrevio.Communications.Client;
using Velrevio.Controllers;
using Velrevio.Dialogs;
using Velrevio.Dialogs.FotoPickerDialog;
using Velrevio.ConnectionLostDialog;
using Velrevio.DayLogViewer;
using Velrevio.Help;
using Velrevio.ImportExport;
using Velrevio.Inactivity;
using Velrevio.Login;
using Velrevio.Model;
using Velrevio.Model.Commands;
using Velrevio.Model.CeUpdater;
using Velrevio.Notifications;
using Velrevio.Printing;
using Velrevio.Reports;
using Velrevio.Ribbon;
using Velrevio.Ribbon.Changelog;
using Velrevio.Ribbon.FeedBack;
using Velrevio.Ribbon.Services;
using Velrevio.Ribbon.TrialWindow;
using Velrevio.RowLimitDialog;
using Velrevio.Schedule;
using Velrevio.SplashScreen;
using Velrevio.TimeTracker;
using Velrevio.TFS;
using Velrevio.WorkspaceArea;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Velrevio.WellcomeScreen;
using Velrevio.Utils;
using Velrevio.BoardModule.Attachments;

namespace Velrevio
{
    public class VelrevioBootstrapper : UnityBootstrapper
    {
        /// <summary>
        /// ConfigureContainer holds this lock for its whole body; it is protected so derived
        /// bootstrappers can synchronize on the same object.
        /// </summary>
        protected object _lock = new object();

        private SplashScreenView splashScreenView;
        private SplashScreenViewModel splashScreenViewModel;
        private ILicenseService licenseService;
        /// <summary>
        /// Command-line arguments, kept untouched until InitializeShell hands them to
        /// VelrevioController.Startup.
        /// </summary>
        readonly string[] startupParameters;

        public VelrevioBootstrapper(string[] parameters, SplashScreenView splashScreenView, SplashScreenViewModel splashScreenViewModel, ILicenseService licenseService)
        {
            // Runs in the constructor, so the folder exists before Prism's Run sequence and before
            // any database update in InitializeShell.
            string databaseFolder = VelrevioFileSystem.DatabaseFolder;

            if (!Directory.Exists(databaseFolder))
                Directory.CreateDirectory(databaseFolder);

            this.licenseService = licenseService;

            this.startupParameters = parameters;
            this.splashScreenView = splashScreenView;
            this.splashScreenViewModel = splashScreenViewModel;

            // FromCurrentSynchronizationContext captures the calling thread's context and throws
            // InvalidOperationException when there is none. The bootstrapper therefore has to be
            // constructed on the UI thread.
            SynchronizationContext.UIScheduler = TaskScheduler.FromCurrentSynchronizationContext(); 
        }

        protected override DependencyObject CreateShell()
        {
            // Resolving through the container injects Shell's constructor dependencies. Prism
            // stores the returned object in the Shell property that InitializeShell reads.
            return Container.Resolve<Shell>();
        }

        protected override void InitializeShell()
        {
            // VelrevioController is registered as a singleton, so this is the same instance that
            // any other resolver receives.
            var controller = Container.Resolve<VelrevioController>();

            // CreateShell returns a Shell, so this cast yields that window.
            Shell shell = this.Shell as Shell;
            shell.DataContext = controller.ViewModel;

            // The window becomes MainWindow and is shown before the trial check, the updates and
            // startup run. Those steps therefore happen with the window already visible.
            Application.Current.MainWindow = this.Shell as Window;
            Application.Current.MainWindow.Show();
                
            Container.Resolve<TrialWindowController>().Initialize(licenseService);
            // The updates run before controller.Startup, so the startup parameters are processed
            // only after this call returns.
            CeUpdater.RunUpdates(GaldetorModelModule.ConnectionString, Container);
            controller.Startup(startupParameters);

            // Writes the user's auto-start setting to the registry on every launch, keeping the
            // two in step.
            RegistryHelper.SetAutoStartValue(UserSettings.IsAutoStart);

            // Closing the main window closes the current workspace through the singleton
            // controller.
            shell.Closed += (object o, EventArgs e) => controller.CloseWorkspace();
        }

        protected override void ConfigureContainer()
        {
            // Prism calls ConfigureContainer once during Run; the lock serializes it with any
            // other code that locks _lock.
            lock (_lock)
            {
                // The base call registers Prism's own services first. Everything below resolves or
                // registers on top of them.
                base.ConfigureContainer();

                RegisterKnownTypes();
                // Must follow RegisterKnownTypes, because it resolves many of the types registered
                // there.
                IntiailizeInfrastructure();
            }
        }

        /// <summary>
        /// ContainerControlledLifetimeManager makes Unity return one shared instance for each type.
        /// Registrations without it, such as IViewFactory, give a new instance on every resolve.
        /// </summary>
        private void RegisterKnownTypes()
        {
            this.Container.RegisterType<IViewFactory, ViewFactory>();
            this.Container.RegisterType<IRegionService, RegionService>();
            this.Container.RegisterType<IFeedbackService, FeedbackService>();
            this.Container.RegisterType<ChangelogController>(new ContainerControlledLifetimeManager());
            this.Container.RegisterType<VelrevioController>(new ContainerControlledLifetimeManager());
            this.Container.RegisterType<ICommandStackController, CommandStackController>(new ContainerControlledLifetimeManager());
            this.Container.RegisterType<InactivityMonitor>(new ContainerControlledLifetimeManager());
            this.Container.RegisterType<NotificationsController>(new ContainerControlledLifetimeManager());
            this.Container.RegisterType<HelpController>(new ContainerControlledLifetimeManager());
            this.Container.RegisterType<TimeTrackerController>(new ContainerControlledLifetimeManager());
            this.Container.RegisterType<DayLogController>(new ContainerControlledLifetimeManager());
            this.Container.RegisterType<AwayDialogController>(new ContainerControlledLifetimeManager());
            this.Container.RegisterType<ConnectionLostViewController>(new ContainerControlledLifetimeManager());
            this.Container.RegisterType<WellcomeScreenController>(new ContainerControlledLifetimeManager());
            this.Container.RegisterType<IPinnedWorkspacesService, PinnedWorkspacesService>();
            this.Container.RegisterType<IRecentWorkspacesService, RecentWorkspacesService>();
            this.Container.RegisterType<WorkspaceAreaController>(new ContainerControlledLifetimeManager());
            this.Container.RegisterType<Ribbon.Services.IServersService, ServersService>();
            this.Container.RegisterType<RibbonController>(new ContainerControlledLifetimeManager());            
            this.Container.RegisterType<IAuthenticationProvider, AuthenticationProvider>(new ContainerControlledLifetimeManager());
            // Registers the instance passed to the constructor, so every resolver gets the same
            // object that InitializeShell passes to TrialWindowController.
            this.Container.RegisterInstance<ILicenseService>(licenseService, new ContainerControlledLifetimeManager());
            this.Container.RegisterType<RowLimitDialogController>(new ContainerControlledLifetimeManager());
            this.Container.RegisterType<StatisticsController>(new ContainerControlledLifetimeManager());
            this.Container.RegisterType<ScheduleController>(new ContainerControlledLifetimeManager());
            this.Container.RegisterType<CategoriesController>(new ContainerControlledLifetimeManager());
            this.Container.RegisterType<DialogController>(new ContainerControlledLifetimeManager());
            this.Container.RegisterType<PhotoPickerController>(new ContainerControlledLifetimeManager());
            this.Container.RegisterType<ExportWizzardController>(new ContainerControlledLifetimeManager());
            this.Container.RegisterType<ImportWizzardController>(new ContainerControlledLifetimeManager());
            this.Container.RegisterType<BoardPrintController>(new ContainerControlledLifetimeManager());
            this.Container.RegisterType<UpdateController>(new ContainerControlledLifetimeManager());
            this.Container.RegisterType<AttachmentsController>(new ContainerControlledLifetimeManager());

            this.Container.RegisterType<GaldetorModelModule>(new ContainerControlledLifetimeManager());
            // The factory must be a singleton because IntiailizeInfrastructure registers the
            // service agents on this instance. A transient factory would lose those registrations
            // before later resolves.
            this.Container.RegisterType<IServiceAgentFactory, ServiceAgentFactory>(new ContainerControlledLifetimeManager());

            // Transient: each consumer receives its own InactivityService and
            // FilePersistenceService.
            this.Container.RegisterType<IInactivityService, InactivityService>();
            this.Container.RegisterType<IPersistenceService, FilePersistenceService>();
            this.Container.RegisterType<VelrevioConsole>(new ContainerControlledLifetimeManager());
        }

        private void IntiailizeInfrastructure()
        {          
            var serviceFactory = this.Container.Resolve<IServiceAgentFactory>();            
            // Each registration ties a service interface to its agent type, its channel factory
            // and a relative endpoint name.
            serviceFactory.RegisterServiceAgent<ISessionClient, VelrevioSessionClient, ChannelFactory<ISessionServiceChannel>>("Session.svc");
            serviceFactory.RegisterServiceAgent<ICommandService, CommandServiceAgent, ChannelFactory<ICommandServiceChannel>> ("Command.svc");
            serviceFactory.RegisterServiceAgent<IUpdateService, UpdateServiceAgent, ChannelFactory<IUpdateServiceChannel>>("UpdateService.svc");
            serviceFactory.RegisterServiceAgent<IFileTransferService, FileTransferServiceAgent, ChannelFactory<IFileTransferServiceChannel>>("FileTransferService.svc");
            ////Start controllers
            //////Initiate everithing which should be working from the begining

            this.Container.Resolve<ICommandStackController>().Start();
            this.Container.Resolve<GaldetorModelModule>().Initialize(false);
            // TemplateSelectorController is not registered in RegisterKnownTypes. Unity resolves
            // the concrete type anyway, as a new transient instance, and the same holds for
            // LoginController.
            this.Container.Resolve<Velrevio.Ribbon.TemplateSelector.TemplateSelectorController>().Initialize();
            
            // These controllers are singletons, so the instances initialized here are the ones the
            // rest of the application resolves later.
            this.Container.Resolve<AwayDialogController>().Initialize();
            this.Container.Resolve<ConnectionLostViewController>().Initialize();
            this.Container.Resolve<Velrevio.RowLimitDialog.RowLimitDialogController>().Initialize();
            this.Container.Resolve<StatisticsController>().Initialize();
            this.Container.Resolve<ScheduleController>().Initialize();
            this.Container.Resolve<CategoriesController>().Initialize();
            this.Container.Resolve<BoardPrintController>().Initialize();
            this.Container.Resolve<LoginController>().Initialize();
            this.Container.Resolve<VelrevioConsole>().Initialize();
        }

        protected override IModuleCatalog CreateModuleCatalog()
        {
            // The catalog is built in code. Prism initializes these modules after InitializeShell,
            // once the shell is already showing.
            ModuleCatalog catalog = new ModuleCatalog();

            catalog
                .AddModule(typeof(Velrevio.BoardModule.BoardModule))
                .AddModule(typeof(IntergrationModule));

            // ModuleCatalog.Initialize loads and validates the entries, rejecting problems such as
            // duplicate module names before Prism uses the catalog.
            catalog.Initialize();

            return catalog;
        }

        private static object logReportLock = new object();
        private static string logFile = VelrevioFileSystem.LogsFolder;

        /// <summary>
        /// Handles exceptions raised on a Dispatcher. Setting Handled to true at the end stops WPF
        /// from ending the application. Whether it then closes is left to
        /// ProcessUnhandledException.
        /// </summary>
        private void Current_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                // Invoke is synchronous, so Handled is set only after processing has finished on
                // the UI thread.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action<Exception>(ProcessUnhandledException), e.Exception);
            }
            else
            {
                ProcessUnhandledException(e.Exception);
            }

            e.Handled = true;
        }

        /// <summary>
        /// Handles exceptions raised anywhere in the AppDomain. These cannot be marked handled, and
        /// the runtime still terminates the process after this returns.
        /// </summary>
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action<Exception>(ProcessUnhandledException), (Exception)e.ExceptionObject);
            }
            else
            {
                ProcessUnhandledException((Exception)e.ExceptionObject);
            }
        }

        /// <summary>
        /// Sends an analytics event, builds a feedback report, writes the local error log and then
        /// passes the report to the feedback service, in that order.
        /// </summary>
        private void ProcessUnhandledException(Exception exception)
        {
            AnalyticsHelper.Current.LogEvent("Exception", "Exception/message: " + exception.Message); 
                 
            //write client report
            FeedbackReport report = Container.Resolve<Ribbon.FeedBack.ReportGenerator>().GenerateReport(exception);

            
            ClientExceptionLogger.LogError(exception, null);


            IFeedbackService service = Container.Resolve<IFeedbackService>();           
            // A false result shuts the application down; a true result leaves it running.
            bool restart = service.HandleUnhandledException(report);

            if(!restart)
                Application.Current.Shutdown();               
        }

        private void LogException(Exception ex)
        {
        }
    }
}
