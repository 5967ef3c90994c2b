/*
 * Carries the fields shared by every command's arguments across the service boundary.
 */
namespace Velrevio.Model.Commands
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [DataContract]
    public class VelrevioCommandArgs
    {
        [DataMember]
        public Guid UserId { get; set; }
        [DataMember]
        public Guid SessionId { get; set; }
        [DataMember]
        public string EmailMessage { get; set; }
        [DataMember]
        public List<string> Recipients { get; set; }
        [DataMember]
        public Boolean IsUserInvoked { get; set; }
        /// <summary>
        /// Without DataMember, IsNotification and CommandArgsChanged are not serialized and arrive
        /// false after a data-contract call.
        /// </summary>
        public Boolean IsNotification { get; set; }
        public Boolean CommandArgsChanged { get; set; }
    }
}
