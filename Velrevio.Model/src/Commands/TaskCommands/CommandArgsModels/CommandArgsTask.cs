/*
 * A serializable snapshot of a task for use inside command arguments, with every property marked
 * as a data member. The shape is recursive. Children holds further CommandArgsTask objects, so a
 * whole subtree can be carried in one argument. ChildReferences holds CommandArgsTaskReference
 * entries. Nullable properties such as AssignedToId, ParentTaskId, DueDate and StoryPoints allow
 * those values to be absent.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Velrevio.Model.Commands.TaskCommands.CommandArgsModels
{
    [DataContract]
    public class CommandArgsTask
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public int Order { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public bool IsComplete { get; set; }

        [DataMember]
        public Guid? AssignedToId { get; set; }

        [DataMember]
        public Guid? ParentTaskId { get; set; }

        [DataMember]
        public Guid WorkspaceId { get; set; }

        [DataMember]
        public string CreatedBy { get; set; }

        [DataMember]
        public DateTime CreatedDate { get; set; }

        /// <summary>
        /// Holds nested tasks of the same type; the list may be null, since nothing here
        /// initializes it.
        /// </summary>
        [DataMember]
        public List<CommandArgsTask> Children { get; set; }

        [DataMember]
        public List<CommandArgsTaskReference> ChildReferences { get; set; }

        [DataMember]
        public double? StoryPoints { get; set; }

        [DataMember]
        public double? Estimation { get; set; }

        [DataMember]
        public int? Color { get; set; }

        [DataMember]
        public string Alert { get; set; }

        [DataMember]
        public string SyncId { get; set; }

        [DataMember]
        public Guid? CategoryId { get; set; }

        [DataMember]
        public DateTime? DueDate { get; set; }

        [DataMember]
        public int ItemId { get; set; }

        [DataMember]
        public DateTime? StartDate { get; set; }

        [DataMember]
        public DateTime? EndDate { get; set; }
    }
}
