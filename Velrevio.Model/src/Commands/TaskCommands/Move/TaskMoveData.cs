/*
 * Gathers a task and what moves with it: child tasks, references, comments, attachments, notify
 * maps and logged activities.
 */
namespace Velrevio.Model.Commands.TaskCommands.Move
{
    using System.Collections.Generic;

    public class TaskMoveData
    {
        public Task Task { get; set; }
        public Task ShallowCopyTask { get; set; }
        public List<Task> Children { get; set; }
        public List<TaskReference> References { get; set; }
        public List<Comment> Comments { get; set; }
        public List<Attachment> Attachments { get; set; }
        public List<NotifyMap> NotifyMaps { get; set; }
        public List<LoggedActivity> LoggedActivities { get; set; }
        public TaskMoveData()
            : base()
        {
            // Only References and Children start as empty lists; Comments, Attachments, NotifyMaps
            // and LoggedActivities stay null until assigned.
            this.References = new List<TaskReference>();
            this.Children = new List<Task>();
        }
    }
}
