/*
 * Holds the stored values of an archived board section as bindable properties: order, name,
 * optional limit, a subtask-permission flag, owning board, creation and archiving stamps, and an
 * optional archived parent id. Each setter compares the incoming value with its backing field.
 * Only when they differ does it store the value and raise PropertyChanged with the property's
 * literal name. Repeated identical assignments are silent, and no value is validated or related to
 * another.
 */
using System;
using System.ComponentModel;

namespace Velrevio.Model
{
    public class ArchivedBoardSection : INotifyPropertyChanged
    {
       private Guid _Id;
        private Int32 _Order;
        private String _Name;
        private System.Nullable<Int32> _Limit;
        private Boolean _AllowSubtasks;
        private Guid _BoardId;
        private String _CreatedBy;
        private DateTime _CreatedDate;
        private String _ArchivedBy;
        private DateTime _ArchivedDate;
        private System.Nullable<Guid> _ArchivedParent;

        /// <summary>
        /// Subscribers receive this instance as sender and the changed property's name.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// With no subscribers this does nothing, so setters can always call it.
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
                // Guid comparison. Reassigning the same id keeps the field and sends nothing.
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
                // Ordinal comparison. Null to "" or a case-only edit both count as changes and are
                // announced.
                if (this._Name != value)
                {
                    this._Name = value;
                    OnPropertyChanged("Name");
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
                // Lifted nullable comparison. For example, setting 3 when 3 is stored does
                // nothing, while setting null when 3 is stored clears it and notifies.
                if (this._Limit != value)
                {
                    this._Limit = value;
                    OnPropertyChanged("Limit");
                }
            }
        }
        public Boolean AllowSubtasks
        {        
            get
            {
                return this._AllowSubtasks;
            }
            set {
                // Only a real flip of the flag is stored and announced.
                if (this._AllowSubtasks != value)
                {
                    this._AllowSubtasks = value;
                    OnPropertyChanged("AllowSubtasks");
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
                // The board id is stored without checking that the board exists.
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
                // DateTime inequality ignores Kind, so the same ticks with another Kind do not
                // replace the stored value.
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
                // Null means no archived parent is recorded. Null to null is silent, and null to a
                // Guid notifies.
                if (this._ArchivedParent != value)
                {
                    this._ArchivedParent = value;
                    OnPropertyChanged("ArchivedParent");
                }
            }
        }
    }
}
