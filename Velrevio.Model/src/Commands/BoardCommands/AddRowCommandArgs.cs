/*
 * Declares the serialized args for adding a row to a board and for undoing it. Only members marked
 * DataMember are carried when the args are serialized. The undo args hold just the board id and
 * the row id.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Velrevio.Model.Data;
using System;
using Velrevio.Common.Utils;
using Velrevio.Model.Utils;

namespace Velrevio.Model.Commands.BoardCommands
{
    [DataContract]
    public class AddRowCommandArgs : VelrevioCommandArgs
    {
        [DataMember]
        public Guid BoardId { get; set; }

        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public List<Guid> DesiredList { get; set; }

        [DataMember]
        public List<Guid> SectionRows { get; set; }

        [DataMember]
        public string SyncId { get; set; }

        [DataMember]
        public DateTime? StartDate { get; set; }

        [DataMember]
        public DateTime? EndDate { get; set; }

        [DataMember]
        public bool IsHidden { get; set; }

        [DataMember]
        public Guid? IdForRedo { get; set; }
    }

    [DataContract]
    public class AddRowUndoCommandArgs : VelrevioCommandUndoArgs
    {
        [DataMember]
        public Guid BoardId { get; set; }

        [DataMember]
        public Guid Id { get; set; }
    }
}
