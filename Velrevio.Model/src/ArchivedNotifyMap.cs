/*
 * Links a task Id to a workspace member Id under its own Id, as three Guid properties with no
 * navigation references, so nothing here keeps any collection on the other side in step. Each
 * setter stores and raises PropertyChanged only when the Guid differs.
 */
using System;
using System.ComponentModel;
using Newtonsoft.Json;

namespace Velrevio.Model
{
	public class ArchivedNotifyMap : INotifyPropertyChanged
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
	
		#region INotifyPropertyChanged Implementation
		[field:NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;
		protected void OnPropertyChanged(string name)
		{
			// Same local-copy pattern as the other model classes; with no subscribers nothing is
			// raised.
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(name));
			}
		}
	    #endregion
	}
}
