/*
 * Holds one user's membership of a workspace: permission and notification settings, ordering,
 * effort factor and capability flags, each raising PropertyChanged only when its value changes.
 * Setting Workspace or User keeps both sides of the link consistent by moving this member between
 * the owners' collections and copying their Id into WorkspaceId or UserId. Four child collections
 * (personal boards, assigned tasks, task maps, lane limits) are created lazily as FixupCollection
 * instances whose handlers set or clear the back-reference on each added or removed child.
 * Workspace's Members handler calls back into the Workspace setter, so the two fixups run
 * together.
 */
using Velrevio.Common;
using Velrevio.Model.Data;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

namespace Velrevio.Model
{
    /// <summary>
    /// Represents a user with permissions within the
    /// context of a particular workspace
    /// </summary>
    public class WorkspaceMember : INotifyPropertyChanged, IOrderable
    {
        /// <summary>
        /// Reinterprets the stored integer as the Notifications type with no range check, so
        /// combinations or values with no named member pass through unchanged. There is no setter
        /// here; change Notifications instead.
        /// </summary>
        public Notifications NotificationFlags
        {
            get { return (Notifications)this.Notifications; }
        }

        private Guid _Id;
        public Guid Id
        {
            get { return _Id; }
            set
            {
                // Equal values return early, so PropertyChanged fires only on a real change; every
                // scalar property in this class follows the same pattern.
                if (_Id != value)
                {
                    _Id = value;
                    OnPropertyChanged("Id");
                }
            }
        }

        private Guid _WorkspaceId;

        public Guid WorkspaceId
        {
            get { return _WorkspaceId; }
            set
            {
                if (_WorkspaceId != value)
                {
                    _WorkspaceId = value;
                    OnPropertyChanged("WorkspaceId");
                }
            }
        }

        private Guid _UserId;

        public Guid UserId
        {
            get { return _UserId; }
            set
            {
                if (_UserId != value)
                {
                    _UserId = value;
                    OnPropertyChanged("UserId");
                }
            }
        }

        private int _PermissionLevel;
        public int PermissionLevel
        {
            get { return _PermissionLevel; }
            set
            {
                if (_PermissionLevel != value)
                {
                    _PermissionLevel = value;
                    OnPropertyChanged("PermissionLevel");
                }
            }
        }

        private string _Email;
        public string Email
        {
            get { return _Email; }
            set
            {
                // String inequality compares by value, so an equal but distinct string raises no
                // event.
                if (_Email != value)
                {
                    _Email = value;
                    OnPropertyChanged("Email");
                }
            }
        }

        private int _Order;

        public int Order
        {
            get { return _Order; }
            set
            {
                if (_Order != value)
                {
                    _Order = value;
                    OnPropertyChanged("Order");
                }
            }
        }

        private string _CreatedBy;

        public string CreatedBy
        {
            get { return _CreatedBy; }
            set
            {
                if (_CreatedBy != value)
                {
                    _CreatedBy = value;
                    OnPropertyChanged("CreatedBy");
                }
            }
        }

        private DateTime _CreatedDate;

        public DateTime CreatedDate
        {
            get { return _CreatedDate; }
            set
            {
                if (_CreatedDate != value)
                {
                    _CreatedDate = value;
                    OnPropertyChanged("CreatedDate");
                }
            }
        }

        private bool _IsVisibleInTeam;

        public bool IsVisibleInTeam
        {
            get { return _IsVisibleInTeam; }
            set
            {
                if (_IsVisibleInTeam != value)
                {
                    _IsVisibleInTeam = value;
                    OnPropertyChanged("IsVisibleInTeam");
                }
            }
        }

        private int _Notifications;

        public int Notifications
        {
            get { return _Notifications; }
            set
            {
                if (_Notifications != value)
                {
                    _Notifications = value;
                    OnPropertyChanged("Notifications");
                }
            }
        }

        private double _EffortFactor;

        public double EffortFactor
        {
            get { return _EffortFactor; }
            set
            {
                // NaN never equals itself under double inequality, so assigning NaN raises
                // PropertyChanged every time, even when the value already is NaN.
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
            get { return _CanChangeScope; }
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
            get { return _CanSynchronise; }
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
            get { return _CanDeleteTasks; }
            set
            {
                if (_CanDeleteTasks != value)
                {
                    _CanDeleteTasks = value;
                    OnPropertyChanged("CanDeleteTasks");
                }
            }
        }

        private Workspace _workspace;

        public virtual Workspace Workspace
        {
            get { return _workspace; }
            set
            {
                // The new workspace is stored before FixupWorkspace runs, so re-entrant calls see
                // it. Removing this member from the old workspace's Members fires that workspace's
                // handler when it is a FixupCollection, and its ReferenceEquals check then fails
                // and leaves the new link in place.
                if (!ReferenceEquals(_workspace, value))
                {
                    var previousValue = _workspace;
                    _workspace = value;
                    FixupWorkspace(previousValue);
                }
            }
        }

        private User _user;

        public virtual User User
        {
            get { return _user; }
            set
            {
                // Same order as the Workspace setter: the new user is stored first, then FixupUser
                // moves this member between the users' Memberships.
                if (!ReferenceEquals(_user, value))
                {
                    var previousValue = _user;
                    _user = value;
                    FixupUser(previousValue);
                }
            }
        }

        private ObservableCollection<Board> _personalBoard;

        public virtual ObservableCollection<Board> PersonalBoard
        {
            get
            {
                // Lazily created on first read, so a null assigned through the setter becomes a
                // fresh empty collection on the next read.
                if (_personalBoard == null)
                {
                    var newCollection = new FixupCollection<Board>();
                    newCollection.CollectionChanged += FixupPersonalBoard;
                    _personalBoard = newCollection;
                }
                return _personalBoard;
            }
            set
            {
                // Only a FixupCollection gets FixupPersonalBoard attached. Boards already in the
                // assigned collection keep whatever Owner they had until they are added or removed
                // again.
                if (!ReferenceEquals(_personalBoard, value))
                {
                    var previousValue = _personalBoard as FixupCollection<Board>;
                    if (previousValue != null)
                    {
                        previousValue.CollectionChanged -= FixupPersonalBoard;
                    }
                    _personalBoard = value;
                    var newValue = value as FixupCollection<Board>;
                    if (newValue != null)
                    {
                        newValue.CollectionChanged += FixupPersonalBoard;
                    }
                } 
            }
        }

        private ObservableCollection<Task> _tasks;

        public virtual ObservableCollection<Task> Tasks
        {
            get
            {
                if (_tasks == null)
                {
                    var newCollection = new FixupCollection<Task>();
                    newCollection.CollectionChanged += FixupTasks;
                    _tasks = newCollection;
                }
                return _tasks;
            }
            set
            {
                // Same subscription swap, applied to FixupTasks; tasks already in the assigned
                // collection are not re-assigned.
                if (!ReferenceEquals(_tasks, value))
                {
                    var previousValue = _tasks as FixupCollection<Task>;
                    if (previousValue != null)
                    {
                        previousValue.CollectionChanged -= FixupTasks;
                    }
                    _tasks = value;
                    var newValue = value as FixupCollection<Task>;
                    if (newValue != null)
                    {
                        newValue.CollectionChanged += FixupTasks;
                    }
                } 
            }
        }

        private ObservableCollection<NotifyMap> _taskMaps;

        public virtual ObservableCollection<NotifyMap> TaskMaps
        {
            get
            {
                if (_taskMaps == null)
                {
                    var newCollection = new FixupCollection<NotifyMap>();
                    newCollection.CollectionChanged += FixupTaskMaps;
                    _taskMaps = newCollection;
                }
                return _taskMaps;
            }
            set
            {
                // Same subscription swap, applied to FixupTaskMaps.
                if (!ReferenceEquals(_taskMaps, value))
                {
                    var previousValue = _taskMaps as FixupCollection<NotifyMap>;
                    if (previousValue != null)
                    {
                        previousValue.CollectionChanged -= FixupTaskMaps;
                    }
                    _taskMaps = value;
                    var newValue = value as FixupCollection<NotifyMap>;
                    if (newValue != null)
                    {
                        newValue.CollectionChanged += FixupTaskMaps;
                    }
                } 
            }
        }

        private ObservableCollection<LaneMemberLimit> _laneLimits;

        public virtual ObservableCollection<LaneMemberLimit> LaneLimits
        {
            get
            {
                if (_laneLimits == null)
                {
                    var newCollection = new FixupCollection<LaneMemberLimit>();
                    newCollection.CollectionChanged += FixupLaneLimits;
                    _laneLimits = newCollection;
                }
                return _laneLimits;
            }
            set
            {
                // Same subscription swap, applied to FixupLaneLimits.
                if (!ReferenceEquals(_laneLimits, value))
                {
                    var previousValue = _laneLimits as FixupCollection<LaneMemberLimit>;
                    if (previousValue != null)
                    {
                        previousValue.CollectionChanged -= FixupLaneLimits;
                    }
                    _laneLimits = value;
                    var newValue = value as FixupCollection<LaneMemberLimit>;
                    if (newValue != null)
                    {
                        newValue.CollectionChanged += FixupLaneLimits;
                    }
                } 
            }
        }

        #region Fixup Methods
    
        private void FixupWorkspace(Workspace previousValue)
        {
            // WorkspaceMember derives only from object and does not override Equals, so Contains
            // and Remove match this exact instance.
            if (previousValue != null && previousValue.Members.Contains(this))
            {
                previousValue.Members.Remove(this);
            }

            // Setting Workspace to null only detaches the member, and WorkspaceId keeps its last
            // value.
            if (Workspace != null)
            {
                // This Contains check stops a loop: when the change began with
                // Workspace.Members.Add, this member is already in the collection and is not added
                // twice.
                if (!Workspace.Members.Contains(this))
                {
                    Workspace.Members.Add(this);
                }
                // WorkspaceId takes the workspace's Id at the moment of linking. A later change to
                // Workspace.Id is not copied here.
                if (WorkspaceId != Workspace.Id)
                {
                    WorkspaceId = Workspace.Id;
                }
            }
        }

        /// <summary>
        /// Follows the FixupWorkspace pattern for the user side: leave the previous user's
        /// Memberships, join the new user's if absent, and copy User.Id into UserId. Setting User
        /// to null leaves UserId as it was.
        /// </summary>
        private void FixupUser(User previousValue)
        {
            if (previousValue != null && previousValue.Memberships.Contains(this))
            {
                previousValue.Memberships.Remove(this);
            }

            if (User != null)
            {
                if (!User.Memberships.Contains(this))
                {
                    User.Memberships.Add(this);
                }
                if (UserId != User.Id)
                {
                    UserId = User.Id;
                }
            }
        }

        /// <summary>
        /// Boards added to PersonalBoard get this member as Owner. A removed board loses its Owner
        /// only if it still points here, so a board already handed to another member keeps that
        /// owner.
        /// </summary>
        private void FixupPersonalBoard(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (Board item in e.NewItems)
                {
                    item.Owner = this;
                }
            }

            if (e.OldItems != null)
            {
                foreach (Board item in e.OldItems)
                {
                    if (ReferenceEquals(item.Owner, this))
                    {
                        item.Owner = null;
                    }
                }
            }
        }

        /// <summary>
        /// Adding a task here assigns it to this member through AssignedTo. Removal clears
        /// AssignedTo only if it is still this member.
        /// </summary>
        private void FixupTasks(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (Task item in e.NewItems)
                {
                    item.AssignedTo = this;
                }
            }

            if (e.OldItems != null)
            {
                foreach (Task item in e.OldItems)
                {
                    if (ReferenceEquals(item.AssignedTo, this))
                    {
                        item.AssignedTo = null;
                    }
                }
            }
        }

        /// <summary>
        /// Keeps NotifyMap.WorkspaceMember pointing at this member for each map added to TaskMaps,
        /// with the same guarded clear on removal.
        /// </summary>
        private void FixupTaskMaps(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (NotifyMap item in e.NewItems)
                {
                    item.WorkspaceMember = this;
                }
            }

            if (e.OldItems != null)
            {
                foreach (NotifyMap item in e.OldItems)
                {
                    if (ReferenceEquals(item.WorkspaceMember, this))
                    {
                        item.WorkspaceMember = null;
                    }
                }
            }
        }

        /// <summary>
        /// Keeps LaneMemberLimit.WorkspaceMember pointing at this member for each limit added to
        /// LaneLimits, with the same guarded clear on removal.
        /// </summary>
        private void FixupLaneLimits(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (LaneMemberLimit item in e.NewItems)
                {
                    item.WorkspaceMember = this;
                }
            }

            if (e.OldItems != null)
            {
                foreach (LaneMemberLimit item in e.OldItems)
                {
                    if (ReferenceEquals(item.WorkspaceMember, this))
                    {
                        item.WorkspaceMember = null;
                    }
                }
            }
        }

        #endregion // Fixup Methods

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with the given name. Nothing happens when no handler is attached.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
