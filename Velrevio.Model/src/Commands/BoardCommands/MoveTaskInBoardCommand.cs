/*
 * Serializable argument types for moving a task on a board. The move args and the undo args share
 * the source and target placement in MoveTaskCommandData. The undo args also carry a list of
 * per-task estimation and complexity values.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Velrevio.Model.Commands.TaskCommands;
using Velrevio.Model.Commands.TaskCommands.Move;
using Velrevio.Model.Data;

namespace Velrevio.Model.Commands.BoardCommands
{
	[DataContract]
	public class TaskEstimateAndComplexityMapping
	{
		[DataMember]
		public Guid TaskID { get; set; }
		[DataMember]
		public double? Estimation { get; set; }
		[DataMember]
		public double? Complexity { get; set; }

		/// <summary>
		/// DataContractSerializer does not run constructors, so deserialized instances get their
		/// values only from the DataMember properties.
		/// </summary>
		public TaskEstimateAndComplexityMapping(Guid TaskID, double? Estimation, double? Complexity)
		{
			this.TaskID = TaskID;
			this.Estimation = Estimation;
			this.Complexity = Complexity;
		}
	}

	/// <summary>
	/// IsReference keeps shared object identity intact when the data is serialized.
	/// </summary>
	[DataContract(IsReference = true)]
	public class MoveTaskCommandData
	{
		[DataMember]
		public BoardSourceInfo SourceInfo { get; set; }
		[DataMember]
		public BoardTargetInfo TargetInfo { get; set; }
	}

	[DataContract]
	public class MoveTaskCommandArgs : VelrevioCommandArgs
	{
		[DataMember]
		public MoveTaskCommandData Data { get; set; }
		[DataMember]
		public Guid ActionId { get; set; }
		[DataMember]
		public Guid? CategoryId { get; set; }
		[DataMember]
		public string SyncId { get; set; }
		[DataMember]
		public Guid? PreviousParentID { get; set; }
	}

	[DataContract]
	public class MoveTaskUndoCommandArgs : VelrevioCommandUndoArgs
	{
		/// <summary>
		/// A public field rather than a property, yet still serialized because it is marked
		/// DataMember.
		/// </summary>
		[DataMember]
		public List<TaskEstimateAndComplexityMapping> Tecm;
		[DataMember]
		public MoveTaskCommandData Data { get; set; }
		[DataMember]
		public Guid ActionId { get; set; }
		[DataMember]
		public Guid? CategoryId { get; set; }
		[DataMember]
		public string SyncId { get; set; }
	}
}
