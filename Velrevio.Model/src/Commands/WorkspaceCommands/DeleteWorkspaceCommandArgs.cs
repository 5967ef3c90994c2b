/*
 * Serializable argument types for deleting a workspace: the forward args carry the workspace and
 * requesting user ids, and the undo args add nothing to their base type.
 */
using Velrevio.Model.Data;
using System;
using System.Linq.Expressions;
using System.Runtime.Serialization;

namespace Velrevio.Model.Commands.WorkspaceCommands
{
    [DataContract]
    public class DeleteWorkspaceCommandArgs : VelrevioCommandArgs
    {
        [DataMember]
        public Guid WorkspaceId { get; set; }

        [DataMember]
        public Guid CurrentUserId { get; set; }
    }

    [DataContract]
    public class DeleteWorkspaceCommandUndoArgs : VelrevioCommandUndoArgs
    {
    }
}
