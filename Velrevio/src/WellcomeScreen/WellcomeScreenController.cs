/*
 * Drives the application's start-up welcome flow. On a first launch it runs a three-step setup
 * wizard; otherwise it shows a welcome screen that lists pinned and recent workspaces.
 * `Initialize` must run first: it subscribes to the aggregator events, wires the URL observer and
 * decides whether this is a first launch, and `ShowWellcomeScreen` then reads that flag. Every
 * view is activated in one region and bound to one of two view models held in fields. Each exit
 * path publishes events such as `OpenWorkspaceEvent` and `PopupClosedEvent` instead of opening
 * anything itself. `forceAddNewUser` links a successful server connection in the wizard to whether
 * the Finish step adds a user.
 */
namespace Velrevio.WellcomeScreen
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Net;
    using System.Security.Principal;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;

    using Velrevio.Common;
    using Velrevio.Common.Events;
    using Velrevio.Common.Localization;
    using Velrevio.Common.Utils;

    using Velrevio.BoardModule;

    using Velrevio.Events;


    using Velrevio.Model;
    using Velrevio.Model.Commands.UserCommands;
    using Velrevio.Model.Commands.WorkspaceCommands;
    using Velrevio.Model.Data;
    using Velrevio.Model.Queries;

    using Velrevio.Nui;
    using Velrevio.Ribbon;
    using Velrevio.Ribbon.Events;
    using Velrevio.Ribbon.Services;
    using Velrevio.Ribbon.TemplateSelector;
    using Velrevio.Utils;

    using Microsoft.Practices.Prism.Events;
    using Microsoft.Practices.Prism.Regions;
    using Microsoft.Practices.Unity;

    using Velrevio.Communications;

    using FirstTimeWellcome = Velrevio.WellcomeScreen.FirstTimeWellcomeScreenViewModel;

    /// <summary>
    /// The welcome screen controller.
    /// </summary>
    public class WellcomeScreenController : TemplateSelectorControllerBase
    {
        /// <summary>
        /// The view factory.
        /// </summary>
        private readonly IViewFactory viewFactory;

        /// <summary>
        /// The auth provider.
        /// </summary>
        private readonly IAuthenticationProvider authProvider;

        /// <summary>
        /// Supplies the currently selected server, which preselects the server store in the wizard
        /// when one exists.
        /// </summary>
        private readonly IServersService _serversService;

        /// <summary>
        /// scheduler for UI thread
        /// </summary>
        private readonly TaskScheduler uiScheduler;

        /// <summary>
        /// The views main region.
        /// </summary>
        private const string MAIN_REGION = "TopLayerRegion";

        /// <summary>
        /// Set by `Initialize` from `CheckIfFirstLaunch`; it selects between the wizard and the
        /// ordinary welcome screen in `ShowWellcomeScreen`.
        /// </summary>
        private bool isFirstTimeUse = false;

        /// <summary>
        /// True means Finish adds a new user record. A successful server connection sets it to
        /// false, and a failed one sets it back to true.
        /// </summary>
        private bool forceAddNewUser = true;

        /// <summary>
        /// The welcome view and its view model are created once with the controller and reused
        /// every time the screen is shown, so the command and workspace properties are overwritten
        /// on each build.
        /// </summary>
        private WellcomeScreenView view = new WellcomeScreenView();
        private WellcomeScreenViewModel viewModel = new WellcomeScreenViewModel();

        /// <summary>
        /// The wizard has one view per step. `ShowFirstTimeWellcomeScreen` binds the shared wizard
        /// view model to whichever view matches the current step.
        /// </summary>
        private FirstTimeWellcomeScreenStep1View step1View = new FirstTimeWellcomeScreenStep1View();
        private FirstTimeWellcomeScreenStep2View step2View = new FirstTimeWellcomeScreenStep2View();
        private FirstTimeWellcomeScreenStep3View step3View = new FirstTimeWellcomeScreenStep3View();

        private string BOARD_NAME = ResourceManager.Current.GetString("my_board");

        private FirstTimeWellcome firstTimeWellcomeScreenViewModel = new FirstTimeWellcome();

        private bool validEntry = false;

        private PropertyObserver<FirstTimeWellcome> observer;

        /// <summary>
        /// The constructor.
        /// </summary>
        /// <param name="regionManager">
        /// The region Manager.
        /// </param>
        /// <param name="viewFactory">
        /// The view Factory.
        /// </param>
        /// <param name="regionService">
        /// The region Service.
        /// </param>
        /// <param name="container">
        /// The container.
        /// </param> 
        /// <param name="eventAggregator">
        /// The event aggregator.
        /// </param>
        public WellcomeScreenController(
            IRegionManager regionManager,
            IViewFactory viewFactory,
            IRegionService regionService,
            IUnityContainer container,
            IEventAggregator eventAggregator,
            IAuthenticationProvider authProvider,
            IBoardTemplateSerializer templateSerializer, 
            IServersService serversService)
            : base(container, eventAggregator, regionService, regionManager, templateSerializer)
        {
            this.viewFactory = viewFactory;
            this.authProvider = authProvider;
            this._serversService = serversService;
            // Captures the UI task scheduler when the controller is constructed.
            this.uiScheduler = SynchronizationContext.UIScheduler;
        }

        /// <summary>
        /// Subscribe to required events and check whether this is the first launch
        /// </summary>
        public void Initialize(string[] startupOptions)
        {
            // Other modules can close or reopen the screen through these events. The reopen event
            // goes through `ShowWellcomeScreen`, so it still honours the first-launch flag and the
            // start-up option.
            eventAggregator.GetEvent<CloseWellcomeScreenWindowEvent>().Subscribe(t => CloseWelcomeView());
            eventAggregator.GetEvent<RecentWorkspacesUpdatedEvent>().Subscribe(RecentWorkspacesChangedEventHandler);
            eventAggregator.GetEvent<ShowWellcomeScreenAfterReconnectEvent>().Subscribe(o => ShowWellcomeScreen());


            // Each change of `EnteredUrl` runs `EntryChanged`, which rebuilds `ParsedUrl`. This
            // handler is registered here, so `Initialize` must run before anything sets
            // `EnteredUrl`, including the preselection in `BuildFirstTimeWellcomeScreenViewModel`.
            observer = new PropertyObserver<FirstTimeWellcome>(this.firstTimeWellcomeScreenViewModel)
                .RegisterHandler(vm => vm.EnteredUrl, o => EntryChanged());


            // This opens a local connection and looks up the current user. Any failure counts as a
            // first launch.
            this.isFirstTimeUse = CheckIfFirstLaunch();

            this.viewModel.StartupOptions = startupOptions;
        }

        /// <summary>
        /// Show the welcome screen
        /// </summary>
        public bool ShowWellcomeScreen()
        {
            // Returns true when a view was activated. On a first launch the wizard is always
            // shown, whatever the start-up option is.
            if (isFirstTimeUse)
            {
                // A process-wide flag that marks that the first-time setup is running.
                GlobalStaticVars.IS_FIRSTTIME_USE = true;

                // Announces a popup before the view appears; `CloseWelcomeView` or a completed
                // Finish publishes the matching closed event.
                eventAggregator.GetEvent<PopupOpenEvent>().Publish(this);                

                this.BuildFirstTimeWellcomeScreenViewModel();
                this.ShowFirstTimeWellcomeScreen();

                return true;
            }
            else
            {
                // If the user chose another start-up option, nothing is shown and no popup event
                // is published, so the caller gets false.
                if (UserSettings.SelectedStartupOption == StartupOptions.ShowWellcomeScreen)
                {
                    eventAggregator.GetEvent<PopupOpenEvent>().Publish(this);                

                    this.BuildWellcomeScreenViewModel();

                    // The binding is set right before activation, so the view always shows the
                    // model that was just rebuilt.
                    this.view.DataContext = this.viewModel;
                    this.regionService.ActivateView(this.view, MAIN_REGION);

                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Rebuilds the list from the services rather than from the workspace passed in, so the
        /// screen always matches the stored pinned and recent lists.
        /// </summary>
        private void RecentWorkspacesChangedEventHandler(string workspace)
        {
            this.viewModel.Workspaces = new ObservableCollection<WorkspaceViewModel>();

            // Pinned workspaces come first, then recent ones. `Distinct` keeps the first
            // occurrence, so a URL that is both pinned and recent appears once, in its pinned
            // position; for example pinned [A] and recent [B, A] give A, B.
            container.Resolve<IPinnedWorkspacesService>().ListWorkspaces()
                .Concat(this.container.Resolve<IRecentWorkspacesService>().ListWorkspaces())
                .Distinct()
                .ToList()
                .Do(w => this.viewModel.Workspaces.Add(new WorkspaceViewModel
                {
                    Url = w,
                    OpenCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand<WorkspaceViewModel>(this.ExecuteOpenCommand)
                }));
        }

        /// <summary>
        /// Load the recent workspaces list
        /// </summary>
        public void BuildWellcomeScreenViewModel()
        {
            // Each of the four actions publishes its own event and then closes the welcome view.
            this.viewModel.NewWorkspaceCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand<object>(o => this.NewWorkspace());
            this.viewModel.OpenWorkspaceCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand<object>(o => this.OpenWorkspace());
            this.viewModel.ConnectCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand<object>(o => this.Connect());
            this.viewModel.CloseCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand<object>(o => CloseWelcomeView());

            // A new collection replaces the old one, so repeated builds do not pile up duplicate
            // entries.
            this.viewModel.Workspaces = new ObservableCollection<WorkspaceViewModel>();
            
            // Same ordering and de-duplication as the recent-workspaces handler: pinned entries
            // first, with duplicates dropped.
            container.Resolve<IPinnedWorkspacesService>().ListWorkspaces()
                .Concat(this.container.Resolve<IRecentWorkspacesService>().ListWorkspaces())
                .Distinct()
                .Do(w => this.viewModel.Workspaces.Add(new WorkspaceViewModel
                {
                    Url = w,
                    OpenCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand<WorkspaceViewModel>(this.ExecuteOpenCommand)
                }));
        }

        /// <summary>
        /// Load the workspace.
        /// </summary>
        public void ExecuteOpenCommand(WorkspaceViewModel workspace)
        {
            // Opening is delegated to whatever handles `OpenWorkspaceEvent`; the welcome view
            // closes right after publishing, without waiting for the outcome.
            OpenWorkspaceEventArgs args = new OpenWorkspaceEventArgs() { WorkspaceUrl = workspace.Url };
            this.eventAggregator.GetEvent<OpenWorkspaceEvent>().Publish(args);

            this.CloseWelcomeView();
        }

        /// <summary>
        /// Show the new workspace tab.
        /// </summary>
        public void NewWorkspace()
        {
            // The new-workspace, open-workspace and connect actions all publish an event with a
            // null payload and then close the welcome view.
            this.eventAggregator.GetEvent<ShowNewWorkspaceTabEvent>().Publish(null);
            this.CloseWelcomeView();
        }

        /// <summary>
        /// Show the open workspace tab.
        /// </summary>
        public void OpenWorkspace()
        {
            this.eventAggregator.GetEvent<ShowOpenWorkspaceTabEvent>().Publish(null);
            this.CloseWelcomeView();
        }

        /// <summary>
        /// Show connect to server tab.
        /// </summary>
        public void Connect()
        {
            this.eventAggregator.GetEvent<ShowConnectToServerTabEvent>().Publish(null);
            this.CloseWelcomeView();
        }

        /// <summary>
        /// Close the welcome view.
        /// </summary>
        public void CloseWelcomeView()
        {
            // Deactivation only touches the ordinary welcome view; the wizard step views are
            // deactivated elsewhere.
            if (this.view != null)
            {
                regionService.DeactivateView(this.view, MAIN_REGION);
            }

            // Published even if the view was not active, so the counterpart of `PopupOpenEvent` is
            // always sent.
            eventAggregator.GetEvent<PopupClosedEvent>().Publish(this);
        }

        /// <summary>
        /// Function to initialize the user who is logging in for the first time
        /// </summary>
        public void BuildFirstTimeWellcomeScreenViewModel()
        {
            // Hands the wizard view model to the template-selector base class, which the
            // create-workspace step uses for `SelectedTemplate`.
            base.Initialize(firstTimeWellcomeScreenViewModel);

           

            this.firstTimeWellcomeScreenViewModel.Languages = ResourceManager.Current.SupportedLanguages;

            this.firstTimeWellcomeScreenViewModel.SelectedLanguageModel = ResourceManager.Current.GetCurrentLanguage();


            // The wizard always restarts at the first step; `Next` and `Back` move this counter,
            // and the views are chosen from it.
            this.firstTimeWellcomeScreenViewModel.Step = 1;

            // The can-execute delegates read the view model's current state, so buttons are
            // enabled by the step rules in `CanExecuteNextCommand`,
            // `CanExecuteConnectToServerCommand` and `CanExecuteFinishCommand`.
            this.firstTimeWellcomeScreenViewModel.NextCommand = new Command<object>(o => ExecuteNextCommand(), o => CanExecuteNextCommand());
            this.firstTimeWellcomeScreenViewModel.BackCommand = new Command<object>(o => ExecuteBackCommand());
            this.firstTimeWellcomeScreenViewModel.ConnectToServer = new Command<object>(o => ExecuteConnectToServerCommand(), o => CanExecuteConnectToServerCommand());
            this.firstTimeWellcomeScreenViewModel.FinishCommand = new Command<object>(o => ExecuteFinishCommand(), o => CanExecuteFinishCommand());



            // When a server is already selected, the wizard starts in server mode with that URL,
            // and opening an existing workspace is chosen over creating one.
            var connectedUri = _serversService.GetSelectedServer();
            if (!String.IsNullOrEmpty(connectedUri))
            {
                this.firstTimeWellcomeScreenViewModel.StoreToServer = true;
                this.firstTimeWellcomeScreenViewModel.StoreToLocalhost = false;
                // Setting `EnteredUrl` fires the observer, so `ParsedUrl` is computed immediately;
                // `StoreToServer` is set just before, which `EntryChanged` requires.
                this.firstTimeWellcomeScreenViewModel.EnteredUrl = connectedUri;


                this.firstTimeWellcomeScreenViewModel.OpenExistingWorkspace = true;
                this.firstTimeWellcomeScreenViewModel.CreateNewWorkspace = false;
            }

            

            // The Windows account name of the current process becomes the wizard's user name.
            this.firstTimeWellcomeScreenViewModel.Username = WindowsIdentity.GetCurrent().Name;

            try
            {
                // The full name is split on single spaces. "Ann Lee Smith" gives the first name
                // "Ann" and the last name "Lee", and the third word is dropped. A one-word name
                // fills only `FirstName`.
                var userFullName = UserNameUtil.GetUserFullName(firstTimeWellcomeScreenViewModel.Username);
                var userNames = userFullName.Split(new char[] { ' ' });

                if (userNames.Length > 0)
                {
                    this.firstTimeWellcomeScreenViewModel.FirstName = userNames[0];
                }
                if (userNames.Length > 1)
                {
                    this.firstTimeWellcomeScreenViewModel.LastName = userNames[1];
                }
            }
            catch { }


            // Fills `Workspaces` from the local store, and the info text below depends on how many
            // are found.
            LoadLocalhostWorkspaces();

            // No local workspaces means the user is prompted to provide a name; otherwise they are
            // asked to pick one to load.
            if (this.firstTimeWellcomeScreenViewModel.Workspaces.Count == 0)
            {
                this.firstTimeWellcomeScreenViewModel.InfoText = ResourceManager.Current.GetString("provide_name");
            }
            else
            {
                this.firstTimeWellcomeScreenViewModel.InfoText = ResourceManager.Current.GetString("select_to_load");
            }
        }

        /// <summary>
        /// Function to identify and show first time wellcome screen
        /// </summary>
        public void ShowFirstTimeWellcomeScreen(bool forceNewUser = true)
        {
            // Next and Back pass the current flag on, so the false value that a successful server
            // connection stored is kept until Finish.
            this.forceAddNewUser = forceNewUser;

            // Activates the view for steps 1, 2 or 3. Any other step value activates nothing and
            // leaves the current view in place.
            switch (this.firstTimeWellcomeScreenViewModel.Step)
            {
                case 1:
                    this.step1View.DataContext = this.firstTimeWellcomeScreenViewModel;
                    this.regionService.ActivateView(this.step1View, MAIN_REGION);
                    break;
                case 2:
                    this.step2View.DataContext = this.firstTimeWellcomeScreenViewModel;
                    this.regionService.ActivateView(this.step2View, MAIN_REGION);
                    break;
                case 3:
                    this.step3View.DataContext = this.firstTimeWellcomeScreenViewModel;
                    this.regionService.ActivateView(this.step3View, MAIN_REGION);
                    break;
            }
        }

        /// <summary>
        /// Function to create new workspace and add user
        /// </summary>
        public bool CreateNewWorkspace()
        {
            // A null server URL means the workspace is created in the local store.
            string serverUrl = null;
            if (this.firstTimeWellcomeScreenViewModel.StoreToServer)
                serverUrl = this.firstTimeWellcomeScreenViewModel.ParsedUrl;

            // The new workspace gets a fresh id each time.
            Guid id = Guid.NewGuid();
            string name = this.firstTimeWellcomeScreenViewModel.WorkspaceName;
            // Requires a template to be selected; with `IsIntegration` off, the integration URL is
            // passed as null.
            var boardTemplate = this.firstTimeWellcomeScreenViewModel.SelectedTemplate.BoardTemplate;
            var integrationUrl = this.firstTimeWellcomeScreenViewModel.IsIntegration ? this.firstTimeWellcomeScreenViewModel.IntegrationUrl : null;


            // Opens the connection that both the name check and the create command use.
            IVelrevioClientContext context = this.authProvider.Connect(serverUrl, true);
            

            // On a failed login the user is told and false is returned, so Finish keeps the wizard
            // open.
            if (context == null)
            {
                MessageBox.Show(Application.Current.MainWindow,
                    ResourceManager.Current.GetString("login_failed"),
                    ResourceManager.Current.GetString("attention"),
                    MessageBoxButton.OK, MessageBoxImage.Exclamation);

                return false;
            }

            User user = context.CurrentUser;

            // Counts existing workspaces with exactly this name. Any match rejects the name, and
            // the wizard stays open.
            long workspaceAvailability = context.GetObjectContext().GetRepository<Workspace>().Find(w => w.Name.Equals(name)).Count();
            if (workspaceAvailability > 0)
            {
                MessageBox.Show(Application.Current.MainWindow,
                    ResourceManager.Current.GetString("title_taken"),
                    ResourceManager.Current.GetString("attention"),
                    MessageBoxButton.OK, MessageBoxImage.Exclamation);

                return false;
            }
            else
            {
                // Logs an analytics event whose path includes the chosen template's title.
                AnalyticsHelper.Current.LogEvent("Workspace", "Workspace/New/" + this.firstTimeWellcomeScreenViewModel.SelectedTemplate.Title);

                NewWorkspaceCommand cmd = context.CommandDispatcher.ResolveCommand<NewWorkspaceCommand>();
                NewWorkspaceCommandArgs args = cmd.BuildCommandArgs(user.Id, id, name, boardTemplate, integrationUrl);
                // The create runs asynchronously, and its result arrives in this callback. Opening
                // the workspace and recording it as recent happen only on success; a failure only
                // shows a message.
                context.CommandDispatcher.ExecuteCommandAsync<NewWorkspaceCommand, NewWorkspaceCommandArgs>(args, result =>
                {
                    if (result.IsSuccessful)
                    {
                        OpenWorkspaceEventArgs wsArgs = new OpenWorkspaceEventArgs() { 
                            NewWorkspaceCreated = true, 
                            WorkspaceUrl = WorkspaceUrlHelper.BuildWorkspaceUrl(serverUrl, name)
                        };
                        
                        // The URL is built from the same server URL and name that were used for
                        // the create, and it is stored as a recent workspace right after
                        // publishing.
                        this.eventAggregator.GetEvent<OpenWorkspaceEvent>().Publish(wsArgs);
                        this.container.Resolve<IRecentWorkspacesService>().AddWorkspace(WorkspaceUrlHelper.BuildWorkspaceUrl(serverUrl, name));
                    }
                    else
                    {
                        MessageBox.Show(Application.Current.MainWindow,
                            ResourceManager.Current.GetString("cannot_create_wp"),
                            ResourceManager.Current.GetString("attention"),
                            MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                });

                // True means the command was dispatched, not that it succeeded, so Finish closes
                // the wizard before the asynchronous result arrives.
                return true;
            }
        }

        /// <summary>
        /// Function to execute the next command
        /// </summary>
        public void ExecuteNextCommand()
        {
            // Moving to step 3 reloads the workspace list from the chosen store, so the list
            // matches the step-2 choice; on other steps only the view changes.
            this.firstTimeWellcomeScreenViewModel.Step++;

            if (this.firstTimeWellcomeScreenViewModel.Step == 3 && this.firstTimeWellcomeScreenViewModel.StoreToServer)
            {
                this.LoadServerWorkspaces();
            }
            else if (this.firstTimeWellcomeScreenViewModel.Step == 3 && this.firstTimeWellcomeScreenViewModel.StoreToLocalhost)
            {
                this.LoadLocalhostWorkspaces();
            }

            // Passes the current flag on, so a false value from a successful connection survives
            // the view switch.
            ShowFirstTimeWellcomeScreen(this.forceAddNewUser);
        }

        /// <summary>
        /// Function to determine when next command can be active
        /// </summary>
        public bool CanExecuteNextCommand()
        {
            // Step 1 also refreshes the email error flag as a side effect. An empty email counts
            // as valid, so email is optional, while first and last names are required.
            if (this.firstTimeWellcomeScreenViewModel.Step == 1)           
            {
                if (String.IsNullOrEmpty(this.firstTimeWellcomeScreenViewModel.Email))
                {
                    this.firstTimeWellcomeScreenViewModel.IsNotValidEmail = false;
                }
                else
                {
                    this.firstTimeWellcomeScreenViewModel.IsNotValidEmail = !Validator.IsEmailValid(this.firstTimeWellcomeScreenViewModel.Email);
                }
                if (!String.IsNullOrEmpty(this.firstTimeWellcomeScreenViewModel.FirstName) &&
                   !String.IsNullOrEmpty(this.firstTimeWellcomeScreenViewModel.LastName) &&
                    !this.firstTimeWellcomeScreenViewModel.IsNotValidEmail)
                    return true;
            }

            // Step 2 needs a store choice: a local store is enough on its own, while a server also
            // needs a URL and a successful connection.
            if (this.firstTimeWellcomeScreenViewModel.Step == 2)
            {
                if( this.firstTimeWellcomeScreenViewModel.StoreToLocalhost)
                {
                    return true;
                }
                else if(this.firstTimeWellcomeScreenViewModel.StoreToServer &&
                   !String.IsNullOrEmpty(this.firstTimeWellcomeScreenViewModel.EnteredUrl) &&
                   this.firstTimeWellcomeScreenViewModel.IsConnectedToServer)
                {
                    return true;
                }
            }

            // Step 3 and any other step value disable Next; step 3 is completed through Finish.
            return false;
        }

        /// <summary>
        /// Function to execute the back command
        /// </summary>
        public void ExecuteBackCommand()
        {
            // No lower bound is enforced here; `ShowFirstTimeWellcomeScreen` only reacts to steps
            // 1 to 3.
            this.firstTimeWellcomeScreenViewModel.Step--;

            ShowFirstTimeWellcomeScreen(this.forceAddNewUser);
        }

        /// <summary>
        /// Function to execute the finish command
        /// </summary>
        public void ExecuteFinishCommand()
        {         
            // The trial and licensing check runs only for server-backed or integration setups.
            if (firstTimeWellcomeScreenViewModel.StoreToServer ||
                !string.IsNullOrEmpty(firstTimeWellcomeScreenViewModel.IntegrationUrl))
            {
                VelrevioController.TryHandleTrialAndLicensing();
            }

            // Adds the user through a connection with a null server URL.
            IVelrevioClientContext context = this.authProvider.Connect(null, false);

            AddUserCommand cmd = context.CommandDispatcher.ResolveCommand<AddUserCommand>();

            // Skipped after a successful server connection when the server store is kept, because
            // that server already knows the user.
            if (this.forceAddNewUser || this.firstTimeWellcomeScreenViewModel.StoreToLocalhost)
            {
                // Each added user gets a fresh Guid, built from the wizard's user name, names and
                // email.
                AddUserCommandArgs args = cmd.BuildCommandArgs(Guid.NewGuid(),
                    this.firstTimeWellcomeScreenViewModel.Username,
                    this.firstTimeWellcomeScreenViewModel.FirstName,
                    this.firstTimeWellcomeScreenViewModel.LastName,
                    this.firstTimeWellcomeScreenViewModel.Email);

                context.CommandDispatcher.ExecuteCommand<AddUserCommand, AddUserCommandArgs, AddUserUndoCommandArgs>(args);
            }

            // Only a failed create clears this. The popup then stays open on step 3 so the user
            // can try again, while the steps below still run.
            bool finished = true;
            if (this.firstTimeWellcomeScreenViewModel.OpenExistingWorkspace)
            {
                // Opens the workspace chosen in the step-3 list and records it as recent.
                OpenWorkspaceEventArgs wsArgs = new OpenWorkspaceEventArgs() { WorkspaceUrl = this.firstTimeWellcomeScreenViewModel.ExistingWorkspaceURL };

                this.eventAggregator.GetEvent<OpenWorkspaceEvent>().Publish(wsArgs);

                this.regionService.DeactivateView(this.step3View, MAIN_REGION);

                container.Resolve<IRecentWorkspacesService>().AddWorkspace(wsArgs.WorkspaceUrl);
            }
            else if (this.firstTimeWellcomeScreenViewModel.CreateNewWorkspace)
            {
                // Creation failures such as a failed login or a taken name return false, and step
                // 3 then stays active.
                finished = this.CreateNewWorkspace();
                if (finished)
                    this.regionService.DeactivateView(this.step3View, MAIN_REGION);
            }

            if (finished)
                eventAggregator.GetEvent<PopupClosedEvent>().Publish(this);

            // Opens a web page in the default handler once setup finishes, and any error from that
            // is ignored.
            try
            {
                System.Diagnostics.Process.Start("https://my.velrevio.com/hello");
            }
            catch
            {
                // silently fail and that's it as this is very unlikely to ever fail and
                // not worth reporting it anywhere
            }

            // Other modules are told to reload user information after the user may have been
            // added.
            this.eventAggregator.GetEvent<UserInfoRefreshedEvent>().Publish(null);

            // Saves the wizard's autostart choice to the user settings.
            UserSettings.IsAutoStart = firstTimeWellcomeScreenViewModel.AutoStartEnabled;
        }

        /// <summary>
        /// Function to identify when finish command can be executed
        /// </summary>
        public bool CanExecuteFinishCommand()
        {
            // This check comes first, so an integration workspace with no integration URL stays
            // blocked even when a name is given.
            if (this.firstTimeWellcomeScreenViewModel.CreateNewWorkspace &&
                this.firstTimeWellcomeScreenViewModel.IsIntegration && 
                string.IsNullOrEmpty(this.firstTimeWellcomeScreenViewModel.IntegrationUrl))
            {
                return false;
            }
            else if(this.firstTimeWellcomeScreenViewModel.CreateNewWorkspace &&
                   !String.IsNullOrEmpty(this.firstTimeWellcomeScreenViewModel.WorkspaceName))
            {
                return true;
            }
            else if (this.firstTimeWellcomeScreenViewModel.OpenExistingWorkspace &&
                     this.firstTimeWellcomeScreenViewModel.ExistingWorkspaceURL != null)
            {
                return true;
            }

            return false;
        }

       

        /// <summary>
        /// Function to execute connect to server command
        /// </summary>
        public void ExecuteConnectToServerCommand()
        {
            IVelrevioClientContext context;
            // With explicit credentials, an empty login name stops the connection attempt and
            // shows a message instead.
            if (!this.firstTimeWellcomeScreenViewModel.UseWindowsAuthentication)
            {
                if (String.IsNullOrEmpty(this.firstTimeWellcomeScreenViewModel.LoginUserName))
                {
                    this.firstTimeWellcomeScreenViewModel.ConnectionMessage = ResourceManager.Current.GetString("username_password_empty");

                    return;
                }

                // A login of the form "DOM\name" is split on the backslash into domain "DOM" and
                // user "name". Any other count of parts, such as "name" or "a\b\c", sends the
                // whole text as the user with an empty domain.
                string[] parts = this.firstTimeWellcomeScreenViewModel.LoginUserName.Split(new char[] { '\\' });
                string domain = String.Empty;
                string user = String.Empty;
                if (parts.Length != 2)
                {
                    user = this.firstTimeWellcomeScreenViewModel.LoginUserName;
                }
                else
                {
                    user = parts[1];
                    domain = parts[0];
                }

                context = this.authProvider.Connect(this.firstTimeWellcomeScreenViewModel.ParsedUrl, true, new NetworkCredential(user, this.firstTimeWellcomeScreenViewModel.LoginPassword, domain));
            }
            else
            {
                // With Windows authentication, the server URL is registered with the servers
                // service before connecting with the process's own identity.
                this.container.Resolve<IServersService>().AddServer(this.firstTimeWellcomeScreenViewModel.ParsedUrl);
                context = this.authProvider.Connect(this.firstTimeWellcomeScreenViewModel.ParsedUrl, true);
            }

            // A connected context shows the server's name for the current user. It also clears
            // `forceAddNewUser`, so Finish does not add that user again on the server store.
            if (context != null && context.IsConnected)
            {
                this.firstTimeWellcomeScreenViewModel.LoginUserName = context.CurrentUser.Name;
                this.firstTimeWellcomeScreenViewModel.ConnectionMessage = ResourceManager.Current.GetString("connected_successfully");
                this.firstTimeWellcomeScreenViewModel.IsConnectedToServer = true;
                this.forceAddNewUser = false;
            }
            else
            {
                // The failure message includes the parsed URL, and the flags are reset so Next
                // stays disabled at step 2.
                this.firstTimeWellcomeScreenViewModel.ConnectionMessage = string.Format(ResourceManager.Current.GetString("cannot_connect_to_server_url"), this.firstTimeWellcomeScreenViewModel.ParsedUrl);
                this.firstTimeWellcomeScreenViewModel.IsConnectedToServer = false;
                this.forceAddNewUser = true;
            }
        }

        /// <summary>
        /// Function executed when the connect to server command can be executed
        /// </summary>
        public bool CanExecuteConnectToServerCommand()
        {
            // Only `EnteredUrl` is checked, so `ParsedUrl` may still hold a message text rather
            // than a URL.
            return !String.IsNullOrEmpty(this.firstTimeWellcomeScreenViewModel.EnteredUrl);
        }

        /// <summary>
        /// Function to load the server workspaces
        /// </summary>
        public bool LoadServerWorkspaces()
        {
            // The list is cleared first, so a failed load leaves step 3 with no workspaces.
            firstTimeWellcomeScreenViewModel.Workspaces = new ObservableCollection<WorkspaceViewModel>();

            try
            {
                // Reconnects to the parsed server URL on each call, so every move to step 3 loads
                // a fresh list.
                IVelrevioClientContext context = this.authProvider.Connect(this.firstTimeWellcomeScreenViewModel.ParsedUrl, true);

                using (IObjectContext dbContext = context.GetObjectContext())
                {
                    var workspaces = dbContext.GetRepository<Workspace>().GetAll().OrderBy(w => w.Name);
                    // Clicking an entry selects it for Finish rather than opening it.
                    workspaces.Do(w => firstTimeWellcomeScreenViewModel.Workspaces.Add(
                        new WorkspaceViewModel
                        {
                            Url = firstTimeWellcomeScreenViewModel.ParsedUrl + w.Name,
                            OpenCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand<WorkspaceViewModel>(ExecuteSelectWorkspaceCommand)
                        }));
                }

                return true;
            }
            catch (Exception e)
            {
                // Any failure, whether connecting or querying, is shown with the URL and the
                // exception text, and false is returned.
                MessageBox.Show(string.Format(ResourceManager.Current.GetString("cannot_connect_reason"), firstTimeWellcomeScreenViewModel.ParsedUrl, e), ResourceManager.Current.GetString("attention"));
            }

            return false;
        }

        /// <summary>
        /// Function to load the local host workspaces
        /// </summary>
        public void LoadLocalhostWorkspaces()
        {
            // Replaces the list, and every entry selects rather than opens, the same as the server
            // list.
            firstTimeWellcomeScreenViewModel.Workspaces = new ObservableCollection<WorkspaceViewModel>();

            // A null server URL connects to the local store.
            IVelrevioClientContext context = this.authProvider.Connect(null);

            using (IObjectContext dbContext = context.GetObjectContext())
            {
                // Local workspaces are listed in repository order, not sorted, and their URLs are
                // built with a null server.
                var workspaces = dbContext.GetRepository<Workspace>().AsQueryable();
                workspaces.Do(workspace =>
                {
                    firstTimeWellcomeScreenViewModel.Workspaces.Add(
                        new WorkspaceViewModel
                        {
                            Url = WorkspaceUrlHelper.BuildWorkspaceUrl(null, workspace.Name),
                            OpenCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand<WorkspaceViewModel>(this.ExecuteSelectWorkspaceCommand)
                        });
                });
            }
        }

        /// <summary>
        /// Function executed when the entry changed for property observer
        /// </summary>
        public void EntryChanged()
        {
            // Runs only in server mode; in local mode `ParsedUrl` keeps whatever value it had.
            if (this.firstTimeWellcomeScreenViewModel.StoreToServer)
            {
                if (String.IsNullOrEmpty(this.firstTimeWellcomeScreenViewModel.EnteredUrl))
                {
                    // An empty entry puts a message text into `ParsedUrl` in place of a URL.
                    firstTimeWellcomeScreenViewModel.ParsedUrl = ResourceManager.Current.GetString("server_name_empty");
                    validEntry = false;
                }
                else if (this.firstTimeWellcomeScreenViewModel.EnteredUrl.StartsWith("http://"))
                {
                    try
                    {
                        this.firstTimeWellcomeScreenViewModel.ParsedUrl = this.firstTimeWellcomeScreenViewModel.EnteredUrl;
                        validEntry = true;
                    }
                    catch
                    {
                        this.firstTimeWellcomeScreenViewModel.ParsedUrl = ResourceManager.Current.GetString("cannot_parse_url");
                        validEntry = false;
                    }
                }
                else
                {
                    this.firstTimeWellcomeScreenViewModel.ParsedUrl = "http://" + this.firstTimeWellcomeScreenViewModel.EnteredUrl + "/VelrevioServer";
                    validEntry = true;
                }

                if (validEntry && !this.firstTimeWellcomeScreenViewModel.ParsedUrl.EndsWith("/"))
                {
                    firstTimeWellcomeScreenViewModel.ParsedUrl += "/";
                    validEntry = false;
                }
            }
        }

        /// <summary>
        /// Function to set the selected workspace
        /// </summary>
        public void ExecuteSelectWorkspaceCommand(WorkspaceViewModel wvm)
        {
            // Stores the chosen URL for Finish and marks only that entry as selected, so at most
            // one item in the list is highlighted.
            this.firstTimeWellcomeScreenViewModel.ExistingWorkspaceURL = wvm.Url;

            foreach (WorkspaceViewModel vm in this.firstTimeWellcomeScreenViewModel.Workspaces)
            {
                if (vm != wvm)
                    vm.IsSelected = false;
                else
                    vm.IsSelected = true;
            }
        }

        /// <summary>
        /// Check if first launch
        /// </summary>
        public bool CheckIfFirstLaunch()
        {
            // A null user after the lookup, including after any exception, means this is a first
            // launch.
            User user = null;

            try
            {
                // Looks up the current user through a connection with a null server URL.
                IVelrevioClientContext context = this.authProvider.Connect(null, false);

                using (IObjectContext dbContext = context.GetObjectContext())
                {
                    user = container.Resolve<GetCurrentUserQuery>().GetCurrentUser(dbContext);
                }
            }
            catch (LoginFailedException e)
            {
                // A failed login also sets the field directly, but `Initialize` overwrites it with
                // this method's result, which is true in this case anyway.
                this.isFirstTimeUse = true;
                e.LogError("Failed to login during first launch");
                eventAggregator.GetEvent<TraceEvent>().Publish("Failed to login during first launch");
            }
            catch (Exception e)
            {
                e.LogError("Failed to get user during first launch");
                eventAggregator.GetEvent<TraceEvent>().Publish("Failed to get user during first launch");
            }
            // Traces the outcome as "True" when no user was found.
            eventAggregator.GetEvent<TraceEvent>().Publish("Checking if first launch: " + (user == null).ToString());

            return (user == null);
        }
    }
}
