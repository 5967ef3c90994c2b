/*
 * Holds one lane's editable settings and its per-member limits for the configure tab. Each
 * editable setting has two setters over one field. The plain setter goes through Edit, which
 * requests an update and marks HasChanges. The Model setter goes through Quiet, which only
 * notifies, so loading stored values does not count as a user change. Both setters notify under
 * the plain property's name, so a binding to the plain property refreshes either way.
 * MemberLimitVM reports a user's limit edit through its LimitChanged callback with the lane and
 * member ids, while LimitSetter loads a value without calling it.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Velrevio.Ribbon.Configure
{
    /// <summary>
    /// A lane in the configure tab, with its per-member limits. The plain property is the user's
    /// edit (update request and HasChanges) and its "Model" twin takes the stored value quietly.
    /// </summary>
    public class LaneViewModel : BaseStructureViewModel
    {
        /// <summary>
        /// Setting the value a field already holds returns at once, so it neither requests an
        /// update nor marks HasChanges. For a changed value the steps are: store, call
        /// FireUpdateRequested, notify, and set HasChanges last. On a first edit, update handlers
        /// see the new value while HasChanges is still false.
        /// </summary>
        private void Edit<T>(ref T field, T value, string name)
        {
            if (Equals(field, value)) return;
            field = value;
            FireUpdateRequested();
            OnPropertyChanged(name);
            HasChanges = true;
        }

        /// <summary>
        /// Uses the same change check as Edit but only notifies. Ids, layout flags and the Model
        /// twins use it, so values coming from storage leave HasChanges untouched.
        /// </summary>
        private void Quiet<T>(ref T field, T value, string name)
        {
            if (Equals(field, value)) return;
            field = value;
            OnPropertyChanged(name);
        }

        private Guid _Id;
        public Guid Id { get { return _Id; } set { Quiet(ref _Id, value, "Id"); } }

        private string _Name;
        public string Name { get { return _Name; } set { Edit(ref _Name, value, "Name"); } }
        /// <summary>
        /// Shares _Name with Name and notifies as "Name", so the view refreshes the same binding
        /// whether the value came from the user or from storage.
        /// </summary>
        public string NameModel { get { return _Name; } set { Quiet(ref _Name, value, "Name"); } }

        private string _DefinitionOfDone;
        public string DefinitionOfDone { get { return _DefinitionOfDone; } set { Edit(ref _DefinitionOfDone, value, "DefinitionOfDone"); } }
        public string DefinitionOfDoneModel { get { return _DefinitionOfDone; } set { Quiet(ref _DefinitionOfDone, value, "DefinitionOfDone"); } }

        private int? _Limit;
        public int? Limit { get { return _Limit; } set { Edit(ref _Limit, value, "Limit"); } }
        public int? LimitModel { get { return _Limit; } set { Quiet(ref _Limit, value, "Limit"); } }

        private bool _ShowInMyTasks;
        public bool ShowInMyTasks { get { return _ShowInMyTasks; } set { Edit(ref _ShowInMyTasks, value, "ShowInMyTasks"); } }
        public bool ShowInMyTasksModel { get { return _ShowInMyTasks; } set { Quiet(ref _ShowInMyTasks, value, "ShowInMyTasks"); } }

        private int _LaneState;
        public int LaneState { get { return _LaneState; } set { Edit(ref _LaneState, value, "LaneState"); } }
        public int LaneStateModel { get { return _LaneState; } set { Quiet(ref _LaneState, value, "LaneState"); } }

        private string _Color;
        public string Color { get { return _Color; } set { Edit(ref _Color, value, "Color"); } }
        public string ColorModel { get { return _Color; } set { Quiet(ref _Color, value, "Color"); } }

        private string _NewColor;
        /// <summary>
        /// Has no Model twin and never requests an update, and setting it leaves Color as it is.
        /// </summary>
        public string NewColor { get { return _NewColor; } set { Quiet(ref _NewColor, value, "NewColor"); } }

        private int _Columns;
        public int Columns { get { return _Columns; } set { Edit(ref _Columns, value, "Columns"); } }
        public int ColumnsModel { get { return _Columns; } set { Quiet(ref _Columns, value, "Columns"); } }

        private int _Queue;
        public int Queue { get { return _Queue; } set { Edit(ref _Queue, value, "Queue"); } }
        public int QueueModel { get { return _Queue; } set { Quiet(ref _Queue, value, "Queue"); } }

        private int _Order;
        /// <summary>
        /// Set quietly, so reordering lanes does not by itself mark the lane as changed.
        /// </summary>
        public int Order { get { return _Order; } set { Quiet(ref _Order, value, "Order"); } }

        private bool _CantChangeColumnCount;
        public bool CantChangeColumnCount { get { return _CantChangeColumnCount; } set { Quiet(ref _CantChangeColumnCount, value, "CantChangeColumnCount"); } }

        private bool _CantChangeQueueColumnCount;
        public bool CantChangeQueueColumnCount { get { return _CantChangeQueueColumnCount; } set { Quiet(ref _CantChangeQueueColumnCount, value, "CantChangeQueueColumnCount"); } }

        private bool _IsExpanded;
        public bool IsExpanded { get { return _IsExpanded; } set { Quiet(ref _IsExpanded, value, "IsExpanded"); } }

        private bool _IsMaster;
        public bool IsMaster { get { return _IsMaster; } set { Quiet(ref _IsMaster, value, "IsMaster"); } }

        private bool _IsOpen;
        public bool IsOpen { get { return _IsOpen; } set { Quiet(ref _IsOpen, value, "IsOpen"); } }

        private bool _HasChanges;
        /// <summary>
        /// Every changed Edit call sets this to true, and nothing in this class resets it, so
        /// clearing it is left to the owner.
        /// </summary>
        public bool HasChanges { get { return _HasChanges; } set { Quiet(ref _HasChanges, value, "HasChanges"); } }

        private ObservableCollection<MemberLimitVM> _MemberLimits;
        /// <summary>
        /// Replacing the whole collection notifies, while adding to or removing from it raises only
        /// the collection's own change events.
        /// </summary>
        public ObservableCollection<MemberLimitVM> MemberLimits { get { return _MemberLimits; } set { Quiet(ref _MemberLimits, value, "MemberLimits"); } }

        /// <summary>
        /// Back reference to the owning section; as a plain auto-property, setting it raises no
        /// notification.
        /// </summary>
        public SectionViewModel Section { get; set; }

        public ICommand DeleteLaneCommand { get; set; }
        public ICommand InsertLaneCommand { get; set; }
        public ICommand RenameCommand { get; set; }
        public ICommand ChangeShowInMyTasksPropertyCommand { get; set; }
        public ICommand SaveColor { get; set; }
    }

    /// <summary>
    /// A member's task limit in a lane. Limit is the user's edit and reports it through
    /// LimitChanged; LimitSetter takes the stored value without reporting it.
    /// </summary>
    public class MemberLimitVM : Common.ViewModel
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public Guid LaneId { get; set; }
        public Guid MemberId { get; set; }
        public byte[] PhotoStream { get; set; }
        /// <summary>
        /// Receives (LaneId, MemberId, new limit) after each changed user edit of Limit, and may be
        /// left null.
        /// </summary>
        public Action<Guid, Guid, int> LimitChanged { get; set; }

        private int _Limit;
        public int Limit
        {
            get { return _Limit; }
            set
            {
                // Example: with Limit at 3, setting 5 stores it, notifies and calls
                // LimitChanged(LaneId, MemberId, 5). Setting 5 again returns at once, so the
                // callback fires once per actual change.
                if (_Limit == value) return;
                _Limit = value;
                OnPropertyChanged("Limit");
                if (LimitChanged != null) LimitChanged(LaneId, MemberId, value);
            }
        }
        /// <summary>
        /// Loads a stored limit with no change check, so it notifies even for the same value. It
        /// never calls LimitChanged, so loading does not echo back as an edit.
        /// </summary>
        public int LimitSetter { get { return _Limit; } set { _Limit = value; OnPropertyChanged("Limit"); } }
    }
}
