using System;
using System.ComponentModel;

namespace Velrevio.Model
{
    /// <summary>
    /// Counterpart of LoggedActivity for an archived task.
    /// </summary>
    public class ArchivedLoggedActivity : INotifyPropertyChanged
    {
        private Guid _Id;
        public Guid Id { get { return _Id; } set { if (_Id != value) { _Id = value; OnPropertyChanged("Id"); } } }
        private Guid _TaskId;
        public Guid TaskId { get { return _TaskId; } set { if (_TaskId != value) { _TaskId = value; OnPropertyChanged("TaskId"); } } }
        /// <summary>
        /// UserId and WorkspaceId are plain ids; an unset one is Guid.Empty, not null.
        /// </summary>
        private Guid _UserId;
        public Guid UserId { get { return _UserId; } set { if (_UserId != value) { _UserId = value; OnPropertyChanged("UserId"); } } }
        private Guid _WorkspaceId;
        public Guid WorkspaceId { get { return _WorkspaceId; } set { if (_WorkspaceId != value) { _WorkspaceId = value; OnPropertyChanged("WorkspaceId"); } } }
        private DateTime _StartTime;
        public DateTime StartTime { get { return _StartTime; } set { if (_StartTime != value) { _StartTime = value; OnPropertyChanged("StartTime"); } } }
        private DateTime _EndTime;
        public DateTime EndTime { get { return _EndTime; } set { if (_EndTime != value) { _EndTime = value; OnPropertyChanged("EndTime"); } } }
        private int _Duration;
        /// <summary>
        /// Duration is stored on its own: no setter ties it to StartTime or EndTime, so changing
        /// either time leaves Duration as it was.
        /// </summary>
        public int Duration { get { return _Duration; } set { if (_Duration != value) { _Duration = value; OnPropertyChanged("Duration"); } } }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            // Raises nothing while no handler is attached.
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
