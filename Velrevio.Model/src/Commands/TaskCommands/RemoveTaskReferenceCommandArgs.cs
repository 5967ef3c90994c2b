/*
 * Serializable data contracts for removing a task reference and undoing it. Do carries the source
 * placement and an optional parent task Id.
 */
using System;
using Microsoft.Practices.Unity;
using Velrevio.Model.Data;
using Velrevio.Communications;
using System.ServiceModel;
using System.Runtime.Serialization;
using Velrevio.Model.Commands.TaskCommands.Move;

namespace Velrevio.Model.Commands.TaskCommands
{
    [DataContract]
    public class RemoveTaskReferenceCommandArgs : VelrevioCommandArgs
    {
        [DataMember]
        public BoardSourceInfo SourceInfo { get; set; }

        [DataMember]
        public Guid? ParentTaskId { get; set; }
    }

    /// <summary>
    /// Undo carries both source and target placement, plus the task Id and the task reference Id.
    /// </summary>
    [DataContract]
    public class RemoveTaskReferenceUndoCommandArgs : VelrevioCommandUndoArgs
    {
        [DataMember]
        public BoardTargetInfo TargetInfo { get; set; }

        [DataMember]
        public BoardSourceInfo SourceInfo { get; set; }

        [DataMember]
        public Guid TaskId { get; set; }

        [DataMember]
        public Guid TaskReferenceId { get; set; }
    }
}
