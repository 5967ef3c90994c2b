using System.Runtime.Serialization;

namespace Velrevio.Communications
{
    /// <summary>
    /// An event raised on the server and delivered to the session's clients, which republish it
    /// locally under its type name.
    /// </summary>
    [DataContract]
    public class DistributedEvent
    {
        [DataMember]
        public int Tick { get; set; }

        [DataMember]
        public string EventTypename { get; set; }

        [DataMember]
        public object Data { get; set; }
    }
}
