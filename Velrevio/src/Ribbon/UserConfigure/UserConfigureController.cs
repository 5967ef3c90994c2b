/*
 * Builds the user-configuration ribbon view and its view model, and keeps user settings, the
 * user's photo and email in sync between the view, a local object context (opened with
 * authProvider.Connect(null)) and the open workspace. Initialize must run first: it subscribes to
 * workspace open/close and user-refresh events, then builds the view and fills it. The shared
 * workspaceContext is set when a workspace opens and cleared when it closes, and every server-side
 * update checks it first. A photo change is saved to the local record, then pushed with
 * UpdateUserPhotoCI, then announced through UserUpdatedEvent.
 */
using Velrevio.Ribbon;
using Velrevio.Common;
using Velrevio.Common.Events;
using Velrevio.Events;
using Velrevio.Model;
using Velrevio.Model.Commands.UserCommands;
using Velrevio.Model.Data;
using Velrevio.Utils;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Unity;
using System;
using System.Drawing.Imaging;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using System.Drawing;
using Microsoft.Win32;
using Velrevio.Dialogs.FotoPickerDialog;
using Velrevio.Common.Localization;
using Velrevio.Common.Utils;
using System.Reflection;

namespace Velrevio.Ribbon.UserConfigure
{
    public class UserConfigureController
    {
        private readonly IRegionManager regionManager;
        private readonly IViewFactory viewFactory;
        private readonly IUnityContainer container;
        private readonly IEventAggregator eventAggregator;
        private readonly IRegionService regionService;
        private readonly IAuthenticationProvider authProvider;

        /// <summary>
        /// Null while no workspace is open; RefreshUser, the photo pushes, the email save and the
        /// NotifyUserUpdated calls are all guarded by this check.
        /// </summary>
        private IVelrevioWorkspaceContext workspaceContext;
        /// <summary>
        /// Reassigned by every authProvider.Connect(null) call, including the one made on the
        /// background thread in OnWorkspaceLoaded.
        /// </summary>
        private IVelrevioClientContext localClientContext;

        private UserConfigureViewModel viewModel;
        /// <summary>
        /// LoadView replaces this instance with a new view.
        /// </summary>
        private UserConfigureView view = new UserConfigureView();
        /// <summary>
        /// Assigned only by the background task in OnWorkspaceLoaded; EmailChanged saves nothing
        /// while it is still null.
        /// </summary>
        private User localUser = null;

        public UserConfigureController(IRegionManager regionManager, IRegionService regionService, IViewFactory viewFactory, IUnityContainer container, IEventAggregator eventAggregator, IAuthenticationProvider authProvider)
        {
            this.container = container;
            this.regionManager = regionManager;
            this.viewFactory = viewFactory;
            this.eventAggregator = eventAggregator;
            this.regionService = regionService;
            this.authProvider = authProvider;
        }

        public void Initialize()
        {
            // Only the workspace-opened handler uses the event payload; the other two
            // subscriptions ignore theirs.
            eventAggregator.GetEvent<WorkspaceOpenedEvent>().Subscribe(OnWorkspaceLoaded);
            eventAggregator.GetEvent<Common.Events.WorkspaceClosedEvent>().Subscribe(o => OnWorkspaceClosed());
            eventAggregator.GetEvent<UserInfoRefreshedEvent>().Subscribe(o => RefreshUser());

            // LoadView must run before RefreshUser, because RefreshUser writes to the viewModel
            // that BuildViewModel creates.
            LoadView();
            RefreshUser();
        }

        private void OnWorkspaceClosed()
        {
            workspaceContext = null;
        }

        private void InactivityTimeoutChanged()
        {
            // Values of zero or less are rejected and the stored value is put back, with nothing
            // published. A positive value is stored, and the event goes out with a null payload,
            // so listeners must reread UserSettings.
            if(viewModel.InactivityTimeout > 0)
            {
                UserSettings.InactivityTimeout = viewModel.InactivityTimeout;
                eventAggregator.GetEvent<Common.Events.InactivityTimeOutChangedEvent>().Publish(null);
            }
            else
            {
                viewModel.InactivityTimeout = UserSettings.InactivityTimeout;
            }
        }

        private void ShowEstimateDialogChanged()
        {
            // Stored as given, with no validation.
            UserSettings.ShowEstimationDialogAfterTrackingStopped = viewModel.ShowEstimateDialog;
        }

        public void RefreshUser()
        {
            // With no workspace open, the view keeps whatever values it already shows.
            if (workspaceContext != null)
            {
                User currentUser = workspaceContext.ClientContext.CurrentUser;
                // The names and photo come from the workspace's in-memory repository entry for the
                // current user id, not from the CurrentUser object.
                User loggedUser = this.workspaceContext.MemoryContext.GetRepository<User>().Exact(currentUser.Id);

                viewModel.FirstName = loggedUser.Firstname;
                viewModel.LastName = loggedUser.Lastname;
                viewModel.Name = loggedUser.Name;
                viewModel.EmailSetter = loggedUser.Email;

                // Subscribe to email change event to save email changes
                viewModel.EmailChangedEvent -= EmailChangedHandler;
                // Removing the handler before adding it keeps exactly one subscription, even
                // though RefreshUser runs on every refresh event and every workspace open.
                viewModel.EmailChangedEvent += EmailChangedHandler;

                // A null photo and an empty photo both count as the default: UserPhoto becomes
                // null and IsDefaultUserPhoto true. Otherwise the image comes from UserPhotoCache,
                // keyed by user id.
                viewModel.UserPhoto = loggedUser.UserPhoto != null && loggedUser.UserPhoto.Length != 0 ? UserPhotoCache.RetrievePhoto(loggedUser.Id, loggedUser.UserPhoto) : null;
                viewModel.IsDefaultUserPhoto = loggedUser.UserPhoto == null || loggedUser.UserPhoto.Length == 0;
            }
        }

        public void LoadView()
        {
            // Each call replaces both the view and the viewModel, so the bindings and commands
            // point at the newly built model.
            view = new UserConfigureView();
            BuildViewModel();

            view.DataContext = viewModel;
            regionService.ActivateView(view, "UserConfigureRegion");
        }

        public void OnWorkspaceLoaded(IVelrevioWorkspaceContext workspaceContext)
        {
            // Stored synchronously, so the RefreshUser call below and later handlers see the
            // workspace before the background task finishes.
            this.workspaceContext = workspaceContext;
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                localClientContext = authProvider.Connect(null);
                IObjectContext ctx = localClientContext.GetObjectContext();

                // Single requires exactly one local record for the current user id.
                localUser = ctx.GetRepository<User>().Find(u => u.Id.Equals(localClientContext.CurrentUser.Id)).Single();

                // When both photos exist, the local one is non-empty and the bytes differ, the
                // local photo wins and is sent to the server on the UI dispatcher. When the photos
                // are equal, or the server photo is null while the local one is non-empty, neither
                // branch runs.
                if (localUser != null && localUser.UserPhoto != null && workspaceContext.ClientContext.CurrentUser.UserPhoto != null && !localUser.UserPhoto.SequenceEqual(workspaceContext.ClientContext.CurrentUser.UserPhoto) && localUser.UserPhoto.Length != 0)
                {
                    // Update user photo if local copy is different from server copy
                    Application.Current.Dispatcher.BeginInvoke(new Action(
                        () =>
                        {
                            new UpdateUserPhotoCI(workspaceContext, eventAggregator).Do(workspaceContext.ClientContext.CurrentUser.Id, localUser.UserPhoto);
                        }));
                }
                else if (localUser != null && (localUser.UserPhoto == null || localUser.UserPhoto.Length == 0))
                {
                    User u = ctx.GetRepository<User>().Find(u2 => u2.Id.Equals(localClientContext.CurrentUser.Id)).First();
                    u.UserPhoto = workspaceContext.ClientContext.CurrentUser.UserPhoto != null ? workspaceContext.ClientContext.CurrentUser.UserPhoto : new byte[0];
                    ctx.SaveChanges();
                }
            });

            // Runs without waiting for the task, so the view shows the workspace's in-memory data.
            RefreshUser();
        }

        public void BuildViewModel()
        {
            viewModel = new UserConfigureViewModel();
            viewModel.Languages = ResourceManager.Current.SupportedLanguages;
            viewModel.SelectedLanguageModel = ResourceManager.Current.GetCurrentLanguage();

            // Because CanExecute reads IsDefaultUserPhoto, the command is disabled while the
            // default photo is shown.
            viewModel.SetDefaultUserImageCommand = new Command<object>((o) => ExecuteSetDefaultUserImageCommand(), (o) => CanExecuteSetDefaultUserImageCommand());
            viewModel.ShowPhotoInfo = true;
            viewModel.ChangeUserPhotoCommand = new Command<object>((o) => ExecuteChangeUserPhotoCommand());

            viewModel.ShowTaskBarStatus = UserSettings.ShowTaskBar;

            viewModel.InactivityTimeout = UserSettings.InactivityTimeout;
            // Each setting below follows one pattern: the initial value is read from UserSettings,
            // and the view model's change event writes it back.
            viewModel.InactivityTimeoutChangeEvent += (o, e) => InactivityTimeoutChanged();

            viewModel.ShowFilteredOutTasks = UserSettings.ShowFilteredOutTasks;
            viewModel.ShowFilteredOutTasksChangeEvent += (o, e) => ShowFilteredOutTasksChanged();

            viewModel.ShowEstimateDialog = UserSettings.ShowEstimationDialogAfterTrackingStopped;
            viewModel.ShowEstimateDialogChangedEvent += (o, e) => ShowEstimateDialogChanged();

            // Inverted: the view shows "prompt" while the setting stores "disable prompt".
            viewModel.PromptAboutUpdates = !UserSettings.DisablePromptUpdate;
            viewModel.PromptAboutUpdatesEvent += (o, e) => PromptAboutUpdatesChanged();

            viewModel.EnableAnalytics = UserSettings.AnalyticsEnabled;
            viewModel.EnableAnalyticsEvent += (o, e) => EnableAnalyticsChanged();

            viewModel.StartupOptions = container.Resolve<VelrevioController>().StartupOptions;

            // Called last, after every property and handler has been set.
            viewModel.Initialize(eventAggregator);
        }

        public void ExecuteChangeUserPhotoCommand()
        {
            PhotoPickerController c = container.Resolve<PhotoPickerController>();
            // The picker returns the cropped bytes through this DelegateCommand, which leads to
            // ExecuteSaveCroppedPhotoCommand.
            c.ChangePhoto(new DelegateCommand<byte[]>(photoStream => ExecuteSaveCroppedPhotoCommand(photoStream)));
        }

        public void ExecuteSaveCroppedPhotoCommand(byte[] photoStream)
        {
            // The local record is updated even when no workspace is open, so the photo is kept
            // locally either way.
            localClientContext = authProvider.Connect(null);
            IObjectContext ctx = localClientContext.GetObjectContext();

            User u = ctx.GetRepository<User>().Single(u2 => u2.Id.Equals(localClientContext.CurrentUser.Id));
            u.UserPhoto = photoStream;
            ctx.SaveChanges();

            if (workspaceContext != null)
            {
                new UpdateUserPhotoCI(workspaceContext, eventAggregator).Do(workspaceContext.ClientContext.CurrentUser.Id, photoStream);
            }

            viewModel.PhotoPath = null;
            viewModel.ShowSavePhotoDialog = false;
            viewModel.ShowPhotoInfo = true;
            // NotifyUserUpdated reads workspaceContext, hence the guard.
            if (workspaceContext != null)
            {
                NotifyUserUpdated(photoStream);
            }
            // The view image is built directly from the new bytes rather than through
            // UserPhotoCache.
            viewModel.UserPhoto = ByteArrayToImageSource.GetUserPhotoFromStream(photoStream);
            viewModel.IsDefaultUserPhoto = false;
        }

        public void ExecuteCropAgainCommand()
        {
            viewModel.ShowSavePhotoDialog = false;
            viewModel.ShowPhotoCrooper = true;
        }

        public void ExecuteSetDefaultUserImageCommand()
        {
            // An empty array marks the default photo, matching the empty checks in RefreshUser and
            // OnWorkspaceLoaded.
            byte[] photoStream = new byte[0];

            localClientContext = authProvider.Connect(null);
            IObjectContext ctx = localClientContext.GetObjectContext();
            User u = ctx.GetRepository<User>().Find(u2 => u2.Id.Equals(localClientContext.CurrentUser.Id)).SingleOrDefault();
            u.UserPhoto = photoStream;
            ctx.SaveChanges();

            // Unlike the cropped-photo save, the push here also requires a non-empty ServerUrl.
            if (workspaceContext != null && !string.IsNullOrEmpty(workspaceContext.ClientContext.ServerUrl))
            {
                new UpdateUserPhotoCI(workspaceContext, eventAggregator).Do(workspaceContext.ClientContext.CurrentUser.Id, photoStream);
            }

            // The two assignments that follow run after RefreshUser, so the view ends in the
            // default state whatever photo RefreshUser loaded from the in-memory repository.
            RefreshUser();
            viewModel.UserPhoto = null;
            viewModel.IsDefaultUserPhoto = true;
            if (workspaceContext != null)
            {
                NotifyUserUpdated(photoStream);
            }
        }

        public bool CanExecuteSetDefaultUserImageCommand()
        {
            return !viewModel.IsDefaultUserPhoto;
        }

        /// <summary>
        /// Stretches the photo to exactly width by height without keeping its aspect ratio; for
        /// example, 400x300 drawn at 100x100 is squashed horizontally. The caller receives the new
        /// bitmap.
        /// </summary>
        public Bitmap ResizePhoto(Bitmap photo, int width, int height)
        {
            Bitmap b = new Bitmap(width, height);
            Graphics g = Graphics.FromImage(b);

            g.DrawImage(photo, 0, 0, width, height);

            return b;
        }

        /// <summary>
        /// A named method, so RefreshUser can remove and re-add the same delegate.
        /// </summary>
        private void EmailChangedHandler(object o, EventArgs e) { EmailChanged(); }

        /// <summary>
        /// An empty email clears the error flag and saves nothing.
        /// </summary>
        public void EmailChanged()
        {
            // Check that the email is valid
            if (!string.IsNullOrEmpty(viewModel.Email))
            {
                viewModel.IsEmailNotValid = !Validator.IsEmailValid(viewModel.Email);
                // The save is skipped until localUser has been loaded, which only happens in the
                // background task of OnWorkspaceLoaded, and while no workspace is open. Only the
                // email comes from the view; the names and the administrator flag come from the
                // local user record.
                if (!viewModel.IsEmailNotValid && localUser != null && workspaceContext != null)
                {
                    // Dispatcher.CurrentDispatcher is the calling thread's dispatcher, so the
                    // update is queued on it rather than run inline.
                    Dispatcher.CurrentDispatcher.BeginInvoke(new Action(
                        () =>
                        {
                            new UpdateUserCI(workspaceContext, eventAggregator).Do(
                                workspaceContext.ClientContext.CurrentUser.Id, 
                                localUser.Firstname, 
                                localUser.Lastname, 
                                viewModel.Email, 
                                localUser.IsAdministrator
                            );
                        }));
                }
            }
            else
                viewModel.IsEmailNotValid = false;
        }

        public void ShowWelcomeScreenChanged()
        {
            // Like the handlers below, this publishes an AnalyticsEvent with a fixed title and
            // path before storing the setting.
            eventAggregator.GetEvent<AnalyticsEvent>()
                        .Publish(new AnalyticsEventArgs { Title = "Configure", Url = "Configure/User/StartupModeChanged" });
            UserSettings.SelectedStartupOption = viewModel.SelectedStartupOption;
        }

        public void ShowFilteredOutTasksChanged()
        {
            eventAggregator.GetEvent<AnalyticsEvent>()
                        .Publish(new AnalyticsEventArgs { Title = "Configure", Url = "Configure/User/TaskVisibilityChanged" });
            UserSettings.ShowFilteredOutTasks = viewModel.ShowFilteredOutTasks;
        }

        public void PromptAboutUpdatesChanged()
        {
            eventAggregator.GetEvent<AnalyticsEvent>()
                        .Publish(new AnalyticsEventArgs { Title = "Configure", Url = "Configure/User/UpdatesPromtingChanged" });
            // Stored inverted, matching the mapping made in BuildViewModel.
            UserSettings.DisablePromptUpdate = !viewModel.PromptAboutUpdates;
        }

        public void EnableAnalyticsChanged()
        {
            // The analytics event is published before AnalyticsHelper is switched, so the
            // unsubscribe event goes out while analytics is still enabled there.
            if (viewModel.EnableAnalytics)
                eventAggregator.GetEvent<AnalyticsEvent>()
                        .Publish(new AnalyticsEventArgs { Title = "Configure", Url = "Configure/User/SubscribeToAnalytics" });
            else
                eventAggregator.GetEvent<AnalyticsEvent>()
                        .Publish(new AnalyticsEventArgs { Title = "Configure", Url = "Configure/User/UnsubscribeToAnalytics" });

            UserSettings.AnalyticsEnabled = viewModel.EnableAnalytics;
            // Updates both the stored setting and the running helper.
            AnalyticsHelper.Current.AnalyticsEnabled = viewModel.EnableAnalytics;
        }

        /// <summary>
        /// Names come from the view model and the username from the workspace's CurrentUser, so
        /// workspaceContext must not be null.
        /// </summary>
        private void NotifyUserUpdated(byte[] photoStream)
        {
            UserUpdatedEventArgs e = new UserUpdatedEventArgs()
            {
                Firstname = viewModel.FirstName,
                Lastname = viewModel.LastName,
                Username = workspaceContext.ClientContext.CurrentUser.Name,
                UserPhoto = photoStream
            };

            eventAggregator.GetEvent<UserUpdatedEvent>().Publish(e);
        }
    }
}
