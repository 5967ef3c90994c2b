/*
 * Serializable copy of a task comment that names its task and its author by id only, not by the
 * related objects.
 */
namespace Velrevio.Model.Commands.TaskCommands.CommandArgsModels
{
    using System;
    using System.Runtime.Serialization;
    using Velrevio.Model;

    [DataContract]
    public class CommandArgsComment
    {
        [DataMember]
        public Guid Id { get; set; }
        [DataMember]
        public string Content { get; set; }
        [DataMember]
        public DateTime Date { get; set; }
        [DataMember]
        public Guid TaskId { get; set; }
        [DataMember]
        public Guid CreatedById { get; set; }
    }
}
