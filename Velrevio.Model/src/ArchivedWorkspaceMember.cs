/*
 * Holds one archived workspace-membership record as change-notifying properties backed by private
 * fields. Every setter compares the new value with the stored one and, only on a difference,
 * writes it and raises PropertyChanged with the property's name as a literal. The class holds
 * identifiers, counters, a floating-point factor and several flags but no logic tying them
 * together, so any combination of values can be stored and the fields may be set in any order.
 */
using System;
using System.ComponentModel;

namespace Velrevio.Model {
    /// <summary>
    /// No validation happens here: Guid.Empty identifiers, negative ints and null strings are all
    /// accepted.
    /// </summary>
    public class ArchivedWorkspaceMember : INotifyPropertyChanged {
        private Guid _Id;
        private Guid _WorkspaceId;
        private Guid _UserId;
        private int _Order;
        private int _PermissionLevel;
        private string _Email;
        private string _CreatedBy;
        private DateTime _CreatedDate;
        private string _ArchivedBy;
        private DateTime _ArchivedDate;
        private Guid? _ArchivedParent;
        private bool _IsVisibleInTeam;
        /// <summary>
        /// Plain int, stored as given; nothing here interprets its value or its individual bits.
        /// </summary>
        private int _Notifications;
        /// <summary>
        /// A double, so the change test in its setter follows IEEE equality rules rather than exact
        /// bit patterns.
        /// </summary>
        private double _EffortFactor;
        private bool _CanChangeScope;
        private bool _CanSynchronise;
        private bool _CanDeleteTasks;

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Reading the event into a local before testing it means a concurrent unsubscribe cannot
        /// turn the invocation into a null dereference. Handlers run synchronously inside the
        /// setter.
        /// </summary>
        protected void OnPropertyChanged(string name) {
            PropertyChangedEventHandler handler = PropertyChanged;
            if(handler != null) {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }



        #endregion

        #region Primitive Properties

        public Guid Id {
            get {
                return _Id;
            }
            set {
                // Same-value assignments are skipped entirely, so listeners see one event per real
                // change.
                if(_Id != value) {
                    _Id = value;
                    this.OnPropertyChanged("Id");
                }
            }
        }

        public Guid WorkspaceId {
            get {
                return _WorkspaceId;
            }
            set {
                if(_WorkspaceId != value) {
                    _WorkspaceId = value;
                    this.OnPropertyChanged("WorkspaceId");
                }
            }
        }

        public Guid UserId {
            get {
                return _UserId;
            }
            set {
                if(_UserId != value) {
                    _UserId = value;
                    this.OnPropertyChanged("UserId");
                }
            }
        }

        public int Order {
            get {
                return _Order;
            }
            set {
                if(_Order != value) {
                    _Order = value;
                    this.OnPropertyChanged("Order");
                }
            }
        }

        public int PermissionLevel {
            get {
                return _PermissionLevel;
            }
            set {
                // Any int is accepted; the event fires only when the number actually differs.
                if(_PermissionLevel != value) {
                    _PermissionLevel = value;
                    this.OnPropertyChanged("PermissionLevel");
                }
            }
        }

        public string Email {
            get {
                return _Email;
            }
            set {
                // Ordinal string comparison: "A@x" and "a@x" differ and notify, while an equal
                // string in another instance does not.
                if(_Email != value) {
                    _Email = value;
                    this.OnPropertyChanged("Email");
                }
            }
        }

        public string CreatedBy {
            get {
                return _CreatedBy;
            }
            set {
                if(_CreatedBy != value) {
                    _CreatedBy = value;
                    this.OnPropertyChanged("CreatedBy");
                }
            }
        }

        public DateTime CreatedDate {
            get {
                return _CreatedDate;
            }
            set {
                if(_CreatedDate != value) {
                    _CreatedDate = value;
                    this.OnPropertyChanged("CreatedDate");
                }
            }
        }

        public string ArchivedBy {
            get {
                return _ArchivedBy;
            }
            set {
                if(_ArchivedBy != value) {
                    _ArchivedBy = value;
                    this.OnPropertyChanged("ArchivedBy");
                }
            }
        }

        public DateTime ArchivedDate {
            get {
                return _ArchivedDate;
            }
            set {
                if(_ArchivedDate != value) {
                    _ArchivedDate = value;
                    this.OnPropertyChanged("ArchivedDate");
                }
            }
        }

        public Guid? ArchivedParent {
            get {
                return _ArchivedParent;
            }
            set {
                // Lifted comparison on Guid?: null to null is silent, and null to Guid.Empty
                // notifies.
                if(_ArchivedParent != value) {
                    _ArchivedParent = value;
                    this.OnPropertyChanged("ArchivedParent");
                }
            }
        }

        public bool IsVisibleInTeam {
            get {
                return _IsVisibleInTeam;
            }
            set {
                if(_IsVisibleInTeam != value) {
                    _IsVisibleInTeam = value;
                    this.OnPropertyChanged("IsVisibleInTeam");
                }
            }
        }

        public int Notifications {
            get {
                return _Notifications;
            }
            set {
                // Any int value is stored; only a different number raises the event.
                if(_Notifications != value) {
                    _Notifications = value;
                    this.OnPropertyChanged("Notifications");
                }
            }
        }

        public double EffortFactor {
            get {
                return _EffortFactor;
            }
            set {
                // Because NaN never equals itself, assigning NaN when NaN is already stored still
                // rewrites the field and raises an event every time. By contrast, 0.0 and -0.0
                // compare equal, so switching between them is ignored.
                if(_EffortFactor != value) {
                    _EffortFactor = value;
                    this.OnPropertyChanged("EffortFactor");
                }
            }
        }

        public bool CanChangeScope {
            get {
                return _CanChangeScope;
            }
            set {
                if(_CanChangeScope != value) {
                    _CanChangeScope = value;
                    this.OnPropertyChanged("CanChangeScope");
                }
            }
        }

        public bool CanSynchronise {
            get {
                return _CanSynchronise;
            }
            set {
                if(_CanSynchronise != value) {
                    _CanSynchronise = value;
                    this.OnPropertyChanged("CanSynchronise");
                }
            }
        }

        public bool CanDeleteTasks {
            get {
                return _CanDeleteTasks;
            }
            set {
                // Flag properties notify only on a true/false flip.
                if(_CanDeleteTasks != value) {
                    _CanDeleteTasks = value;
                    this.OnPropertyChanged("CanDeleteTasks");
                }
            }
        }


        #endregion

        #region Navigation Properties

        #endregion

    }
}
