/*
 * Holds one task as plain settable properties for import and export, with child tasks nested
 * recursively and comments kept as ExportableComment objects. The constructor starts Assignee and
 * Category as empty strings rather than null, and both collection getters build an empty list on
 * first read.
 */
using System;
using System.Collections.Generic;
using Velrevio.ImportExport.ViewModels;

namespace Velrevio.ImportExport
{
	public class SerializableTask
	{
		List<SerializableTask> _ChildTasks;
		List<ExportableComment> _Comments;

		public SerializableTask()
		{
			Assignee = string.Empty;
			Category = string.Empty;
		}

		public int UserVisibleId { get; set; }
		public string ID { get; set; }
		public string ParentID { get; set; }
		public string Title { get; set; }
		public string Description { get; set; }
		public string State { get; set; }
		public string Row { get; set; }
		public double? Estimate { get; set; }
		public double? Complexity { get; set; }
		public string Assignee { get; set; }
		public string Category { get; set; }
		public string Alert { get; set; }
		public int? Color { get; set; }
		public TimeSpan TrackedTime { get; set; }
		public DateTime? DueDate { get; set; }
		public DateTime? StartDate { get; set; }
		public DateTime? EndDate { get; set; }
		public bool IsTaskReferenceArchived { get; set; }
		public bool IsCompleted { get; set; }

		/// <summary>
		/// Reading never yields null: a null stored through the setter is replaced by a new empty
		/// list on the next get.
		/// </summary>
		public List<SerializableTask> ChildTasks { get { if (_ChildTasks == null) _ChildTasks = new List<SerializableTask>(); return _ChildTasks; } set { _ChildTasks = value; } }
		public List<ExportableComment> Comments { get { if (_Comments == null) _Comments = new List<ExportableComment>(); return _Comments; } set { _Comments = value; } }
		/// <summary>
		/// Unlike ChildTasks and Comments, this list is not created on read and stays null until
		/// assigned.
		/// </summary>
		public List<string> AttachmentPaths { get; set; }
	}
}
