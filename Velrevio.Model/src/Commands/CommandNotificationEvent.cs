/*
 * Prism event for command notifications; its payload pairs the command's arguments with its type
 * name and is marked for DataContract serialization.
 */
using Microsoft.Practices.Prism.Events;
using System.Runtime.Serialization;

namespace Velrevio.Model.Commands
{
    [DataContract]
    public class CommandNotificationEventArgs
    {
        [DataMember]
        public VelrevioCommandArgs CommandArgs { get; set; }
        [DataMember]
        public string TypeName { get; set; }
    }

    public class CommandNotificationEvent : CompositePresentationEvent<CommandNotificationEventArgs>
    {
    }    
}
