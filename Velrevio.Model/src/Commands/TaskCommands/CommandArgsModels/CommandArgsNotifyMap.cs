/*
 * Serializable link between a task and a workspace member, holding only the three ids.
 */
namespace Velrevio.Model.Commands.TaskCommands.CommandArgsModels
{
    using System;
    using System.Runtime.Serialization;
    using Velrevio.Model;

    [DataContract]
    public class CommandArgsNotifyMap
    {
        [DataMember]
        public Guid Id { get; set; }
        [DataMember]
        public Guid TaskId { get; set; }
        [DataMember]
        public Guid WorkspaceMemberId { get; set; }
    }
}
