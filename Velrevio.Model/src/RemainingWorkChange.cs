/*
 * Records one change to a task's remaining estimation or story points, tied to a task, a row, a
 * user and a workspace. It is a bindable object whose setters raise PropertyChanged only when the
 * stored value really changes.
 */
using System;
using System.ComponentModel;

namespace Velrevio.Model
{
    /// <summary>
    /// Change of a task's remaining estimation or story points, kept for the burndown reports.
    /// </summary>
    public class RemainingWorkChange : INotifyPropertyChanged
    {
        private Guid _Id;
        public Guid Id { get { return _Id; } set { if (_Id != value) { _Id = value; OnPropertyChanged("Id"); } } }
        /// <summary>
        /// ActionId is a plain Guid copied in by the caller; nothing here links records that share
        /// it.
        /// </summary>
        private Guid _ActionId;
        public Guid ActionId { get { return _ActionId; } set { if (_ActionId != value) { _ActionId = value; OnPropertyChanged("ActionId"); } } }
        private DateTime _Date;
        public DateTime Date { get { return _Date; } set { if (_Date != value) { _Date = value; OnPropertyChanged("Date"); } } }
        private Guid _TaskId;
        public Guid TaskId { get { return _TaskId; } set { if (_TaskId != value) { _TaskId = value; OnPropertyChanged("TaskId"); } } }
        private Guid _RowId;
        public Guid RowId { get { return _RowId; } set { if (_RowId != value) { _RowId = value; OnPropertyChanged("RowId"); } } }
        private Guid _UserId;
        public Guid UserId { get { return _UserId; } set { if (_UserId != value) { _UserId = value; OnPropertyChanged("UserId"); } } }
        private Guid _WorkspaceId;
        public Guid WorkspaceId { get { return _WorkspaceId; } set { if (_WorkspaceId != value) { _WorkspaceId = value; OnPropertyChanged("WorkspaceId"); } } }
        /// <summary>
        /// Both changes are nullable, so one record can carry an estimation change, a story point
        /// change or both. Null and 0 are different values, so assigning 0 over null compares
        /// unequal and raises the event.
        /// </summary>
        private double? _EstimationChange;
        public double? EstimationChange { get { return _EstimationChange; } set { if (_EstimationChange != value) { _EstimationChange = value; OnPropertyChanged("EstimationChange"); } } }
        private double? _StoryPointChange;
        public double? StoryPointChange { get { return _StoryPointChange; } set { if (_StoryPointChange != value) { _StoryPointChange = value; OnPropertyChanged("StoryPointChange"); } } }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Handlers run synchronously inside the setter, before it returns.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
