/*
 * Serializable snapshot of the source side of a task move, filled by the source's GetMoveInfo.
 * IsReference = true makes the data contract serializer keep object identity across shared
 * references.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Velrevio.Model.Commands.TaskCommands.CommandArgsModels;
namespace Velrevio.Model.Commands.TaskCommands.Move
{
    [DataContract(IsReference = true)]
    public class BoardSourceInfo
    {
        /// <summary>
        /// Both lists start empty so CollectChildren can append without null checks.
        /// </summary>
        public BoardSourceInfo()
        {
            Children = new List<CommandArgsTask>();
            ChildReferences = new List<CommandArgsTaskReference>();
        }

        [DataMember]
        public Guid RowFromId { get; set; }

        [DataMember]
        public CommandArgsTask Task { get; set; }

        [DataMember]
        public CommandArgsTaskReference TaskReference { get; set; }

        [DataMember]
        public List<CommandArgsTask> Children { get; set; }

        [DataMember]
        public List<CommandArgsTaskReference> ChildReferences { get; set; }

        /// <summary>
        /// Null means the source section row is kept; it is set only when GetMoveInfo decides the
        /// row should be deleted.
        /// </summary>
        [DataMember]
        public Guid? DeletedSectionRowId { get; set; }
    }
}
