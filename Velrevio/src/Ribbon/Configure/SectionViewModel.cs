/*
 * Holds one board section's settings, its lanes and a reference to its board for the configure
 * tab. Edits and stored values reach the same field through two setters that differ only in
 * whether an update is requested and HasChanges is marked. Lanes is created once with the section
 * and filled in place, so bindings to it stay attached while lanes are added or dropped.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Velrevio.Nui.Behaviors;

namespace Velrevio.Ribbon.Configure
{
    /// <summary>
    /// A board section in the configure tab. As in BoardViewModel, the plain property is the user's
    /// edit (update request and HasChanges) and its "Model" twin takes the stored value quietly.
    /// </summary>
    public class SectionViewModel : BaseStructureViewModel
    {
        /// <summary>
        /// Unchanged values return early. Otherwise the order is store, request an update, notify,
        /// then set HasChanges, so update handlers run before HasChanges turns true on a first
        /// edit.
        /// </summary>
        private void Edit<T>(ref T field, T value, string name)
        {
            if (Equals(field, value)) return;
            field = value;
            FireUpdateRequested();
            OnPropertyChanged(name);
            HasChanges = true;
        }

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
        public string NameModel { get { return _Name; } set { Quiet(ref _Name, value, "Name"); } }

        private int? _Limit;
        public int? Limit { get { return _Limit; } set { Edit(ref _Limit, value, "Limit"); } }
        public int? LimitModel { get { return _Limit; } set { Quiet(ref _Limit, value, "Limit"); } }

        private bool _AllowSubTasks;
        public bool AllowSubTasks { get { return _AllowSubTasks; } set { Edit(ref _AllowSubTasks, value, "AllowSubTasks"); } }
        public bool AllowSubTasksModel { get { return _AllowSubTasks; } set { Quiet(ref _AllowSubTasks, value, "AllowSubTasks"); } }

        private int _Order;
        /// <summary>
        /// Set quietly, so moving a section does not mark it as changed.
        /// </summary>
        public int Order { get { return _Order; } set { Quiet(ref _Order, value, "Order"); } }

        private bool _HasChanges;
        public bool HasChanges { get { return _HasChanges; } set { Quiet(ref _HasChanges, value, "HasChanges"); } }

        /// <summary>
        /// Get-only, so the list is never replaced and only its contents change.
        /// </summary>
        public ObservableCollection<LaneViewModel> Lanes { get; } = new ObservableCollection<LaneViewModel>();
        public BoardViewModel Board { get; set; }

        public ICommand AddLaneCommand { get; set; }
        public ICommand InsertSectionCommand { get; set; }
        public ICommand DeleteSectionCommand { get; set; }
        public ListDropCommand DropLaneCommand { get; set; }
        public ICommand RenameCommand { get; set; }
    }
}
