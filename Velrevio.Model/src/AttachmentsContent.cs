/*
 * Holds a byte array Contents keyed by a Guid Id, raising PropertyChanged when either is replaced.
 */
using System;
using System.ComponentModel;
using Newtonsoft.Json;

namespace Velrevio.Model
{
	public class AttachmentsContent : INotifyPropertyChanged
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
		private byte[] _Contents;
		public byte[] Contents
		{
			get { return _Contents; }
			set 
			{
				// Arrays compare by reference here, so writing into the existing array raises
				// nothing, and a new array with identical bytes still raises "Contents".
				if (_Contents != value)
				{
					_Contents = value;
					OnPropertyChanged("Contents");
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
