using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Velrevio.Model.Commands.TaskCommands.Move;
using Velrevio.Model.DTOs;

namespace Velrevio.Model.Commands.TaskCommands
{
    /// <summary>
    /// Command Undo argument for Restoring Task From Archive
    /// </summary>
    [DataContract]
    public class RestoreTaskFromArchiveUndoArgs : VelrevioCommandUndoArgs
    {

        /// <summary>
        /// The archived task details are kept so that undo can put the task back into the archive.
        /// </summary>
        [DataMember]
        public ArchivedTaskDetailsDto ArchivedTaskDto { get; set; }

        /// <summary>
        /// Send the Action id to update the calendar. 
        /// </summary>
        [DataMember]
        public Guid ActionId { get; set; }

        /// <summary>
        /// Board id to refer for restoring.
        /// </summary>
        [DataMember]
        public Guid BoardId { get; set; }

        /// <summary>
        /// Column Id for restoring subtasks.
        /// </summary>
        [DataMember]
        public Guid ColumnIdForSubtasks { get; set; }

        /// <summary>
        /// Workspace Id  for restoring the task.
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
        /// Source info records where the restored task now sits, so undo knows which place to
        /// remove it from.
        /// </summary>
        [DataMember]
        public BoardSourceInfo SourceInfo { get; set; }

        /// <summary>
        /// The target info from the restore is carried over so undo has both ends of the move.
        /// </summary>
        [DataMember]
        public BoardTargetInfo TargetInfo { get; set; }
        /// <summary>
        /// A parameterless constructor is kept for DataContract deserialization.
        /// </summary>
        public RestoreTaskFromArchiveUndoArgs() { }
    }
}
