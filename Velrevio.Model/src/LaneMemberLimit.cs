/*
 * Stores an int Limit for one pairing of a workspace member and a board lane, held both as Guid
 * ids and as navigation references. Assigning WorkspaceMember or BoardLane runs a fixup that moves
 * this object from the old owner's collection (LaneLimits or MemberLimits) to the new owner's and
 * copies the owner's Id into the matching id property. Setting an id property alone changes only
 * that Guid and its notification.
 */
using System;
using System.ComponentModel;
using Newtonsoft.Json;

namespace Velrevio.Model
{
	public class LaneMemberLimit : INotifyPropertyChanged
	{
		#region Primitive Properties
	
		private System.Guid _Id;
		public System.Guid Id
		{
			get { return _Id; }
			set 
			{
				if (_Id != value)
				{
					_Id = value;
					OnPropertyChanged("Id");
				}
			}
		}
		/// <summary>
		/// Limit accepts any int, including zero and negatives; nothing here checks a range.
		/// </summary>
		private int _Limit;
		public int Limit
		{
			get { return _Limit; }
			set 
			{
				if (_Limit != value)
				{
					_Limit = value;
					OnPropertyChanged("Limit");
				}
			}
		}
		private System.Guid _WorkspaceMemberId;
		public System.Guid WorkspaceMemberId
		{
			get { return _WorkspaceMemberId; }
			set 
			{
				if (_WorkspaceMemberId != value)
				{
					_WorkspaceMemberId = value;
					OnPropertyChanged("WorkspaceMemberId");
				}
			}
		}
		private System.Guid _BoardLaneId;
		public System.Guid BoardLaneId
		{
			get { return _BoardLaneId; }
			set 
			{
				if (_BoardLaneId != value)
				{
					_BoardLaneId = value;
					OnPropertyChanged("BoardLaneId");
				}
			}
		}
		#endregion
		#region Navigation Properties
	
		private WorkspaceMember _workspaceMember;
		public virtual WorkspaceMember WorkspaceMember
		{
			get { return _workspaceMember; }
			set
			{
				// Only a different object triggers fixup; reassigning the same member does
				// nothing.
				if (!ReferenceEquals(_workspaceMember, value))
				{
					var previousValue = _workspaceMember;
					_workspaceMember = value;
					FixupWorkspaceMember(previousValue);
				}
			}
		}
		private BoardLane _boardLane;
		public virtual BoardLane BoardLane
		{
			get { return _boardLane; }
			set
			{
				if (!ReferenceEquals(_boardLane, value))
				{
					var previousValue = _boardLane;
					_boardLane = value;
					FixupBoardLane(previousValue);
				}
			}
		}

		#endregion
		#region Association Fixup
	
		/// <summary>
		/// Example: moving from member M1 to M2 removes this from M1.LaneLimits, adds it once to
		/// M2.LaneLimits and sets WorkspaceMemberId to M2.Id; assigning null only removes it from
		/// M1 and keeps M1's Id.
		/// </summary>
		private void FixupWorkspaceMember(WorkspaceMember previousValue)
		{
			if (previousValue != null && previousValue.LaneLimits.Contains(this))
			{
				previousValue.LaneLimits.Remove(this);
			}
	
			if (WorkspaceMember != null)
			{
				if (!WorkspaceMember.LaneLimits.Contains(this))
				{
					WorkspaceMember.LaneLimits.Add(this);
				}
				if (WorkspaceMemberId != WorkspaceMember.Id)
				{
					WorkspaceMemberId = WorkspaceMember.Id;
				}
			}
		}
	
		/// <summary>
		/// Same steps as FixupWorkspaceMember, applied to BoardLane.MemberLimits and BoardLaneId.
		/// </summary>
		private void FixupBoardLane(BoardLane previousValue)
		{
			if (previousValue != null && previousValue.MemberLimits.Contains(this))
			{
				previousValue.MemberLimits.Remove(this);
			}
	
			if (BoardLane != null)
			{
				if (!BoardLane.MemberLimits.Contains(this))
				{
					BoardLane.MemberLimits.Add(this);
				}
				if (BoardLaneId != BoardLane.Id)
				{
					BoardLaneId = BoardLane.Id;
				}
			}
		}
	    #endregion
	
		#region INotifyPropertyChanged Implementation
		[field:NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;
		protected void OnPropertyChanged(string name)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(name));
			}
		}
	    #endregion
	}
}
