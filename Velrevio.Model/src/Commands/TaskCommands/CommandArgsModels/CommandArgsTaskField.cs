/*
 * Serializable copy of a custom task field. Both the value and its type name travel as plain
 * strings, alongside flags for showing the field on a card and for HTML content.
 */
namespace Velrevio.Model.Commands.TaskCommands.CommandArgsModels
{
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    public class CommandArgsTaskField
    {
        [DataMember]
        public Guid Id { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string Value { get; set; }
        [DataMember]
        public string Type { get; set; }
        [DataMember]
        public bool ShouldBeDeleted { get; set; }
        [DataMember]
        public bool AllowHtml { get; set; }
        [DataMember]
        public bool ShowOnCard { get; set; }
    }
}
