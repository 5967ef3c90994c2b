/*
 * Keeps a set of plain values for one archived attachment row: its own Id, the ArchivedTaskId it
 * belongs to, file name, creating user, creation time, a long Length and a ContentId. Every setter
 * follows one pattern: it compares with the stored field, stores only on a difference, then calls
 * OnPropertyChanged with the property's name as a literal string, so a listener hears only about
 * real changes.
 */
using System;
using System.ComponentModel;
using Newtonsoft.Json;

namespace Velrevio.Model
{
	public class ArchivedAttachment : INotifyPropertyChanged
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
		private System.Guid _ArchivedTaskId;
		public System.Guid ArchivedTaskId
		{
			get { return _ArchivedTaskId; }
			set 
			{
				if (_ArchivedTaskId != value)
				{
					_ArchivedTaskId = value;
					OnPropertyChanged("ArchivedTaskId");
				}
			}
		}
		private string _FileName;
		public string FileName
		{
			get { return _FileName; }
			set 
			{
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
		private long _Length;
		public long Length
		{
			get { return _Length; }
			set 
			{
				// Example: setting Length from 0 to 0 stays silent, while setting it from 0 to
				// 2048 stores 2048 and raises one "Length" event.
				if (_Length != value)
				{
					_Length = value;
					OnPropertyChanged("Length");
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
	
		#region INotifyPropertyChanged Implementation
		/// <summary>
		/// field: puts NonSerialized on the delegate field behind the event, so binary
		/// serialization leaves the subscriber list out.
		/// </summary>
		[field:NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;
		protected void OnPropertyChanged(string name)
		{
			// Copying the delegate first means a handler removed on another thread between the
			// null test and the call cannot cause a NullReferenceException.
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(name));
			}
		}
	    #endregion
	}
}
