/*
 * Holds the stored values of an archived board column as bindable properties: its position, queue
 * flag, owning lane, creation and archiving stamps, and an optional archived parent id. Every
 * setter compares the incoming value with its backing field. Only when they differ does it store
 * the value and raise PropertyChanged with the property's name. Listeners such as data bindings
 * therefore get one event per real change and none for repeated assignments. No setter validates
 * its input, so any Guid, order or date is accepted as given.
 */
using System;
using System.ComponentModel;

namespace Velrevio.Model
{
    public class ArchivedBoardColumn: INotifyPropertyChanged
    {
       private Guid _Id;
        private Int32 _Order;
        private Boolean _IsQueue;
        private Guid _Lane;
        private String _CreatedBy;
        private DateTime _CreatedDate;
        private String _ArchivedBy;
        private DateTime _ArchivedDate;
        private System.Nullable<Guid> _ArchivedParent;

        /// <summary>
        /// Raised after a property value has actually changed. The event stays null until a handler
        /// subscribes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Passes the given name unchanged as PropertyChangedEventArgs.PropertyName, so each caller
        /// must pass the exact property name or bound listeners will not refresh. It does nothing
        /// when no handler is attached.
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
                // Guid equality compares the whole value, so assigning the id that is already
                // stored raises no event.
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
                // Any Int32 is accepted, including negatives. Nothing here keeps orders unique
                // among columns.
                if (this._Order != value)
                {
                    this._Order = value;
                    OnPropertyChanged("Order");
                }
            }
        }
        public Boolean IsQueue
        {        
            get
            {
                return this._IsQueue;
            }
            set {
                if (this._IsQueue != value)
                {
                    this._IsQueue = value;
                    OnPropertyChanged("IsQueue");
                }
            }
        }
        public Guid Lane
        {        
            get
            {
                return this._Lane;
            }
            set {
                if (this._Lane != value)
                {
                    this._Lane = value;
                    OnPropertyChanged("Lane");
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
                // DateTime inequality compares ticks only. A value that differs from the stored
                // one only in Kind (Local versus Utc) counts as unchanged and is neither stored
                // nor announced.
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
                // Lifted nullable comparison: null against null is equal and sends nothing. Null
                // against any Guid, or two different Guids, counts as a change.
                if (this._ArchivedParent != value)
                {
                    this._ArchivedParent = value;
                    OnPropertyChanged("ArchivedParent");
                }
            }
        }
    }
}
