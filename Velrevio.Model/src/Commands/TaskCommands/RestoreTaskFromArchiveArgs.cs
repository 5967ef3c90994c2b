using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Velrevio.Model.Commands.TaskCommands.Move;
using Velrevio.Model.DTOs;

namespace Velrevio.Model.Commands.TaskCommands
{
    /// <summary>
    /// Command Argument for Restoring Task From Archive
    /// </summary>
    [DataContract]
    public class RestoreTaskFromArchiveArgs : VelrevioCommandArgs
    {
        /// <summary>
        /// Archived task details DTO.
        /// </summary>
        [DataMember]
        public ArchivedTaskDetailsDto ArchivedTaskDto { get; set; }

        /// <summary>
        /// BoardTargetInfo of restore task.
        /// </summary>
        [DataMember]
        public BoardTargetInfo TargetInfo { get; set; }

        /// <summary>
        /// Board id to refer to for restoring.
        /// </summary>
        [DataMember]
        public Guid BoardId { get; set; }

        /// <summary>
        /// Send the Action id to update the calendar. 
        /// </summary>
        [DataMember]
        public Guid ActionId { get; set; }

        /// <summary>
        /// Column id to refer to for restoring.
        /// </summary>
        [DataMember]
        public Guid ColumnIdForSubtasks { get; set; }

        /// <summary>
        /// Workspace id for restoring the task.
        /// </summary>
        [DataMember]
        public Guid WorkspaceId { get; set; }

        /// <summary>
        /// Task Reference id to refer to for restoring.
        /// </summary>
        [DataMember]
        public Guid TaskReferenceId { get; set; }

        /// <summary>
        /// Collection of tuple of <see cref="Guid"/> [OriginalChildTaskId, ClonedChildTaskId] to refer to for restoring child task.
        /// </summary>
        [DataMember]
        public List<Tuple<Guid, Guid>> ChildTaskReferenceIds { get; set; }

       
        /// <summary>
        /// Item id.
        /// </summary>
        [DataMember]
        public int ItemId { get; set; }

        /// <summary>
        /// Collection of tuple of <see cref="int"/> [OriginalChildTaskItemId, ClonedChildTaskItemId] to refer to for restoring child task.
        /// </summary>
        [DataMember]
        public List<Tuple<Guid, int>> ChildItemIds { get; set; }

        /// <summary>
        /// A parameterless constructor is kept for DataContract deserialization.
        /// </summary>
        public RestoreTaskFromArchiveArgs() { }
    }
}
