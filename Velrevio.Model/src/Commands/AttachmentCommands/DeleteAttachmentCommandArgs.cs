/*
 * Serializable argument pair for deleting an attachment and undoing that deletion. Each carries
 * only the attachment's id, on top of whatever VelrevioCommandArgs and VelrevioCommandUndoArgs
 * define.
 */
using System;
using System.Runtime.Serialization;
using Velrevio.Model.Data;
using Velrevio.Model.Events;
using Velrevio.Model.Exceptions;
using Microsoft.Practices.Prism.Events;

namespace Velrevio.Model.Commands.AttachmentCommands
{
    [DataContract]
    public class DeleteAttachmentCommandArgs : VelrevioCommandArgs
    {
        [DataMember]
        public Guid AttachemntId { get; set; }
    }
    [DataContract]
    public class DeleteAttachmentUndoCommandArgs : VelrevioCommandUndoArgs
    {
        [DataMember]
        public Guid AttachemntId { get; set; }
    }
}
