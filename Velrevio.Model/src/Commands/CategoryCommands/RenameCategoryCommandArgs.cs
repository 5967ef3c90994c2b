/*
 * Serializable argument types for renaming a category. The args carry the target id and the new
 * name, and the undo args carry the same id with the name to restore.
 */
using System.Runtime.Serialization;
using System;


namespace Velrevio.Model.Commands.CategoryCommands
{
	[DataContract]
	public class RenameCategoryCommandArgs : VelrevioCommandArgs
	{
		[DataMember]
		public Guid CategoryId { get; set; }
		[DataMember]
		public string NewName { get; set; }
	}

	[DataContract]
	public class RenameCategoryCommandUndoArgs : VelrevioCommandUndoArgs
	{
		[DataMember]
		public Guid CategoryId { get; set; }
		[DataMember]
		public string OldName { get; set; }
	}
}
