/*
 * Records one change to a task as a flat row: Guid ids for the task, workspace, board, action and
 * user, a Date, an IsUserInvoked flag, and From and To values for name, description, completion,
 * assignee, story points, estimation, category, alert and due date. The class has no navigation
 * references, so these ids are not tied to any loaded object here. Every setter stores the value
 * and raises PropertyChanged with the property name only when the new value differs from the
 * stored one.
 */
using System;
using System.ComponentModel;
using Newtonsoft.Json;

namespace Velrevio.Model
{
	public class TaskChangeLog : INotifyPropertyChanged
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
		private System.Guid _TaskId;
		public System.Guid TaskId
		{
			get { return _TaskId; }
			set 
			{
				if (_TaskId != value)
				{
					_TaskId = value;
					OnPropertyChanged("TaskId");
				}
			}
		}
		private System.Guid _WorkspaceId;
		public System.Guid WorkspaceId
		{
			get { return _WorkspaceId; }
			set 
			{
				if (_WorkspaceId != value)
				{
					_WorkspaceId = value;
					OnPropertyChanged("WorkspaceId");
				}
			}
		}
		private System.Guid _BoardId;
		public System.Guid BoardId
		{
			get { return _BoardId; }
			set 
			{
				if (_BoardId != value)
				{
					_BoardId = value;
					OnPropertyChanged("BoardId");
				}
			}
		}
		/// <summary>
		/// ActionId is a plain Guid like the other ids; its values are not interpreted anywhere in
		/// this class.
		/// </summary>
		private System.Guid _ActionId;
		public System.Guid ActionId
		{
			get { return _ActionId; }
			set 
			{
				if (_ActionId != value)
				{
					_ActionId = value;
					OnPropertyChanged("ActionId");
				}
			}
		}
		/// <summary>
		/// The name, description and alert pairs are strings compared by content, so equal text in
		/// a new string instance raises nothing.
		/// </summary>
		private string _NameFrom;
		public string NameFrom
		{
			get { return _NameFrom; }
			set 
			{
				if (_NameFrom != value)
				{
					_NameFrom = value;
					OnPropertyChanged("NameFrom");
				}
			}
		}
		private string _NameTo;
		public string NameTo
		{
			get { return _NameTo; }
			set 
			{
				if (_NameTo != value)
				{
					_NameTo = value;
					OnPropertyChanged("NameTo");
				}
			}
		}
		private string _DescriptionFrom;
		public string DescriptionFrom
		{
			get { return _DescriptionFrom; }
			set 
			{
				if (_DescriptionFrom != value)
				{
					_DescriptionFrom = value;
					OnPropertyChanged("DescriptionFrom");
				}
			}
		}
		private string _DescriptionTo;
		public string DescriptionTo
		{
			get { return _DescriptionTo; }
			set 
			{
				if (_DescriptionTo != value)
				{
					_DescriptionTo = value;
					OnPropertyChanged("DescriptionTo");
				}
			}
		}
		/// <summary>
		/// Lifted != treats null as a distinct value: null to false or false to null raises the
		/// event, while null to null does not.
		/// </summary>
		private Nullable<bool> _IsCompleteFrom;
		public Nullable<bool> IsCompleteFrom
		{
			get { return _IsCompleteFrom; }
			set 
			{
				if (_IsCompleteFrom != value)
				{
					_IsCompleteFrom = value;
					OnPropertyChanged("IsCompleteFrom");
				}
			}
		}
		private Nullable<bool> _IsCompleteTo;
		public Nullable<bool> IsCompleteTo
		{
			get { return _IsCompleteTo; }
			set 
			{
				if (_IsCompleteTo != value)
				{
					_IsCompleteTo = value;
					OnPropertyChanged("IsCompleteTo");
				}
			}
		}
		/// <summary>
		/// Nullable Guids let either side of the assignee pair be empty; null and Guid.Empty are
		/// different values here, so changing one to the other raises the event.
		/// </summary>
		private Nullable<System.Guid> _AssignedToIdFrom;
		public Nullable<System.Guid> AssignedToIdFrom
		{
			get { return _AssignedToIdFrom; }
			set 
			{
				if (_AssignedToIdFrom != value)
				{
					_AssignedToIdFrom = value;
					OnPropertyChanged("AssignedToIdFrom");
				}
			}
		}
		private Nullable<System.Guid> _AssignedToIdTo;
		public Nullable<System.Guid> AssignedToIdTo
		{
			get { return _AssignedToIdTo; }
			set 
			{
				if (_AssignedToIdTo != value)
				{
					_AssignedToIdTo = value;
					OnPropertyChanged("AssignedToIdTo");
				}
			}
		}
		/// <summary>
		/// Lifted double comparison follows IEEE rules: NaN != NaN is true, so assigning NaN over a
		/// stored NaN raises "StoryPointsFrom" again, and 0.0 over -0.0 raises nothing.
		/// </summary>
		private Nullable<double> _StoryPointsFrom;
		public Nullable<double> StoryPointsFrom
		{
			get { return _StoryPointsFrom; }
			set 
			{
				if (_StoryPointsFrom != value)
				{
					_StoryPointsFrom = value;
					OnPropertyChanged("StoryPointsFrom");
				}
			}
		}
		private Nullable<double> _StoryPointsTo;
		public Nullable<double> StoryPointsTo
		{
			get { return _StoryPointsTo; }
			set 
			{
				if (_StoryPointsTo != value)
				{
					_StoryPointsTo = value;
					OnPropertyChanged("StoryPointsTo");
				}
			}
		}
		/// <summary>
		/// The estimation pair behaves like the story points pair: nullable doubles with the same
		/// equality rules.
		/// </summary>
		private Nullable<double> _EstimationFrom;
		public Nullable<double> EstimationFrom
		{
			get { return _EstimationFrom; }
			set 
			{
				if (_EstimationFrom != value)
				{
					_EstimationFrom = value;
					OnPropertyChanged("EstimationFrom");
				}
			}
		}
		private Nullable<double> _EstimationTo;
		public Nullable<double> EstimationTo
		{
			get { return _EstimationTo; }
			set 
			{
				if (_EstimationTo != value)
				{
					_EstimationTo = value;
					OnPropertyChanged("EstimationTo");
				}
			}
		}
		private Nullable<System.Guid> _CategoryIdFrom;
		public Nullable<System.Guid> CategoryIdFrom
		{
			get { return _CategoryIdFrom; }
			set 
			{
				if (_CategoryIdFrom != value)
				{
					_CategoryIdFrom = value;
					OnPropertyChanged("CategoryIdFrom");
				}
			}
		}
		private Nullable<System.Guid> _CategoryIdTo;
		public Nullable<System.Guid> CategoryIdTo
		{
			get { return _CategoryIdTo; }
			set 
			{
				if (_CategoryIdTo != value)
				{
					_CategoryIdTo = value;
					OnPropertyChanged("CategoryIdTo");
				}
			}
		}
		private string _AlertFrom;
		public string AlertFrom
		{
			get { return _AlertFrom; }
			set 
			{
				if (_AlertFrom != value)
				{
					_AlertFrom = value;
					OnPropertyChanged("AlertFrom");
				}
			}
		}
		private string _AlertTo;
		public string AlertTo
		{
			get { return _AlertTo; }
			set 
			{
				if (_AlertTo != value)
				{
					_AlertTo = value;
					OnPropertyChanged("AlertTo");
				}
			}
		}
		/// <summary>
		/// UserId is a plain Guid, so it cannot be null; an unset value reads as Guid.Empty.
		/// </summary>
		private System.Guid _UserId;
		public System.Guid UserId
		{
			get { return _UserId; }
			set 
			{
				if (_UserId != value)
				{
					_UserId = value;
					OnPropertyChanged("UserId");
				}
			}
		}
		/// <summary>
		/// DateTime != compares ticks only, so a value with the same ticks but a different Kind
		/// stores nothing and raises no event.
		/// </summary>
		private System.DateTime _Date;
		public System.DateTime Date
		{
			get { return _Date; }
			set 
			{
				if (_Date != value)
				{
					_Date = value;
					OnPropertyChanged("Date");
				}
			}
		}
		/// <summary>
		/// Nullable due dates use the same tick comparison once both sides have a value; null
		/// against any date counts as a change.
		/// </summary>
		private Nullable<System.DateTime> _DueDateFrom;
		public Nullable<System.DateTime> DueDateFrom
		{
			get { return _DueDateFrom; }
			set 
			{
				if (_DueDateFrom != value)
				{
					_DueDateFrom = value;
					OnPropertyChanged("DueDateFrom");
				}
			}
		}
		private Nullable<System.DateTime> _DueDateTo;
		public Nullable<System.DateTime> DueDateTo
		{
			get { return _DueDateTo; }
			set 
			{
				if (_DueDateTo != value)
				{
					_DueDateTo = value;
					OnPropertyChanged("DueDateTo");
				}
			}
		}
		/// <summary>
		/// A plain bool, so it reads false until set.
		/// </summary>
		private bool _IsUserInvoked;
		public bool IsUserInvoked
		{
			get { return _IsUserInvoked; }
			set 
			{
				if (_IsUserInvoked != value)
				{
					_IsUserInvoked = value;
					OnPropertyChanged("IsUserInvoked");
				}
			}
		}
	    #endregion
	
		#region INotifyPropertyChanged Implementation
		/// <summary>
		/// NonSerialized on the event's backing field keeps subscribers out of binary-serialized
		/// copies of a log row.
		/// </summary>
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
