/*
 * Holds a workspace's scalar fields with change notification, and owns four child collections
 * (boards, members, tasks, categories) that keep each child's Workspace back-reference in step
 * with membership. Each collection is created lazily as a FixupCollection whose CollectionChanged
 * event runs the matching Fixup handler. The setters move that subscription when a collection is
 * swapped. Read-only ordered views wrap Boards, Tasks and Members and are kept out of JSON, and
 * GetCategoryCount walks the category tree to count every node.
 */
using Velrevio.Common;
using Velrevio.Model.Data;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;

namespace Velrevio.Model
{
    /// <summary>
    /// Represents a landscape.
    /// Contains a collection of boards
    /// </summary>
    public class Workspace : INotifyPropertyChanged
    {
        private Guid _Id;

        public Guid Id
        {
            get { return _Id; }
            set
            {
                // Equal values return early, so PropertyChanged fires only on a real change; every
                // scalar property in this class follows the same pattern.
                if (_Id != value)
                {
                    _Id = value;
                    OnPropertyChanged("Id");
                }
            }
        }

        private string _Name;

        public string Name
        {
            get { return _Name; }
            set
            {
                // String inequality compares by value, so assigning an equal but distinct string
                // instance raises no event.
                if (_Name != value)
                {
                    _Name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        private bool _ForcePermissions;

        public bool ForcePermissions
        {
            get { return _ForcePermissions; }
            set
            {
                if (_ForcePermissions != value)
                {
                    _ForcePermissions = value;
                    OnPropertyChanged("ForcePermissions");
                }
            }
        }

        private string _CreatedBy;

        public string CreatedBy
        {
            get { return _CreatedBy; }
            set
            {
                if (_CreatedBy != value)
                {
                    _CreatedBy = value;
                    OnPropertyChanged("CreatedBy");
                }
            }
        }


        private DateTime _CreatedDate;

        public DateTime CreatedDate
        {
            get { return _CreatedDate; }
            set
            {
                if (_CreatedDate != value)
                {
                    _CreatedDate = value;
                    OnPropertyChanged("CreatedDate");
                }
            }
        }


        private ObservableCollection<Board> _boards;

        public virtual ObservableCollection<Board> Boards
        {
            get
            {
                // Boards never returns null: a null assigned through the setter is replaced by a
                // fresh empty collection on the next read.
                if (_boards == null)
                {
                    var newCollection = new FixupCollection<Board>();
                    newCollection.CollectionChanged += FixupBoards;
                    _boards = newCollection;
                }
                return _boards;
            }
            set
            {
                // Swapping collections moves the FixupBoards subscription from old to new, but
                // only for FixupCollection instances. A plain ObservableCollection gets no
                // handler, so later adds and removes on it leave Board.Workspace untouched. Boards
                // already inside the assigned collection are not re-pointed at this workspace
                // here.
                if (!ReferenceEquals(_boards, value))
                {
                    var previousValue = _boards as FixupCollection<Board>;
                    if (previousValue != null)
                    {
                        previousValue.CollectionChanged -= FixupBoards;
                    }
                    _boards = value;
                    var newValue = value as FixupCollection<Board>;
                    if (newValue != null)
                    {
                        newValue.CollectionChanged += FixupBoards;
                    }
                } 
            }
        }

        private ObservableCollection<WorkspaceMember> _members;

        public virtual ObservableCollection<WorkspaceMember> Members
        {
            get
            {
                if (_members == null)
                {
                    var newCollection = new FixupCollection<WorkspaceMember>();
                    newCollection.CollectionChanged += FixupMembers;
                    _members = newCollection;
                }
                return _members;
            }
            set
            {
                // Same subscription swap as Boards, applied to FixupMembers; only FixupCollection
                // instances take part.
                if (!ReferenceEquals(_members, value))
                {
                    var previousValue = _members as FixupCollection<WorkspaceMember>;
                    if (previousValue != null)
                    {
                        previousValue.CollectionChanged -= FixupMembers;
                    }
                    _members = value;
                    var newValue = value as FixupCollection<WorkspaceMember>;
                    if (newValue != null)
                    {
                        newValue.CollectionChanged += FixupMembers;
                    }
                } 
            }
        }


        private ObservableCollection<Task> _tasks;

        public virtual ObservableCollection<Task> Tasks
        {
            get
            {
                if (_tasks == null)
                {
                    var newCollection = new FixupCollection<Task>();
                    newCollection.CollectionChanged += FixupTasks;
                    _tasks = newCollection;
                }
                return _tasks;
            }
            set
            {
                // Same subscription swap, applied to FixupTasks.
                if (!ReferenceEquals(_tasks, value))
                {
                    var previousValue = _tasks as FixupCollection<Task>;
                    if (previousValue != null)
                    {
                        previousValue.CollectionChanged -= FixupTasks;
                    }
                    _tasks = value;
                    var newValue = value as FixupCollection<Task>;
                    if (newValue != null)
                    {
                        newValue.CollectionChanged += FixupTasks;
                    }
                } 
            }
        }

        private ObservableCollection<Category> _categories;

        public virtual ObservableCollection<Category> Categories
        {
            get
            {
                if (_categories == null)
                {
                    var newCollection = new FixupCollection<Category>();
                    newCollection.CollectionChanged += FixupCategories;
                    _categories = newCollection;
                }
                return _categories;
            }
            set
            {
                // Same subscription swap, applied to FixupCategories.
                if (!ReferenceEquals(_categories, value))
                {
                    var previousValue = _categories as FixupCollection<Category>;
                    if (previousValue != null)
                    {
                        previousValue.CollectionChanged -= FixupCategories;
                    }
                    _categories = value;
                    var newValue = value as FixupCollection<Category>;
                    if (newValue != null)
                    {
                        newValue.CollectionChanged += FixupCategories;
                    }
                } 
            }
        }
        
        // Visit all categories and get the count
        public int GetCategoryCount()
        {
            // Sums the subtree size of each top-level category, and an untouched Categories
            // collection gives 0 because the getter creates it empty. Example: roots A and F,
            // where A has children B, C and D and D has child E. A gives 1+1+1+(1+1)=5 and F gives
            // 1, for a total of 6.
            var count = 0;
            foreach(var c in this.Categories)
            {
                count += GetCategoryCount(c);
            }
            return count;
        }

        /// <summary>
        /// Recursive count method
        /// </summary>
        /// <param name="cat"></param>
        /// <returns></returns>
        private int GetCategoryCount(Category cat)
        {
            // Starts at 1 for the category itself, then adds each child's full subtree count.
            int count = 1;
            foreach(Category c in cat.ChildCategories)
            {
                count += GetCategoryCount(c);
            }
            return count;
        }
        
        #region Fixup Methods
    
        /// <summary>
        /// Added boards get this workspace as their Workspace, and removed boards have it cleared.
        /// Events that carry neither NewItems nor OldItems change no back-reference.
        /// </summary>
        private void FixupBoards(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (Board item in e.NewItems)
                {
                    item.Workspace = this;
                }
            }

            if (e.OldItems != null)
            {
                foreach (Board item in e.OldItems)
                {
                    // A board is cleared only if it still points here. A board already moved to
                    // another workspace before it left this collection keeps its new owner.
                    if (ReferenceEquals(item.Workspace, this))
                    {
                        item.Workspace = null;
                    }
                }
            }
        }

        /// <summary>
        /// Trace: adding member m to Members sets m.Workspace = this. m's setter then removes m
        /// from its previous workspace's Members, finds m already in this collection so does not
        /// add it again, and copies this Id into m.WorkspaceId.
        /// </summary>
        private void FixupMembers(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (WorkspaceMember item in e.NewItems)
                {
                    item.Workspace = this;
                }
            }

            if (e.OldItems != null)
            {
                foreach (WorkspaceMember item in e.OldItems)
                {
                    // When m.Workspace = other runs first, m's setter has already stored other
                    // before removing m from this collection, so this check fails and the new link
                    // stays.
                    if (ReferenceEquals(item.Workspace, this))
                    {
                        item.Workspace = null;
                    }
                }
            }
        }

        /// <summary>
        /// Same add/guarded-clear rule for the Workspace back-reference of tasks.
        /// </summary>
        private void FixupTasks(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (Task item in e.NewItems)
                {
                    item.Workspace = this;
                }
            }

            if (e.OldItems != null)
            {
                foreach (Task item in e.OldItems)
                {
                    if (ReferenceEquals(item.Workspace, this))
                    {
                        item.Workspace = null;
                    }
                }
            }
        }

        /// <summary>
        /// Same add/guarded-clear rule for top-level categories. Child categories reached only
        /// through ChildCategories are not touched here.
        /// </summary>
        private void FixupCategories(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (Category item in e.NewItems)
                {
                    item.Workspace = this;
                }
            }

            if (e.OldItems != null)
            {
                foreach (Category item in e.OldItems)
                {
                    if (ReferenceEquals(item.Workspace, this))
                    {
                        item.Workspace = null;
                    }
                }
            }
        }

        #endregion // Fixup Methods

        Common.OrderedCollectionView<Board> orderedBoards = null;
        /// <summary>
        /// Kept out of Newtonsoft.Json serialization so the view is not written alongside Boards.
        /// </summary>
        [JsonIgnore]
        public OrderedCollectionView<Board> OrderedBoards
        {
            get
            {
                // The view is built once over whatever Boards returns on first access, and a later
                // assignment to Boards does not rebuild it.
                if (orderedBoards == null)
                    orderedBoards = new OrderedCollectionView<Board>(Boards);
                return this.orderedBoards;
            }
        }

        Common.OrderedCollectionView<Task> orderedTasks = null;
        [JsonIgnore]
        public OrderedCollectionView<Task> OrderedTasks
        {
            get
            {
                // The view is built once over the Tasks collection present at first access.
                if (orderedTasks == null)
                    orderedTasks = new OrderedCollectionView<Task>(Tasks);
                return this.orderedTasks;
            }
        }

        Common.OrderedCollectionView<WorkspaceMember> orderedMembers = null;
        [JsonIgnore]
        public OrderedCollectionView<WorkspaceMember> OrderedMembers
        {
            get
            {
                // The view is built once over the Members collection present at first access.
                if (orderedMembers == null)
                    orderedMembers = new OrderedCollectionView<WorkspaceMember>(Members);
                return this.orderedMembers;
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with the given name. Nothing happens when no handler is attached.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name));
        }

    }
}
