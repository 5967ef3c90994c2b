/*
 * Carries one card's data for binding: identity, texts, alert, colour, category, assignee, parent,
 * estimates, dates, state flags, display switches, a back-reference to the board, child cards,
 * card fields, an activation request and 27 commands. Every setter stores a value and notifies
 * only when it differs from the stored one. HasAlert is the one derived value and is refreshed
 * through the Alert setter. Child cards are TaskViewModel instances themselves, so cards nest,
 * while ParentTask refers to the model task rather than to a card.
 */
using Velrevio.Common;
using Velrevio.Model;
using Velrevio.Nui.Behaviors;
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Velrevio.BoardModule.ViewModels
{
    /// <summary>
    /// A card on the board. The controller sets the commands and binds the values to the task; HasAlert follows Alert.
    /// </summary>
    public class TaskViewModel : ViewModel
    {
        /// <summary>
        /// Id and TaskReferenceId are two separate Guids, both Guid.Empty until assigned; nothing
        /// here ties one to the other.
        /// </summary>
        private Guid _Id;
        public Guid Id { get { return _Id; } set { if (_Id != value) { _Id = value; OnPropertyChanged(nameof(Id)); } } }
        private Guid _TaskReferenceId;
        public Guid TaskReferenceId { get { return _TaskReferenceId; } set { if (_TaskReferenceId != value) { _TaskReferenceId = value; OnPropertyChanged(nameof(TaskReferenceId)); } } }
        private string _Name;
        public string Name { get { return _Name; } set { if (_Name != value) { _Name = value; OnPropertyChanged(nameof(Name)); } } }
        /// <summary>
        /// Description and DescriptionHTML are independent strings; setting one updates neither the
        /// other nor IsHTMLDescriptionDisabled.
        /// </summary>
        private string _Description;
        public string Description { get { return _Description; } set { if (_Description != value) { _Description = value; OnPropertyChanged(nameof(Description)); } } }
        private string _DescriptionHTML;
        public string DescriptionHTML { get { return _DescriptionHTML; } set { if (_DescriptionHTML != value) { _DescriptionHTML = value; OnPropertyChanged(nameof(DescriptionHTML)); } } }
        private bool _IsHTMLDescriptionDisabled;
        public bool IsHTMLDescriptionDisabled { get { return _IsHTMLDescriptionDisabled; } set { if (_IsHTMLDescriptionDisabled != value) { _IsHTMLDescriptionDisabled = value; OnPropertyChanged(nameof(IsHTMLDescriptionDisabled)); } } }
        private string _Alert;
        /// <summary>
        /// Raises Alert and then HasAlert, because HasAlert has no field of its own. Example: null
        /// to "Call" notifies both, and HasAlert goes from false to true. Null to "" also notifies
        /// both, since null differs from "", yet HasAlert stays false. Any other code that writes
        /// _Alert directly must raise HasAlert as well.
        /// </summary>
        public string Alert { get { return _Alert; } set { if (_Alert != value) { _Alert = value; OnPropertyChanged(nameof(Alert)); OnPropertyChanged(nameof(HasAlert)); } } }
        /// <summary>
        /// True for any non-empty text, including whitespace: " " counts as an alert.
        /// </summary>
        public bool HasAlert { get { return !string.IsNullOrEmpty(_Alert); } }
        private int? _Color;
        /// <summary>
        /// Null and 0 are distinct values, so switching between them notifies.
        /// </summary>
        public int? Color { get { return _Color; } set { if (_Color != value) { _Color = value; OnPropertyChanged(nameof(Color)); } } }
        /// <summary>
        /// Category, AssignedTo and ParentTask hold model objects; ParentTask is the model Task
        /// from Velrevio.Model, not a TaskViewModel.
        /// </summary>
        private Category _Category;
        public Category Category { get { return _Category; } set { if (_Category != value) { _Category = value; OnPropertyChanged(nameof(Category)); } } }
        private WorkspaceMember _AssignedTo;
        public WorkspaceMember AssignedTo { get { return _AssignedTo; } set { if (_AssignedTo != value) { _AssignedTo = value; OnPropertyChanged(nameof(AssignedTo)); } } }
        private Task _ParentTask;
        public Task ParentTask { get { return _ParentTask; } set { if (_ParentTask != value) { _ParentTask = value; OnPropertyChanged(nameof(ParentTask)); } } }
        /// <summary>
        /// Nullable doubles use the lifted !=, so null to 0 notifies. A NaN compares unequal even
        /// to itself, so assigning NaN raises a notification every time.
        /// </summary>
        private double? _StoryPoints;
        public double? StoryPoints { get { return _StoryPoints; } set { if (_StoryPoints != value) { _StoryPoints = value; OnPropertyChanged(nameof(StoryPoints)); } } }
        private double? _EstimationHoursDouble;
        public double? EstimationHoursDouble { get { return _EstimationHoursDouble; } set { if (_EstimationHoursDouble != value) { _EstimationHoursDouble = value; OnPropertyChanged(nameof(EstimationHoursDouble)); } } }
        /// <summary>
        /// The start, end and due dates are each optional and independent; no ordering between them
        /// is checked here.
        /// </summary>
        private DateTime? _StartDate;
        public DateTime? StartDate { get { return _StartDate; } set { if (_StartDate != value) { _StartDate = value; OnPropertyChanged(nameof(StartDate)); } } }
        private DateTime? _EndDate;
        public DateTime? EndDate { get { return _EndDate; } set { if (_EndDate != value) { _EndDate = value; OnPropertyChanged(nameof(EndDate)); } } }
        private DateTime? _DueDate;
        public DateTime? DueDate { get { return _DueDate; } set { if (_DueDate != value) { _DueDate = value; OnPropertyChanged(nameof(DueDate)); } } }
        /// <summary>
        /// Completion and deletion are separate flags with no rule linking them here.
        /// </summary>
        private bool _IsTaskComplete;
        public bool IsTaskComplete { get { return _IsTaskComplete; } set { if (_IsTaskComplete != value) { _IsTaskComplete = value; OnPropertyChanged(nameof(IsTaskComplete)); } } }
        private bool _IsDeleted;
        public bool IsDeleted { get { return _IsDeleted; } set { if (_IsDeleted != value) { _IsDeleted = value; OnPropertyChanged(nameof(IsDeleted)); } } }
        /// <summary>
        /// Starts false, unlike the IsVisible of the row view models, which starts true, so a new
        /// card reports hidden until something sets it.
        /// </summary>
        private bool _IsVisible;
        public bool IsVisible { get { return _IsVisible; } set { if (_IsVisible != value) { _IsVisible = value; OnPropertyChanged(nameof(IsVisible)); } } }
        private bool _IsIdVisible;
        public bool IsIdVisible { get { return _IsIdVisible; } set { if (_IsIdVisible != value) { _IsIdVisible = value; OnPropertyChanged(nameof(IsIdVisible)); } } }
        /// <summary>
        /// TfsId and Column are plain strings; Column is text, not the ColumnId Guid that a cell
        /// uses.
        /// </summary>
        private string _TfsId;
        public string TfsId { get { return _TfsId; } set { if (_TfsId != value) { _TfsId = value; OnPropertyChanged(nameof(TfsId)); } } }
        private string _Column;
        public string Column { get { return _Column; } set { if (_Column != value) { _Column = value; OnPropertyChanged(nameof(Column)); } } }
        /// <summary>
        /// Defaults to TimeSpan.Zero and is not summed from ChildTasks here.
        /// </summary>
        private TimeSpan _ChildrenTimeSum;
        public TimeSpan ChildrenTimeSum { get { return _ChildrenTimeSum; } set { if (_ChildrenTimeSum != value) { _ChildrenTimeSum = value; OnPropertyChanged(nameof(ChildrenTimeSum)); } } }
        /// <summary>
        /// Tracking and Pause are independent flags; this class enforces no combination of them.
        /// </summary>
        private bool _Tracking;
        public bool Tracking { get { return _Tracking; } set { if (_Tracking != value) { _Tracking = value; OnPropertyChanged(nameof(Tracking)); } } }
        private bool _Pause;
        public bool Pause { get { return _Pause; } set { if (_Pause != value) { _Pause = value; OnPropertyChanged(nameof(Pause)); } } }
        /// <summary>
        /// HasAttachments, HasComments and HasSubtasks are stored values and are not computed from
        /// any collection here.
        /// </summary>
        private bool _HasAttachments;
        public bool HasAttachments { get { return _HasAttachments; } set { if (_HasAttachments != value) { _HasAttachments = value; OnPropertyChanged(nameof(HasAttachments)); } } }
        private bool _HasComments;
        public bool HasComments { get { return _HasComments; } set { if (_HasComments != value) { _HasComments = value; OnPropertyChanged(nameof(HasComments)); } } }
        private bool _HasSubtasks;
        public bool HasSubtasks { get { return _HasSubtasks; } set { if (_HasSubtasks != value) { _HasSubtasks = value; OnPropertyChanged(nameof(HasSubtasks)); } } }
        private bool _IsCollapsable;
        public bool IsCollapsable { get { return _IsCollapsable; } set { if (_IsCollapsable != value) { _IsCollapsable = value; OnPropertyChanged(nameof(IsCollapsable)); } } }
        /// <summary>
        /// The only flag here that starts true, so the card counts as enabled until it is set
        /// false.
        /// </summary>
        private bool _EnabledTaskCard = true;
        public bool EnabledTaskCard { get { return _EnabledTaskCard; } set { if (_EnabledTaskCard != value) { _EnabledTaskCard = value; OnPropertyChanged(nameof(EnabledTaskCard)); } } }
        private bool _ShouldNotifyChanges;
        public bool ShouldNotifyChanges { get { return _ShouldNotifyChanges; } set { if (_ShouldNotifyChanges != value) { _ShouldNotifyChanges = value; OnPropertyChanged(nameof(ShouldNotifyChanges)); } } }
        /// <summary>
        /// Each card holds its own copy of these display switches, so changing one for the whole
        /// board means assigning it on every card.
        /// </summary>
        private bool _ShowStoryComplexity;
        public bool ShowStoryComplexity { get { return _ShowStoryComplexity; } set { if (_ShowStoryComplexity != value) { _ShowStoryComplexity = value; OnPropertyChanged(nameof(ShowStoryComplexity)); } } }
        private bool _ShowStoryHours;
        public bool ShowStoryHours { get { return _ShowStoryHours; } set { if (_ShowStoryHours != value) { _ShowStoryHours = value; OnPropertyChanged(nameof(ShowStoryHours)); } } }
        private bool _ShowTaskComplexity;
        public bool ShowTaskComplexity { get { return _ShowTaskComplexity; } set { if (_ShowTaskComplexity != value) { _ShowTaskComplexity = value; OnPropertyChanged(nameof(ShowTaskComplexity)); } } }
        private bool _ShowTaskHours;
        public bool ShowTaskHours { get { return _ShowTaskHours; } set { if (_ShowTaskHours != value) { _ShowTaskHours = value; OnPropertyChanged(nameof(ShowTaskHours)); } } }
        private bool _ShowCategoryColor;
        public bool ShowCategoryColor { get { return _ShowCategoryColor; } set { if (_ShowCategoryColor != value) { _ShowCategoryColor = value; OnPropertyChanged(nameof(ShowCategoryColor)); } } }
        private bool _AutoCollapseTasks;
        public bool AutoCollapseTasks { get { return _AutoCollapseTasks; } set { if (_AutoCollapseTasks != value) { _AutoCollapseTasks = value; OnPropertyChanged(nameof(AutoCollapseTasks)); } } }
        /// <summary>
        /// Back-reference to the board view model; null until assigned.
        /// </summary>
        private BoardViewModel _BoardVM;
        public BoardViewModel BoardVM { get { return _BoardVM; } set { if (_BoardVM != value) { _BoardVM = value; OnPropertyChanged(nameof(BoardVM)); } } }
        /// <summary>
        /// Null until assigned, unlike ChildTasks and Fields, which start empty.
        /// </summary>
        private ObservableCollection<ContextMenuBoardViewModel> _BoardsForContext;
        public ObservableCollection<ContextMenuBoardViewModel> BoardsForContext { get { return _BoardsForContext; } set { if (_BoardsForContext != value) { _BoardsForContext = value; OnPropertyChanged(nameof(BoardsForContext)); } } }
        /// <summary>
        /// Holds TaskViewModel instances, so each child can hold its own children. The list starts
        /// empty and reports additions itself.
        /// </summary>
        private ObservableCollection<TaskViewModel> _ChildTasks = new ObservableCollection<TaskViewModel>();
        public ObservableCollection<TaskViewModel> ChildTasks { get { return _ChildTasks; } set { if (_ChildTasks != value) { _ChildTasks = value; OnPropertyChanged(nameof(ChildTasks)); } } }
        private ObservableCollection<TaskFieldForCardVM> _Fields = new ObservableCollection<TaskFieldForCardVM>();
        public ObservableCollection<TaskFieldForCardVM> Fields { get { return _Fields; } set { if (_Fields != value) { _Fields = value; OnPropertyChanged(nameof(Fields)); } } }
        /// <summary>
        /// Created per card, so each card has its own activation request object unless one is
        /// assigned over it.
        /// </summary>
        private InteractionRequest<object> _ActivateRequest = new InteractionRequest<object>();
        public InteractionRequest<object> ActivateRequest { get { return _ActivateRequest; } set { if (_ActivateRequest != value) { _ActivateRequest = value; OnPropertyChanged(nameof(ActivateRequest)); } } }
        /// <summary>
        /// Auto-properties without notification: assign commands before the view reads them,
        /// because later assignments are not announced.
        /// </summary>
        public ICommand InsertTaskCommand { get; set; }
        public ICommand RenameCommand { get; set; }
        public ICommand DeleteCommand { get; set; }
        public ICommand TakeTaskCommand { get; set; }
        public ICommand BlockCommand { get; set; }
        public ICommand UnblockCommand { get; set; }
        public ICommand UnassignCommand { get; set; }
        public ICommand FollowTaskCommand { get; set; }
        public ICommand ShowDetailsCommand { get; set; }
        public ICommand DropCommand { get; set; }
        public ICommand StartCommand { get; set; }
        public ICommand ResumeCommand { get; set; }
        public ICommand PauseCommand { get; set; }
        public ICommand StopCommand { get; set; }
        public ICommand AddHourToTrackerCommand { get; set; }
        public ICommand DeepLinkCommand { get; set; }
        public ICommand CompleteTaskCommand { get; set; }
        public ICommand UncompleteTaskCommand { get; set; }
        public ICommand MoveTaskToBoardCommand { get; set; }
        public ICommand CopyCommand { get; set; }
        public ICommand CopyLinkCommand { get; set; }
        public ICommand PasteCommand { get; set; }
        public ICommand PasteWithChildTaskCommand { get; set; }
        public ICommand ChangeHoursCommand { get; set; }
        public ICommand ChangeStoryPointsCommand { get; set; }
        public ICommand SendAsEmailCommand { get; set; }
        public ICommand ArchiveTaskCommand { get; set; }
    }
}
