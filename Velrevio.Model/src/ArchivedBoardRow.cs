/*
 * Holds the stored values of an archived board row as bindable properties: order, name, owning
 * board, creation and archiving stamps, an optional archived parent id, a sync id string, a hidden
 * flag, an optional start and end date, and an optional limit. Each setter compares the new value
 * with its backing field. Only on a difference does it store the value and raise PropertyChanged
 * with the property's literal name. Every property is set independently, so the class relates no
 * value to any other.
 */
using System;
using System.ComponentModel;

namespace Velrevio.Model
{
    public class ArchivedBoardRow:INotifyPropertyChanged
    {
       private Guid _Id;
        private Int32 _Order;
        private String _Name;
        private Guid _BoardId;
        private String _CreatedBy;
        private DateTime _CreatedDate;
        private String _ArchivedBy;
        private DateTime _ArchivedDate;
        private System.Nullable<Guid> _ArchivedParent;
        private String _SyncId;
        private Boolean _IsHidden;
        /// <summary>
        /// Null stands for an absent start date. It is distinct from default(DateTime), which is a
        /// real value.
        /// </summary>
        private System.Nullable<DateTime> _StartDate;
        private System.Nullable<DateTime> _EndDate;
        private System.Nullable<Int32> _Limit;

        /// <summary>
        /// Stays null until a listener subscribes. OnPropertyChanged checks for that case before
        /// raising.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The name must match the property exactly for bindings to react. Each setter passes its
        /// own literal.
        /// </summary>
        protected void OnPropertyChanged(String name)
        { if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(name)); }

        public Guid Id
        {        
            get
            {
                return this._Id;
            }
            set {
                if (this._Id != value)
                {
                    this._Id = value;
                    OnPropertyChanged("Id");
                }
            }
        }
        public Int32 Order
        {        
            get
            {
                return this._Order;
            }
            set {
                if (this._Order != value)
                {
                    this._Order = value;
                    OnPropertyChanged("Order");
                }
            }
        }
        public String Name
        {        
            get
            {
                return this._Name;
            }
            set {
                // Ordinal string inequality: a change in letter case counts as a change and raises
                // an event.
                if (this._Name != value)
                {
                    this._Name = value;
                    OnPropertyChanged("Name");
                }
            }
        }
        public Guid BoardId
        {        
            get
            {
                return this._BoardId;
            }
            set {
                // A board id is stored as given. The row does not check that a board with this id
                // exists.
                if (this._BoardId != value)
                {
                    this._BoardId = value;
                    OnPropertyChanged("BoardId");
                }
            }
        }
        public String CreatedBy
        {        
            get
            {
                return this._CreatedBy;
            }
            set {
                if (this._CreatedBy != value)
                {
                    this._CreatedBy = value;
                    OnPropertyChanged("CreatedBy");
                }
            }
        }
        public DateTime CreatedDate
        {        
            get
            {
                return this._CreatedDate;
            }
            set {
                if (this._CreatedDate != value)
                {
                    this._CreatedDate = value;
                    OnPropertyChanged("CreatedDate");
                }
            }
        }
        public String ArchivedBy
        {        
            get
            {
                return this._ArchivedBy;
            }
            set {
                if (this._ArchivedBy != value)
                {
                    this._ArchivedBy = value;
                    OnPropertyChanged("ArchivedBy");
                }
            }
        }
        public DateTime ArchivedDate
        {        
            get
            {
                return this._ArchivedDate;
            }
            set {
                if (this._ArchivedDate != value)
                {
                    this._ArchivedDate = value;
                    OnPropertyChanged("ArchivedDate");
                }
            }
        }
        public System.Nullable<Guid> ArchivedParent
        {        
            get
            {
                return this._ArchivedParent;
            }
            set {
                if (this._ArchivedParent != value)
                {
                    this._ArchivedParent = value;
                    OnPropertyChanged("ArchivedParent");
                }
            }
        }
        public String SyncId
        {        
            get
            {
                return this._SyncId;
            }
            set {
                // The sync id is compared as an ordinal string, so null and "" are different
                // values and switching between them notifies.
                if (this._SyncId != value)
                {
                    this._SyncId = value;
                    OnPropertyChanged("SyncId");
                }
            }
        }
        public Boolean IsHidden
        {        
            get
            {
                return this._IsHidden;
            }
            set {
                // Only a flip of the flag raises an event. Setting true twice notifies once.
                if (this._IsHidden != value)
                {
                    this._IsHidden = value;
                    OnPropertyChanged("IsHidden");
                }
            }
        }
        public System.Nullable<DateTime> StartDate
        {        
            get
            {
                return this._StartDate;
            }
            set {
                // Lifted nullable comparison. Null to null or equal dates raise nothing. Null to a
                // date, a date to null, or two different dates notify. Equal ticks with a
                // different Kind count as equal.
                if (this._StartDate != value)
                {
                    this._StartDate = value;
                    OnPropertyChanged("StartDate");
                }
            }
        }
        public System.Nullable<DateTime> EndDate
        {        
            get
            {
                return this._EndDate;
            }
            set {
                // Handled like StartDate. No ordering against StartDate is enforced here, so any
                // pair of values can be stored.
                if (this._EndDate != value)
                {
                    this._EndDate = value;
                    OnPropertyChanged("EndDate");
                }
            }
        }
        public System.Nullable<Int32> Limit
        {        
            get
            {
                return this._Limit;
            }
            set {
                // Null and 0 are different values, so clearing a limit of 0 to null raises
                // PropertyChanged("Limit").
                if (this._Limit != value)
                {
                    this._Limit = value;
                    OnPropertyChanged("Limit");
                }
            }
        }
    }
}
