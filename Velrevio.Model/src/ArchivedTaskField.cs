/*
 * Holds one field of an archived task as a bindable record. Each property keeps its value in a
 * backing field and raises PropertyChanged with its own name only when a set brings a different
 * value, so bound views refresh only on real changes. ArchivedTaskId ties the field to its task by
 * Guid.
 */
using System;
using System.ComponentModel;

namespace Velrevio.Model
{
    /// <summary>
    /// Counterpart of TaskField; ArchivedTaskId names the archived task.
    /// </summary>
    public class ArchivedTaskField : INotifyPropertyChanged
    {
        private Guid _Id;
        public Guid Id { get { return _Id; } set { if (_Id != value) { _Id = value; OnPropertyChanged("Id"); } } }
        private Guid _ArchivedTaskId;
        public Guid ArchivedTaskId { get { return _ArchivedTaskId; } set { if (_ArchivedTaskId != value) { _ArchivedTaskId = value; OnPropertyChanged("ArchivedTaskId"); } } }
        private string _Name;
        public string Name { get { return _Name; } set { if (_Name != value) { _Name = value; OnPropertyChanged("Name"); } } }
        private string _Type;
        public string Type { get { return _Type; } set { if (_Type != value) { _Type = value; OnPropertyChanged("Type"); } } }
        private string _Value;
        /// <summary>
        /// Value is kept as a string whatever Type holds. String inequality is ordinal and
        /// case-sensitive, so changing "abc" to "ABC" raises an event.
        /// </summary>
        public string Value { get { return _Value; } set { if (_Value != value) { _Value = value; OnPropertyChanged("Value"); } } }
        private bool _AllowHtml;
        public bool AllowHtml { get { return _AllowHtml; } set { if (_AllowHtml != value) { _AllowHtml = value; OnPropertyChanged("AllowHtml"); } } }
        private bool _ShowOnCard;
        public bool ShowOnCard { get { return _ShowOnCard; } set { if (_ShowOnCard != value) { _ShowOnCard = value; OnPropertyChanged("ShowOnCard"); } } }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised synchronously on the caller's thread; with no subscribers the call does nothing.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
