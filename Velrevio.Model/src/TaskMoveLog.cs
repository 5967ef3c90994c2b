/*
 * Describes one move of a task on a board as a bindable record: the source and target lane and
 * row, the board, task, user and workspace, and whether a user made it. Each setter stores a
 * differing value and raises PropertyChanged with its name; equal values do nothing.
 */
using System;
using System.ComponentModel;

namespace Velrevio.Model
{
    /// <summary>
    /// One move of a task between lanes or rows of a board.
    /// </summary>
    public class TaskMoveLog : INotifyPropertyChanged
    {
        private Guid _Id;
        public Guid Id { get { return _Id; } set { if (_Id != value) { _Id = value; OnPropertyChanged("Id"); } } }
        private Guid _ActionId;
        public Guid ActionId { get { return _ActionId; } set { if (_ActionId != value) { _ActionId = value; OnPropertyChanged("ActionId"); } } }
        private Guid _BoardId;
        public Guid BoardId { get { return _BoardId; } set { if (_BoardId != value) { _BoardId = value; OnPropertyChanged("BoardId"); } } }
        private DateTime _Date;
        public DateTime Date { get { return _Date; } set { if (_Date != value) { _Date = value; OnPropertyChanged("Date"); } } }
        /// <summary>
        /// The lane and row pairs are nullable independently, so a record may hold only a lane
        /// move, only a row move or both. Nothing here checks that any of them is set or that From
        /// and To differ.
        /// </summary>
        private Guid? _LaneFromId;
        public Guid? LaneFromId { get { return _LaneFromId; } set { if (_LaneFromId != value) { _LaneFromId = value; OnPropertyChanged("LaneFromId"); } } }
        private Guid? _LaneToId;
        public Guid? LaneToId { get { return _LaneToId; } set { if (_LaneToId != value) { _LaneToId = value; OnPropertyChanged("LaneToId"); } } }
        private Guid? _RowFromId;
        public Guid? RowFromId { get { return _RowFromId; } set { if (_RowFromId != value) { _RowFromId = value; OnPropertyChanged("RowFromId"); } } }
        private Guid? _RowToId;
        public Guid? RowToId { get { return _RowToId; } set { if (_RowToId != value) { _RowToId = value; OnPropertyChanged("RowToId"); } } }
        private Guid _TaskId;
        public Guid TaskId { get { return _TaskId; } set { if (_TaskId != value) { _TaskId = value; OnPropertyChanged("TaskId"); } } }
        private Guid _UserId;
        public Guid UserId { get { return _UserId; } set { if (_UserId != value) { _UserId = value; OnPropertyChanged("UserId"); } } }
        private Guid _WorkspaceId;
        public Guid WorkspaceId { get { return _WorkspaceId; } set { if (_WorkspaceId != value) { _WorkspaceId = value; OnPropertyChanged("WorkspaceId"); } } }
        /// <summary>
        /// A new record starts with IsUserInvoked false, the bool default, until a caller sets it.
        /// </summary>
        private bool _IsUserInvoked;
        public bool IsUserInvoked { get { return _IsUserInvoked; } set { if (_IsUserInvoked != value) { _IsUserInvoked = value; OnPropertyChanged("IsUserInvoked"); } } }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The event is raised on the thread that runs the setter, with the literal property name.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
