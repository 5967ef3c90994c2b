/*
 * Builds and keeps in sync the team-configuration ribbon tab. Initialize creates one view model,
 * registers the tab view, and subscribes on the UI thread to workspace open, workspace close and
 * user-update events. When a workspace opens, BuildViewModel fills AllUsers with a row per
 * repository user and UsersInTeam with the same row objects for users who are members, then tracks
 * the repository and the member list so rows follow later changes. Actions from the view are sent
 * out as workspace commands built on the shared _context and event aggregator. InitFilter must run
 * again whenever the list instances are replaced, because filters attach to each instance's
 * default view.
 */
using Velrevio.Common;
using Velrevio.Common.Events;
using Velrevio.Common.Localization;
using Velrevio.Common.Utils;
using Velrevio.Events;
using Velrevio.Model;
using Velrevio.Model.Commands.UserCommands;
using Velrevio.Model.Commands.WorkspaceCommands;
using Velrevio.Nui.Behaviors;
using Velrevio.Ribbon.Configure;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;
using Notifications = Velrevio.Model.Notifications;
using Velrevio.Dialogs.WorkspaceMemberDialog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Velrevio.Ribbon.TeamConfigure
{
    public class TeamConfigureController
    {
        private readonly IRegionManager _regionManager;
        private readonly IViewFactory _viewFactory;
        private readonly IUnityContainer _container;
        private readonly IEventAggregator _eventAggregator;
        private readonly IRegionService _regionService;
        /// <summary>
        /// Set by OnWorkspaceOpened and cleared by OnWorkspaceClosed; most methods dereference it,
        /// so they need an open workspace.
        /// </summary>
        private IVelrevioWorkspaceContext _context;
        private const string DIALOG_REGION = "LoaderRegion";
        /// <summary>
        /// Default views of the current list instances, fetched in InitFilter and refreshed by
        /// FilterCommand.
        /// </summary>
        private ICollectionView allUsersCollectionView;
        private ICollectionView usersInTeamCollectionView;
        /// <summary>
        /// Stored so that OnWorkspaceClosed can detach the same delegate instance it attached.
        /// </summary>
        private EventHandler updateRequestedHandler;

        public TeamConfigureController(
            IRegionManager regionManager,
            IViewFactory viewFactory,
            IRegionService regionService,
            IUnityContainer container,
            IEventAggregator eventAggregator,
            IBoardTemplateSerializer templateSerializer)
        {
            _container = container;
            _regionManager = regionManager;
            _viewFactory = viewFactory;
            _eventAggregator = eventAggregator;
            _regionService = regionService;
        }

        /// <summary>
        /// Created once in Initialize and reused for every workspace; BuildViewModel replaces its
        /// lists and commands each time.
        /// </summary>
        private TeamConfigureViewModel viewModel;

        public void Initialize()
        {
            viewModel = new TeamConfigureViewModel();
            // Both drop commands accept only WorkspaceUserViewModel items.
            viewModel.ChangeListItemPositionCommand = new ListDropCommand(ExecuteChangeListItemPositionCommand, (o, i) => o is WorkspaceUserViewModel);
            // Wraps the void handler so that it fits the ListDropCommand shape, returning an empty
            // DropResult.
            viewModel.DropToAllUsersListCommand = new ListDropCommand((o, i) => { ExecuteDropToAllUsersListCommand(o); return new DropResult(null); }, (o, i) => o is WorkspaceUserViewModel);
            
            // The factory hands back the same viewModel instance whenever the view is resolved.
            _regionManager.RegisterViewWithRegion("RibbonUserConfigureRegion", () => _viewFactory.ResolveView<TeamConfigureTab, TeamConfigureViewModel>(() => viewModel));
            // This first version also reapplies the filters; InitFilter later replaces it with one
            // that only clears the text.
            viewModel.ResetFilterCommand = new DelegateCommand(() => { viewModel.FilterText = string.Empty; InitFilter(); });
            _eventAggregator.GetEvent<WorkspaceOpenedEvent>().Subscribe(OnWorkspaceOpened, ThreadOption.UIThread);
            _eventAggregator.GetEvent<WorkspaceClosedEvent>().Subscribe(o => OnWorkspaceClosed(), ThreadOption.UIThread);
            // Copies the new names and photo onto every row whose UserName matches, in both lists.
            // A null or empty photo clears the row's photo, and InitFilter then reapplies the name
            // filter to the edited names.
            _eventAggregator.GetEvent<UserUpdatedEvent>().Subscribe(args =>
            {
                if (viewModel != null && viewModel.AllUsers != null && viewModel.UsersInTeam != null)
                {
                    viewModel.AllUsers.Where(u => u.UserName.Equals(args.Username)).ToList().Do(u =>
                    {
                        u.FirstName = args.Firstname;
                        u.LastName = args.Lastname;
                        u.UserPhoto = args.UserPhoto != null && args.UserPhoto.Length != 0 ? UserPhotoCache.UpdatePhoto(u.Id, args.UserPhoto) : null;
                    });
                    viewModel.UsersInTeam.Do(u =>
                    {
                        if (u.UserName.Equals(args.Username))
                        {
                            u.FirstName = args.Firstname;
                            u.LastName = args.Lastname;
                            u.UserPhoto = args.UserPhoto != null && args.UserPhoto.Length != 0 ? UserPhotoCache.UpdatePhoto(u.Id, args.UserPhoto) : null;
                        }
                    });
                    InitFilter();
                }
            }, ThreadOption.UIThread);
        }

        /// <summary>
        /// Only ForcePermissions is handled: its value is pushed to every row in AllUsers, which
        /// also holds the team rows.
        /// </summary>
        private void OnWorkspaceUpdated(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "ForcePermissions":
                    if (viewModel.AllUsers != null)
                        viewModel.AllUsers.Do(u => u.ArePermissionsEnabled = _context.Workspace.ForcePermissions);
                    break;
            }
        }

        /// <summary>
        /// If AllUsers is null, the view already held in the field is kept. FilterCommand refreshes
        /// both views, because changing FilterText alone does not re-run the filter.
        /// </summary>
        private void InitFilter()
        {
            if (viewModel.AllUsers != null)
                allUsersCollectionView = CollectionViewSource.GetDefaultView(viewModel.AllUsers);
            usersInTeamCollectionView = CollectionViewSource.GetDefaultView(viewModel.UsersInTeam);
            allUsersCollectionView.Filter = MembersFilter;
            usersInTeamCollectionView.Filter = MembersFilter;
            viewModel.FilterCommand = new DelegateCommand(() => { allUsersCollectionView.Refresh(); usersInTeamCollectionView.Refresh(); });
            viewModel.ResetFilterCommand = new DelegateCommand(() => viewModel.FilterText = string.Empty);
        }

        /// <summary>
        /// Case-insensitive substring match on first or last name. For example, FilterText "an"
        /// keeps "Anna" because both sides are lowercased. An empty filter or an item that is not a
        /// row always passes.
        /// </summary>
        private bool MembersFilter(object item)
        {
            if (viewModel != null && !string.IsNullOrEmpty(viewModel.FilterText))
            {
                var workspaceUserViewModel = item as WorkspaceUserViewModel;
                if (workspaceUserViewModel != null)
                    return workspaceUserViewModel.FirstName.ToLower().Contains(viewModel.FilterText.ToLower())
                        || workspaceUserViewModel.LastName.ToLower().Contains(viewModel.FilterText.ToLower());
                else return true;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// The context must be set before BuildViewModel, which reads it throughout.
        /// </summary>
        public void OnWorkspaceOpened(IVelrevioWorkspaceContext context)
        {
            _context = context;
            BuildViewModel();
            context.Workspace.PropertyChanged += OnWorkspaceUpdated;
        }

        /// <summary>
        /// Empties both lists in place and needs Initialize to have run, because viewModel is
        /// dereferenced without a check.
        /// </summary>
        public void OnWorkspaceClosed()
        {
            if (_context != null && _context.Workspace != null)
                _context.Workspace.PropertyChanged -= OnWorkspaceUpdated;
            viewModel.UpdateRequested -= updateRequestedHandler;
            viewModel.AllUsers.Clear();
            viewModel.UsersInTeam.Clear();
            _context = null;
        }

        #region ViewModel building

		/// <summary>
		/// Order matters: the commands and fresh lists come first, then the rows from the
		/// repository, then the trackers, and InitFilter last so that filters attach to the final
		/// list instances.
		/// </summary>
		public void BuildViewModel()
		{
			viewModel.SelectUserCommand = new DelegateCommand<WorkspaceUserViewModel>(ExecuteSelectUserCommand);
			viewModel.NotificationsOnCommand = new DelegateCommand<object>(o => ExecuteNotificationsOnCommand());
			viewModel.NotificationsOffCommand = new DelegateCommand<object>(o => ExecuteNotificationsOffCommand());
			viewModel.UsersInTeam = new ObservableCollection<WorkspaceUserViewModel>();
			viewModel.AllUsers = new ObservableCollection<WorkspaceUserViewModel>();

            // Binds to EnablePermissionsModel, whose setter does not raise UpdateRequested, so a
            // change on the workspace side is not sent back as an update.
            ExpressionHelper.Bind(() => viewModel.EnablePermissionsModel, () => _context.Workspace.ForcePermissions, viewModel, _context.Workspace);
			// Reads _context when the request fires, not when the handler is built.
			updateRequestedHandler = (o, e) => ExecuteApplyWorkspaceChanges(viewModel, _context.Workspace);
			viewModel.UpdateRequested += updateRequestedHandler;
			// Ordering by Firstname makes AllUsers alphabetical for the initial load.
			var ordered = _context.MemoryContext.GetRepository<User>().GetAll()
				.OrderBy(u => u.Firstname);

            foreach (var user in ordered)
            {
                var vm = BuildWorkspaceUserViewModel(user);
                var member = _context.Workspace.OrderedMembers.FirstOrDefault(wu => wu.User.Id == user.Id);
                if (member != null)
                {
                    vm.IsInTeam = true;
                    vm.IsVisibleInTeamModel = member.IsVisibleInTeam;
                    // A permission level of 5 or above marks the row as administrator;
                    // UpdateMember uses the same threshold.
                    vm.IsWorkspaceAdministratorModel = member.PermissionLevel >= 5;
                    vm.HasNotifications = member.NotificationFlags != 0;
                    vm.MemberSettingsCommand = new DelegateCommand(() => ExecuteMemberSettingsCommand(member));
                    viewModel.UsersInTeam.Add(vm);
                    // Keeps the row's flags in step with later edits to this member.
                    member.PropertyChanged += (o, e) => UpdateMember(member, vm);
                }
                viewModel.AllUsers.Add(vm);
            }
            if (viewModel.AllUsers == null)
                viewModel.AllUsers = new ObservableCollection<WorkspaceUserViewModel>();

            // Sorts the team by first name into a new collection holding the same row objects as
            // AllUsers.
            viewModel.UsersInTeam = new ObservableCollection<WorkspaceUserViewModel>(viewModel.UsersInTeam.OrderBy(u => u.FirstName));

            // Users added to the repository are appended to AllUsers without re-sorting; removed
            // users lose their row, matched by Id.
            CollectionObserver.Track<User>(_context.MemoryContext.GetRepository<User>() as Velrevio.Model.Data.MemoryRepository<User>,
				u => { 
					viewModel.AllUsers.Add(BuildWorkspaceUserViewModel(u));
				},
				u => { 
					var memberVM = viewModel.AllUsers.SingleOrDefault(o => o.Id.Equals(u.Id));
					if (memberVM != null)
						viewModel.AllUsers.Remove(memberVM);
				});

			// On an added member, the existing AllUsers row is flagged as in team and inserted
			// into the sorted team list.
			CollectionObserver.Track(_context.Workspace.OrderedMembers,

			m => { 
				var memberVM = viewModel.AllUsers.SingleOrDefault(o => o.Id.Equals(m.User.Id));
				m.PropertyChanged -= (o, e) => UpdateMember(m, memberVM);
				m.PropertyChanged += (o, e) => UpdateMember(m, memberVM);

				memberVM.IsWorkspaceAdministratorModel = m.PermissionLevel >= 5;
				memberVM.IsInTeam = true;
				memberVM.IsVisibleInTeamModel = m.IsVisibleInTeam;
				memberVM.MemberSettingsCommand = new DelegateCommand(() => ExecuteMemberSettingsCommand(m));

				// Finds the first team row whose FirstName sorts after the new one. Example: with
				// [Anna, Carl], adding Bob passes Anna (i=1) and stops at Carl, which gives [Anna,
				// Bob, Carl].
				int i = 0;
				foreach (var member in viewModel.UsersInTeam) {
					if (memberVM.FirstName.CompareTo(member.FirstName) == -1) {
						break;
					} 
					i++;
				}
				viewModel.UsersInTeam.Insert(i, memberVM);
				// Tells other listeners when the current user joined this workspace.
				if(m.UserId.Equals(_context.ClientContext.CurrentUser.Id))
                    _eventAggregator.GetEvent<CurrentWorkspaceMemberAddedOrRemovedEvent>().Publish(m.Id);
			},
			m => { // on removing member
                // The row is found by UserId, which stays set even when User is already null.
                var memberVM = viewModel.AllUsers.SingleOrDefault(o => o.Id.Equals(m.UserId));
                // A row may be absent, so the team list is only touched when one is found.
                if (memberVM != null)
                {
                    memberVM.IsInTeam = false;
                    viewModel.UsersInTeam.Remove(memberVM);
                    m.PropertyChanged -= (o, e) => UpdateMember(m, memberVM);
                }
				// Publishes for removal as well, so listeners see both directions with the member
				// id.
				if(m.UserId.Equals(_context.ClientContext.CurrentUser.Id))
                    _eventAggregator.GetEvent<CurrentWorkspaceMemberAddedOrRemovedEvent>().Publish(m.Id);
			});
			
			InitFilter();
		}

		/// <summary>
		/// Sends the permissions flag with the workspace's current name unchanged, then records an
		/// analytics event.
		/// </summary>
		void ExecuteApplyWorkspaceChanges(TeamConfigureViewModel viewModel, Velrevio.Model.Workspace workspace) {
			new UpdateWorkspaceCI(_context, _eventAggregator).Do(workspace.Id, viewModel.EnablePermissions, workspace.Name);
            _eventAggregator.GetEvent<Velrevio.Common.Events.AnalyticsEvent>().Publish(new AnalyticsEventArgs { Title = "Configure", Url = "Configure/Workspace/UpdatePermissions" });
		}

        /// <summary>
        /// A fresh dialog controller is resolved from the container on each call.
        /// </summary>
        private void ExecuteMemberSettingsCommand(WorkspaceMember member)
        {
            _container.Resolve<WorkspaceMemberDialogController>().ShowDialog(_context, member);
        }

		/// <summary>
		/// Reapplies the admin threshold, the notification state and team visibility from the
		/// member model.
		/// </summary>
		void UpdateMember(WorkspaceMember member, WorkspaceUserViewModel memberVM) {
			memberVM.IsWorkspaceAdministratorModel = member.PermissionLevel >= 5;
            memberVM.HasNotifications = member.NotificationFlags != 0;
            memberVM.IsVisibleInTeam = member.IsVisibleInTeam;
		}

		/// <summary>
		/// Binds the row's identity, names and photo bytes to the user. New rows start outside the
		/// team and visible, with permissions taken from the open workspace, so _context must be
		/// set.
		/// </summary>
		WorkspaceUserViewModel BuildWorkspaceUserViewModel(Velrevio.Model.User user) {
			var memberVM = new WorkspaceUserViewModel();
			ExpressionHelper.Bind(() => memberVM.Id, () => user.Id, memberVM, user);
			ExpressionHelper.Bind(() => memberVM.UserName, () => user.Name, memberVM, user);
			ExpressionHelper.Bind(() => memberVM.FirstName, () => user.Firstname, memberVM, user);
			ExpressionHelper.Bind(() => memberVM.LastName, () => user.Lastname, memberVM, user);
			ExpressionHelper.Bind(() => memberVM.PhotoStream, () => user.UserPhoto, memberVM, user);

			memberVM.IsInTeam = false;
			memberVM.IsVisibleInTeam = true;
			memberVM.ArePermissionsEnabled = _context.Workspace.ForcePermissions;

            // The photo cache is consulted only when the bytes are non-empty.
            memberVM.UserPhoto = memberVM.PhotoStream != null && memberVM.PhotoStream.Length != 0 ? UserPhotoCache.RetrievePhoto(user.Id, user.UserPhoto) : null;
            memberVM.UserHasPhoto = user.UserPhoto != null && user.UserPhoto.Length != 0;
            return memberVM;
		}

        #endregion
        #region Events
        /// <summary>
        /// insertIndex counts positions before the removal. When moving down, the removal shifts
        /// later rows up by one. Example: in [A,B,C,D], dropping A at 3 removes it to give [B,C,D],
        /// the index becomes 2, and the result is [B,C,A,D]. Returns null for an item that is not a
        /// row.
        /// </summary>
        public DropResult ExecuteChangeListItemPositionCommand(object dropedObject, int insertIndex)
        {
            var member = dropedObject as WorkspaceUserViewModel;

            if (member == null)
                return null;

            int oldIndex = viewModel.UsersInTeam.IndexOf(member);
            viewModel.UsersInTeam.Remove(member);

            if (oldIndex < insertIndex)
                insertIndex--;

            viewModel.UsersInTeam.Insert(insertIndex, member);
            return new DropResult(null);
        }

        /// <summary>
        /// The row leaves the team list at once, before the remove command runs; the cast relies on
        /// the drop predicate having admitted only rows.
        /// </summary>
        public void ExecuteDropToAllUsersListCommand(object item)
        {
			var memberViewModel = (WorkspaceUserViewModel)item;
            memberViewModel.IsInTeam = false;
            viewModel.UsersInTeam.Remove(memberViewModel);

			new RemoveWorkspaceUserCI(_context, _eventAggregator)
				.Do(_context.Workspace.Id, memberViewModel.Id);
		}

		/// <summary>
		/// Toggles membership. Removal asks for confirmation, then asks a second question if the
		/// member has authored comments. Declining the second question keeps the member, though the
		/// removal analytics event is still published.
		/// </summary>
		public void ExecuteSelectUserCommand(WorkspaceUserViewModel userViewModel)
		{
			if (userViewModel.IsInTeam)
			{
                if (MessageBox.Show(ResourceManager.Current.GetString("remove_member_warning"), ResourceManager.Current.GetString("attention"),
                       MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
                    return;

                // Single throws unless exactly one member has this user id.
                var member = _context.Workspace.Members.Single(m => m.UserId == userViewModel.Id);
                // Counts comments whose CreatedById is the member's id.
                var count = _context.MemoryContext.GetRepository<Comment>().GetAll().Where(c => c.CreatedById.Equals(member.Id)).Count();
				if(count > 0){
				    if (MessageBox.Show(ResourceManager.Current.GetString("task_contains_comments"), ResourceManager.Current.GetString("attention"),
				                        MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
				    {
						new RemoveWorkspaceUserCI(_context, _eventAggregator)
							.Do(_context.Workspace.Id, userViewModel.Id);
						userViewModel.IsInTeam = false;
					}
				}
				else {
					new RemoveWorkspaceUserCI(_context, _eventAggregator)
						.Do(_context.Workspace.Id, userViewModel.Id);
					userViewModel.IsInTeam = false;
				}
                _eventAggregator.GetEvent<AnalyticsEvent>().Publish(new AnalyticsEventArgs { Title = "Configure", Url = "Configure/Team/RemoveFromTeam" });
			}
			else {
				new AddWorkspaceUserCI(_context, _eventAggregator)
					.Do(_context.Workspace.Id, userViewModel.Id);
				userViewModel.IsInTeam = true;
                _eventAggregator.GetEvent<AnalyticsEvent>().Publish(new AnalyticsEventArgs { Title = "Configure", Url = "Configure/Team/AddToTeam" });
			}
		}

        #endregion

		/// <summary>
		/// Turning notifications on sets exactly these three flags together.
		/// </summary>
		private void ExecuteNotificationsOnCommand()
		{
			var flags = Model.Notifications.TaskAssignment | Model.Notifications.AssignedUpdated | Model.Notifications.AssignedMoved;
			ToggleNotificationsToAllUsers((int) flags);
		}

		private void ExecuteNotificationsOffCommand()
		{
			var flags = Model.Notifications.NotificationsOff;
			ToggleNotificationsToAllUsers((int) flags);
		}

		/// <summary>
		/// For each team row, reissues the member update with its current settings and only the
		/// flags changed; visibility comes from the row rather than the member model.
		/// </summary>
		private void ToggleNotificationsToAllUsers(int flags)
		{
			foreach (var wuserVM in viewModel.UsersInTeam)
			{
                var wuser = _context.MemoryContext
                    .GetRepository<WorkspaceMember>().Single(m => m.UserId == wuserVM.Id);
				
                new UpdateWorkspaceMemberCI(_context, _eventAggregator)
                    .Do(wuser.Id
                        , wuser.PermissionLevel
                        , wuserVM.IsVisibleInTeam
                        , wuser.Email
                        , flags
                        , wuser.EffortFactor
                        , wuser.CanChangeScope
                        , wuser.CanSynchronise
                        , wuser.CanDeleteTasks);

            }
		}
	}
}
