/*
 * Holds a comment on a task: its id, the task and author ids, text and date. These are bindable
 * properties that raise PropertyChanged only on a real change. Two navigation properties, Task and
 * CreatedBy, hold the related objects. Assigning either one runs a fixup that keeps the matching
 * id in step with the object, and for Task also moves this comment between the old and new task's
 * Comments collections. The navigation setters raise no PropertyChanged of their own. Only the id
 * they update announces a change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.ComponentModel;

namespace Velrevio.Model
{
    public class Comment : INotifyPropertyChanged
    {
        private Guid _Id;
        private Guid _TaskId;
        private Guid _CreatedById;
        private String _Content;
        private DateTime _Date;
        private Task _task;
        private WorkspaceMember _createdBy;

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(String name)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        public Guid Id
        {
            get
            {
                return this._Id;
            }
            set
            {
                if (_Id != value)
                {
                    _Id = value;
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
            set
            {
                if (_TaskId != value)
                {
                    _TaskId = value;
                    OnPropertyChanged("TaskId");
                }
            }
        }
        public Guid CreatedById
        {
            get
            {
                return this._CreatedById;
            }
            set
            {
                if (_CreatedById != value)
                {
                    _CreatedById = value;
                    OnPropertyChanged("CreatedById");
                }
            }
        }
        public String Content
        {
            get
            {
                return this._Content;
            }
            set
            {
                if (_Content != value)
                {
                    _Content = value;
                    OnPropertyChanged("Content");
                }
            }
        }
        public DateTime Date
        {
            get
            {
                return this._Date;
            }
            set
            {
                if (_Date != value)
                {
                    _Date = value;
                    OnPropertyChanged("Date");
                }
            }
        }
        /// <summary>
        /// Compared by reference, so assigning a different object with the same Id still counts as
        /// a change and runs the fixup.
        /// </summary>
        public virtual Task Task
        {
            get { return _task; }
            set
            {
                if (!ReferenceEquals(_task, value))
                {
                    var previousValue = _task;
                    // The field is set before the fixup runs, so the Task getter inside FixupTask
                    // already returns the new value.
                    _task = value;
                    FixupTask(previousValue);
                }
            }
        }
        public virtual WorkspaceMember CreatedBy
        {
            get { return _createdBy; }
            set
            {
                if (!ReferenceEquals(_createdBy, value))
                {
                    var previousValue = _createdBy;
                    _createdBy = value;
                    FixupCreatedBy(previousValue);
                }
            }
        }

        /// <summary>
        /// Moves the comment between tasks. For example, when reassigning from task A to task B, it
        /// is removed from A.Comments, added to B.Comments, and TaskId becomes B.Id, which raises
        /// PropertyChanged("TaskId").
        /// </summary>
        private void FixupTask(Task previousValue)
        {
            // The Contains check means an old task that never listed this comment is left
            // untouched.
            if (previousValue != null && previousValue.Comments.Contains(this))
            {
                previousValue.Comments.Remove(this);
            }

            // When Task is set to null, the comment only leaves the old collection. TaskId keeps
            // its last value.
            if (Task != null)
            {
                // This check prevents adding the same comment twice when it is already in the new
                // task's list.
                if (!Task.Comments.Contains(this))
                {
                    Task.Comments.Add(this);
                }
                if (TaskId != Task.Id)
                {
                    TaskId = Task.Id;
                }
            }
        }

        /// <summary>
        /// The previous author is ignored. Only a non-null new author updates CreatedById, so
        /// setting CreatedBy to null leaves the old id in place.
        /// </summary>
        private void FixupCreatedBy(WorkspaceMember previousValue)
        {
            if (CreatedBy != null)
            {
                if (CreatedById != CreatedBy.Id)
                {
                    CreatedById = CreatedBy.Id;
                }
            }
        }
    }
}
