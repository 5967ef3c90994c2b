using System;
using System.ComponentModel;

namespace Velrevio.Model
{
    /// <summary>
    /// Counterpart of Comment for an archived task.
    /// </summary>
    public class ArchivedComment : INotifyPropertyChanged
    {
        private Guid _Id;
        /// <summary>
        /// Each setter raises PropertyChanged only when the value actually changes, so assigning
        /// the same value again is silent.
        /// </summary>
        public Guid Id { get { return _Id; } set { if (_Id != value) { _Id = value; OnPropertyChanged("Id"); } } }
        private Guid _TaskId;
        public Guid TaskId { get { return _TaskId; } set { if (_TaskId != value) { _TaskId = value; OnPropertyChanged("TaskId"); } } }
        private Guid _CreatedById;
        public Guid CreatedById { get { return _CreatedById; } set { if (_CreatedById != value) { _CreatedById = value; OnPropertyChanged("CreatedById"); } } }
        private string _Content;
        public string Content { get { return _Content; } set { if (_Content != value) { _Content = value; OnPropertyChanged("Content"); } } }
        private DateTime _Date;
        public DateTime Date { get { return _Date; } set { if (_Date != value) { _Date = value; OnPropertyChanged("Date"); } } }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            // Raises nothing while no handler is attached.
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
