using System;
using System.ComponentModel;

namespace Velrevio.Model
{
    /// <summary>
    /// Counterpart of Task for a task taken off the boards; IsDeleted is true for one the user archived
    /// (the archive lists only those), false for a deleted one. Workspace and AssignedTo hold only ids.
    /// </summary>
    public class ArchivedTask : INotifyPropertyChanged
    {
        private Guid _Id;
        public Guid Id { get { return _Id; } set { if (_Id != value) { _Id = value; OnPropertyChanged("Id"); } } }
        private int _Order;
        public int Order { get { return _Order; } set { if (_Order != value) { _Order = value; OnPropertyChanged("Order"); } } }
        private string _Name;
        /// <summary>
        /// Strings are compared with !=, which is ordinal, so a change of letter case alone raises
        /// PropertyChanged.
        /// </summary>
        public string Name { get { return _Name; } set { if (_Name != value) { _Name = value; OnPropertyChanged("Name"); } } }
        private string _Description;
        public string Description { get { return _Description; } set { if (_Description != value) { _Description = value; OnPropertyChanged("Description"); } } }
        private bool _IsComplete;
        public bool IsComplete { get { return _IsComplete; } set { if (_IsComplete != value) { _IsComplete = value; OnPropertyChanged("IsComplete"); } } }
        private Guid? _AssignedTo;
        public Guid? AssignedTo { get { return _AssignedTo; } set { if (_AssignedTo != value) { _AssignedTo = value; OnPropertyChanged("AssignedTo"); } } }
        private Guid? _ParentTaskId;
        public Guid? ParentTaskId { get { return _ParentTaskId; } set { if (_ParentTaskId != value) { _ParentTaskId = value; OnPropertyChanged("ParentTaskId"); } } }
        private Guid _Workspace;
        public Guid Workspace { get { return _Workspace; } set { if (_Workspace != value) { _Workspace = value; OnPropertyChanged("Workspace"); } } }
        private string _CreatedBy;
        public string CreatedBy { get { return _CreatedBy; } set { if (_CreatedBy != value) { _CreatedBy = value; OnPropertyChanged("CreatedBy"); } } }
        private DateTime _CreatedDate;
        /// <summary>
        /// CreatedDate and ArchivedDate are not nullable; an instance whose date was never set
        /// holds DateTime.MinValue.
        /// </summary>
        public DateTime CreatedDate { get { return _CreatedDate; } set { if (_CreatedDate != value) { _CreatedDate = value; OnPropertyChanged("CreatedDate"); } } }
        private double? _StoryPoints;
        /// <summary>
        /// StoryPoints and Estimation use null for no value, which differs from 0; going from null
        /// to 0 raises PropertyChanged.
        /// </summary>
        public double? StoryPoints { get { return _StoryPoints; } set { if (_StoryPoints != value) { _StoryPoints = value; OnPropertyChanged("StoryPoints"); } } }
        private double? _Estimation;
        public double? Estimation { get { return _Estimation; } set { if (_Estimation != value) { _Estimation = value; OnPropertyChanged("Estimation"); } } }
        private int? _Color;
        public int? Color { get { return _Color; } set { if (_Color != value) { _Color = value; OnPropertyChanged("Color"); } } }
        private string _Alert;
        public string Alert { get { return _Alert; } set { if (_Alert != value) { _Alert = value; OnPropertyChanged("Alert"); } } }
        private string _SyncId;
        public string SyncId { get { return _SyncId; } set { if (_SyncId != value) { _SyncId = value; OnPropertyChanged("SyncId"); } } }
        private Guid? _CategoryId;
        public Guid? CategoryId { get { return _CategoryId; } set { if (_CategoryId != value) { _CategoryId = value; OnPropertyChanged("CategoryId"); } } }
        private DateTime? _DueDate;
        public DateTime? DueDate { get { return _DueDate; } set { if (_DueDate != value) { _DueDate = value; OnPropertyChanged("DueDate"); } } }
        private int _ItemId;
        public int ItemId { get { return _ItemId; } set { if (_ItemId != value) { _ItemId = value; OnPropertyChanged("ItemId"); } } }
        private DateTime? _StartDate;
        public DateTime? StartDate { get { return _StartDate; } set { if (_StartDate != value) { _StartDate = value; OnPropertyChanged("StartDate"); } } }
        private DateTime? _EndDate;
        /// <summary>
        /// StartDate and EndDate are set independently; nothing here keeps EndDate after StartDate.
        /// </summary>
        public DateTime? EndDate { get { return _EndDate; } set { if (_EndDate != value) { _EndDate = value; OnPropertyChanged("EndDate"); } } }
        private string _ArchivedBy;
        public string ArchivedBy { get { return _ArchivedBy; } set { if (_ArchivedBy != value) { _ArchivedBy = value; OnPropertyChanged("ArchivedBy"); } } }
        private DateTime _ArchivedDate;
        public DateTime ArchivedDate { get { return _ArchivedDate; } set { if (_ArchivedDate != value) { _ArchivedDate = value; OnPropertyChanged("ArchivedDate"); } } }
        private Guid? _ArchivedParent;
        /// <summary>
        /// ArchivedParent and ParentTaskId are separate values; setting one never changes the
        /// other.
        /// </summary>
        public Guid? ArchivedParent { get { return _ArchivedParent; } set { if (_ArchivedParent != value) { _ArchivedParent = value; OnPropertyChanged("ArchivedParent"); } } }
        private bool _IsDeleted;
        /// <summary>
        /// The default false means a new instance counts as deleted until IsDeleted is set to true,
        /// and so stays out of the archive list.
        /// </summary>
        public bool IsDeleted { get { return _IsDeleted; } set { if (_IsDeleted != value) { _IsDeleted = value; OnPropertyChanged("IsDeleted"); } } }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            // Raises nothing while no handler is attached.
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
