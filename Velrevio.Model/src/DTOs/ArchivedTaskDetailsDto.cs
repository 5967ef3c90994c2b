using System.Runtime.Serialization;

namespace Velrevio.Model.DTOs
{
    /// <summary>
    /// An archived task with its archived subtasks, comments, attachments and logged time, as the
    /// archive dialog shows it and the restore command takes it.
    /// </summary>
    [DataContract]
    public class ArchivedTaskDetailsDto
    {
        [DataMember]
        public ArchivedTask ArchivedTask { get; set; }
        [DataMember]
        public ArchivedTask[] ArchivedTasks { get; set; }
        [DataMember]
        public ArchivedComment[] Comments { get; set; }
        [DataMember]
        public ArchivedAttachment[] Attachments { get; set; }
        [DataMember]
        public ArchivedLoggedActivity[] LoggedActivities { get; set; }
    }
}
