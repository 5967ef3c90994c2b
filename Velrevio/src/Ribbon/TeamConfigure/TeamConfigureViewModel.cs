/*
 * Bindable state for the team tab, filled in by the controller: the all-users and team lists, the
 * filter text and the commands. Each notifying setter raises a change notification only when the
 * value actually changes. Two properties share one permissions field: EnablePermissionsModel takes
 * values pushed from the workspace, and EnablePermissions takes edits from the view and also
 * raises UpdateRequested, which the controller turns into a workspace update.
 */
using Velrevio.Common;
using Velrevio.Model;
using Velrevio.Ribbon.Configure;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Velrevio.Common.Localization;
using Velrevio.Nui.Behaviors;

namespace Velrevio.Ribbon.TeamConfigure
{
    public class TeamConfigureViewModel : BaseStructureViewModel
    {
        private bool _EnablePermissions;
        /// <summary>
        /// Empty placeholders until the controller assigns new lists when a workspace opens.
        /// </summary>
        private ObservableCollection<WorkspaceUserViewModel> _UsersInTeam = new ObservableCollection<WorkspaceUserViewModel>();
        private ObservableCollection<WorkspaceUserViewModel> _AllUsers = new ObservableCollection<WorkspaceUserViewModel>();
        private ICommand _SelectUserCommand;
        private ICommand _NotificationsOnCommand;
        private ICommand _NotificationsOffCommand;
        private ICommand _FilterCommand;
        /// <summary>
        /// Starts empty so that the members filter passes every row.
        /// </summary>
        private string _FilterText = string.Empty;

        /// <summary>
        /// Sets the field and notifies under the EnablePermissions name, so bindings refresh
        /// without raising UpdateRequested.
        /// </summary>
        public bool EnablePermissionsModel
        {
            set
            {
                _EnablePermissions = value;
                OnPropertyChanged("EnablePermissions");
            }
            get { return _EnablePermissions; }
        }

        /// <summary>
        /// The equality check stops an unchanged value from sending another workspace update.
        /// </summary>
        public bool EnablePermissions
        {
            set
            {
                if (_EnablePermissions != value)
                {
                    _EnablePermissions = value;
                    FireUpdateRequested();
                    OnPropertyChanged("EnablePermissions");
                }
            }
            get { return _EnablePermissions; }
        }

        public ObservableCollection<WorkspaceUserViewModel> UsersInTeam
        {
            set
            {
                if (_UsersInTeam != value)
                {
                    _UsersInTeam = value;
                    OnPropertyChanged("UsersInTeam");
                }
            }
            get { return _UsersInTeam; }
        }

        public ObservableCollection<WorkspaceUserViewModel> AllUsers
        {
            set
            {
                if (_AllUsers != value)
                {
                    _AllUsers = value;
                    OnPropertyChanged("AllUsers");
                }
            }
            get { return _AllUsers; }
        }

        public ICommand SelectUserCommand
        {
            set
            {
                if (_SelectUserCommand != value)
                {
                    _SelectUserCommand = value;
                    OnPropertyChanged("SelectUserCommand");
                }
            }
            get { return _SelectUserCommand; }
        }

        public ICommand NotificationsOnCommand
        {
            set
            {
                if (_NotificationsOnCommand != value)
                {
                    _NotificationsOnCommand = value;
                    OnPropertyChanged("NotificationsOnCommand");
                }
            }
            get { return _NotificationsOnCommand; }
        }

        public ICommand NotificationsOffCommand
        {
            set
            {
                if (_NotificationsOffCommand != value)
                {
                    _NotificationsOffCommand = value;
                    OnPropertyChanged("NotificationsOffCommand");
                }
            }
            get { return _NotificationsOffCommand; }
        }

        public ICommand FilterCommand
        {
            set
            {
                if (_FilterCommand != value)
                {
                    _FilterCommand = value;
                    OnPropertyChanged("FilterCommand");
                }
            }
            get { return _FilterCommand; }
        }

        /// <summary>
        /// Unlike the other commands, replacing this one raises no change notification.
        /// </summary>
        public ICommand ResetFilterCommand { get; set; }

        /// <summary>
        /// Set once, before the view first reads them: reordering the team list and dropping a
        /// member on the all-users list.
        /// </summary>
        public ListDropCommand ChangeListItemPositionCommand { get; set; }
        public ListDropCommand DropToAllUsersListCommand { get; set; }

        /// <summary>
        /// Setting the text does not re-run the filter; FilterCommand does that.
        /// </summary>
        public string FilterText
        {
            set
            {
                if (_FilterText != value)
                {
                    _FilterText = value;
                    OnPropertyChanged("FilterText");
                }
            }
            get { return _FilterText; }
        }
        
    }
}
