/*
 * Models one link between a board section and a board row, and raises change notifications for its
 * scalar values. Setting Section or Row runs a fixup that takes this object out of the old
 * parent's collection, adds it to the new parent's collection and copies the new parent's Id into
 * SectionId or RowId. Both sides of the association stay in step this way. The JSON-ignored
 * properties at the end filter Section.Board.TaskReferences by this object's Id, so they need
 * Section and its Board to be set.
 */
using Velrevio.Common;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velrevio.Model
{
    public class BoardSectionRow : IOrderable, System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            // The delegate is copied to a local first, so a handler removed between the null check
            // and the call cannot turn into a null invocation.
            System.ComponentModel.PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }
        #region Properties
        private System.Guid _Id = default(System.Guid);
        public System.Guid Id
        {
            get
            {
                return _Id;
            }
            set
            {
                // PropertyChanged fires only on a real change, so assigning the same Guid again
                // notifies no one; every scalar setter here follows this pattern.
                if (_Id != value)
                {
                    _Id = value;
                    OnPropertyChanged("Id");
                }
            }
        }
        private int _Order = default(int);
        public int Order
        {
            get
            {
                return _Order;
            }
            set
            {
                if (_Order != value)
                {
                    _Order = value;
                    OnPropertyChanged("Order");
                }
            }
        }
        private System.Guid _SectionId = default(System.Guid);
        public System.Guid SectionId
        {
            get
            {
                return _SectionId;
            }
            set
            {
                if (_SectionId != value)
                {
                    _SectionId = value;
                    OnPropertyChanged("SectionId");
                }
            }
        }
        private System.Guid _RowId = default(System.Guid);
        public System.Guid RowId
        {
            get
            {
                return _RowId;
            }
            set
            {
                if (_RowId != value)
                {
                    _RowId = value;
                    OnPropertyChanged("RowId");
                }
            }
        }
        private string _CreatedBy = default(string);
        public string CreatedBy
        {
            get
            {
                return _CreatedBy;
            }
            set
            {
                // String != compares text, so assigning an equal string held in another instance
                // does not notify.
                if (_CreatedBy != value)
                {
                    _CreatedBy = value;
                    OnPropertyChanged("CreatedBy");
                }
            }
        }
        private System.DateTime _CreatedDate = default(System.DateTime);
        public System.DateTime CreatedDate
        {
            get
            {
                return _CreatedDate;
            }
            set
            {
                if (_CreatedDate != value)
                {
                    _CreatedDate = value;
                    OnPropertyChanged("CreatedDate");
                }
            }
        }
        #endregion
        #region Navigation Properties

        private BoardSection _section;
        public virtual BoardSection Section
        {
            get
            {
                return _section;
            }
            set
            {
                // Reference comparison means an equal but distinct section object still counts as
                // a change and triggers the fixup; the old value is kept so the fixup can detach
                // from it.
                if (!object.ReferenceEquals(_section, value))
                {
                    var previousValue = _section;
                    _section = value;
                    FixupSection(previousValue);
                }
            }
        }

        private BoardRow _row;
        public virtual BoardRow Row
        {
            get
            {
                return _row;
            }
            set
            {
                if (!object.ReferenceEquals(_row, value))
                {
                    var previousValue = _row;
                    _row = value;
                    FixupRow(previousValue);
                }
            }
        }

        #endregion
        [JsonIgnore]
        public TaskReference MasterTaskReference
        {
            get
            {
                // With subtasks allowed, the master task is the reference for this row in the
                // first column of the first lane; First throws if the section has no lanes or that
                // lane has no columns, while a missing reference yields null.
                if (Section.AllowSubtasks)
                {
                    var masterColumn = Section.OrderedLanes.First().OrderedColumns.First();
                    return Section.Board.TaskReferences.Where(tr => tr.SectionRowId.Equals(Id)).Where(tr => tr.ColumnId.Equals(masterColumn.Id)).FirstOrDefault();
                }
                return null;
            }
        }
        [JsonIgnore]
        public bool IsEmpty
        {
            get
            {
                // A row with no task reference pointing at its Id counts as empty, including when
                // the board has no references at all.
                return !Section.Board.TaskReferences.Any((tr) => tr.SectionRowId.Equals(Id));
            }
        }
        [JsonIgnore]
        public IEnumerable<TaskReference> TaskReferences => Section.Board.TaskReferences.Where(tr => tr.SectionRowId.Equals(Id));

        #region Association Fixup

        private void FixupSection(BoardSection previousValue)
        {
            // The object leaves the old section before joining the new one; the Contains checks
            // keep each collection from holding it twice.
            if (previousValue != null && previousValue.Rows.Contains(this))
            {
                previousValue.Rows.Remove(this);
            }

            if (Section != null)
            {
                if (!Section.Rows.Contains(this))
                {
                    Section.Rows.Add(this);
                }
                // This goes through the SectionId setter, so it notifies only when the Id differs;
                // setting Section to null leaves SectionId at its last value.
                if (SectionId != Section.Id)
                {
                    SectionId = Section.Id;
                }
            }
        }

        private void FixupRow(BoardRow previousValue)
        {
            // This mirrors FixupSection for the row side, keeping Row.SectionRows and RowId
            // consistent in the same order.
            if (previousValue != null && previousValue.SectionRows.Contains(this))
            {
                previousValue.SectionRows.Remove(this);
            }

            if (Row != null)
            {
                if (!Row.SectionRows.Contains(this))
                {
                    Row.SectionRows.Add(this);
                }
                if (RowId != Row.Id)
                {
                    RowId = Row.Id;
                }
            }
        }

        #endregion

    }
}
