/*
 * Represents one user row in the team tab. Most properties only notify, through Set, when the
 * value differs. IsVisibleInTeam and IsWorkspaceAdministrator also call FireUpdateRequested on a
 * real change. Their Model twins write the same field and notify under the plain name without
 * requesting an update. Set compares with object.Equals, so for PhotoStream and UserPhoto a new
 * object counts as a change even when its content is the same.
 */
using System;
using System.Windows.Input;
using System.Windows.Media;
using Velrevio.Ribbon.Configure;

namespace Velrevio.Ribbon.TeamConfigure
{
    /// <summary>
    /// A user in the team tab's lists. The "Model" setters take values from the workspace member
    /// without raising UpdateRequested; the plain setters, set from the view, raise it.
    /// </summary>
    public class WorkspaceUserViewModel : BaseStructureViewModel
    {
        private void Set<T>(ref T field, T value, string name)
        {
            if (Equals(field, value)) return;
            field = value;
            OnPropertyChanged(name);
        }

        private Guid _Id;
        public Guid Id { get { return _Id; } set { Set(ref _Id, value, "Id"); } }

        private string _UserName;
        public string UserName { get { return _UserName; } set { Set(ref _UserName, value, "UserName"); } }

        private string _FirstName;
        public string FirstName { get { return _FirstName; } set { Set(ref _FirstName, value, "FirstName"); } }

        private string _LastName;
        public string LastName { get { return _LastName; } set { Set(ref _LastName, value, "LastName"); } }

        private byte[] _PhotoStream;
        public byte[] PhotoStream { get { return _PhotoStream; } set { Set(ref _PhotoStream, value, "PhotoStream"); } }

        private ImageSource _UserPhoto;
        public ImageSource UserPhoto { get { return _UserPhoto; } set { Set(ref _UserPhoto, value, "UserPhoto"); } }

        private bool _UserHasPhoto;
        public bool UserHasPhoto { get { return _UserHasPhoto; } set { Set(ref _UserHasPhoto, value, "UserHasPhoto"); } }

        private bool _IsInTeam;
        /// <summary>
        /// Only notifies; unlike IsVisibleInTeam, changing it does not request an update.
        /// </summary>
        public bool IsInTeam { get { return _IsInTeam; } set { Set(ref _IsInTeam, value, "IsInTeam"); } }

        private bool _IsVisibleInTeam;
        public bool IsVisibleInTeam
        {
            get { return _IsVisibleInTeam; }
            // The update request is raised before the notification, so its handlers already see
            // the new value, and setting the current value does nothing.
            set { if (_IsVisibleInTeam == value) return; _IsVisibleInTeam = value; FireUpdateRequested(); OnPropertyChanged("IsVisibleInTeam"); }
        }
        /// <summary>
        /// Has no change check, so it notifies every time, even for an unchanged value, and it
        /// never requests an update.
        /// </summary>
        public bool IsVisibleInTeamModel { get { return _IsVisibleInTeam; } set { _IsVisibleInTeam = value; OnPropertyChanged("IsVisibleInTeam"); } }

        private bool _IsWorkspaceAdministrator;
        public bool IsWorkspaceAdministrator
        {
            get { return _IsWorkspaceAdministrator; }
            set { if (_IsWorkspaceAdministrator == value) return; _IsWorkspaceAdministrator = value; FireUpdateRequested(); OnPropertyChanged("IsWorkspaceAdministrator"); }
        }
        /// <summary>
        /// Loads the administrator flag in the same way IsVisibleInTeamModel loads visibility.
        /// </summary>
        public bool IsWorkspaceAdministratorModel { get { return _IsWorkspaceAdministrator; } set { _IsWorkspaceAdministrator = value; OnPropertyChanged("IsWorkspaceAdministrator"); } }

        private bool _ArePermissionsEnabled;
        public bool ArePermissionsEnabled { get { return _ArePermissionsEnabled; } set { Set(ref _ArePermissionsEnabled, value, "ArePermissionsEnabled"); } }

        private bool _HasNotifications;
        public bool HasNotifications { get { return _HasNotifications; } set { Set(ref _HasNotifications, value, "HasNotifications"); } }

        private ICommand _MemberSettingsCommand;
        /// <summary>
        /// The command is compared by reference, so assigning the same command object again raises
        /// nothing.
        /// </summary>
        public ICommand MemberSettingsCommand { get { return _MemberSettingsCommand; } set { Set(ref _MemberSettingsCommand, value, "MemberSettingsCommand"); } }
    }
}
