/*
 * Carries the target-side decision from GetMoveInfo to PutTasks: the column, section row and board
 * row, whether a new section row must be created, and the desired order of references and section
 * rows.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Velrevio.Model.Commands.TaskCommands.Move
{
	[DataContract]
	public class BoardTargetInfo
	{
		[DataMember]
		public List<Guid> DesiredTaskReferenceList { get; set; }

		[DataMember]
		public List<Guid> DesiredTaskList { get; set; }

		[DataMember]
		public Guid ColumnId { get; set; }

		[DataMember]
		public Guid SectionRowId { get; set; }

		/// <summary>
		/// When true, SectionRowId names a section row that PutTasks still has to create, and
		/// DesiredSectionRowList gives its position.
		/// </summary>
		[DataMember]
		public Boolean CreateNewSectionRow { get; set; }

		[DataMember]
		public Guid RowId { get; set; }

		[DataMember]
		public List<Guid> DesiredSectionRowList { get; set; }
	}
}
