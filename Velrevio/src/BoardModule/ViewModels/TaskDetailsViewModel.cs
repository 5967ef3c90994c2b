/*
 * Collects what the task details popup binds to: texts and flags taken from the task; the field,
 * member, colour, subtask, attachment, comment, work log and change log lists; a scroll request; a
 * subtask drop command; and 22 commands. Nothing is computed here. Counts, progress, totals and
 * last-comment texts are stored values that the code filling the popup must keep consistent. Every
 * setter skips a value equal to the stored one, so reassigning the same string or the same
 * collection instance raises nothing. Collections start empty, except Users and TaskColors, which
 * stay null until assigned.
 */
using Velrevio.Common;
using Velrevio.Nui.Behaviors;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Velrevio.BoardModule.ViewModels
{
    /// <summary>
    /// The task details popup: the task's texts, fields, assignment, colours, subtasks, attachments, comments, work log and change log, and their commands.
    /// </summary>
    public class TaskDetailsViewModel : ViewModel
    {
        /// <summary>
        /// The card view model behind the popup. Name and Description below are separate copies,
        /// and nothing here keeps them in step with this card's own properties.
        /// </summary>
        private TaskViewModel _TaskVM;
        public TaskViewModel TaskVM { get { return _TaskVM; } set { if (_TaskVM != value) { _TaskVM = value; OnPropertyChanged(nameof(TaskVM)); } } }
        private string _Name;
        public string Name { get { return _Name; } set { if (_Name != value) { _Name = value; OnPropertyChanged(nameof(Name)); } } }
        private string _Description;
        public string Description { get { return _Description; } set { if (_Description != value) { _Description = value; OnPropertyChanged(nameof(Description)); } } }
        private string _DescriptionHTML;
        public string DescriptionHTML { get { return _DescriptionHTML; } set { if (_DescriptionHTML != value) { _DescriptionHTML = value; OnPropertyChanged(nameof(DescriptionHTML)); } } }
        /// <summary>
        /// Two independent flags; neither setter touches the other flag or DescriptionHTML.
        /// </summary>
        private bool _IsHTMLDescriptionDisabled;
        public bool IsHTMLDescriptionDisabled { get { return _IsHTMLDescriptionDisabled; } set { if (_IsHTMLDescriptionDisabled != value) { _IsHTMLDescriptionDisabled = value; OnPropertyChanged(nameof(IsHTMLDescriptionDisabled)); } } }
        private bool _DisableHtmlInDescription;
        public bool DisableHtmlInDescription { get { return _DisableHtmlInDescription; } set { if (_DisableHtmlInDescription != value) { _DisableHtmlInDescription = value; OnPropertyChanged(nameof(DisableHtmlInDescription)); } } }
        private string _CreatedBy;
        public string CreatedBy { get { return _CreatedBy; } set { if (_CreatedBy != value) { _CreatedBy = value; OnPropertyChanged(nameof(CreatedBy)); } } }
        /// <summary>
        /// Not nullable, so it holds DateTime.MinValue until assigned.
        /// </summary>
        private DateTime _CreatedDate;
        public DateTime CreatedDate { get { return _CreatedDate; } set { if (_CreatedDate != value) { _CreatedDate = value; OnPropertyChanged(nameof(CreatedDate)); } } }
        private bool _IsFollowed;
        public bool IsFollowed { get { return _IsFollowed; } set { if (_IsFollowed != value) { _IsFollowed = value; OnPropertyChanged(nameof(IsFollowed)); } } }
        private bool _IsIntegrated;
        public bool IsIntegrated { get { return _IsIntegrated; } set { if (_IsIntegrated != value) { _IsIntegrated = value; OnPropertyChanged(nameof(IsIntegrated)); } } }
        private bool _IsSpellCheckEnabled;
        public bool IsSpellCheckEnabled { get { return _IsSpellCheckEnabled; } set { if (_IsSpellCheckEnabled != value) { _IsSpellCheckEnabled = value; OnPropertyChanged(nameof(IsSpellCheckEnabled)); } } }
        /// <summary>
        /// Changes only when assigned from outside; no setter in this class sets it.
        /// </summary>
        private bool _HasChanged;
        public bool HasChanged { get { return _HasChanged; } set { if (_HasChanged != value) { _HasChanged = value; OnPropertyChanged(nameof(HasChanged)); } } }
        /// <summary>
        /// False until assigned; nothing in this class sets it.
        /// </summary>
        private bool _IsDataLoaded;
        public bool IsDataLoaded { get { return _IsDataLoaded; } set { if (_IsDataLoaded != value) { _IsDataLoaded = value; OnPropertyChanged(nameof(IsDataLoaded)); } } }
        /// <summary>
        /// Each TaskFieldVM validates itself through IsValid and raises PropertyUpdated when its
        /// Value setter changes the value. This list only holds the fields and does not subscribe
        /// to that event.
        /// </summary>
        private ObservableCollection<TaskFieldVM> _Fields = new ObservableCollection<TaskFieldVM>();
        public ObservableCollection<TaskFieldVM> Fields { get { return _Fields; } set { if (_Fields != value) { _Fields = value; OnPropertyChanged(nameof(Fields)); } } }
        /// <summary>
        /// Like TaskColors, starts null, so a view bound to it sees nothing until a collection is
        /// assigned.
        /// </summary>
        private ObservableCollection<AssignableMemberViewModel> _Users;
        public ObservableCollection<AssignableMemberViewModel> Users { get { return _Users; } set { if (_Users != value) { _Users = value; OnPropertyChanged(nameof(Users)); } } }
        /// <summary>
        /// A List, not an ObservableCollection: adding or removing items after binding is not
        /// announced, so a change has to be made by assigning a new list.
        /// </summary>
        private List<TaskColorViewModel> _TaskColors;
        public List<TaskColorViewModel> TaskColors { get { return _TaskColors; } set { if (_TaskColors != value) { _TaskColors = value; OnPropertyChanged(nameof(TaskColors)); } } }
        private ObservableCollection<SubtaskViewModel> _SubTasks = new ObservableCollection<SubtaskViewModel>();
        public ObservableCollection<SubtaskViewModel> SubTasks { get { return _SubTasks; } set { if (_SubTasks != value) { _SubTasks = value; OnPropertyChanged(nameof(SubTasks)); } } }
        /// <summary>
        /// Null until a subtask is assigned.
        /// </summary>
        private SubtaskViewModel _SelectedSubtask;
        public SubtaskViewModel SelectedSubtask { get { return _SelectedSubtask; } set { if (_SelectedSubtask != value) { _SelectedSubtask = value; OnPropertyChanged(nameof(SelectedSubtask)); } } }
        private string _SubTaskName;
        public string SubTaskName { get { return _SubTaskName; } set { if (_SubTaskName != value) { _SubTaskName = value; OnPropertyChanged(nameof(SubTaskName)); } } }
        /// <summary>
        /// AllSubtasks, CompletedSubtasks and SubtasksProgress are stored separately. With 4
        /// subtasks of which 3 are done, setting the two counts leaves SubtasksProgress unchanged
        /// until it is assigned too.
        /// </summary>
        private int _AllSubtasks;
        public int AllSubtasks { get { return _AllSubtasks; } set { if (_AllSubtasks != value) { _AllSubtasks = value; OnPropertyChanged(nameof(AllSubtasks)); } } }
        private int _CompletedSubtasks;
        public int CompletedSubtasks { get { return _CompletedSubtasks; } set { if (_CompletedSubtasks != value) { _CompletedSubtasks = value; OnPropertyChanged(nameof(CompletedSubtasks)); } } }
        private int _SubtasksProgress;
        public int SubtasksProgress { get { return _SubtasksProgress; } set { if (_SubtasksProgress != value) { _SubtasksProgress = value; OnPropertyChanged(nameof(SubtasksProgress)); } } }
        /// <summary>
        /// Starts empty. Nothing here clears SelectedAttachment when an attachment is removed from
        /// this list.
        /// </summary>
        private ObservableCollection<AttachmentViewModel> _Attachments = new ObservableCollection<AttachmentViewModel>();
        public ObservableCollection<AttachmentViewModel> Attachments { get { return _Attachments; } set { if (_Attachments != value) { _Attachments = value; OnPropertyChanged(nameof(Attachments)); } } }
        private AttachmentViewModel _SelectedAttachment;
        public AttachmentViewModel SelectedAttachment { get { return _SelectedAttachment; } set { if (_SelectedAttachment != value) { _SelectedAttachment = value; OnPropertyChanged(nameof(SelectedAttachment)); } } }
        /// <summary>
        /// An int with no range check here; the setter accepts any value.
        /// </summary>
        private int _AttachmentsTransferPercents;
        public int AttachmentsTransferPercents { get { return _AttachmentsTransferPercents; } set { if (_AttachmentsTransferPercents != value) { _AttachmentsTransferPercents = value; OnPropertyChanged(nameof(AttachmentsTransferPercents)); } } }
        /// <summary>
        /// TaskComments holds the comment entries, while CommentCount, LastComment,
        /// LastCommentAuthor and LastCommentDate are separate summaries. Adding a comment to the
        /// list updates none of them.
        /// </summary>
        private ObservableCollection<CommentViewModel> _TaskComments = new ObservableCollection<CommentViewModel>();
        public ObservableCollection<CommentViewModel> TaskComments { get { return _TaskComments; } set { if (_TaskComments != value) { _TaskComments = value; OnPropertyChanged(nameof(TaskComments)); } } }
        private string _CommentContent;
        public string CommentContent { get { return _CommentContent; } set { if (_CommentContent != value) { _CommentContent = value; OnPropertyChanged(nameof(CommentContent)); } } }
        /// <summary>
        /// Kept as text rather than a number, so equality is by string: assigning "3" over "3"
        /// raises nothing.
        /// </summary>
        private string _CommentCount;
        public string CommentCount { get { return _CommentCount; } set { if (_CommentCount != value) { _CommentCount = value; OnPropertyChanged(nameof(CommentCount)); } } }
        private string _LastComment;
        public string LastComment { get { return _LastComment; } set { if (_LastComment != value) { _LastComment = value; OnPropertyChanged(nameof(LastComment)); } } }
        private string _LastCommentAuthor;
        public string LastCommentAuthor { get { return _LastCommentAuthor; } set { if (_LastCommentAuthor != value) { _LastCommentAuthor = value; OnPropertyChanged(nameof(LastCommentAuthor)); } } }
        /// <summary>
        /// The date is also stored as text, so any formatting happens before it is assigned.
        /// </summary>
        private string _LastCommentDate;
        public string LastCommentDate { get { return _LastCommentDate; } set { if (_LastCommentDate != value) { _LastCommentDate = value; OnPropertyChanged(nameof(LastCommentDate)); } } }
        private ObservableCollection<WorkLogItemViewModel> _TaskActivities = new ObservableCollection<WorkLogItemViewModel>();
        public ObservableCollection<WorkLogItemViewModel> TaskActivities { get { return _TaskActivities; } set { if (_TaskActivities != value) { _TaskActivities = value; OnPropertyChanged(nameof(TaskActivities)); } } }
        /// <summary>
        /// TotalTime and ChildrenTimeSum default to TimeSpan.Zero and are not summed from
        /// TaskActivities here.
        /// </summary>
        private TimeSpan _TotalTime;
        public TimeSpan TotalTime { get { return _TotalTime; } set { if (_TotalTime != value) { _TotalTime = value; OnPropertyChanged(nameof(TotalTime)); } } }
        private TimeSpan _ChildrenTimeSum;
        public TimeSpan ChildrenTimeSum { get { return _ChildrenTimeSum; } set { if (_ChildrenTimeSum != value) { _ChildrenTimeSum = value; OnPropertyChanged(nameof(ChildrenTimeSum)); } } }
        private ObservableCollection<ChangelogViewModel> _TaskChanges = new ObservableCollection<ChangelogViewModel>();
        public ObservableCollection<ChangelogViewModel> TaskChanges { get { return _TaskChanges; } set { if (_TaskChanges != value) { _TaskChanges = value; OnPropertyChanged(nameof(TaskChanges)); } } }
        /// <summary>
        /// Created with the view model, so it is non-null unless replaced.
        /// </summary>
        private InteractionRequest<object> _ScrollRequest = new InteractionRequest<object>();
        public InteractionRequest<object> ScrollRequest { get { return _ScrollRequest; } set { if (_ScrollRequest != value) { _ScrollRequest = value; OnPropertyChanged(nameof(ScrollRequest)); } } }
        /// <summary>
        /// Starts null and, unlike the ICommand properties below, notifies when replaced.
        /// </summary>
        private IListDropCommand _DropSubtaskCommand;
        public IListDropCommand DropSubtaskCommand { get { return _DropSubtaskCommand; } set { if (_DropSubtaskCommand != value) { _DropSubtaskCommand = value; OnPropertyChanged(nameof(DropSubtaskCommand)); } } }
        /// <summary>
        /// Auto-properties with no change notification: a command assigned after the view has read
        /// the property is not announced.
        /// </summary>
        public ICommand HideDetailsCommand { get; set; }
        public ICommand NavigateBackCommand { get; set; }
        public ICommand ReloadDetails { get; set; }
        public ICommand CloseHasChangedNotification { get; set; }
        public ICommand AddAlertCommand { get; set; }
        public ICommand RemoveAlertCommand { get; set; }
        public ICommand RemoveDueDateCommand { get; set; }
        public ICommand PlusToEstimationCommand { get; set; }
        public ICommand MinusToEstimationCommand { get; set; }
        public ICommand PlusToComplexityCommand { get; set; }
        public ICommand MinusToComplexityCommand { get; set; }
        public ICommand ManageTeamCommand { get; set; }
        public ICommand FollowTaskCommand { get; set; }
        public ICommand UnfollowTaskCommand { get; set; }
        public ICommand AddSubtaskCommand { get; set; }
        public ICommand AddTaskActivityCommand { get; set; }
        public ICommand AddAttachmentCommand { get; set; }
        public ICommand SaveAttachmentCommand { get; set; }
        public ICommand UpdateAttachmentCommand { get; set; }
        public ICommand DeleteAttachmentCommand { get; set; }
        public ICommand AddComment { get; set; }
        public ICommand SendTaskToMail { get; set; }
    }
}
