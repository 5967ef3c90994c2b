/*
 * Holds an archived link between a section and a row, with an order value and creation and
 * archiving stamps, as bindable properties. It stores both ids as plain Guids rather than object
 * references, so nothing here resolves or checks either side. Each setter compares the incoming
 * value with its backing field. Only on a difference does it store the value and raise
 * PropertyChanged with the property's literal name.
 */
using System;
using System.ComponentModel;

namespace Velrevio.Model
{
    public class ArchivedBoardSectionRow:INotifyPropertyChanged
    {
       private Guid _Id;
        private Int32 _Order;
        private Guid _SectionId;
        private Guid _RowId;
        private String _CreatedBy;
        private DateTime _CreatedDate;
        private String _ArchivedBy;
        private DateTime _ArchivedDate;
        private System.Nullable<Guid> _ArchivedParent;

        /// <summary>
        /// Raised once per real change, never for an assignment that leaves the value unchanged.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Checks for subscribers first, so raising with no listeners is a no-op.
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
                // Any Int32 is accepted. Uniqueness of orders within a section is not kept here.
                if (this._Order != value)
                {
                    this._Order = value;
                    OnPropertyChanged("Order");
                }
            }
        }
        public Guid SectionId
        {        
            get
            {
                return this._SectionId;
            }
            set {
                // Changing the section id alone leaves RowId as it was. The two ids are updated
                // and announced separately.
                if (this._SectionId != value)
                {
                    this._SectionId = value;
                    OnPropertyChanged("SectionId");
                }
            }
        }
        public Guid RowId
        {        
            get
            {
                return this._RowId;
            }
            set {
                // The row id is stored as given. Nothing here confirms that the row exists.
                if (this._RowId != value)
                {
                    this._RowId = value;
                    OnPropertyChanged("RowId");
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
                // DateTime inequality compares ticks only, so a Kind-only change is treated as no
                // change.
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
                // Lifted nullable comparison. Null to null raises nothing, and null to a value or
                // a different value notifies.
                if (this._ArchivedParent != value)
                {
                    this._ArchivedParent = value;
                    OnPropertyChanged("ArchivedParent");
                }
            }
        }
    }
}
