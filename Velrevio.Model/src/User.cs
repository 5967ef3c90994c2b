/*
 * Models a user with change-notifying properties and two relations, a Group and a collection of
 * workspace memberships. Setting Group removes the user from the previous group's Users, adds it
 * to the new group's Users if absent, and copies the group's Id into GroupId. Adding to
 * Memberships sets each new member's User to this user, and removing clears it only when it still
 * points here. ToString shows the first and last names.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Velrevio.Common;
using Velrevio.Model.Data;
using Newtonsoft.Json;

namespace Velrevio.Model {
    /// <summary>
    /// Both ends of the Group relation are kept in step by FixupGroup here and FixupUsers in Group.
    /// Either side can be edited first without creating duplicates.
    /// </summary>
    public class User : INotifyPropertyChanged, IOrderable 
    {
        private Guid _Id;
        private int _Order;
        private string _Name;
        private string _Firstname;
        private string _Lastname;
        private string _Email;
        /// <summary>
        /// Stored by reference, not by contents.
        /// </summary>
        private byte[] _UserPhoto;
        /// <summary>
        /// Kept separately from the Group reference, which overwrites it whenever a non-null group
        /// is assigned.
        /// </summary>
        private Guid _GroupId;
        private string _CreatedBy;
        private DateTime _CreatedDate;
        private bool _IsAdministrator;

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

        public string Firstname {
            get {
                return _Firstname;
            }
            set {
                if(_Firstname != value) {
                    _Firstname = value;
                    this.OnPropertyChanged("Firstname");
                }
            }
        }

        public string Lastname {
            get {
                return _Lastname;
            }
            set {
                if(_Lastname != value) {
                    _Lastname = value;
                    this.OnPropertyChanged("Lastname");
                }
            }
        }

        public string Email {
            get {
                return _Email;
            }
            set {
                if(_Email != value) {
                    _Email = value;
                    this.OnPropertyChanged("Email");
                }
            }
        }

        public byte[] UserPhoto {
            get {
                return _UserPhoto;
            }
            set {
                // Arrays are compared by reference. A new array with identical bytes still
                // notifies, while changing bytes inside the current array raises nothing.
                if(_UserPhoto != value) {
                    _UserPhoto = value;
                    this.OnPropertyChanged("UserPhoto");
                }
            }
        }

        public Guid GroupId {
            get {
                return _GroupId;
            }
            set {
                // Setting GroupId alone leaves Group and the groups' Users collections untouched.
                if(_GroupId != value) {
                    _GroupId = value;
                    this.OnPropertyChanged("GroupId");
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

        public bool IsAdministrator {
            get {
                return _IsAdministrator;
            }
            set {
                if(_IsAdministrator != value) {
                    _IsAdministrator = value;
                    this.OnPropertyChanged("IsAdministrator");
                }
            }
        }


        #endregion

        #region Navigation Properties

        private Group _group;

        /// <summary>
        /// The setter checks reference equality, so reassigning the same Group instance does
        /// nothing. The field is updated before FixupGroup runs, so the collection events it causes
        /// already see the new group.
        /// </summary>
        public virtual Group Group {
            get {
                return _group;
            }
            set {
                if(!object.ReferenceEquals(_group, value)) {
                    var previousValue = this._group;
                    this._group = value;
                    this.FixupGroup(previousValue);
                }
            }
        }

        private ObservableCollection<WorkspaceMember> _memberships;

        /// <summary>
        /// Lazily creates a FixupCollection wired to FixupMemberships on first read. An assigned
        /// collection gets the handler only if it is a FixupCollection, and items it already
        /// contains are not fixed up.
        /// </summary>
        public virtual ObservableCollection<WorkspaceMember> Memberships {
            get {
                if(this._memberships == null) {
                    var newCollection = new FixupCollection<WorkspaceMember>();
                    newCollection.CollectionChanged += FixupMemberships;
                    this._memberships = newCollection;
                }
                return this._memberships;
            }
            set {
                if(!object.ReferenceEquals(this._memberships, value)) {
                    var previousValue = this._memberships as FixupCollection<WorkspaceMember>;
                    if(previousValue != null) {
                        // Unsubscribing from the replaced collection stops its later edits from
                        // changing members' User.
                        previousValue.CollectionChanged -= FixupMemberships;
                    }
                    this._memberships = value;
                    var newValue = value as FixupCollection<WorkspaceMember>;
                    if(newValue != null) {
                        newValue.CollectionChanged += FixupMemberships;
                    }
                }
            }
        }

        /// <summary>
        /// Example: u moves from g1 to g2. First g1.Users.Remove(u) fires g1's handler, which
        /// leaves u alone because u.Group is already g2. Then g2.Users.Add(u) fires g2's handler,
        /// which assigns the same g2 and so returns at once. Finally GroupId becomes g2.Id.
        /// </summary>
        private void FixupGroup(Group previousValue) {
            if(previousValue != null && previousValue.Users.Contains(this)) {
                previousValue.Users.Remove(this);
            }

            // When Group is set to null, GroupId keeps its previous value, because it is only
            // written when a group is present.
            if(Group != null) {
                // The Contains check avoids a duplicate entry when this call was itself triggered
                // by the group's Users.Add.
                if(!Group.Users.Contains(this)) {
                    Group.Users.Add(this);
                }
                if(GroupId != Group.Id) {
                    GroupId = Group.Id;
                }
            }
        }

        /// <summary>
        /// Mirrors Group.FixupUsers for memberships: each added member is pointed at this user.
        /// </summary>
        private void FixupMemberships(object sender, NotifyCollectionChangedEventArgs e) {
            if(e.NewItems != null) {
                foreach(WorkspaceMember item in e.NewItems) {
                    item.User = this;
                }
            }

            if(e.OldItems != null) {
                foreach(WorkspaceMember item in e.OldItems) {
                    // A removed member is cleared only if it still refers to this user, so a
                    // member already reassigned to another user keeps that user.
                    if(item.User == this) {
                        item.User = null;
                    }
                }
            }
        }

        #endregion

        public override string ToString() {
            // string.Format renders null arguments as empty strings, so a null Firstname with
            // Lastname "Lee" gives " Lee", and two nulls give a single space.
            return string.Format("{0} {1}", Firstname, Lastname);
        }
    }
}
