/*
 * Serializable argument contracts for moving a task to another board and undoing that move. Every
 * member is marked DataMember, so it travels through DataContract serialization. The forward args
 * carry the target board, column and section row, the child tasks, an optional parent and the
 * ActionId. The undo args carry the original position, a DesiredList ordering, and the archived
 * section row. ChildTaskColumnMap pairs each child task's old and new cell, so both directions can
 * be replayed per child.
 */
using System;
using System.Collections.Generic;
using Velrevio.Model.Data;
using Velrevio.Model.Commands.TaskCommands.Move;
using Velrevio.Common.Utils;
using System.Runtime.Serialization;
using Velrevio.Model.Commands.TaskCommands.CommandArgsModels;

namespace Velrevio.Model.Commands.TaskCommands
{
    [DataContract]
    public class MoveTaskToBoardCommandArgs : VelrevioCommandArgs
    {
        [DataMember]
        public Guid BoardId { get; set; }

        [DataMember]
        public Guid TaskId { get; set; }

        [DataMember]
        public Guid SectionRowId { get; set; }

        [DataMember]
        public Guid ColumnId { get; set; }

        [DataMember]
        public bool IsInLastSection { get; set; }

        [DataMember]
        public List<ChildTaskColumnMap> ChildTasks { get; set; }

        [DataMember]
        public Guid? ParentTaskId { get; set; }

        [DataMember]
        public Guid ActionId { get; set; }

        [DataMember]
        public Guid? SectionRowToArchive { get; set; }
    }

    /// <summary>
    /// Holds one child task's column and section row before and after the move, which lets undo put
    /// each child back.
    /// </summary>
    [DataContract]
    public class ChildTaskColumnMap
    {
        [DataMember]
        public Guid TaskID { get; set; }
        [DataMember]
        public Guid OldColumnId { get; set; }
        [DataMember]
        public Guid NewColumnId { get; set; }
        [DataMember]
        public Guid OldSectionRowId { get; set; }
        [DataMember]
        public Guid NewSectionRowId { get; set; }
        [DataMember]
        public int ArchyvingChange { get; set; }
    }

    [DataContract]
    public class MoveTaskToBoardUndoCommandArgs : VelrevioCommandUndoArgs
    {
        [DataMember]
        public Guid BoardId { get; set; }

        [DataMember]
        public Guid TaskId { get; set; }

        [DataMember]
        public Guid SectionRowId { get; set; }

        [DataMember]
        public Guid ColumnId { get; set; }

        /// <summary>
        /// An ordered list of reference ids, used to rebuild the original ordering on undo.
        /// </summary>
        [DataMember]
        public IEnumerable<Guid> DesiredList { get; set; }

        [DataMember]
        public bool IsInLastSection { get; set; }

        [DataMember]
        public List<ChildTaskColumnMap> ChildTasks { get; set; }

        [DataMember]
        public Guid? ParentTaskId { get; set; }
        
        [DataMember]
        public Guid ActionId { get; set; }

        [DataMember]
        public Guid? ArchivedSectionRow { get; set; }
    }
}
