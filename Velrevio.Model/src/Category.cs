/*
 * Models a workspace category as a node in a tree whose links are kept two-way. Setting
 * ParentCategory or Workspace removes the category from the old owner's collection, adds it to the
 * new one and copies the owner's Id. Adding to or removing from ChildCategories calls back into
 * each child's ParentCategory through FixupChildCategories. NamePath is built from the parent
 * chain and a user setting, and FindCategoryInTree walks the same child links depth first.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Velrevio.Common.Utils;
using Velrevio.Model.Data;

namespace Velrevio.Model
{
    /// <summary>
    /// Task category of a workspace; categories form a tree through ParentCategory/ChildCategories
    /// and Workspace.Categories holds all of them. Workspace and ParentCategory are left out of the
    /// XAML snapshot the category commands take; they are linked again by their Ids.
    /// </summary>
    public class Category : INotifyPropertyChanged
    {
        private Guid _Id;
        public Guid Id { get { return _Id; } set { if (_Id != value) { _Id = value; OnPropertyChanged("Id"); } } }
        private string _Name;
        /// <summary>
        /// Name also raises NamePath because the path ends with the name. Only this category's
        /// NamePath is raised, not its descendants'.
        /// </summary>
        public string Name { get { return _Name; } set { if (_Name != value) { _Name = value; OnPropertyChanged("Name"); OnPropertyChanged("NamePath"); } } }
        private string _SyncId;
        public string SyncId { get { return _SyncId; } set { if (_SyncId != value) { _SyncId = value; OnPropertyChanged("SyncId"); } } }
        private string _Color;
        public string Color { get { return _Color; } set { if (_Color != value) { _Color = value; OnPropertyChanged("Color"); } } }
        private Guid? _ParentCategoryId;
        public Guid? ParentCategoryId { get { return _ParentCategoryId; } set { if (_ParentCategoryId != value) { _ParentCategoryId = value; OnPropertyChanged("ParentCategoryId"); } } }
        private Guid? _WorkspaceId;
        public Guid? WorkspaceId { get { return _WorkspaceId; } set { if (_WorkspaceId != value) { _WorkspaceId = value; OnPropertyChanged("WorkspaceId"); } } }

        /// <summary>
        /// The name, led by the parents' names when the user chose to see the full category path.
        /// </summary>
        public string NamePath
        {
            // Recursive through the parent chain when the setting is on: "Bugs" under "Work" under
            // the root "All" yields "All / Work / Bugs". With the setting off it yields "Bugs".
            get { return UserSettings.ShowFullCategoryPath && ParentCategory != null ? ParentCategory.NamePath + " / " + Name : Name; }
        }

        /// <summary>
        /// Tells the views to read NamePath again (the full path setting changed).
        /// </summary>
        public void NotifyCategoryChanges()
        {
            OnPropertyChanged("NamePath");
        }

        private Workspace _workspace;
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual Workspace Workspace
        {
            get { return _workspace; }
            set
            {
                if (!ReferenceEquals(_workspace, value))
                {
                    var previousValue = _workspace;
                    _workspace = value;
                    if (previousValue != null && previousValue.Categories.Contains(this)) previousValue.Categories.Remove(this);
                    if (value != null)
                    {
                        if (!value.Categories.Contains(this)) value.Categories.Add(this);
                        // Setting null detaches the category from the old workspace but leaves
                        // WorkspaceId at its old value.
                        if (WorkspaceId != value.Id) WorkspaceId = value.Id;
                    }
                }
            }
        }

        private Category _parentCategory;
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual Category ParentCategory
        {
            get { return _parentCategory; }
            set
            {
                if (!ReferenceEquals(_parentCategory, value))
                {
                    var previousValue = _parentCategory;
                    // The field is assigned before the removal, and that order matters. The
                    // removal runs the old parent's FixupChildCategories, which clears
                    // ParentCategory only if it still points to the old parent. Since it already
                    // points to the new parent, the new link survives.
                    _parentCategory = value;
                    if (previousValue != null && previousValue.ChildCategories.Contains(this)) previousValue.ChildCategories.Remove(this);
                    if (value != null)
                    {
                        // Adding runs the new parent's FixupChildCategories, which sets
                        // ParentCategory back to this same parent; the reference check at the top
                        // makes that nested set return at once. Setting null leaves
                        // ParentCategoryId unchanged.
                        if (!value.ChildCategories.Contains(this)) value.ChildCategories.Add(this);
                        if (ParentCategoryId != value.Id) ParentCategoryId = value.Id;
                    }
                    OnPropertyChanged("ParentCategory");
                    OnPropertyChanged("NamePath");
                }
            }
        }

        private ObservableCollection<Category> _childCategories;
        public virtual ObservableCollection<Category> ChildCategories
        {
            get
            {
                // The collection is created on first read. FixupCollection skips items it already
                // holds and clears them one by one, so every child passes through the fixup.
                if (_childCategories == null)
                {
                    var newCollection = new FixupCollection<Category>();
                    newCollection.CollectionChanged += FixupChildCategories;
                    _childCategories = newCollection;
                }
                return _childCategories;
            }
            set
            {
                if (!ReferenceEquals(_childCategories, value))
                {
                    // Only a FixupCollection gets the fixup handler. A plain collection assigned
                    // here is used as is, and its adds and removes leave the children's
                    // ParentCategory untouched. Items already in a newly assigned collection are
                    // not fixed up either.
                    var previousValue = _childCategories as FixupCollection<Category>;
                    if (previousValue != null) previousValue.CollectionChanged -= FixupChildCategories;
                    _childCategories = value;
                    var newValue = value as FixupCollection<Category>;
                    if (newValue != null) newValue.CollectionChanged += FixupChildCategories;
                }
            }
        }

        private void FixupChildCategories(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
                foreach (Category item in e.NewItems) item.ParentCategory = this;
            if (e.OldItems != null)
                foreach (Category item in e.OldItems) if (ReferenceEquals(item.ParentCategory, this)) item.ParentCategory = null;
        }

        /// <summary>
        /// First category of the given ones or of their subtrees (depth first) that matches, or null.
        /// </summary>
        public static Category FindCategoryInTree(IQueryable<Category> categories, Func<Category, bool> match)
        {
            // Search is pre-order: each category is tested before its children, and each level is
            // materialized with ToList first. For roots A (child A1) and B, a match on B tests A,
            // then A1, then B. No match, or an empty input, gives null.
            foreach (var category in categories.ToList())
            {
                if (match(category))
                    return category;
                var found = FindCategoryInTree(category.ChildCategories.AsQueryable(), match);
                if (found != null)
                    return found;
            }
            return null;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
