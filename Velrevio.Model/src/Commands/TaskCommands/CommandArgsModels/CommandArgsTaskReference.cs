/*
 * A serializable record linking a task, by TaskId, to a board, column and section row, together
 * with an Order value; every property is a data member.
 */
using System;
using System.Runtime.Serialization;

namespace Velrevio.Model.Commands.TaskCommands.CommandArgsModels
{
    [DataContract]
    public class CommandArgsTaskReference
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public int Order { get; set; }

        [DataMember]
        public Guid BoardId { get; set; }

        [DataMember]
        public Guid TaskId { get; set; }

        [DataMember]
        public Guid ColumnId { get; set; }

        [DataMember]
        public Guid SectionRowId { get; set; }

        [DataMember]
        public string CreatedBy { get; set; }

        [DataMember]
        public DateTime CreatedDate { get; set; }
    }
}
