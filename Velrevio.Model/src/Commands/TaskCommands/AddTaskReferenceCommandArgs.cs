using System;
using System.Runtime.Serialization;
using Velrevio.Common.Utils;
using Velrevio.Model.Commands.TaskCommands.Move;
using Velrevio.Model.Data;
using Velrevio.Model.Queries;
using Velrevio.Model.Utils;

namespace Velrevio.Model.Commands.TaskCommands
{
    /// <summary>
    /// Runtime Args
    /// Only has to support doing
    /// </summary>
    [DataContract]
    public class AddTaskReferenceCommandArgs : VelrevioCommandArgs
    {
        [DataMember]
        public Guid WorkspaceId { get; set; }
        [DataMember]
        public Guid TaskId { get; set; }
        [DataMember]
        public Guid TaskReferenceId { get; set; }
        /// <summary>
        /// Column, section row and position where the reference is placed.
        /// </summary>
        [DataMember]
        public BoardTargetInfo TargetInfo { get; set; }     
    }

    /// <summary>
    /// Undo args
    /// Contain data required to undo a command
    /// </summary>
    [DataContract]
    public class AddTaskReferenceUndoCommandArgs : VelrevioCommandUndoArgs
    {
        [DataMember]
        public BoardSourceInfo SourceInfo { get; set; }
    }
}
