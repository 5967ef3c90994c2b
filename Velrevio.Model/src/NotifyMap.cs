/*
 * Relates a task and a workspace member, holding their Guid ids and, separately, navigation
 * references to each. Setting Task or WorkspaceMember to a different object calls a fixup that
 * takes this map out of the previous owner's collection, puts it into the new owner's if not
 * already there, and aligns TaskId or WorkspaceMemberId with the owner's Id. The maps live in
 * Task.MemberMaps on one side and WorkspaceMember.TaskMaps on the other.
 */
using System;
using System.ComponentModel;
using Newtonsoft.Json;

namespace Velrevio.Model
{
	public class NotifyMap : INotifyPropertyChanged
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
		#endregion
		#region Navigation Properties
	
		private Task _task;
		public virtual Task Task
		{
			get { return _task; }
			set
			{
				if (!ReferenceEquals(_task, value))
				{
					var previousValue = _task;
					_task = value;
					FixupTask(previousValue);
				}
			}
		}
		private WorkspaceMember _workspaceMember;
		public virtual WorkspaceMember WorkspaceMember
		{
			get { return _workspaceMember; }
			set
			{
				if (!ReferenceEquals(_workspaceMember, value))
				{
					var previousValue = _workspaceMember;
					_workspaceMember = value;
					FixupWorkspaceMember(previousValue);
				}
			}
		}

		#endregion
		#region Association Fixup
	
		/// <summary>
		/// Checking Contains before Add keeps a single entry even if the collection already held
		/// this map; a null Task leaves TaskId at its old value.
		/// </summary>
		private void FixupTask(Task previousValue)
		{
			if (previousValue != null && previousValue.MemberMaps.Contains(this))
			{
				previousValue.MemberMaps.Remove(this);
			}
	
			if (Task != null)
			{
				if (!Task.MemberMaps.Contains(this))
				{
					Task.MemberMaps.Add(this);
				}
				if (TaskId != Task.Id)
				{
					TaskId = Task.Id;
				}
			}
		}
	
		/// <summary>
		/// Example: switching from member M1 to M2 removes this from M1.TaskMaps, adds it to
		/// M2.TaskMaps and sets WorkspaceMemberId to M2.Id, raising one "WorkspaceMemberId" event
		/// unless the ids already matched.
		/// </summary>
		private void FixupWorkspaceMember(WorkspaceMember previousValue)
		{
			if (previousValue != null && previousValue.TaskMaps.Contains(this))
			{
				previousValue.TaskMaps.Remove(this);
			}
	
			if (WorkspaceMember != null)
			{
				if (!WorkspaceMember.TaskMaps.Contains(this))
				{
					WorkspaceMember.TaskMaps.Add(this);
				}
				if (WorkspaceMemberId != WorkspaceMember.Id)
				{
					WorkspaceMemberId = WorkspaceMember.Id;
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
