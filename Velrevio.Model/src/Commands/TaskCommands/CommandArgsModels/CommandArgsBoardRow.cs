/*
 * Serializable snapshot of a board row. MoveHelpers.ConvertRowToCommandArgsRow fills it from a
 * live BoardRow, and MoveHelpers.BoardRowFromArchive turns it back into one with the same Id.
 */
namespace Velrevio.Model.Commands.TaskCommands.CommandArgsModels
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [DataContract]
    public class CommandArgsBoardRow
    {
        [DataMember]
        public Guid Id { get; set; }
        [DataMember]
        public int Order { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public Guid BoardId { get; set; }
        [DataMember]
        public string CreatedBy { get; set; }
        [DataMember]
        public DateTime CreatedDate { get; set; }
        /// <summary>
        /// Filled in the row's OrderedSectionRows order. BoardRowFromArchive walks it with foreach,
        /// so it must not be null when a row is restored.
        /// </summary>
        [DataMember]
        public List<CommandArgsBoardSectionRow> SectionRows { get; set; }
        [DataMember]
        public bool IsHidden { get; set; }
        [DataMember]
        public string SyncId { get; set; }
        [DataMember]
        public int? Limit { get; set; }
    }
}
