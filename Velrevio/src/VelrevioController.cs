/*
 * Acts as the main window's controller, joining its view model to the app-wide event aggregator
 * and to other controllers resolved from the Unity container. The constructor subscribes handlers
 * for opening and closing workspaces, the loader, tab navigation, popups and licensing. Startup
 * then fills the view model's commands, initialises the other controllers and picks a start path
 * from the command-line arguments or the user's saved option. An OpenWorkspaceEvent flows through
 * OnOpenWorkspace, OpenWorkspace and LoadWorkspace, which closes any open workspace and connects a
 * new context. The _workspaceContext field holds the open workspace or null, and _isLoading,
 * locked on SyncObj, turns away a second load while one runs.
 */
using Velrevio.Common;
using Velrevio.Common.Events;
using Velrevio.Common.VelrevioConsole;
using Velrevio.Common.FileSystem;
using Velrevio.Common.Localization;
using Velrevio.Common.Undo;
using Velrevio.Common.Utils;
using Velrevio.Events;
using Velrevio.Inactivity;
using Velrevio.Model;
using Velrevio.Model.Events;
using Velrevio.Model.Exceptions;
using Velrevio.Model.Utils;
using Velrevio.Notifications;
using Velrevio.Ribbon;
using Velrevio.Ribbon.Changelog;
using Velrevio.Ribbon.Configure;
using Velrevio.Ribbon.Events;
using Velrevio.Ribbon.New;
using Velrevio.Ribbon.Open;
using Velrevio.Ribbon.ServerConfigure;
using Velrevio.Ribbon.TeamConfigure;
using Velrevio.Ribbon.UserConfigure;
using Velrevio.Schedule;
using Velrevio.Help;
using Velrevio.Utils;
using Velrevio.ViewModels;
using Velrevio.Views.Board;
using Velrevio.WellcomeScreen;
using Velrevio.WorkspaceArea;
using Velrevio.BoardModule.Events;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Shell;
using System.Web;
using Gappalytics;
using Velrevio.Reports;
using Velrevio.Communications;
using Microsoft.Practices.Prism.Commands;
using Velrevio.Common.ServiceContracts;
using Velrevio.Tutorials;
using Microsoft.Licensing;
using System.Runtime.CompilerServices;
using Velrevio.Ribbon.Services;
using Velrevio.TimeTracker;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;
using System.Reflection;
using System.Linq;

namespace Velrevio
{
    /// <summary>
    /// Holds no workspace until a load succeeds. Every change to the window goes through ViewModel,
    /// which the constructor creates after all its subscriptions.
    /// </summary>
    public class VelrevioController
    {
        #region Private members
        private readonly IUnityContainer _container;
        private readonly IEventAggregator _eventAggregator;
        private readonly IRegionService _regionService;
        readonly ILicenseService licenseService;
        readonly System.Threading.Tasks.TaskScheduler uiScheduler;
        /// <summary>
        /// Static lock for the check-and-set of _isLoading in LoadWorkspace and for its resets, so
        /// two overlapping loads cannot both pass the check.
        /// </summary>
        private static object SyncObj = new object();
        private const string TOP_LAYER_REGION = "TopLayerRegion";
        /// <summary>
        /// ShowLoader activates _loaderView in this region and HideLoader deactivates it, so both
        /// must use the same name.
        /// </summary>
        private const string LOADER_REGION = "LoaderRegion";

        /// <summary>
        /// Read once, when the type is first used. Startup, LoadWorkspace, CloseWorkspace and
        /// OnWorkspaceRenamed choose between this title and TRIAL_WINDOW_TITLE through
        /// licenseService.IsTrial().
        /// </summary>
        public static string DEFAULT_WINDOW_TITLE = ResourceManager.Current.GetString("title");
        public static string TRIAL_WINDOW_TITLE = ResourceManager.Current.GetString("title_trial");
        LoaderView _loaderView;
        private InactivityMonitor monitor;
        /// <summary>
        /// The open workspace, or null when none is open. CanExecuteClose, CanExecuteLogOff,
        /// ExecuteUpdate and OnWorkspaceDeleted test it for null before use.
        /// </summary>
        IVelrevioWorkspaceContext _workspaceContext = null;
        /// <summary>
        /// One view model is reused for every loader display. ShowLoader only changes its flag and
        /// message.
        /// </summary>
        LoaderViewModel _loaderVM = new LoaderViewModel();
        /// <summary>
        /// Backing field for the static LicenseService property. It is built lazily and is separate
        /// from the injected licenseService field, and static code such as
        /// TryHandleTrialAndLicensing uses it.
        /// </summary>
        private static ILicenseService _licenseService;
        /// <summary>
        /// True while LoadWorkspace runs. LoadWorkspace resets it on each return and each exception
        /// inside its try block, and WorkspaceConnectionLostEvent and LockClientEvent also reset
        /// it.
        /// </summary>
        private bool _isLoading = false;
        /// <summary>
        /// Set by AwayOnFreshStartEvent and cleared by ShowFreshWellcomeScreen. While it is true,
        /// Startup without arguments selects the File tab instead of the saved option, and
        /// ShowWellcomeScreenEvent shows the welcome screen.
        /// </summary>
        bool _isAwayVisible = false;
        /// <summary>
        /// Popups that are open now, with tabs disabled while it holds any entry. The same object
        /// opened twice is stored twice, and each close removes one entry.
        /// </summary>
        List<object> popupQueue = new List<object>();
        #endregion
        #region Constructor
        /// <summary>
        /// Subscribes every handler before Startup runs, so events that Startup itself publishes,
        /// such as OpenWorkspaceEvent from DoParameterizedStartup, already reach this controller.
        /// </summary>
        public VelrevioController(IUnityContainer container, IEventAggregator eventAggregator, IRegionService regionService, ILicenseService licenseService)
        {
            _container = container;
            _eventAggregator = eventAggregator;
            _regionService = regionService;
            this.licenseService = licenseService;
            _loaderView = new LoaderView();

            uiScheduler = SynchronizationContext.UIScheduler;

            // The async lambda is handed over as a void action, so the publisher returns without
            // waiting for the load. The true flag makes Prism keep a strong reference to the
            // lambda instead of a weak one.
            _eventAggregator.GetEvent<OpenWorkspaceEvent>().Subscribe(async (OpenWorkspaceEventArgs args) => await OnOpenWorkspace(args), true);

            _eventAggregator.GetEvent<RecentWorkspacesUpdatedEvent>().Subscribe((o) => OnRecentWorkspacesUpdate());
            // Closing and locking the client both close the workspace on the UI thread.
            // LockClientEvent also clears _isLoading through a second subscription below.
            _eventAggregator.GetEvent<CloseWorkspaceEvent>().Subscribe((o) => CloseWorkspace(), ThreadOption.UIThread, true);
            _eventAggregator.GetEvent<LockClientEvent>().Subscribe((o) => CloseWorkspace(), ThreadOption.UIThread, true);
            _eventAggregator.GetEvent<ExitEvent>().Subscribe((o) => Exit(), true);

            // Marshalled to the UI thread because ShowLoader and HideLoader change a view and its
            // region.
            _eventAggregator.GetEvent<ShowLoaderEvent>().Subscribe(ShowLoader, ThreadOption.UIThread);
            _eventAggregator.GetEvent<HideLoaderEvent>().Subscribe((t) => HideLoader(), ThreadOption.UIThread);

            _eventAggregator.GetEvent<ShowOpenWorkspaceTabEvent>().Subscribe((t) => ShowOpen());
            _eventAggregator.GetEvent<ShowNewWorkspaceTabEvent>().Subscribe((t) => ShowNew());
            _eventAggregator.GetEvent<ShowCatagoriesConfigTabEvent>().Subscribe((t) => ShowCategoriesConfigTab());
            _eventAggregator.GetEvent<ShowTeamConfigTabEvent>().Subscribe((t) => ShowTeamConfig());
            _eventAggregator.GetEvent<ShowConnectToServerTabEvent>().Subscribe((t) => ShowConnectToServer());

            _eventAggregator.GetEvent<PopupOpenEvent>().Subscribe(OnPopupOpen);
            _eventAggregator.GetEvent<PopupClosedEvent>().Subscribe(OnPopupClosed);

            // Only records the away state. ShowWellcomeScreenEvent and Startup read the flag
            // later.
            _eventAggregator.GetEvent<AwayOnFreshStartEvent>().Subscribe((o) => _isAwayVisible = true);
            _eventAggregator.GetEvent<ShowWellcomeScreenEvent>().Subscribe((o) =>
            {
                if(_isAwayVisible)
                    ShowFreshWellcomeScreen();
            }
            );

            _eventAggregator.GetEvent<WorkspaceDeletedEvent>().Subscribe(OnWorkspaceDeleted);
            _eventAggregator.GetEvent<PermissionChangedEvent>().Subscribe(OnPermissionChange);

            // Progress reports may come from loading work, so they are moved to the UI thread
            // before they touch the view model.
            _eventAggregator.GetEvent<DataLoadingEvent>().Subscribe(DataLoading, ThreadOption.UIThread);
            _eventAggregator.GetEvent<NewUpdateAvailableEvent>().Subscribe(UpdateAvailable, ThreadOption.UIThread);
            _eventAggregator.GetEvent<EnsureTrialAndLicensingEvent>().Subscribe((o) => TryHandleTrialAndLicensing(), ThreadOption.UIThread);


            // With an exception, the message goes to analytics and the exception goes to the
            // feedback service's unhandled-exception path. Without one, the feedback window opens
            // with the user's text.
            _eventAggregator.GetEvent<ShowFeedbackWindowEvent>().Subscribe((ShowFeedbackWindowEventArgs o) =>
            {
                if (o.Exception != null)
                {
                    AnalyticsHelper.Current.LogEvent("Exception", "Exception/message: " + o.Exception);
                    container.Resolve<IFeedbackService>().HandleUnhandledException(o.Exception, string.Empty);
                }
                else
                    container.Resolve<IFeedbackService>().ShowFeedbackWindow(o.UserFeedbackText);

            }, ThreadOption.UIThread, true);
            // A lost connection clears the loading flag, so LoadWorkspace's guard does not turn
            // away a later open.
            _eventAggregator.GetEvent<WorkspaceConnectionLostEvent>().Subscribe((o) => _isLoading = false);

            _eventAggregator.GetEvent<LockClientEvent>().Subscribe((o) => _isLoading = false);
            _eventAggregator.GetEvent<AnalyticsEvent>().Subscribe(OnAnalyticsEvent);
            _eventAggregator.GetEvent<ActivatedByAdminEvent>().Subscribe(OnAnalyticsActivatedByAdminEvent);
            _eventAggregator.GetEvent<WorkspaceRenamedEvent>().Subscribe(OnWorkspaceRenamed);
            // Exit and the finalizer stop this monitor.
            monitor = container.Resolve<InactivityMonitor>();
            // ViewModel is a settable property set only here. ShowOpen, UpdateAvailable and the
            // other navigation handlers check it for null before use.
            ViewModel = new VelrevioViewModel();
        }
        #endregion

        #region Public properties
        public VelrevioViewModel ViewModel { get; set; }

        /// <summary>
        /// The positions line up with the cases in DoUserSelectedStartup: 0 shows the welcome
        /// screen, 1 the open dialog and 2 loads the last workspace. A new array is built from the
        /// current resources on each read.
        /// </summary>
        public string[] StartupOptions
        {
            get
            {
                return new string[] { 
                    ResourceManager.Current.GetString("show_welcome_screen"),
                    ResourceManager.Current.GetString("show_open_dialog"),
                    ResourceManager.Current.GetString("load_last")
                    };
            }
        }

        #endregion

        #region Startup and initialization

        /// <summary>
        /// The order matters: title, ribbon, commands, other controllers and the recent list come
        /// first. The start path follows, and the licensing check runs last. parameters must not be
        /// null, because Any() is called on it.
        /// </summary>
        public void Startup(string[] parameters)
        {
            if (licenseService.IsTrial())
                ViewModel.WindowTitle = TRIAL_WINDOW_TITLE;
            else
                ViewModel.WindowTitle = DEFAULT_WINDOW_TITLE;

            ViewModel.IsFileEnabled = true;
            ViewModel.IsTutorialsEnabled = true;
            var ribbonController = _container.Resolve<RibbonController>();

            ViewModel.FileClick += ShowFileTab;
            // The shell selects the File tab on its first layout, before this handler is attached.
            if (ViewModel.IsFileTabSelected)
                ShowFileTab(ViewModel, EventArgs.Empty);
            ViewModel.TutorialsClick += ShowVideosTab;
            ViewModel.ConfigureClick += ConfigureClicked;
            // The ribbon view model is built only after the click handlers are attached.
            ViewModel.RibbonVM = ribbonController.BuildViewModel();

            var trackerController = _container.Resolve<TimeTrackerController>();

            ViewModel.TrackerVM = trackerController.TrackerVM;

            // Uses the static LicenseService property, not the injected licenseService.
            ViewModel.NotActivated = !LicenseService.HasValidLicense;

            // NotActivated is cleared after the call whatever its outcome, because
            // TryHandleTrialAndLicensing returns nothing.
            ViewModel.ActivateCommand = new DelegateCommand(() => {
                TryHandleTrialAndLicensing();
                ViewModel.NotActivated = false;
            });

            ViewModel.LaunchWorkingFolderCommand = new DelegateCommand(() =>
            {
                // Opens Windows Explorer at the working folder.
                Process.Start("explorer.exe", VelrevioFileSystem.WorkingFolder);
            });

            ViewModel.ShowConsoleCommand = new DelegateCommand(() =>
            {
                // Each run of the command builds a new console window, with a console resolved
                // from the container as its DataContext.
                var _consoleWindow = new VelrevioConsoleWindow();

                _consoleWindow.DataContext = _container.Resolve<VelrevioConsole>();
                _consoleWindow.Show();

            });

            // Enabled only while a workspace context is held. Log off also needs a connected
            // server context.
            ViewModel.CloseCommand = new Command<object>((o) =>
                        CloseWorkspace(), (o) => CanExecuteClose());

            ViewModel.LogoffCommand = new Command<object>((o) =>
                        ExecuteLogoffCommand(), (o) => CanExecuteLogOff());

            // Calls Application.Current.Shutdown directly rather than Exit, which also logs,
            // closes the workspace and stops the monitor.
            ViewModel.ExitCommand = new Command<object>((o) =>
                        Application.Current.Shutdown());

            ViewModel.IsFullscreen = false;
            ViewModel.ToggleFullscreenCommand = new DelegateCommand<object>(o => ToggleFullscreen());

            ViewModel.ShowFeedbackWindow = new DelegateCommand<object>(o => ExecuteShowFeedbackWindow());

            ViewModel.ShowChangelogWindow = new DelegateCommand<object>(o => ExecuteShowChangelogWindow());

            ViewModel.ShowUpdate = new DelegateCommand<object>(o => ExecuteUpdate());

            ViewModel.AreTabsEnabled = true;

            // Closing the statistics or schedule view hides its print view.
            ViewModel.StatisticsClosing += (object o, EventArgs e) => { _container.Resolve<StatisticsController>().HidePrint(); };
            ViewModel.ScheduleClosing += (object o, EventArgs e) => { _container.Resolve<ScheduleController>().HidePrint(); };

            // Each value that ExpressionHelper.Monitor reports for IsPrintTabSelected is published
            // as PrintOpenEvent.
            ExpressionHelper.Monitor(() => ViewModel.IsPrintTabSelected, s => _eventAggregator.GetEvent<PrintOpenEvent>().Publish(s));

            // Print is a page inside the File tab, so File is selected before Print.
            _eventAggregator.GetEvent<SelectPrintBoardTabEvent>().Subscribe((o) =>
            {
                ViewModel.IsFileTabSelected = true;
                ViewModel.IsPrintTabSelected = true;
            });

            // When File is deselected while Print is selected, the inner selection moves to Open,
            // so the next File visit shows Open rather than Print.
            ExpressionHelper.Monitor(() => ViewModel.IsFileTabSelected, s =>
            {
                if (s == false && ViewModel.IsPrintTabSelected)
                {
                    ViewModel.IsPrintTabSelected = false;
                    ViewModel.IsOpenTabSelected = true;
                }
            });

            // Only the board and statistics tabs have a print path. With any other tab selected,
            // the command does nothing.
            ViewModel.PrintCommand = new Command<object>((o) =>
            {
                if (ViewModel.IsBoardTabSelected)
                {
                    // What the open board's BoardController.ShowPrint does; resolving one would build a new controller.
                    _eventAggregator.GetEvent<SelectPrintBoardTabEvent>().Publish(true);
                }
                if (ViewModel.IsStatisticsTabSelected)
                {
                    var statisticsController = _container.Resolve<StatisticsController>();
                    statisticsController.ShowPrint();
                }
            });

            // Notifications start, then the user, workspace, team and server configuration
            // controllers are initialised, each resolved from the container.
            var notificationsController = _container.Resolve<NotificationsController>();
            notificationsController.Start();

            var userConfigureController = _container.Resolve<UserConfigureController>();
            userConfigureController.Initialize();

            var configureWorkspaceController = _container.Resolve<ConfigureWorkspaceController>();
            configureWorkspaceController.Initialize();

            var teamDefinitionController = _container.Resolve<TeamConfigureController>();
            teamDefinitionController.Initialize();

            var serverConfigureController = _container.Resolve<ServerConfigureController>();
            serverConfigureController.Initialize();

            var helpController = _container.Resolve<HelpController>();
            ViewModel.HelpVM = helpController.BuildViewModel();

            // Builds the Windows jump list from the stored recent workspaces at startup.
            OnRecentWorkspacesUpdate();

            // Arguments take priority over the saved start option and the away state.
            if (parameters.Any())
            {
                DoParameterizedStartup(parameters);
            }
            else
            {
                // When the away state was raised during startup, only the File tab is selected and
                // the welcome screen waits for ShowWellcomeScreenEvent.
                if (!_isAwayVisible)
                    DoUserSelectedStartup();
                else ViewModel.IsFileTabSelected = true;
            }

            TryHandleTrialAndLicensing();

        }


        /// <summary>
        /// Handles three forms. "-license KEY" activates and throws InvalidOperationException when
        /// activation fails. "-open URL[#task]" opens a workspace and selects a task. Any other
        /// first argument is opened as a workspace URL, which is how the jump list's quoted
        /// arguments arrive.
        /// </summary>
        private void DoParameterizedStartup(string[] parameters)
        {
            var paramString = "Params:" + string.Join(" ", parameters);
            _eventAggregator.GetEvent<TraceEvent>().Publish(paramString);

            // Check to see if licence key/activation
            if (parameters.Contains("-license") && parameters.Count() == 2)
            {
                var index = parameters.ToList().IndexOf("-license");
                index++;
                var licenseKey = parameters[index];
                if (!licenseService.ActivateLicense(licenseKey))
                    throw new InvalidOperationException("Activation failed with key: " + licenseKey);
            }
            // url protocol      
            else if (parameters[0].ToLower() == "-open" && parameters.Count() == 2)
            {
                var url = parameters[1].Split('#');
                int? taskId = null;
                if (url.Length == 2)
                    taskId = int.Parse(url[1]);
                var args = new OpenWorkspaceEventArgs()
                {
                    WorkspaceUrl = FormatWorkspaceUrl(url[0]),
                    TaskIdToSelect = taskId
                };
                _eventAggregator.GetEvent<OpenWorkspaceEvent>().Publish(args);
            }

            // File login
            else
            {
                var args = new OpenWorkspaceEventArgs()
                {
                    WorkspaceUrl = FormatWorkspaceUrl(parameters[0])
                };
                _eventAggregator.GetEvent<OpenWorkspaceEvent>().Publish(args);
            }
        }

        string FormatWorkspaceUrl(string url)
        {
            if (url.StartsWith("velrevio://local:/") && !url.StartsWith("velrevio://local://"))
                url = url.Replace("velrevio://local:/", "velrevio://local://");
            if (url.StartsWith("velrevio://local://"))
                url = url.Replace("velrevio://", string.Empty);
            else if (url.StartsWith("velrevio://"))
                url = url.Replace("velrevio://", "http://");
            return url;
        }

        /// <summary>
        /// Looks for other processes with this process's name and a different id.
        /// </summary>
        private bool IsAnotherInstanceRunning()
        {
            var currentProcess = Process.GetCurrentProcess();
            return Process.GetProcessesByName(currentProcess.ProcessName)
                .Where(p => p.Id != currentProcess.Id).Any();
        }

        /// <summary>
        /// Runs the version check against the server only while a connected workspace is open.
        /// Otherwise it does nothing.
        /// </summary>
        private void ExecuteUpdate()
        {
            var updateController = _container.Resolve<UpdateController>();
            if (_workspaceContext != null && _workspaceContext.Connected)
                updateController.CheckVersionCompatibilityWithServer(_workspaceContext.ClientContext.ServerUrl, _workspaceContext.ClientContext.NetworkCredential, true);
        }

        /// <summary>
        /// Relies on the PermissionLevel ordering. Administrator or higher shows the server admin
        /// tab, and Executive or higher allows structure edits.
        /// </summary>
        private void OnPermissionChange(PermissionLevel permissions)
        {
            ViewModel.IsServerAdminTabVisible = permissions >= PermissionLevel.Administrator;
            ViewModel.CanEditWorkspaceStructure = permissions >= PermissionLevel.Executive;
            _eventAggregator.GetEvent<TraceEvent>().Publish(string.Format("Configuration controller received permissions: {0}, Visibility: {1}, {2}",
                permissions, ViewModel.IsServerAdminTabVisible, ViewModel.CanEditWorkspaceStructure));
        }

        private void OnAnalyticsEvent(AnalyticsEventArgs args)
        {
            AnalyticsHelper.Current.LogEvent(args.Title, args.Url);
        }


        /// <summary>
        /// The flag is cleared before logging, so repeated events log and open the welcome page
        /// only once.
        /// </summary>
        private void OnAnalyticsActivatedByAdminEvent(object args)
        {
            if (AnalyticsHelper.Current.GotActivated)
            {
                AnalyticsHelper.Current.GotActivated = false;
                AnalyticsHelper.Current.LogEvent("ActivatedByAdmin", "ActivatedByAdmin");
                AnalyticsHelper.ShowWelcomePage();
            }
        }

        public void ExecuteShowFeedbackWindow()
        {
            _container.Resolve<IFeedbackService>().ShowFeedbackWindow();
        }

        public void ExecuteShowChangelogWindow()
        {
            _container.Resolve<ChangelogController>().Show();
        }

        public void UpdateAvailable(object param)
        {
            if (ViewModel != null)
                ViewModel.IsUpdateEnabled = true;
        }

        /// <summary>
        /// A first launch always shows the welcome screen, whatever option is saved. Unknown option
        /// values also fall back to it.
        /// </summary>
        private void DoUserSelectedStartup()
        {
            var wellcomeController = _container.Resolve<WellcomeScreenController>();
            if (wellcomeController.CheckIfFirstLaunch())
            {
                ShowFreshWellcomeScreen();
                return;
            }

            int selected = UserSettings.SelectedStartupOption;

            switch (selected)
            {
                case 0:
                    ShowFreshWellcomeScreen();
                    break;
                case 1:
                    ViewModel.IsFileTabSelected = true;
                    ViewModel.IsOpenTabSelected = true;
                    break;
                case 2:
                    var recentWorkspaces = RegistryHelper.LoadList("RecentWorkspaces", "");
                    if (recentWorkspaces != null && recentWorkspaces.Count > 0)
                    {
                        ViewModel.IsFileTabSelected = true;
                        ViewModel.IsOpenTabSelected = true;
                        var args = new OpenWorkspaceEventArgs()
                        {
                            WorkspaceUrl = recentWorkspaces.First()
                        };

                        if (!args.WorkspaceUrl.Contains("local://") && !licenseService.HasValidLicense)
                            ShowFreshWellcomeScreen();
                        else
                            _eventAggregator.GetEvent<OpenWorkspaceEvent>().Publish(args);
                    }
                    else
                    {
                        ShowFreshWellcomeScreen();
                    }
                    break;
                default:
                    ShowFreshWellcomeScreen();
                    break;
            }
        }

        /// <summary>
        /// Whether or not the welcome window is shown, the Open page is selected. The File tab is
        /// selected only when ShowWellcomeScreen returns false. The away flag is then cleared.
        /// </summary>
        private void ShowFreshWellcomeScreen()
        {
            var wellcomeController = _container.Resolve<WellcomeScreenController>();
            wellcomeController.Initialize(StartupOptions);

            if (!wellcomeController.ShowWellcomeScreen())
            {
                ViewModel.IsFileTabSelected = true;
            }
            ViewModel.IsOpenTabSelected = true;
            _isAwayVisible = false;
        }

        /// <summary>
        /// Built on the first read and shared by all static callers afterwards.
        /// </summary>
        public static ILicenseService LicenseService
        {
            get
            {
                if (_licenseService == null)
                    _licenseService = new Ribbon.Services.LicenseService();
                return _licenseService;
            }
        }

        /// <summary>
        /// Static guard for TryHandleTrialAndLicensing, shared across all instances.
        /// </summary>
        static bool isBeingHandled = false;

        /// <summary>
        /// NoInlining keeps this method as its own call frame.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void HandleTrialAndLicensing()
        {
            object[] myStringArray = new object[0];
            SLMRuntime.ExecuteMethod(null, "E74B17EF6B8E45299D36C73337EFDF8D", string.Empty, myStringArray, null, null);
        }

        /// <summary>
        /// A call made while another is in progress returns at once. The finally block clears the
        /// guard even when licensing throws, and the licensing step runs only without a valid
        /// license.
        /// </summary>
        public static void TryHandleTrialAndLicensing()
        {
            if (isBeingHandled)
                return;
            isBeingHandled = true;

            try
            {
                if (!LicenseService.HasValidLicense)
                    HandleTrialAndLicensing();
            }
            finally
            {
                isBeingHandled = false;
            }
        }
        #endregion

        #region Open

        private async System.Threading.Tasks.Task OnOpenWorkspace(OpenWorkspaceEventArgs args)
        {
            args.WorkspaceUrl = HttpUtility.UrlDecode(args.WorkspaceUrl);
            _eventAggregator.GetEvent<TraceEvent>().Publish(string.Format("Opening workspace: {0}, task to select: {1}", args.WorkspaceUrl, args.TaskIdToSelect));
            if (!args.WorkspaceUrl.StartsWith("local://"))
            {
                await OpenServerWorkspace(args);
            }
            else
            {
                await OpenWorkspace(args);
                AnalyticsHelper.Current.SetServer("local");
            }
        }

        /// <summary>
        /// Server workspaces pass the licensing check before loading. Local ones skip it.
        /// </summary>
        private async System.Threading.Tasks.Task OpenServerWorkspace(OpenWorkspaceEventArgs args)
        {
            TryHandleTrialAndLicensing();
            await OpenWorkspace(args);
        }

        /// <summary>
        /// Does nothing when the same URL is already open, unless ForceReconnect is set.
        /// </summary>
        public async System.Threading.Tasks.Task OpenWorkspace(OpenWorkspaceEventArgs args)
        {
            if (_workspaceContext == null || args.ForceReconnect || _workspaceContext.WorkspaceUrl != args.WorkspaceUrl)
            {
                await LoadWorkspace(args);
            }
        }

        /// <summary>
        /// The steps are: take the loading flag, show the loader and close the current workspace,
        /// then connect a new context. After that, enable the tabs, set up the workspace area,
        /// attach per-workspace handlers and record the URL as recent.
        /// </summary>
        private async System.Threading.Tasks.Task LoadWorkspace(OpenWorkspaceEventArgs args)
        {
            var sw = new Stopwatch();
            sw.Start();
            // A second call during a load returns here without showing anything.
            lock (SyncObj)
            {
                if (!_isLoading)
                    _isLoading = true;
                else
                    return;
            }

            _eventAggregator.GetEvent<ShowLoaderEvent>().Publish(String.Format(ResourceManager.Current.GetString("loading_workspace"), args.WorkspaceUrl));
            // Besides disconnecting, CloseWorkspace detaches the handlers that are re-attached
            // further down.
            CloseWorkspace();
            // Each load uses a new context resolved from the container.
            _workspaceContext = _container.Resolve<IVelrevioWorkspaceContext>();
            try
            {
                var error = await _workspaceContext.Connect(args.WorkspaceUrl, true);
                _eventAggregator.GetEvent<TraceEvent>().Publish(string.Format("Workspace enabling: {0} s", sw.Elapsed.TotalSeconds));
                // On a connect error, or a context left unconnected (login cancelled or access
                // refused, already told to the user), the context is disconnected and dropped so the
                // next open starts afresh, and the loading flag and window title are reset.
                // A workspace that no longer exists is also dropped from the recent and pinned
                // lists so it is not offered again.
                if (error != null || !_workspaceContext.Connected)
                {
                    _workspaceContext.Disconnect();
                    _workspaceContext = null;
                    _eventAggregator.GetEvent<HideLoaderEvent>().Publish(null);
                    if (error != null)
                        MessageBox.Show(error.Message, ResourceManager.Current.GetString("cannot_open"),
                            MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    lock (SyncObj)
                    {
                        _isLoading = false;
                    }
                    if (licenseService.IsTrial())
                        ViewModel.WindowTitle = TRIAL_WINDOW_TITLE;
                    else
                        ViewModel.WindowTitle = DEFAULT_WINDOW_TITLE;
                    if (error is WorkspaceNotFoundException)
                    {
                        _container.Resolve<IRecentWorkspacesService>().RemoveWorkspace(args.WorkspaceUrl);
                        _container.Resolve<IPinnedWorkspacesService>().RemoveWorkspace(args.WorkspaceUrl);
                        _eventAggregator.GetEvent<RecentWorkspacesUpdatedEvent>().Publish(null);
                    }
                    return;
                }
                // While updates lock the client, the connected context stays in _workspaceContext,
                // but no tabs are enabled and the loader is hidden.
                if (LockOnUpdateHelper.IsLocked)
                {
                    AnalyticsHelper.Current.LogEvent("Update", "Update");
                    _eventAggregator.GetEvent<HideLoaderEvent>().Publish(null);
                    lock (SyncObj)
                    {
                        _isLoading = false;
                    }
                    return;
                }

                // Statistics stay disabled until DataLoading reports a progress of exactly 1.0.
                ViewModel.IsBoardEnabled = true;
                ViewModel.IsScheduleEnabled = true;
                ViewModel.IsBoardTabSelected = true;
                ViewModel.IsStatisticsEnabled = false;
                ViewModel.IsConfigureEnabled = true;
                ViewModel.SearchVM.IsEnabled = true;
                ViewModel.SearchVM.SetWorspaceContext(_workspaceContext, _eventAggregator);
                ViewModel.AreTabsEnabled = true;
                _eventAggregator.GetEvent<HideLoaderEvent>().Publish(null);
                _eventAggregator.GetEvent<TraceEvent>().Publish(string.Format("Initializing workspace area controller: {0} s", sw.Elapsed.TotalSeconds));
                // The task id from "-open URL#42" reaches the workspace area here.
                _container.Resolve<WorkspaceAreaController>().Initialize(_workspaceContext, args.TaskIdToSelect);
                _eventAggregator.GetEvent<WorkspaceOpenedEvent>().Publish(_workspaceContext);
                _eventAggregator.GetEvent<CloseWellcomeScreenWindowEvent>().Publish(null);
                _eventAggregator.GetEvent<TraceEvent>().Publish(string.Format("Workspace opening: {0} s", sw.Elapsed.TotalSeconds));
                if (licenseService.IsTrial())
                    ViewModel.WindowTitle = TRIAL_WINDOW_TITLE;
                else
                    ViewModel.WindowTitle = DEFAULT_WINDOW_TITLE;
                // For example, the base title plus " - Sprint board" for a workspace named "Sprint
                // board".
                ViewModel.WindowTitle += " - " + _workspaceContext.Workspace.Name;
                _eventAggregator.GetEvent<WorkspaceLoadedEvent>().Publish(null);
                AnalyticsHelper.Current.SetServer(_workspaceContext.ClientContext.ServerUrl);

                // These handlers and the two subscriptions below are detached in CloseWorkspace,
                // which always runs before this point, so each is bound once per open workspace.
                ViewModel.StatisticsClick += ShowStatisticsTab;
                ViewModel.ScheduleClick += ShowScheduleTab;

                _eventAggregator.GetEvent<ShowBurndownChartEvent>().Subscribe(ShowBurndownChartEventHandler);
                _eventAggregator.GetEvent<ShowReportEvent>().Subscribe(ShowReportByUserEventHandler);

                lock (SyncObj)
                {
                    _isLoading = false;
                }

                sw.Stop();

                _eventAggregator.GetEvent<TraceEvent>().Publish(string.Format("Workspace enabled in {0} s", sw.Elapsed.TotalSeconds));

                // Only a successful load adds the URL to the recent list. The update event then
                // rebuilds the jump list through OnRecentWorkspacesUpdate.
                _container.Resolve<IRecentWorkspacesService>().AddWorkspace(args.WorkspaceUrl);
                _eventAggregator.GetEvent<RecentWorkspacesUpdatedEvent>().Publish(null);
            }
            catch (Exception ex)
            {
                // Any exception in connecting or setup is logged, not shown to the user. The
                // loader is hidden and the context is dropped, so the next open starts afresh.
                lock (SyncObj)
                {
                    _isLoading = false;
                }
                ClientExceptionLogger.LogError(ex, "While loading workspace");
                _eventAggregator.GetEvent<HideLoaderEvent>().Publish(null);
                _workspaceContext = null;
            }
        }

        /// <summary>
        /// Rebuilds the title from the base title plus the new name.
        /// </summary>
        private void OnWorkspaceRenamed(WorkspaceRenamedArgs args)
        {
            if(ViewModel != null)
            if (licenseService.IsTrial())
                ViewModel.WindowTitle = TRIAL_WINDOW_TITLE;
            else
                ViewModel.WindowTitle = DEFAULT_WINDOW_TITLE;
            ViewModel.WindowTitle += " - " + args.NewName;
        }

        /// <summary>
        /// Example: 0.5 disables statistics and 1.0 enables them. The value is also stored in
        /// SynchronizationContext.DataLoadProgress.
        /// </summary>
        private void DataLoading(double progress)
        {
            if (progress == 1.0)
                ViewModel.IsStatisticsEnabled = true;
            else ViewModel.IsStatisticsEnabled = false;
            ViewModel.Progress = progress;
            SynchronizationContext.DataLoadProgress = progress;
        }

        private bool CanExecuteClose()
        {
            return _workspaceContext != null;
        }

        /// <summary>
        /// Log off needs a connected context with a server URL, because ExecuteLogoffCommand clears
        /// remembered credentials per server.
        /// </summary>
        private bool CanExecuteLogOff()
        {
            return _workspaceContext != null && _workspaceContext.Connected && _workspaceContext.ClientContext != null && _workspaceContext.ClientContext.ServerUrl != null;
        }

        /// <summary>
        /// With no workspace open, it still clears the command stacks, detaches the per-workspace
        /// handlers and hides the server admin tab. Removing a handler that is not attached does
        /// nothing.
        /// </summary>
        public void CloseWorkspace()
        {
            // Undo and redo stacks are cleared before the context they refer to is disconnected.
            _eventAggregator.GetEvent<CommandStackClearAllEvent>().Publish(null);
            ViewModel.StatisticsClick -= ShowStatisticsTab;
            ViewModel.ScheduleClick -= ShowScheduleTab;
            _eventAggregator.GetEvent<ShowBurndownChartEvent>().Unsubscribe(ShowBurndownChartEventHandler);
            _eventAggregator.GetEvent<ShowReportEvent>().Unsubscribe(ShowReportByUserEventHandler);
            if (_workspaceContext != null)
            {
                _workspaceContext.Disconnect();
                // Subscribers receive the disconnected context before the field is cleared.
                _eventAggregator.GetEvent<WorkspaceClosedEvent>().Publish(_workspaceContext);
                _workspaceContext = null;
                if (licenseService.IsTrial())
                    ViewModel.WindowTitle = TRIAL_WINDOW_TITLE;
                else
                    ViewModel.WindowTitle = DEFAULT_WINDOW_TITLE;
                ViewModel.IsBoardEnabled = false;
                ViewModel.IsScheduleEnabled = false;
                ViewModel.IsBoardTabSelected = false;
                ViewModel.IsStatisticsEnabled = false;
                ViewModel.IsConfigureEnabled = false;
                ViewModel.SearchVM.IsEnabled = false;
            }
            ViewModel.IsServerAdminTabVisible = false;
        }

        /// <summary>
        /// The server URL is read before CloseWorkspace, because that call sets _workspaceContext
        /// to null. The credential cache is cleared last.
        /// </summary>
        private void ExecuteLogoffCommand()
        {
            if (_workspaceContext != null && _workspaceContext.ClientContext != null)
            {

                UserSettings.SetRememberedMe(_workspaceContext.ClientContext.ServerUrl, false);
                UserSettings.SetRememberedUserName(_workspaceContext.ClientContext.ServerUrl, string.Empty);
                UserSettings.SetRememberedPassword(_workspaceContext.ClientContext.ServerUrl, string.Empty);
            }
            CloseWorkspace();
            _container.Resolve<Model.IAuthenticationProvider>().ClearCredentialCache();
        }
        #endregion

        #region Exit

        /// <summary>
        /// Logs the exit, closes the workspace and stops the inactivity monitor before shutting
        /// down.
        /// </summary>
        public void Exit()
        {
            AnalyticsHelper.Current.LogEvent("Exit", "Exit");
            CloseWorkspace();
            monitor.StopMonitor();
            Application.Current.Shutdown();
        }
        #endregion

        #region Other
        /// <summary>
        /// The top area is hidden whenever fullscreen is on.
        /// </summary>
        public void ToggleFullscreen()
        {
            ViewModel.IsFullscreen = !ViewModel.IsFullscreen;
            ViewModel.IsTopVisible = !ViewModel.IsFullscreen;
        }

        public void OnRecentWorkspacesUpdate()
        {
            JumpList jumpList = new JumpList();

            var recentWorkspaces = RegistryHelper.LoadList("RecentWorkspaces", "");

            recentWorkspaces.Do(w => jumpList.JumpItems.Add(new JumpTask()
            {
                Title = w.Substring(w.LastIndexOf("/") + 1),
                Arguments = "\"" + w + "\"",
                Description = string.Format(ResourceManager.Current.GetString("open_workspace_name"), w),
                CustomCategory = ResourceManager.Current.GetString("recent_workspaces"),
                ApplicationPath = System.Reflection.Assembly.GetEntryAssembly().CodeBase,
            }));
            // Turning off the built-in categories leaves only the custom recent-workspaces
            // category.
            jumpList.ShowFrequentCategory = false;
            jumpList.ShowRecentCategory = false;
            JumpList.SetJumpList(Application.Current, jumpList);
        }

        #endregion

        #region Burndown chart

        /// <summary>
        /// Only the first row id is used, and First throws when RowIds is empty.
        /// </summary>
        private void ShowBurndownChartEventHandler(ShowBurndownChartEventArgs e)
        {
            ViewModel.IsStatisticsTabSelectedSetter = true;
            _container.Resolve<StatisticsController>().ShowBurndownByTaskForRow(e.BoardId, e.RowIds.First());
        }

        /// <summary>
        /// The report uses the board selected in the workspace area, not one passed in the event.
        /// </summary>
        private void ShowReportByUserEventHandler(Guid rowId)
        {
            ViewModel.IsStatisticsTabSelectedSetter = true;
            Guid currentBoardId = _container.Resolve<WorkspaceAreaController>().SelectedItem.BoardId;
            _container.Resolve<StatisticsController>().ShowReportByUserForRow(currentBoardId, rowId);
        }

        #endregion

        /// <summary>
        /// With no board selected, it does nothing. Otherwise it passes the ids of the selected
        /// board's non-hidden rows from the in-memory repository, in SelectedBoard mode.
        /// </summary>
        private void ShowStatisticsTab(object sender, EventArgs e)
        {
            if (_container.Resolve<WorkspaceAreaController>().SelectedItem == null)
                return;

            Guid currentBoardId = _container.Resolve<WorkspaceAreaController>().SelectedItem.BoardId;
            _container.Resolve<StatisticsController>().ShowStatisticsView(currentBoardId,
                _workspaceContext.MemoryContext.GetRepository<BoardRow>()
                .Find(r => r.BoardId.Equals(currentBoardId) && r.IsHidden == false).Select(r => r.Id).ToList(),
                ReportMode.SelectedBoard);
        }

        /// <summary>
        /// Uses the same row selection as ShowStatisticsTab, for the schedule.
        /// </summary>
        private void ShowScheduleTab(object sender, EventArgs e)
        {
            if (_container.Resolve<WorkspaceAreaController>().SelectedItem == null)
                return;

            Guid currentBoardId = _container.Resolve<WorkspaceAreaController>().SelectedItem.BoardId;
            _container.Resolve<ScheduleController>().ShowSchedule(currentBoardId,
                _workspaceContext.MemoryContext.GetRepository<BoardRow>()
                .Find(r => r.BoardId.Equals(currentBoardId) && r.IsHidden == false).Select(r => r.Id).ToList());
        }

        /// <summary>
        /// Runs once. The handler detaches itself, so the Open and New pages are initialised on the
        /// first File click only, or at start when the File tab is already selected.
        /// </summary>
        private void ShowFileTab(object sender, EventArgs e)
        {
            _container.Resolve<OpenWorkspaceController>().Initialize();
            _container.Resolve<NewWorkspaceController>().Initialize();
            ViewModel.FileClick -= ShowFileTab;
        }

        /// <summary>
        /// Runs once, like ShowFileTab: the tutorials page is initialised on the first click and
        /// the handler then detaches itself.
        /// </summary>
        private void ShowVideosTab(object sender, EventArgs e)
        {
            _container.Resolve<TutorialsController>().Initialize();
            ViewModel.TutorialsClick -= ShowVideosTab;
        }

        /// <summary>
        /// The result of CanConfigureStructure is not used. It is called for its side effect of
        /// selecting the user configuration tab below Executive level.
        /// </summary>
        private void ConfigureClicked(object sender, EventArgs e)
        {
            CanConfigureStructure();
            _eventAggregator.GetEvent<SelectLastSelectedBoardEvent>().Publish(true);
        }

        /// <summary>
        /// Below Executive, it also selects the user configuration tab, so callers fall back to
        /// that page when it returns false.
        /// </summary>
        private bool CanConfigureStructure()
        {
            if (WorkspacePermissionValidator.GetUserAuthorizationLevel(_workspaceContext) < PermissionLevel.Executive)
            {
                ViewModel.IsUserConfigTabSelected = true;
                return false;
            }
            else
                return true;
        }

        /// <summary>
        /// The same view and view model are reused, and each call replaces the message.
        /// </summary>
        public void ShowLoader(string message)
        {
            _loaderVM.ShowLoader = true;
            _loaderVM.LoaderMessage = message;
            _loaderView.DataContext = _loaderVM;
            _regionService.ActivateView(_loaderView, LOADER_REGION);
        }

        /// <summary>
        /// Deactivates the view in the same region that ShowLoader used.
        /// </summary>
        public void HideLoader()
        {
            _loaderVM.ShowLoader = false;
            _regionService.DeactivateView(_loaderView, LOADER_REGION);
        }

        /// <summary>
        /// The outer File tab is selected before its inner Open page.
        /// </summary>
        private void ShowOpen()
        {
            if (ViewModel == null)
                return;
            ViewModel.IsFileTabSelected = true;
            ViewModel.IsOpenTabSelected = true;
        }

        /// <summary>
        /// After selecting the Open page, it asks that page to switch to its connect-to-server
        /// view.
        /// </summary>
        private void ShowConnectToServer()
        {
            if (ViewModel == null)
                return;
            ViewModel.IsFileTabSelected = true;
            ViewModel.IsOpenTabSelected = true;
            _eventAggregator.GetEvent<OpenConnectToServerTabEvent>().Publish(null);
        }

        /// <summary>
        /// Opens Configure, and selects the Team page only for Executive or higher. Otherwise the
        /// user configuration page is selected.
        /// </summary>
        private void ShowTeamConfig()
        {
            if (ViewModel == null)
                return;
            ViewModel.IsConfigureTabSelected = true;
            if (CanConfigureStructure())
                ViewModel.IsTeamConfigTabSelected = true;
        }

        /// <summary>
        /// Follows the same permission rule as ShowTeamConfig for the categories page.
        /// </summary>
        private void ShowCategoriesConfigTab()
        {
            if (ViewModel == null)
                return;
            ViewModel.IsConfigureTabSelected = true;
            if (CanConfigureStructure())
                ViewModel.IsCategoriesConfigTabSelected = true;
        }

        /// <summary>
        /// The outer File tab is selected before its inner New page.
        /// </summary>
        private void ShowNew()
        {
            if (ViewModel == null)
                return;
            ViewModel.IsFileTabSelected = true;
            ViewModel.IsNewTabSelected = true;
        }

        /// <summary>
        /// Only the first popup disables tabs. For example, open A, open B, close A leaves tabs
        /// disabled, and closing B enables them.
        /// </summary>
        public void OnPopupOpen(object o)
        {
            if (popupQueue.Count == 0)
                ViewModel.AreTabsEnabled = false;
            popupQueue.Add(o);
        }

        /// <summary>
        /// Tabs come back only when the last recorded popup closes.
        /// </summary>
        public void OnPopupClosed(object o)
        {
            popupQueue.Remove(o);
            if (popupQueue.Count == 0)
                ViewModel.AreTabsEnabled = true;
        }


        /// <summary>
        /// Acts only while a workspace is open, and removes the open workspace's URL from the
        /// recent list. When the deleted id matches the open workspace, the user is told, the
        /// workspace closes and the File tab is selected.
        /// </summary>
        public void OnWorkspaceDeleted(Guid workspaceId)
        {
            if (_workspaceContext != null)
            {
                _container.Resolve<IRecentWorkspacesService>().RemoveWorkspace(_workspaceContext.WorkspaceUrl);
                if (_workspaceContext.Workspace.Id == workspaceId)
                {
                    MessageBox.Show(ResourceManager.Current.GetString("workspace_closed_deleted"), ResourceManager.Current.GetString("attention"));
                    CloseWorkspace();
                    ViewModel.IsFileTabSelected = true;
                }
            }
        }

        /// <summary>
        /// When the controller is collected, it closes the workspace and stops the inactivity
        /// monitor.
        /// </summary>
        ~VelrevioController()
        {
            CloseWorkspace();
            monitor.StopMonitor();
        }
    }
}
