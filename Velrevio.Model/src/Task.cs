/*
 * Models a task card as a bindable object whose Ids and object links are kept consistent in both
 * directions. Each primitive setter raises PropertyChanged only on a real change. The Workspace,
 * AssignedTo and ParentTask setters move the task between the owners' lists and copy the owner's
 * Id. Each child collection that is a FixupCollection runs a handler that sets or clears the
 * item's back link as items come and go. ParentTask and ChildTasks call each other, and the
 * reference checks in both stop that loop after one round.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Newtonsoft.Json;
using Velrevio.Common;
using Velrevio.Model.Data;

namespace Velrevio.Model
{
    /// <summary>
    /// A task card of a workspace. Assigning Workspace, AssignedTo, ParentTask or Category keeps the
    /// owner's list and the matching Id in step; the Fields, Attachments, Comments, MemberMaps and
    /// ChildTasks lists set the item's Task (ParentTask) when an item is added.
    /// </summary>
    public class Task : IOrderable, INotifyPropertyChanged
    {
        /// <summary>The name a task gets when it is added without one (localized).</summary>
        public static string NewTaskName { get { return Common.Localization.ResourceManager.Current.GetString("Task.DefaultName"); } }

        #region Primitive Properties
        private Guid _Id;
        /// <summary>
        /// Changing Id later does not update the ParentTaskId of children already linked, or any Id
        /// copied elsewhere; those copies are taken only when a link is assigned.
        /// </summary>
        public Guid Id { get { return _Id; } set { if (_Id != value) { _Id = value; OnPropertyChanged("Id"); } } }
        private int _Order;
        public int Order { get { return _Order; } set { if (_Order != value) { _Order = value; OnPropertyChanged("Order"); } } }
        private string _Name;
        public string Name { get { return _Name; } set { if (_Name != value) { _Name = value; OnPropertyChanged("Name"); } } }
        private string _Description;
        public string Description { get { return _Description; } set { if (_Description != value) { _Description = value; OnPropertyChanged("Description"); } } }
        private bool _IsComplete;
        public bool IsComplete { get { return _IsComplete; } set { if (_IsComplete != value) { _IsComplete = value; OnPropertyChanged("IsComplete"); } } }
        private Guid? _AssignedToId;
        /// <summary>
        /// AssignedToId and ParentTaskId can be set directly without touching the links, so an Id
        /// and its object can disagree until the link is next assigned.
        /// </summary>
        public Guid? AssignedToId { get { return _AssignedToId; } set { if (_AssignedToId != value) { _AssignedToId = value; OnPropertyChanged("AssignedToId"); } } }
        private Guid? _ParentTaskId;
        public Guid? ParentTaskId { get { return _ParentTaskId; } set { if (_ParentTaskId != value) { _ParentTaskId = value; OnPropertyChanged("ParentTaskId"); } } }
        private Guid _WorkspaceId;
        public Guid WorkspaceId { get { return _WorkspaceId; } set { if (_WorkspaceId != value) { _WorkspaceId = value; OnPropertyChanged("WorkspaceId"); } } }
        private string _CreatedBy;
        public string CreatedBy { get { return _CreatedBy; } set { if (_CreatedBy != value) { _CreatedBy = value; OnPropertyChanged("CreatedBy"); } } }
        private DateTime _CreatedDate;
        public DateTime CreatedDate { get { return _CreatedDate; } set { if (_CreatedDate != value) { _CreatedDate = value; OnPropertyChanged("CreatedDate"); } } }
        private double? _StoryPoints;
        public double? StoryPoints { get { return _StoryPoints; } set { if (_StoryPoints != value) { _StoryPoints = value; OnPropertyChanged("StoryPoints"); } } }
        private double? _Estimation;
        public double? Estimation { get { return _Estimation; } set { if (_Estimation != value) { _Estimation = value; OnPropertyChanged("Estimation"); } } }
        /// <summary>
        /// Estimation is read as hours: 1.5 gives 01:30:00 and null gives zero. It is computed on
        /// each read, and no PropertyChanged is raised for it when Estimation changes.
        /// </summary>
        public TimeSpan EstimationTimeSpan { get { return TimeSpan.FromHours(Estimation ?? 0); } }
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
        public DateTime? EndDate { get { return _EndDate; } set { if (_EndDate != value) { _EndDate = value; OnPropertyChanged("EndDate"); } } }
        #endregion

        #region Navigation Properties
        private Workspace _workspace;
        public virtual Workspace Workspace
        {
            get { return _workspace; }
            set
            {
                if (!ReferenceEquals(_workspace, value))
                {
                    var previousValue = _workspace;
                    // _workspace is stored before the lists are touched, so if adding to the new
                    // workspace's Tasks leads back into this setter, the reference check returns
                    // at once. The Contains checks keep the task from being listed twice.
                    _workspace = value;
                    if (previousValue != null && previousValue.Tasks.Contains(this)) previousValue.Tasks.Remove(this);
                    // Unlike AssignedTo and ParentTask, assigning null keeps WorkspaceId (a
                    // non-nullable Guid) and raises no PropertyChanged for Workspace.
                    if (value != null)
                    {
                        if (!value.Tasks.Contains(this)) value.Tasks.Add(this);
                        if (WorkspaceId != value.Id) WorkspaceId = value.Id;
                    }
                }
            }
        }

        private WorkspaceMember _assignedTo;
        public virtual WorkspaceMember AssignedTo
        {
            get { return _assignedTo; }
            set
            {
                if (!ReferenceEquals(_assignedTo, value))
                {
                    var previousValue = _assignedTo;
                    _assignedTo = value;
                    if (previousValue != null && previousValue.Tasks.Contains(this)) previousValue.Tasks.Remove(this);
                    if (value != null)
                    {
                        if (!value.Tasks.Contains(this)) value.Tasks.Add(this);
                        if (AssignedToId != value.Id) AssignedToId = value.Id;
                    }
                    else if (AssignedToId != null)
                        AssignedToId = null;
                    // The link's own notification comes last, after AssignedToId has changed, so a
                    // handler for AssignedTo sees both values in step.
                    OnPropertyChanged("AssignedTo");
                }
            }
        }

        private Task _parentTask;
        public virtual Task ParentTask
        {
            get { return _parentTask; }
            set
            {
                if (!ReferenceEquals(_parentTask, value))
                {
                    var previousValue = _parentTask;
                    _parentTask = value;
                    // Removing from the old parent's list fires its FixupChildTasks too. That
                    // handler only clears a task still pointing at that parent, and this task
                    // already points at the new value.
                    if (previousValue != null && previousValue.ChildTasks.Contains(this)) previousValue.ChildTasks.Remove(this);
                    if (value != null)
                    {
                        // Trace: T.ParentTask = P stores P first, then P.ChildTasks.Add(T) fires
                        // FixupChildTasks, which sets T.ParentTask = P again. That call sees the
                        // same reference and returns, so the loop ends.
                        if (!value.ChildTasks.Contains(this)) value.ChildTasks.Add(this);
                        if (ParentTaskId != value.Id) ParentTaskId = value.Id;
                    }
                    else if (ParentTaskId != null)
                        ParentTaskId = null;
                    OnPropertyChanged("ParentTask");
                }
            }
        }

        private Category _category;
        public virtual Category Category
        {
            get { return _category; }
            set
            {
                if (!ReferenceEquals(_category, value))
                {
                    _category = value;
                    // Category is one-way: no list on Category is updated, and assigning null
                    // keeps CategoryId.
                    if (value != null && CategoryId != value.Id) CategoryId = value.Id;
                    OnPropertyChanged("Category");
                }
            }
        }

        private ObservableCollection<Task> _childTasks;
        public virtual ObservableCollection<Task> ChildTasks
        {
            // The getter creates the list through the setter rather than the field, so the lazily
            // made FixupCollection gets its handler. Every collection property below follows the
            // same pattern.
            get { return _childTasks ?? (ChildTasks = new FixupCollection<Task>()); }
            // Replacing the collection does not touch items already in the old or new list; their
            // links change only on later adds and removes.
            set { Replace(ref _childTasks, value, FixupChildTasks); }
        }

        private ObservableCollection<TaskField> _fields;
        public virtual ObservableCollection<TaskField> Fields
        {
            get { return _fields ?? (Fields = new FixupCollection<TaskField>()); }
            set { Replace(ref _fields, value, FixupFields); }
        }

        private ObservableCollection<Attachment> _attachments;
        public virtual ObservableCollection<Attachment> Attachments
        {
            get { return _attachments ?? (Attachments = new FixupCollection<Attachment>()); }
            set { Replace(ref _attachments, value, FixupAttachments); }
        }

        private ObservableCollection<Comment> _comments;
        public virtual ObservableCollection<Comment> Comments
        {
            get { return _comments ?? (Comments = new FixupCollection<Comment>()); }
            set { Replace(ref _comments, value, FixupComments); }
        }

        private ObservableCollection<NotifyMap> _memberMaps;
        public virtual ObservableCollection<NotifyMap> MemberMaps
        {
            get { return _memberMaps ?? (MemberMaps = new FixupCollection<NotifyMap>()); }
            set { Replace(ref _memberMaps, value, FixupMemberMaps); }
        }

        /// <summary>
        /// Fixed to the ChildTasks collection present on first read.
        /// </summary>
        OrderedCollectionView<Task> orderedChildTasks = null;
        /// <summary>
        /// JsonIgnore keeps this derived view, and OrderedComments below, out of JSON output.
        /// </summary>
        [JsonIgnore]
        public OrderedCollectionView<Task> OrderedChildTasks
        {
            get { return orderedChildTasks ?? (orderedChildTasks = new OrderedCollectionView<Task>(ChildTasks)); }
        }

        /// <summary>
        /// Comments oldest first.
        /// </summary>
        [JsonIgnore]
        public IEnumerable<Comment> OrderedComments
        {
            // The list is sorted anew on each enumeration. OrderBy is stable, so comments with the
            // same Date keep their list order.
            get { return Comments.OrderBy(c => c.Date); }
        }

        /// <summary>
        /// The custom field of that name, or null.
        /// </summary>
        public TaskField Field(string name)
        {
            // The match is exact and case-sensitive (string ==). With two fields of one name, the
            // first in Fields wins.
            return Fields.FirstOrDefault(f => f.Name == name);
        }
        #endregion

        #region Association Fixup
        /// <summary>
        /// Like the other entities, only a FixupCollection gets the handler; a plain collection
        /// assigned here leaves its items' links alone.
        /// </summary>
        private static void Replace<T>(ref ObservableCollection<T> field, ObservableCollection<T> value, NotifyCollectionChangedEventHandler handler)
        {
            // Passing the same instance does nothing, which also stops the handler from being
            // attached twice.
            if (ReferenceEquals(field, value)) return;
            var previousValue = field as FixupCollection<T>;
            // Detaching from the old list means its later changes no longer rewrite this task's
            // items.
            if (previousValue != null) previousValue.CollectionChanged -= handler;
            field = value;
            var newValue = value as FixupCollection<T>;
            if (newValue != null) newValue.CollectionChanged += handler;
        }

        private void FixupChildTasks(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Adding a task sets its ParentTask, which also removes it from the list of any
            // previous parent.
            if (e.NewItems != null)
                foreach (Task item in e.NewItems) item.ParentTask = this;
            // Worked case: T in A.ChildTasks is added to B.ChildTasks. B's handler sets
            // T.ParentTask = B, whose setter removes T from A. A's handler then sees T pointing at
            // B, not A, and leaves it alone. The ReferenceEquals check is what keeps that move
            // from ending with no parent.
            if (e.OldItems != null)
                foreach (Task item in e.OldItems) if (ReferenceEquals(item.ParentTask, this)) item.ParentTask = null;
        }

        private void FixupFields(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Each added field is pointed at this task. The same check as in FixupChildTasks keeps
            // a field that moved to another task from being cleared when the old list removes it.
            if (e.NewItems != null)
                foreach (TaskField item in e.NewItems) item.Task = this;
            if (e.OldItems != null)
                foreach (TaskField item in e.OldItems) if (ReferenceEquals(item.Task, this)) item.Task = null;
        }

        /// <summary>
        /// Attachments follow the same pattern: Task is set on add and cleared on remove only while
        /// it still points here.
        /// </summary>
        private void FixupAttachments(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
                foreach (Attachment item in e.NewItems) item.Task = this;
            if (e.OldItems != null)
                foreach (Attachment item in e.OldItems) if (ReferenceEquals(item.Task, this)) item.Task = null;
        }

        private void FixupComments(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Comments follow the same set-on-add, clear-if-still-ours rule.
            if (e.NewItems != null)
                foreach (Comment item in e.NewItems) item.Task = this;
            if (e.OldItems != null)
                foreach (Comment item in e.OldItems) if (ReferenceEquals(item.Task, this)) item.Task = null;
        }

        private void FixupMemberMaps(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Member maps follow the same set-on-add, clear-if-still-ours rule.
            if (e.NewItems != null)
                foreach (NotifyMap item in e.NewItems) item.Task = this;
            if (e.OldItems != null)
                foreach (NotifyMap item in e.OldItems) if (ReferenceEquals(item.Task, this)) item.Task = null;
        }
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Property names are literal strings; a renamed property needs its string changed, or
        /// bindings miss the update.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
