/*
 * Serializable snapshot of one section row that carries its task references together with the
 * tasks they point to, so both travel in a command's arguments.
 */
namespace Velrevio.Model.Commands.TaskCommands.CommandArgsModels
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [DataContract]
    public class CommandArgsBoardSectionRow
    {
        [DataMember]
        public Guid Id { get; set; }
        [DataMember]
        public int Order { get; set; }
        [DataMember]
        public Guid SectionId { get; set; }
        [DataMember]
        public Guid RowId { get; set; }
        [DataMember]
        public string CreatedBy { get; set; }
        [DataMember]
        public DateTime CreatedDate { get; set; }
        [DataMember]
        public List<CommandArgsTaskReference> TaskReferences { get; set; }
        /// <summary>
        /// ConvertSectionRowToCommandArgsSectionRow builds this list from TaskReferences one for
        /// one, so Tasks[i] is the task of TaskReferences[i].
        /// </summary>
        [DataMember]
        public List<CommandArgsTask> Tasks { get; set; }
    }
}
