/*
 * Holds one archived workspace record as change-notifying properties backed by private fields.
 * Each setter writes and notifies only when the new value differs from the stored one, naming the
 * property by string literal. The class has no relations and no validation, so the caller decides
 * which values are valid.
 */
using System;
using System.ComponentModel;

namespace Velrevio.Model {
    /// <summary>
    /// Fields keep their type defaults until assigned, and assigning that same default raises
    /// nothing.
    /// </summary>
    public class ArchivedWorkspace : INotifyPropertyChanged {
        private Guid _Id;
        private string _Name;
        private bool _ForcePermissions;
        private string _CreatedBy;
        private DateTime _CreatedDate;
        private string _ArchivedBy;
        private DateTime _ArchivedDate;
        private Guid? _ArchivedParent;

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The copy into a local guards against the event becoming null between the check and the
        /// invocation when handlers are removed concurrently.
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
                // Equal values skip both the write and the event, so only real changes reach
                // listeners.
                if(_Id != value) {
                    _Id = value;
                    // The literal has to match the property name, or listeners filtering by name
                    // will not see the change.
                    this.OnPropertyChanged("Id");
                }
            }
        }

        public string Name {
            get {
                return _Name;
            }
            set {
                if(_Name != value) {
                    _Name = value;
                    this.OnPropertyChanged("Name");
                }
            }
        }

        public bool ForcePermissions {
            get {
                return _ForcePermissions;
            }
            set {
                // A notification goes out only when the flag flips between true and false.
                if(_ForcePermissions != value) {
                    _ForcePermissions = value;
                    this.OnPropertyChanged("ForcePermissions");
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
                // DateTime comparison ignores Kind, so a value with the same ticks but a different
                // Kind is discarded without an event.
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
                // Null against a Guid counts as a change, and two nulls do not.
                if(_ArchivedParent != value) {
                    _ArchivedParent = value;
                    this.OnPropertyChanged("ArchivedParent");
                }
            }
        }


        #endregion

        #region Navigation Properties

        #endregion

    }
}
