/*
 * Serializable argument types for removing a row from a board and for undoing that removal. The
 * undo type carries the row as a CommandArgsBoardRow model, the board id, a DesiredList of ids and
 * an ActionId.
 */
using Velrevio.Common;
using Velrevio.Common.Utils;
using Velrevio.Model.Commands.TaskCommands.CommandArgsModels;
using Velrevio.Model.Data;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Velrevio.Model.Commands.BoardCommands
{
    [DataContract]
    public class RemoveRowCommandArgs : VelrevioCommandArgs
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public Guid BoardId { get; set; }

        [DataMember]
        public Guid ActionId { get; set; }
    }

    [DataContract]
    public class RemoveRowUndoCommandArgs : VelrevioCommandUndoArgs
    {
        [DataMember]
        public CommandArgsBoardRow BoardRow { get; set; }

        [DataMember]
        public Guid BoardId { get; set; }

        [DataMember]
        public List<Guid> DesiredList {get;set;}

        [DataMember]
        public Guid ActionId { get; set; }

    }
}
