/*
 * Declares two Prism events, each with a small mutable argument class: one carries old and new
 * workspace names, the other a task and board id pair.
 */
namespace Velrevio.Common.Events
{
    using System;
    using Microsoft.Practices.Prism.Events;

    public class WorkspaceRenamedEvent : CompositePresentationEvent<WorkspaceRenamedArgs>
    {
    }

    public class WorkspaceRenamedArgs
    {
        public string OldName { get; set; }
        public string NewName { get; set; }
    }

    public class ShowTaskDetailsEvent : CompositePresentationEvent<ShowTaskDetailsEventArgs> { }

    public class ShowTaskDetailsEventArgs
    {
        public Guid TaskId { get; set; }
        public Guid BoardId { get; set; }
    }
}
