/*
 * Declares the serializable argument and undo-argument payloads for a board move command. Both
 * classes carry the same four members: two ids, a workspace id and a list of ids. They are marked
 * DataContract, so only the properties tagged DataMember serialize.
 */
using Velrevio.Common;
using Velrevio.Model.Data;
using Velrevio.Model.Utils;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Velrevio.Model.Commands.BoardCommands
{
    [DataContract]
    public class MoveBoardCommandArgs : VelrevioCommandArgs
    {
        [DataMember]
        public Guid Id { get; set; }
        [DataMember]
        public Guid BoardId { get; set; }
        [DataMember]
        public List<Guid> DesiredList { get; set; }
        [DataMember]
        public Guid WorkspaceId { get; set; }
    }
    [DataContract]
    public class MoveBoardUndoCommandArgs : VelrevioCommandUndoArgs
    {
        [DataMember]
        public Guid Id { get; set; }
        [DataMember]
        public Guid BoardId { get; set; }
        [DataMember]
        public List<Guid> DesiredList { get; set; }
        [DataMember]
        public Guid WorkspaceId { get; set; }
    }
}
