/*
 * Models a group that owns a collection of users and keeps both ends of that relation consistent.
 * Adding a user to Users sets that user's Group to this group, and the user's own setter then
 * removes it from any previous group and copies this group's Id into its GroupId. Removing a user
 * clears its Group only if it still points here, so moving a user between groups is not undone by
 * the removal. The remaining properties notify listeners only on real changes, and OrderedUsers
 * lazily wraps Users for display.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using Velrevio.Model.Data;
using Velrevio.Common;
using Newtonsoft.Json;

namespace Velrevio.Model {
    public class Group : INotifyPropertyChanged, IOrderable {
        private Guid _Id;
        private int _Order;
        private string _Name;
        private string _CreatedBy;
        private DateTime _CreatedDate;

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name) {
            PropertyChangedEventHandler handler = PropertyChanged;
            if(handler != null) {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }



        #endregion

        #region Primitive Properties

        /// <summary>
        /// Users read this Id when they attach to the group, so changing it afterwards does not
        /// update GroupId on users already attached.
        /// </summary>
        public Guid Id {
            get {
                return _Id;
            }
            set {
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
                if(_CreatedDate != value) {
                    _CreatedDate = value;
                    this.OnPropertyChanged("CreatedDate");
                }
            }
        }


        #endregion

        #region Navigation Properties

        /// <summary>
        /// Backing store for Users. It is created lazily on first read so that the
        /// collection-changed handler is always attached to a collection the getter builds itself.
        /// </summary>
        private ObservableCollection<User> _users;

        /// <summary>
        /// Reading Users always returns a non-null collection. Assigning one swaps the
        /// subscription, but only FixupCollection instances receive the fixup handler. Users
        /// already inside an assigned collection are not fixed up, because no add event is raised
        /// for them; a plain ObservableCollection gets no fixups at all.
        /// </summary>
        public virtual ObservableCollection<User> Users {
            get {
                if(this._users == null) {
                    var newCollection = new FixupCollection<User>();
                    newCollection.CollectionChanged += FixupUsers;
                    this._users = newCollection;
                }
                return this._users;
            }
            set {
                if(!object.ReferenceEquals(this._users, value)) {
                    var previousValue = this._users as FixupCollection<User>;
                    if(previousValue != null) {
                        // The handler is detached from the old collection so that later edits to
                        // it no longer touch users' Group.
                        previousValue.CollectionChanged -= FixupUsers;
                    }
                    this._users = value;
                    var newValue = value as FixupCollection<User>;
                    if(newValue != null) {
                        newValue.CollectionChanged += FixupUsers;
                    }
                }
            }
        }

        /// <summary>
        /// Runs on every change to a subscribed Users collection and pushes the change onto each
        /// user's Group. Example: adding u (Group null) to g.Users sets u.Group = g. That triggers
        /// u.FixupGroup, which finds u already in g.Users and so does not add it again, then sets
        /// u.GroupId to g.Id. The Contains check there is what stops this from looping back.
        /// </summary>
        private void FixupUsers(object sender, NotifyCollectionChangedEventArgs e) {
            if(e.NewItems != null) {
                foreach(User item in e.NewItems) {
                    item.Group = this;
                }
            }

            if(e.OldItems != null) {
                foreach(User item in e.OldItems) {
                    // A removed user is cleared only if it still points here. When u moves from g1
                    // to g2, g1's removal event arrives after u.Group is already g2, so this guard
                    // leaves g2 in place.
                    if(item.Group == this) {
                        item.Group = null;
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Excluded from Newtonsoft.Json serialization, so only Users itself is written out.
        /// </summary>
        [JsonIgnore]
        public OrderedCollectionView<User> OrderedUsers {
            get {
                // The view is built once, over whatever collection Users returns at that moment,
                // and it is not rebuilt if Users is later assigned.
                if(orderedUsers == null)
                    orderedUsers = new OrderedCollectionView<User>(this.Users);
                return orderedUsers;
            }
        }
        private OrderedCollectionView<User> orderedUsers = null;
    }
}
