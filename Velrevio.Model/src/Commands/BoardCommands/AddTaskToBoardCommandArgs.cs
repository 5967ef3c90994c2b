/*
 * Serializable argument carriers for adding a task card to a board. The forward args hold the
 * task's identity, its target placement and its initial field values. The undo args hold only a
 * source placement and the ActionId that the forward args also carry.
 */
using Velrevio.Model.Commands.TaskCommands.CommandArgsModels;
using Velrevio.Model.Commands.TaskCommands.Move;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Velrevio.Model.Commands.BoardCommands
{
    /// <summary>
    /// Only members marked DataMember travel in the serialized contract, so a new property needs
    /// the attribute to reach the command.
    /// </summary>
    [DataContract]
    public class AddTaskToBoardCommandArgs : VelrevioCommandArgs
    {
        [DataMember]
        public Guid WorkspaceId { get; set; }

        [DataMember]
        public Guid TaskId { get; set; }

        [DataMember]
        public Guid TaskReferenceId { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public BoardTargetInfo TargetInfo { get; set; }

        [DataMember]
        public Guid? AssignedMemberId { get; set; }

        [DataMember]
        public string SyncId { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public double? StoryPoints{ get; set; }

        [DataMember]
        public double? EstimationInHours { get; set; }

        [DataMember]
        public int? Color { get; set; }

        [DataMember]
        public Guid ActionId { get; set; }

        [DataMember]
        public Guid? CategoryId { get; set; }

        /// <summary>
        /// Nothing here initializes Fields, so it is null unless the builder sets it.
        /// </summary>
        [DataMember]
        public List<CommandArgsTaskField> Fields { get; set; }

        [DataMember]
        public DateTime? DueDate{ get; set; }

        [DataMember]
        public string Alert { get; set; }

        /// <summary>
        /// This is a plain bool, unlike the nullable dates and numbers, so an unset value
        /// serializes as false rather than as missing.
        /// </summary>
        [DataMember]
        public bool IsCompleted { get; set; }

        [DataMember]
        public DateTime? StartDate { get; set; }

        [DataMember]
        public DateTime? EndDate { get; set; }

        [DataMember]
        public int ItemId { get; set; }
    }

    /// <summary>
    /// Unlike the forward args, these carry no task field values, only a BoardSourceInfo placement
    /// and the ActionId.
    /// </summary>
    [DataContract]
    public class AddTaskToBoardUndoCommandArgs : VelrevioCommandUndoArgs
    {
        [DataMember]
        public BoardSourceInfo SourceInfo { get; set; }

        [DataMember]
        public Guid ActionId { get; set; }
    }
}
