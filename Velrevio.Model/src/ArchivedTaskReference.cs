/*
 * Records where an archived card sat and who archived it: its board, column, section row and
 * order, the creator and archiver with their dates, and an optional parent. Every property raises
 * PropertyChanged with its own name only when the assigned value differs from the stored one, so
 * assigning the same value again raises nothing.
 */
using System;
using System.ComponentModel;

namespace Velrevio.Model
{
    /// <summary>
    /// Counterpart of TaskReference for a card taken off its board.
    /// </summary>
    public class ArchivedTaskReference : INotifyPropertyChanged
    {
        private Guid _Id;
        public Guid Id { get { return _Id; } set { if (_Id != value) { _Id = value; OnPropertyChanged("Id"); } } }
        private int _Order;
        /// <summary>
        /// Order is stored as given; nothing here checks its range or whether it is unique among a
        /// board's cards.
        /// </summary>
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
        /// <summary>
        /// DateTime inequality compares ticks only, so a set that changes just the Kind of the same
        /// instant raises nothing.
        /// </summary>
        public DateTime CreatedDate { get { return _CreatedDate; } set { if (_CreatedDate != value) { _CreatedDate = value; OnPropertyChanged("CreatedDate"); } } }
        private string _ArchivedBy;
        public string ArchivedBy { get { return _ArchivedBy; } set { if (_ArchivedBy != value) { _ArchivedBy = value; OnPropertyChanged("ArchivedBy"); } } }
        private DateTime _ArchivedDate;
        public DateTime ArchivedDate { get { return _ArchivedDate; } set { if (_ArchivedDate != value) { _ArchivedDate = value; OnPropertyChanged("ArchivedDate"); } } }
        private Guid? _ArchivedParent;
        /// <summary>
        /// The nullable comparison is lifted: null to null raises nothing, while a change from null
        /// to a Guid, or from a Guid to null, raises ArchivedParent.
        /// </summary>
        public Guid? ArchivedParent { get { return _ArchivedParent; } set { if (_ArchivedParent != value) { _ArchivedParent = value; OnPropertyChanged("ArchivedParent"); } } }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
