/*
 * Holds one swim lane within a board section, with its ordered columns and per-member limits.
 * Scalar properties raise PropertyChanged only on real changes. Section, Columns and MemberLimits
 * keep both ends of their relationships in step. Setting Section moves the lane between sections'
 * Lanes and syncs SectionId. Adding or removing items in Columns or MemberLimits points each
 * item's back-reference at this lane or clears it. The collection-side handlers and
 * BoardColumn.FixupLane call into each other, and they stop because each side checks for an
 * existing reference or membership before changing it.
 */
using Velrevio.Common;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Velrevio.Model
{
    /// <summary>
    /// Keeps track of a single swim lane.
    /// </summary>
    public class BoardLane : IOrderable, INotifyPropertyChanged
    {
        #region Properties
         private Guid _Id;
        
        
        
        
        private int _Order;
        
        
        
        
        private string _Name;
        
        
        
        
        private string _DefinitionOfDone;
        
        
        
        
        private Nullable<int> _Limit;
        
        
        
        
        private Guid _SectionId;
        
        
        
        
        private string _CreatedBy;
        
        
        
        
        private System.DateTime _CreatedDate;
        
        
        
        
        private bool _ShowInMyTasks;
        
        
        
        
        private int _LaneState;
        
        
        
        
        private string _Color;
        
        
            /// <summary>
            /// Backing fields for the navigation properties. The two collections are created on
            /// first read by their getters.
            /// </summary>
            private BoardSection _section;
            private System.Collections.ObjectModel.ObservableCollection<BoardColumn> _columns;
            private System.Collections.ObjectModel.ObservableCollection<LaneMemberLimit> _memberLimits;
        #endregion
    
        #region OrderedCollections

        /// <summary>
        /// Cached ordered view; built once, on first use.
        /// </summary>
        Velrevio.Common.OrderedCollectionView<BoardColumn> orderedColumns = null;

        /// <summary>
        /// Wraps whatever Columns returns at first access and then reuses that view. Excluded from
        /// JSON so only the raw Columns collection is serialized.
        /// </summary>
        [JsonIgnore]
        public Velrevio.Common.OrderedCollectionView<BoardColumn> OrderedColumns
        {
            get
            {
                if (orderedColumns == null)
                    orderedColumns = new Velrevio.Common.OrderedCollectionView<BoardColumn>(this.Columns);
                return orderedColumns;
            }
        }
        #endregion

        #region INotify
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
public Guid Id
        {
            get
            {
                return _Id;
            }
            set
            {
                if (_Id != value)
                {
                    _Id = value;
                    OnPropertyChanged("Id");
                }
            }
        }
public int Order
        {
            get
            {
                return _Order;
            }
            set
            {
                if (_Order != value)
                {
                    _Order = value;
                    OnPropertyChanged("Order");
                }
            }
        }
public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                if (_Name != value)
                {
                    _Name = value;
                    OnPropertyChanged("Name");
                }
            }
        }
public string DefinitionOfDone
        {
            get
            {
                return _DefinitionOfDone;
            }
            set
            {
                if (_DefinitionOfDone != value)
                {
                    _DefinitionOfDone = value;
                    OnPropertyChanged("DefinitionOfDone");
                }
            }
        }
public Nullable<int> Limit
        {
            get
            {
                return _Limit;
            }
            set
            {
                // != on int? treats null and a number as different and two nulls as equal. Null to
                // null raises nothing, and null to 5 raises "Limit".
                if (_Limit != value)
                {
                    _Limit = value;
                    OnPropertyChanged("Limit");
                }
            }
        }
public Guid SectionId
        {
            get
            {
                return _SectionId;
            }
            set
            {
                if (_SectionId != value)
                {
                    _SectionId = value;
                    OnPropertyChanged("SectionId");
                }
            }
        }
public string CreatedBy
        {
            get
            {
                return _CreatedBy;
            }
            set
            {
                if (_CreatedBy != value)
                {
                    _CreatedBy = value;
                    OnPropertyChanged("CreatedBy");
                }
            }
        }
public System.DateTime CreatedDate
        {
            get
            {
                return _CreatedDate;
            }
            set
            {
                if (_CreatedDate != value)
                {
                    _CreatedDate = value;
                    OnPropertyChanged("CreatedDate");
                }
            }
        }
public bool ShowInMyTasks
        {
            get
            {
                return _ShowInMyTasks;
            }
            set
            {
                if (_ShowInMyTasks != value)
                {
                    _ShowInMyTasks = value;
                    OnPropertyChanged("ShowInMyTasks");
                }
            }
        }
public int LaneState
        {
            get
            {
                return _LaneState;
            }
            set
            {
                if (_LaneState != value)
                {
                    _LaneState = value;
                    OnPropertyChanged("LaneState");
                }
            }
        }
public string Color
        {
            get
            {
                return _Color;
            }
            set
            {
                if (_Color != value)
                {
                    _Color = value;
                    OnPropertyChanged("Color");
                }
            }
        }
        
        public virtual BoardSection Section
        {
            get
            {
                return _section;
            }
            set
            {
                // The new reference is stored before FixupSection runs, in the same order
                // BoardColumn.Lane uses for the same reason.
                if(!object.ReferenceEquals(_section, value))
                {
                    var previousValue = this._section;
                    _section = value;
                    FixupSection(previousValue);
                }
            }
        }
        public virtual System.Collections.ObjectModel.ObservableCollection<BoardColumn> Columns
        {
            get
            {
                // The collection is created lazily as a FixupCollection with FixupColumns already
                // subscribed. Columns added through the getter therefore always get their Lane
                // set.
                if (_columns == null)
                {
                    var newCollection = new Data.FixupCollection<BoardColumn>();
                    newCollection.CollectionChanged += FixupColumns;
                    _columns = newCollection;
                }
                return _columns;
            }
            set
            {
                // Replacing the collection moves the FixupColumns subscription from the old
                // collection to the new one, but only when they are FixupCollection instances. A
                // plain ObservableCollection is stored without a handler. Items already inside the
                // assigned collection are not fixed up; only later changes are.
                if (!Object.ReferenceEquals(_columns, value))
                {
                    var previousValue = _columns as Data.FixupCollection<BoardColumn>;
                    if (previousValue != null)
                    {
                        previousValue.CollectionChanged -= FixupColumns;
                    }
                    _columns = value;
                    var newValue = value as Data.FixupCollection<BoardColumn>;
                    if (newValue != null)
                    {
                        newValue.CollectionChanged += FixupColumns;
                    }
                }
            }
        }
        public virtual System.Collections.ObjectModel.ObservableCollection<LaneMemberLimit> MemberLimits
        {
            get
            {
                // Same lazy creation and handler wiring as Columns, here for LaneMemberLimit items
                // and their BoardLane reference.
                if (_memberLimits == null)
                {
                    var newCollection = new Data.FixupCollection<LaneMemberLimit>();
                    newCollection.CollectionChanged += FixupMemberLimits;
                    _memberLimits = newCollection;
                }
                return _memberLimits;
            }
            set
            {
                // Same swap rules as the Columns setter: the handler follows only FixupCollection
                // instances, and items already present are left unchanged.
                if (!Object.ReferenceEquals(_memberLimits, value))
                {
                    var previousValue = _memberLimits as Data.FixupCollection<LaneMemberLimit>;
                    if (previousValue != null)
                    {
                        previousValue.CollectionChanged -= FixupMemberLimits;
                    }
                    _memberLimits = value;
                    var newValue = value as Data.FixupCollection<LaneMemberLimit>;
                    if (newValue != null)
                    {
                        newValue.CollectionChanged += FixupMemberLimits;
                    }
                }
            }
        }

        #region Association Fixup
        
        /// <summary>
        /// Mirrors BoardColumn.FixupLane one level up. The lane leaves the previous section's
        /// Lanes, joins the new section's Lanes if it is not already there, and takes the section's
        /// Id. A null Section only detaches the lane and keeps SectionId.
        /// </summary>
        private void FixupSection(BoardSection previousValue)
        {
            if (previousValue != null && previousValue.Lanes.Contains(this))
            {
                previousValue.Lanes.Remove(this);
            }
            if (Section != null)
            {
                if (!Section.Lanes.Contains(this))
                {
                    Section.Lanes.Add(this);
                }
                if (SectionId != Section.Id)
                {
                    SectionId = Section.Id;
                }
            }
        }
        
        /// <summary>
        /// Runs on every change to Columns. Calling lane.Columns.Add(col) sets col.Lane = this.
        /// FixupLane then finds col already in Columns, so it does not add it again, and it only
        /// updates LaneId.
        /// </summary>
        private void FixupColumns(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (BoardColumn item in e.NewItems)
                {
                    item.Lane = this;
                }
            }
            if (e.OldItems != null)
            {
                foreach (BoardColumn item in e.OldItems)
                {
                    // The check stops the handler from clearing a column that has already moved to
                    // another lane. In that move, the old lane's Remove fires after col.Lane
                    // already points at the new lane.
                    if (ReferenceEquals(item.Lane, this))
                    {
                    item.Lane = null;
                    }
                }
            }
        }
        
        /// <summary>
        /// Same pattern as FixupColumns for member limits. Added items get BoardLane = this, and
        /// removed items are cleared only if they still point here.
        /// </summary>
        private void FixupMemberLimits(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (LaneMemberLimit item in e.NewItems)
                {
                    item.BoardLane = this;
                }
            }
            if (e.OldItems != null)
            {
                foreach (LaneMemberLimit item in e.OldItems)
                {
                    if (ReferenceEquals(item.BoardLane, this))
                    {
                    item.BoardLane = null;
                    }
                }
            }
        }
        #endregion
        #endregion

    }
}
