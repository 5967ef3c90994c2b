/*
 * Keeps a removed user account as a bindable record: its name parts, email, group, order, creation
 * and archiving details, and an optional parent. Each property raises PropertyChanged with its own
 * name only when the assigned value differs. No property is derived from another, so setting
 * Firstname or Lastname raises nothing for Name.
 */
using System;
using System.ComponentModel;

namespace Velrevio.Model
{
    /// <summary>
    /// Counterpart of User for a removed user account.
    /// </summary>
    public class ArchivedUser : INotifyPropertyChanged
    {
        private Guid _Id;
        public Guid Id { get { return _Id; } set { if (_Id != value) { _Id = value; OnPropertyChanged("Id"); } } }
        private int _Order;
        public int Order { get { return _Order; } set { if (_Order != value) { _Order = value; OnPropertyChanged("Order"); } } }
        private string _Name;
        public string Name { get { return _Name; } set { if (_Name != value) { _Name = value; OnPropertyChanged("Name"); } } }
        private string _Firstname;
        public string Firstname { get { return _Firstname; } set { if (_Firstname != value) { _Firstname = value; OnPropertyChanged("Firstname"); } } }
        private string _Lastname;
        public string Lastname { get { return _Lastname; } set { if (_Lastname != value) { _Lastname = value; OnPropertyChanged("Lastname"); } } }
        private string _Email;
        /// <summary>
        /// Email is stored as given, with no format check. Because the comparison is ordinal, a
        /// change of case alone still counts as a change.
        /// </summary>
        public string Email { get { return _Email; } set { if (_Email != value) { _Email = value; OnPropertyChanged("Email"); } } }
        private Guid _GroupId;
        public Guid GroupId { get { return _GroupId; } set { if (_GroupId != value) { _GroupId = value; OnPropertyChanged("GroupId"); } } }
        private string _CreatedBy;
        public string CreatedBy { get { return _CreatedBy; } set { if (_CreatedBy != value) { _CreatedBy = value; OnPropertyChanged("CreatedBy"); } } }
        private DateTime _CreatedDate;
        public DateTime CreatedDate { get { return _CreatedDate; } set { if (_CreatedDate != value) { _CreatedDate = value; OnPropertyChanged("CreatedDate"); } } }
        private string _ArchivedBy;
        public string ArchivedBy { get { return _ArchivedBy; } set { if (_ArchivedBy != value) { _ArchivedBy = value; OnPropertyChanged("ArchivedBy"); } } }
        private DateTime _ArchivedDate;
        public DateTime ArchivedDate { get { return _ArchivedDate; } set { if (_ArchivedDate != value) { _ArchivedDate = value; OnPropertyChanged("ArchivedDate"); } } }
        private Guid? _ArchivedParent;
        /// <summary>
        /// Assigning null when the value is already null raises nothing; going between null and a
        /// Guid raises ArchivedParent.
        /// </summary>
        public Guid? ArchivedParent { get { return _ArchivedParent; } set { if (_ArchivedParent != value) { _ArchivedParent = value; OnPropertyChanged("ArchivedParent"); } } }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// With no subscribers nothing is raised; otherwise handlers run synchronously in the
        /// setter.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
