/*
 * Holds one board cell for binding: the column and section row it sits in, two flags, its cards, a
 * list of ContextMenuBoardViewModel entries, per-cell drag and drop request objects, a drop
 * command and eight commands. Every setter ignores a value equal to the current one, and
 * collections are compared by reference, so only a replacement notifies. Adding or removing cards
 * is reported by the Tasks collection itself.
 */
using Velrevio.Common;
using Velrevio.Nui.Behaviors;
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Velrevio.BoardModule.ViewModels
{
    /// <summary>
    /// A cell of the board: one column of a lane within one row, holding its cards.
    /// </summary>
    public class SectionRowColumnViewModel : ViewModel
    {
        /// <summary>
        /// ColumnId and SectionRowId together place the cell; both are Guid.Empty until assigned.
        /// </summary>
        private Guid _ColumnId;
        public Guid ColumnId { get { return _ColumnId; } set { if (_ColumnId != value) { _ColumnId = value; OnPropertyChanged(nameof(ColumnId)); } } }
        private Guid _SectionRowId;
        public Guid SectionRowId { get { return _SectionRowId; } set { if (_SectionRowId != value) { _SectionRowId = value; OnPropertyChanged(nameof(SectionRowId)); } } }
        private bool _IsSeparator;
        public bool IsSeparator { get { return _IsSeparator; } set { if (_IsSeparator != value) { _IsSeparator = value; OnPropertyChanged(nameof(IsSeparator)); } } }
        private bool _IsSub;
        public bool IsSub { get { return _IsSub; } set { if (_IsSub != value) { _IsSub = value; OnPropertyChanged(nameof(IsSub)); } } }
        /// <summary>
        /// Starts empty rather than null, so cards can be added as soon as the cell exists.
        /// </summary>
        private ObservableCollection<TaskViewModel> _Tasks = new ObservableCollection<TaskViewModel>();
        public ObservableCollection<TaskViewModel> Tasks { get { return _Tasks; } set { if (_Tasks != value) { _Tasks = value; OnPropertyChanged(nameof(Tasks)); } } }
        /// <summary>
        /// Has no initial value, so it is null until a list is assigned.
        /// </summary>
        private ObservableCollection<ContextMenuBoardViewModel> _BoardsForContext;
        public ObservableCollection<ContextMenuBoardViewModel> BoardsForContext { get { return _BoardsForContext; } set { if (_BoardsForContext != value) { _BoardsForContext = value; OnPropertyChanged(nameof(BoardsForContext)); } } }
        /// <summary>
        /// Each cell builds its own drag and drop request instances when it is constructed, so two
        /// cells share one instance only if one is assigned over the other.
        /// </summary>
        private SimulateDragInteractionRequest<TaskViewModel> _SimulateDragRequest = new SimulateDragInteractionRequest<TaskViewModel>();
        public SimulateDragInteractionRequest<TaskViewModel> SimulateDragRequest { get { return _SimulateDragRequest; } set { if (_SimulateDragRequest != value) { _SimulateDragRequest = value; OnPropertyChanged(nameof(SimulateDragRequest)); } } }
        private SimulateDragInteractionRequest<TaskViewModel> _SimulateDropRequest = new SimulateDragInteractionRequest<TaskViewModel>();
        public SimulateDragInteractionRequest<TaskViewModel> SimulateDropRequest { get { return _SimulateDropRequest; } set { if (_SimulateDropRequest != value) { _SimulateDropRequest = value; OnPropertyChanged(nameof(SimulateDropRequest)); } } }
        /// <summary>
        /// Starts null, unlike the request objects. It notifies when replaced, unlike the ICommand
        /// properties below.
        /// </summary>
        private IListDropCommand _DropCommand;
        public IListDropCommand DropCommand { get { return _DropCommand; } set { if (_DropCommand != value) { _DropCommand = value; OnPropertyChanged(nameof(DropCommand)); } } }
        /// <summary>
        /// Plain auto-properties: assigning a command raises no change notification, so a view that
        /// has already read the property is not told of a new one.
        /// </summary>
        public ICommand AddTaskCommand { get; set; }
        public ICommand PasteTaskCommand { get; set; }
        public ICommand PasteWithChildTaskCommand { get; set; }
        public ICommand ArchiveAllTasksCommand { get; set; }
        public ICommand MovePreviousLaneCommand { get; set; }
        public ICommand MoveNextLaneCommand { get; set; }
        public ICommand MoveTasksToBoardCommand { get; set; }
        public ICommand DropMailCommand { get; set; }
    }
}
