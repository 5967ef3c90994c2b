/*
 * Defines the payload and Prism event published after an undo command succeeds, carrying the
 * command type name and the undo arguments as data-contract members.
 */
namespace Velrevio.Model.Commands
{
    using System.Runtime.Serialization;
    using Microsoft.Practices.Prism.Events;

    [DataContract]
    public class CommandUndoNotificationEventArgs
    {
        [DataMember]
        public string TypeName { get; set; }
        [DataMember]
        public VelrevioCommandUndoArgs CommandUndoArgs { get; set; }
    }

    public class CommandUndoNotificationEvent : CompositePresentationEvent<CommandUndoNotificationEventArgs>
    {

    }
}
