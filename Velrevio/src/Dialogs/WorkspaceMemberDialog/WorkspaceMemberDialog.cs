/*
 * Shows a dialog for editing one workspace member's settings and writes the changes back.
 * ShowDialog builds a view model from the member and its user, places a new view over it, and
 * activates that view in a fixed top-layer region. Both save and cancel end by deactivating that
 * view and publishing a popup-closed event. Saving turns the checkboxes back into a permission
 * level and a notification flag value, and sends an update command only when some edited value
 * differs from the member. The controller keeps the last view, context and view model in fields.
 */
using Velrevio.Common;
using Velrevio.Common.Events;
using Velrevio.Common.Utils;
using Velrevio.Model;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Velrevio.Dialogs.WorkspaceMemberDialog
{
    public class WorkspaceMemberDialogController
    {
        private readonly IRegionManager regionManager;
        private readonly IRegionService regionService;
        private readonly IEventAggregator eventAggregator;
        /// <summary>
        /// The same region name is used for activation and deactivation, so the view is removed
        /// from the region it was added to.
        /// </summary>
        private const string DIALOG_REGION = "TopLayerRegion";


        /// <summary>
        /// Holds the last view shown. Hiding deactivates whatever view this field holds, and each
        /// ShowDialog call replaces it.
        /// </summary>
        private WorkspaceMemberDialogView view;
        /// <summary>
        /// Stored by ShowDialog and used later by save as the context the update command runs
        /// against.
        /// </summary>
        private IVelrevioWorkspaceContext workspaceContext;
        private WorkspaceMemberDialogVM viewModel;


        public WorkspaceMemberDialogController(IRegionManager regionManager, IEventAggregator eventAggregator, IRegionService regionService)
        {
            this.eventAggregator = eventAggregator;
            this.regionManager = regionManager;
            this.regionService = regionService;
        }

        public void ShowDialog(IVelrevioWorkspaceContext context, WorkspaceMember member)
        {
            // The context is stored before the null check, so a null context clears the field and
            // shows nothing, leaving any earlier view in place.
            workspaceContext = context;
            if (workspaceContext == null)
                return;

            BuildViewModel(context, member);

            view = new WorkspaceMemberDialogView();
            view.DataContext = viewModel;
            regionService.ActivateView(view, DIALOG_REGION);
        }

        /// <summary>
        /// Called by both save and cancel. It removes the view held in the field, then publishes
        /// the popup-closed event with this controller as the payload.
        /// </summary>
        public void HideRowLimitDialog()
        {
            regionService.DeactivateView(view, DIALOG_REGION);
            eventAggregator.GetEvent<PopupClosedEvent>().Publish(this);
        }

        /// <summary>
        /// Copies member and user data into a fresh view model and binds its commands; member and
        /// member.User are read without null checks.
        /// </summary>
        private void BuildViewModel(IVelrevioWorkspaceContext context, WorkspaceMember member)
        {
            viewModel = new WorkspaceMemberDialogVM();
            User user = member.User;
            // Joined with a single space, so a null or empty first name yields a leading space.
            viewModel.Name = user.Firstname + " " + user.Lastname;
            viewModel.Email = member.Email;
            // Permission thresholds: level 4 or above checks edit, and level 5 or above also
            // checks administrator. For example, level 4 gives edit only and level 5 gives both.
            viewModel.CanEditTasks = member.PermissionLevel >= 4;
            // Setting administrator to true cascades all four task rights to true. The assignments
            // that follow then overwrite scope, synchronise and delete with the member's stored
            // values, so only CanEditTasks keeps the cascaded value, which is already true at this
            // level.
            viewModel.IsWorkspaceAdministrator = member.PermissionLevel >= 5;
            viewModel.ArePermissionsEnabled = context.Workspace.ForcePermissions;
            viewModel.CanChangeScope = member.CanChangeScope;
            viewModel.CanSynchronise = member.CanSynchronise;
            viewModel.CanDeleteTasks = member.CanDeleteTasks;
            viewModel.IsVisibleInTeam = member.IsVisibleInTeam;
            viewModel.IsDefaultPhoto = user.UserPhoto == null || user.UserPhoto.Length == 0;
            // A photo is fetched from the cache, keyed by the user id, only when photo bytes are
            // present. Null or empty bytes give no image and mark the default photo instead.
            viewModel.UserPhoto = (user.UserPhoto != null && user.UserPhoto.Length > 0) == false ? null : Common.Utils.UserPhotoCache.RetrievePhoto(user.Id, user.UserPhoto);
            viewModel.EffortFactor = member.EffortFactor;
            // Captured by the save closure so the closure keeps acting on this view model even if
            // a later ShowDialog replaces the field.
            WorkspaceMemberDialogVM memberVM = viewModel;
            viewModel.SaveCommand = new DelegateCommand(() => ExecuteSaveChangesCommand(member, memberVM));
            viewModel.CancelCommand = new DelegateCommand(ExecuteCancelChangesCommand);
            // Each notification bit present in the member's flags checks the matching box. A new
            // view model starts with every box unchecked, so absent bits need no assignment.
            if (member.NotificationFlags.HasFlag(Model.Notifications.TaskAssignment))
                viewModel.IsAssignedToMe = true;
            if (member.NotificationFlags.HasFlag(Model.Notifications.AssignedMoved))
                viewModel.IsAssignedMoved = true;
            if (member.NotificationFlags.HasFlag(Model.Notifications.AssignedUpdated))
                viewModel.IsAssignedChanged = true;
        }

        private void ExecuteCancelChangesCommand()
        {
            HideRowLimitDialog();
        }

        /// <summary>
        /// Compares the edited values with the member and sends an update only if something
        /// differs, then closes the dialog in either case.
        /// </summary>
        private void ExecuteSaveChangesCommand(WorkspaceMember member, WorkspaceMemberDialogVM memberVM)
        {
            // The level is rebuilt from the two checkboxes: none gives 1, edit gives 4, and
            // administrator gives 5 regardless of the edit box. A stored level such as 3 loads
            // with both boxes unchecked and saves as 1, which counts as a change.
            int newPermissionslevel = 1;
            if (memberVM.CanEditTasks)
                newPermissionslevel = 4;
            if (memberVM.IsWorkspaceAdministrator)
                newPermissionslevel = 5;

            // The checked boxes are OR-ed into one flag set and compared and sent as an int.
            // Checking none yields Model.Notifications.NotificationsOff.
            int notificationsFlag = 0;
            Model.Notifications newFlags = Model.Notifications.NotificationsOff;
            if (memberVM.IsAssignedToMe)    
                newFlags |= Model.Notifications.TaskAssignment;
            if (memberVM.IsAssignedChanged)
                newFlags |= Model.Notifications.AssignedUpdated;
            if (memberVM.IsAssignedMoved)
                newFlags |= Model.Notifications.AssignedMoved;
            notificationsFlag = (int)newFlags;

            // The new flag integer is compared with the member's integer Notifications value,
            // whereas loading read its NotificationFlags value. Any single differing field causes
            // every value to be sent.
            if (member.IsVisibleInTeam != memberVM.IsVisibleInTeam ||
            member.Email != memberVM.Email ||
            member.PermissionLevel != newPermissionslevel ||
            member.Notifications != notificationsFlag ||
            member.EffortFactor != memberVM.EffortFactor ||
            member.CanChangeScope != memberVM.CanChangeScope ||
            member.CanSynchronise != memberVM.CanSynchronise ||
            member.CanDeleteTasks != memberVM.CanDeleteTasks)
            {
                // Sends all values, not only the changed ones, including the rebuilt permission
                // level and the flag integer.
                new Model.Commands.WorkspaceCommands.UpdateWorkspaceMemberCI(workspaceContext, eventAggregator).Do(
                member.Id, newPermissionslevel, memberVM.IsVisibleInTeam, memberVM.Email, notificationsFlag, memberVM.EffortFactor, memberVM.CanChangeScope, memberVM.CanSynchronise, memberVM.CanDeleteTasks);
            }

            HideRowLimitDialog();
        }

    }


    /// <summary>
    /// Interaction logic for WorkspaceMemberDialogView.xaml
    /// </summary>
    public partial class WorkspaceMemberDialogView : UserControl
    {
        public WorkspaceMemberDialogView()
        {
            InitializeComponent();
        }
    }

    /// <summary>
    /// Bindable state of the member dialog. Name, icon URL, default-photo flag and photo are plain
    /// properties without notifications, so they take effect only if set before the view receives
    /// this as its data context.
    /// </summary>
    public class WorkspaceMemberDialogVM : Velrevio.Common.ViewModel
    {
        public String Name { get; set; }
        public string IconPhotoUrl { get; set; }
        public bool IsDefaultPhoto { get; set; }
        public ImageSource UserPhoto { get; set; }

        private String _Email;
        private bool _IsEmailValid = true;
        public String Email
        {
            get
            {
                return _Email;
            }
            set
            {
                // A null or empty email counts as valid; anything else goes to Validator. Changing
                // the email also raises AreNotificationsEnabled, because that value depends on the
                // address.
                if(_Email != value)
                {
                    _Email = value;
                    if (String.IsNullOrEmpty(_Email))
                        IsEmailValid = true;
                    else
                        IsEmailValid = Validator.IsEmailValid(_Email);
                    OnPropertyChanged("Email");
                    OnPropertyChanged("AreNotificationsEnabled");
                }
            }
        }

        /// <summary>
        /// True only for a non-empty address that passed validation. For example, "abc" with a
        /// failed validation disables notifications even though it is non-empty.
        /// </summary>
        public bool AreNotificationsEnabled
        {
            get
            {
                return !String.IsNullOrEmpty(Email) && IsEmailValid == true;
            }
        }

        public bool IsEmailValid
        {
            get
            {
                return _IsEmailValid;
            }
            set
            {
                if (_IsEmailValid != value)
                {
                    _IsEmailValid = value;
                    OnPropertyChanged("IsEmailValid");
                    OnPropertyChanged("AreNotificationsEnabled");
                }
            }
        }

        private bool _IsVisibleInTeam;
        public bool IsVisibleInTeam
        {
            get
            {
                return _IsVisibleInTeam;
            }
            set
            {
                if (_IsVisibleInTeam != value)
                {
                    _IsVisibleInTeam = value;
                    OnPropertyChanged("IsVisibleInTeam");
                }
            }
        }

        private bool _ArePermissionsEnabled;
        public bool ArePermissionsEnabled
        {
            get
            {
                return _ArePermissionsEnabled;
            }
            set
            {
                if (_ArePermissionsEnabled != value)
                {
                    _ArePermissionsEnabled = value;
                    OnPropertyChanged("ArePermissionsEnabled");
                }
            }
        }

        private bool _IsWorkspaceAdministrator;
        public bool IsWorkspaceAdministrator
        {
            get
            {
                return _IsWorkspaceAdministrator;
            }
            set
            {
                if (_IsWorkspaceAdministrator != value)
                {
                    _IsWorkspaceAdministrator = value;
                    OnPropertyChanged("IsWorkspaceAdministrator");
                    // Turning administrator on checks all four task rights, but turning it off
                    // leaves them as they are.
                    if (value)
                    {
                        CanEditTasks = true;
                        CanDeleteTasks = true;
                        CanChangeScope = true;
                        CanSynchronise = true;
                    }
                }
            }
        }

        private bool _CanEditTasks;
        public bool CanEditTasks
        {
            get
            {
                return _CanEditTasks;
            }
            set
            {
                if (_CanEditTasks != value)
                {
                    _CanEditTasks = value;
                    OnPropertyChanged("CanEditTasks");
                }
            }
        }

        private bool _IsAssignedToMe;
        public bool IsAssignedToMe
        {
            get
            {
                return _IsAssignedToMe;
            }
            set
            {
                if (_IsAssignedToMe != value)
                {
                    _IsAssignedToMe = value;
                    OnPropertyChanged("IsAssignedToMe");
                }
            }
        }

        private bool _IsAssignedMoved;
        public bool IsAssignedMoved
        {
            get
            {
                return _IsAssignedMoved;
            }
            set
            {
                if (_IsAssignedMoved != value)
                {
                    _IsAssignedMoved = value;
                    OnPropertyChanged("IsAssignedMoved");
                }
            }
        }

        private bool _IsAssignedChanged;
        public bool IsAssignedChanged
        {
            get
            {
                return _IsAssignedChanged;
            }
            set
            {
                if (_IsAssignedChanged != value)
                {
                    _IsAssignedChanged = value;
                    OnPropertyChanged("IsAssignedChanged");
                }
            }
        }

        /// <summary>
        /// Compared with != on a double, so any difference at all, however small, stores the value
        /// and raises a notification.
        /// </summary>
        private double _EffortFactor;
        public double EffortFactor
        {
            get
            {
                return _EffortFactor;
            }
            set
            {
                if (_EffortFactor != value)
                {
                    _EffortFactor = value;
                    OnPropertyChanged("EffortFactor");
                }
            }
        }

        private bool _CanChangeScope;
        public bool CanChangeScope
        {
            get
            {
                return _CanChangeScope;
            }
            set
            {
                if (_CanChangeScope != value)
                {
                    _CanChangeScope = value;
                    OnPropertyChanged("CanChangeScope");
                }
            }
        }

        private bool _CanSynchronise;
        public bool CanSynchronise
        {
            get
            {
                return _CanSynchronise;
            }
            set
            {
                if (_CanSynchronise != value)
                {
                    _CanSynchronise = value;
                    OnPropertyChanged("CanSynchronise");
                }
            }
        }

        private bool _CanDeleteTasks;
        public bool CanDeleteTasks
        {
            get
            {
                return _CanDeleteTasks;
            }
            set
            {
                if (_CanDeleteTasks != value)
                {
                    _CanDeleteTasks = value;
                    OnPropertyChanged("CanDeleteTasks");
                }
            }
        }

        private ICommand _SaveCommand = null;
        public ICommand SaveCommand
        {
            get
            {
                return _SaveCommand;
            }
            set
            {
                if (_SaveCommand != value)
                {
                    _SaveCommand = value;
                    OnPropertyChanged("SaveCommand");
                }
            }
        }

        private ICommand _CancelCommand = null;
        public ICommand CancelCommand
        {
            get
            {
                return _CancelCommand;
            }
            set
            {
                if (_CancelCommand != value)
                {
                    _CancelCommand = value;
                    OnPropertyChanged("CancelCommand");
                }
            }
        }

    }
}
