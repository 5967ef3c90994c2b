/*
 * Holds the stored values of an archived board lane as bindable properties: order, name,
 * definition-of-done text, optional limit, owning section, a show-in-my-tasks flag, a lane state
 * number, creation and archiving stamps, and an optional archived parent id. Each setter follows
 * the same pattern: compare with the backing field, then store and raise PropertyChanged only on a
 * real change. The property name is passed as a literal string, so renaming a property also
 * requires renaming its literal. No value is range-checked or cross-checked against another
 * property.
 */
using System;
using System.ComponentModel;

namespace Velrevio.Model
{
    public class ArchivedBoardLane:INotifyPropertyChanged
    {
       private Guid _Id;
        private Int32 _Order;
        private String _Name;
        private String _DefinitionOfDone;
        /// <summary>
        /// Null means no limit value is stored. It is distinct from 0, which is a real value.
        /// </summary>
        private System.Nullable<Int32> _Limit;
        private Guid _SectionId;
        private String _CreatedBy;
        private DateTime _CreatedDate;
        private String _ArchivedBy;
        private DateTime _ArchivedDate;
        private System.Nullable<Guid> _ArchivedParent;
        private bool _ShowInMyTasks;
        private int _LaneState;

        /// <summary>
        /// Raised only from OnPropertyChanged, after a setter has stored a different value.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Sends the literal name it receives. A misspelt name raises an event that bound listeners
        /// ignore.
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
                if (this._Name != value)
                {
                    this._Name = value;
                    OnPropertyChanged("Name");
                }
            }
        }
        public String DefinitionOfDone
        {        
            get
            {
                return this._DefinitionOfDone;
            }
            set {
                // Same ordinal comparison as Name. The text is stored exactly as given, with no
                // trimming or length limit.
                if (this._DefinitionOfDone != value)
                {
                    this._DefinitionOfDone = value;
                    OnPropertyChanged("DefinitionOfDone");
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
                // Lifted nullable comparison: 5 to 5 or null to null raises nothing. Null to 5, 5
                // to null, or 5 to 6 stores the value and notifies.
                if (this._Limit != value)
                {
                    this._Limit = value;
                    OnPropertyChanged("Limit");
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
                // The section id is stored as given. Nothing here checks that a section with this
                // id exists.
                if (this._SectionId != value)
                {
                    this._SectionId = value;
                    OnPropertyChanged("SectionId");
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
                // Same ordinal string comparison as Name, so null and an empty string are treated
                // as different values.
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
                // DateTime inequality compares ticks and ignores Kind, so changing only the Kind
                // of the same instant is not stored.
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
        public Boolean ShowInMyTasks
        {        
            get
            {
                return this._ShowInMyTasks;
            }
            set {
                // The field is declared as bool and the property as Boolean, which are the same
                // type, so the comparison is a plain flag check.
                if (this._ShowInMyTasks != value)
                {
                    this._ShowInMyTasks = value;
                    OnPropertyChanged("ShowInMyTasks");
                }
            }
        }
        public Int32 LaneState
        {        
            get
            {
                return this._LaneState;
            }
            set {
                // Any Int32 is accepted. This class gives the numbers no meaning and performs no
                // range check.
                if (this._LaneState != value)
                {
                    this._LaneState = value;
                    OnPropertyChanged("LaneState");
                }
            }
        }
    }
}
