/*
 * Holds one archived group record as change-notifying properties over private fields. Each setter
 * stores a value and raises PropertyChanged only when it differs from the stored one, passing the
 * property's name as a literal. It has no relations to other objects and no validation, so values
 * may be assigned in any order.
 */
using System;
using System.ComponentModel;

namespace Velrevio.Model {
    /// <summary>
    /// Nothing here checks values, so null strings and default dates or Guids are kept as given.
    /// </summary>
    public class ArchivedGroup : INotifyPropertyChanged {
        private Guid _Id;
        private int _Order;
        private string _Name;
        private string _CreatedBy;
        private DateTime _CreatedDate;
        private string _ArchivedBy;
        private DateTime _ArchivedDate;
        private Guid? _ArchivedParent;

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The handler is read into a local first, so an unsubscribe racing with this call cannot
        /// leave a null delegate to invoke. Listeners run on the setter's thread before it returns.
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
                // Assigning the current value is a no-op with no event; this keeps repeated loads
                // of the same data from flooding listeners.
                if(_Id != value) {
                    _Id = value;
                    this.OnPropertyChanged("Id");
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
                // DateTime comparison looks at ticks only, so a value differing only in Kind is
                // neither stored nor announced.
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
                // Nullable comparison: two nulls are equal, while null against any Guid, including
                // Guid.Empty, is a change.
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
