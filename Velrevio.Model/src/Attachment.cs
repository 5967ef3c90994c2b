/*
 * Represents a task attachment with name, creator, creation time, length, an IsUploading flag and
 * a ContentId, plus a Task reference kept consistent with TaskId. Primitive setters store and
 * notify only on change. Assigning Task runs FixupTask, which removes this attachment from the
 * previous task's Attachments, adds it to the new task's Attachments if absent, and copies the
 * task's Id into TaskId. Setting TaskId alone does not touch Task or any Attachments collection.
 */
using System;
using System.ComponentModel;
using Newtonsoft.Json;

namespace Velrevio.Model
{
	public class Attachment : INotifyPropertyChanged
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
		private string _FileName;
		public string FileName
		{
			get { return _FileName; }
			set 
			{
				// String != compares contents, so a new string instance with equal text raises
				// nothing.
				if (_FileName != value)
				{
					_FileName = value;
					OnPropertyChanged("FileName");
				}
			}
		}
		private System.Guid _CreatedByUserId;
		public System.Guid CreatedByUserId
		{
			get { return _CreatedByUserId; }
			set 
			{
				if (_CreatedByUserId != value)
				{
					_CreatedByUserId = value;
					OnPropertyChanged("CreatedByUserId");
				}
			}
		}
		private System.DateTime _CreatedDate;
		public System.DateTime CreatedDate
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
		private long _Length;
		public long Length
		{
			get { return _Length; }
			set 
			{
				if (_Length != value)
				{
					_Length = value;
					OnPropertyChanged("Length");
				}
			}
		}
		private bool _IsUploading;
		public bool IsUploading
		{
			get { return _IsUploading; }
			set 
			{
				if (_IsUploading != value)
				{
					_IsUploading = value;
					OnPropertyChanged("IsUploading");
				}
			}
		}
		private System.Guid _ContentId;
		public System.Guid ContentId
		{
			get { return _ContentId; }
			set 
			{
				if (_ContentId != value)
				{
					_ContentId = value;
					OnPropertyChanged("ContentId");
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
				// Reference comparison makes assigning the same Task again a no-op, so the fixup
				// runs only when the object really changes.
				if (!ReferenceEquals(_task, value))
				{
					var previousValue = _task;
					_task = value;
					FixupTask(previousValue);
				}
			}
		}

		#endregion
		#region Association Fixup
	
		/// <summary>
		/// Example: moving from task A to task B removes this from A.Attachments, adds it to
		/// B.Attachments and sets TaskId to B.Id, raising "TaskId"; setting Task to null only
		/// removes it from A and leaves TaskId at A's Id.
		/// </summary>
		private void FixupTask(Task previousValue)
		{
			if (previousValue != null && previousValue.Attachments.Contains(this))
			{
				previousValue.Attachments.Remove(this);
			}
	
			if (Task != null)
			{
				if (!Task.Attachments.Contains(this))
				{
					Task.Attachments.Add(this);
				}
				if (TaskId != Task.Id)
				{
					TaskId = Task.Id;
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
