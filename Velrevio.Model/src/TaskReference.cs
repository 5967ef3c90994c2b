/*
 * Places a task on a board as a bindable record. The primitive Ids are what the reference carries,
 * and the object links are optional. Setting an Id directly never loads or changes the matching
 * link, so BoardId and Board can disagree until Board is next assigned. Order comes from
 * IOrderable.
 */
using System;
using System.ComponentModel;
using Velrevio.Common;

namespace Velrevio.Model
{
    /// <summary>
    /// Places a task on a board, in a column and a section row. Assigning Board keeps
    /// Board.TaskReferences and BoardId in step; Task, Column and SectionRow only copy their Id.
    /// </summary>
    public class TaskReference : IOrderable, INotifyPropertyChanged
    {
        private Guid _Id;
        public Guid Id { get { return _Id; } set { if (_Id != value) { _Id = value; OnPropertyChanged("Id"); } } }
        private int _Order;
        public int Order { get { return _Order; } set { if (_Order != value) { _Order = value; OnPropertyChanged("Order"); } } }
        private Guid _BoardId;
        public Guid BoardId { get { return _BoardId; } set { if (_BoardId != value) { _BoardId = value; OnPropertyChanged("BoardId"); } } }
        private Guid _TaskId;
        public Guid TaskId { get { return _TaskId; } set { if (_TaskId != value) { _TaskId = value; OnPropertyChanged("TaskId"); } } }
        private Guid _ColumnId;
        public Guid ColumnId { get { return _ColumnId; } set { if (_ColumnId != value) { _ColumnId = value; OnPropertyChanged("ColumnId"); } } }
        private Guid _SectionRowId;
        public Guid SectionRowId { get { return _SectionRowId; } set { if (_SectionRowId != value) { _SectionRowId = value; OnPropertyChanged("SectionRowId"); } } }
        private string _CreatedBy;
        public string CreatedBy { get { return _CreatedBy; } set { if (_CreatedBy != value) { _CreatedBy = value; OnPropertyChanged("CreatedBy"); } } }
        private DateTime _CreatedDate;
        public DateTime CreatedDate { get { return _CreatedDate; } set { if (_CreatedDate != value) { _CreatedDate = value; OnPropertyChanged("CreatedDate"); } } }

        private Board _board;
        public virtual Board Board
        {
            get { return _board; }
            set
            {
                // _board is stored before the lists are touched, so if adding to TaskReferences
                // leads back into this setter, the reference check ends the call at once. The
                // Contains checks keep the reference from being listed twice.
                if (!ReferenceEquals(_board, value))
                {
                    var previousValue = _board;
                    _board = value;
                    // Moving from board A to board B removes the reference from A.TaskReferences,
                    // adds it to B's list, then copies B.Id into BoardId.
                    if (previousValue != null && previousValue.TaskReferences.Contains(this)) previousValue.TaskReferences.Remove(this);
                    // Assigning null only detaches from the old board: BoardId keeps the old
                    // value, and unlike the other links no PropertyChanged for Board is raised.
                    if (value != null)
                    {
                        if (!value.TaskReferences.Contains(this)) value.TaskReferences.Add(this);
                        if (BoardId != value.Id) BoardId = value.Id;
                    }
                }
            }
        }

        private Task _task;
        public virtual Task Task
        {
            get { return _task; }
            // Setting Task, Column or SectionRow to null keeps the stored Id, so the reference
            // still points at the old Id. The Id changes before the link's own PropertyChanged
            // fires.
            set { if (!ReferenceEquals(_task, value)) { _task = value; if (value != null && TaskId != value.Id) TaskId = value.Id; OnPropertyChanged("Task"); } }
        }

        private BoardColumn _column;
        public virtual BoardColumn Column
        {
            get { return _column; }
            set { if (!ReferenceEquals(_column, value)) { _column = value; if (value != null && ColumnId != value.Id) ColumnId = value.Id; OnPropertyChanged("Column"); } }
        }

        private BoardSectionRow _sectionRow;
        public virtual BoardSectionRow SectionRow
        {
            get { return _sectionRow; }
            set { if (!ReferenceEquals(_sectionRow, value)) { _sectionRow = value; if (value != null && SectionRowId != value.Id) SectionRowId = value.Id; OnPropertyChanged("SectionRow"); } }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
