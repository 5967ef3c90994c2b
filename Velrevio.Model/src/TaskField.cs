/*
 * Holds a named custom field attached to a task: its id, owning task id, name, type text, value
 * text, and HTML and card-display flags. These are bindable properties that raise PropertyChanged
 * only on a real change. The Task navigation property holds the owning object. Assigning it runs a
 * fixup that removes this field from the previous task's Fields collection, adds it to the new
 * one, and copies the new task's Id into TaskId. Type and Value are stored as plain strings, with
 * no conversion or check between them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.ComponentModel;

namespace Velrevio.Model
{
    public class TaskField: INotifyPropertyChanged
    {
       private Guid _Id;
        private Guid _TaskId;
        private String _Name;
        private String _Type;
        private String _Value;
        private Boolean _AllowHtml;
        private Boolean _ShowOnCard;
        private Task _task;

        /// <summary>
        /// Raised for each changed scalar property. Assigning Task raises it only through the
        /// TaskId update.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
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
        public Guid TaskId
        {        
            get
            {
                return this._TaskId;
            }
            set {
                if (this._TaskId != value)
                {
                    this._TaskId = value;
                    OnPropertyChanged("TaskId");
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
        public String Type
        {        
            get
            {
                return this._Type;
            }
            set {
                // The type is stored as free text. Nothing here checks that Value matches it.
                if (this._Type != value)
                {
                    this._Type = value;
                    OnPropertyChanged("Type");
                }
            }
        }
        public String Value
        {        
            get
            {
                return this._Value;
            }
            set {
                // Ordinal string comparison. Null and "" differ, so clearing a value to either one
                // is announced.
                if (this._Value != value)
                {
                    this._Value = value;
                    OnPropertyChanged("Value");
                }
            }
        }
        public Boolean AllowHtml
        {        
            get
            {
                return this._AllowHtml;
            }
            set {
                if (this._AllowHtml != value)
                {
                    this._AllowHtml = value;
                    OnPropertyChanged("AllowHtml");
                }
            }
        }
        public Boolean ShowOnCard
        {        
            get
            {
                return this._ShowOnCard;
            }
            set {
                if (this._ShowOnCard != value)
                {
                    this._ShowOnCard = value;
                    OnPropertyChanged("ShowOnCard");
                }
            }
        }
        /// <summary>
        /// Compared by reference, so a different object with the same Id still triggers the fixup.
        /// </summary>
        public virtual Task Task {
            get { return _task; }
            set {
                if (!ReferenceEquals(_task, value))
                {
                    var previousValue = _task;
                    // The field is assigned before FixupTask so that inside it Task refers to the
                    // new owner.
                    _task = value;
                    FixupTask(previousValue);
                }
            }
        }
    
        /// <summary>
        /// Keeps both sides consistent. For example, moving the field from task A to task B removes
        /// it from A.Fields, adds it to B.Fields, and sets TaskId to B.Id, raising
        /// PropertyChanged("TaskId").
        /// </summary>
        private void FixupTask(Task previousValue)
        {
            // An old task that does not list this field is left as it is.
            if (previousValue != null && previousValue.Fields.Contains(this))
            {
                previousValue.Fields.Remove(this);
            }
    		
            // When the owner is set to null, the field leaves the old list, but TaskId keeps the
            // old task's id.
            if (Task != null)
            {
                // This check avoids a duplicate entry if the new task already lists this field.
                if (!Task.Fields.Contains(this))
                {
                    Task.Fields.Add(this);
                }
                // The id is only reassigned when it differs, so no redundant TaskId event is
                // raised.
                if (TaskId != Task.Id)
                {
                    TaskId = Task.Id;
                }
            }
        }
    }
}
