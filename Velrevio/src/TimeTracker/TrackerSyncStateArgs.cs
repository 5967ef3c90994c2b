/*
 * Holds the status, task id, task name and workspace URL that make up one tracker state update.
 */
using System;

namespace Velrevio.TimeTracker
{
    public class TrackerSyncStateArgs
    {
        public TrackerState Status { get; set; }
        public Guid TaskId { get; set; }
        public string TaskName { get; set; }
        public string WorkspaceUrl { get; set; }
    }
}
