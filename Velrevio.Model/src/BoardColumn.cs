/*
 * Holds one column of a swim lane and keeps its link to the owning BoardLane consistent from both
 * ends. Every property setter raises PropertyChanged only when the value really changes. Setting
 * Lane moves the column from the old lane's Columns to the new one's and copies the lane's Id into
 * LaneId. BoardLane.Columns does the reverse, so either side can be changed and the other follows.
 * IsMaster and IsDetail read through Lane and Lane.Section, so both must be set before those flags
 * are read.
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
    /// Keeps track of a columns within a swim lane.
    /// </summary>
    public class BoardColumn : IOrderable, INotifyPropertyChanged
    {
        #region Properties
         private Guid _Id;
        
        
        
        
        private int _Order;
        
        
        
        
        private bool _IsQueue;
        
        
        
        
        private Guid _LaneId;
        
        
        
        
        private string _CreatedBy;
        
        
        
        
        private System.DateTime _CreatedDate;
        
        
        
        
            /// <summary>
            /// Backing field for Lane; kept apart from LaneId so the object link and the stored key
            /// can be compared and brought back in step by FixupLane.
            /// </summary>
            private BoardLane _lane;
        #endregion
    
        /// <summary>
        /// Marks the first column (Order 0) of the first lane (Order 0) in a section that allows
        /// subtasks. The getter throws if Lane or Lane.Section is null.
        /// </summary>
        [JsonIgnore]
        public bool IsMaster
        {
            get { return (this.Order == 0 && this.Lane.Order == 0 && this.Lane.Section.AllowSubtasks); }
        }

        [JsonIgnore]
        public bool IsDetail
        {
            // The opposite of IsMaster within a subtask section. With lane Order 0 and column
            // Order 1 it is true, and IsMaster is false. When AllowSubtasks is false, both flags
            // are false.
            get { return (this.Lane.Section.AllowSubtasks && (this.Order != 0 || this.Lane.Order != 0)); }
        }

        #region INotify
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            // The local copy keeps a handler removed between the null check and the call from
            // leaving a null delegate to invoke.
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
                // Assigning the value already held raises no event. FixupLane depends on this when
                // it rewrites LaneId.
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
public bool IsQueue
        {
            get
            {
                return _IsQueue;
            }
            set
            {
                if (_IsQueue != value)
                {
                    _IsQueue = value;
                    OnPropertyChanged("IsQueue");
                }
            }
        }
public Guid LaneId
        {
            get
            {
                return _LaneId;
            }
            set
            {
                if (_LaneId != value)
                {
                    _LaneId = value;
                    OnPropertyChanged("LaneId");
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
        
        public virtual BoardLane Lane
        {
            get
            {
                return _lane;
            }
            set
            {
                // _lane is assigned before the fixup runs. When the old lane's
                // Columns.Remove(this) triggers that lane's handler, it then sees Lane pointing
                // elsewhere and leaves it alone.
                if(!object.ReferenceEquals(_lane, value))
                {
                    var previousValue = this._lane;
                    _lane = value;
                    FixupLane(previousValue);
                }
            }
        }

        #region Association Fixup
        
        /// <summary>
        /// Moving a column from lane A to lane B takes it out of A.Columns and adds it to
        /// B.Columns. B's handler then sets Lane = B, which does nothing because the reference is
        /// already equal. Last, LaneId becomes B.Id. When Lane is set to null, the column only
        /// leaves its old lane and LaneId keeps its old value.
        /// </summary>
        private void FixupLane(BoardLane previousValue)
        {
            if (previousValue != null && previousValue.Columns.Contains(this))
            {
                previousValue.Columns.Remove(this);
            }
            if (Lane != null)
            {
                if (!Lane.Columns.Contains(this))
                {
                    Lane.Columns.Add(this);
                }
                if (LaneId != Lane.Id)
                {
                    LaneId = Lane.Id;
                }
            }
        }
        #endregion
        #endregion

    }
}
