/*
 * Declares the Prism events of the time tracker and their payload classes. Statistics events
 * report a task being added, deleted or moved, with its id, title and a timestamp. The pause,
 * resume, start and stop events carry an object payload and therefore no typed data.
 * TaskTrackingStoppedEvent carries a full session record.
 */
using System;
using Microsoft.Practices.Prism.Events;

namespace Velrevio.Common.Events.TimeTracker
{
    public class ActivitiesUpdatedEvent : CompositePresentationEvent<Guid> { }

    public class ShowRemainingWorkDialogEvent : CompositePresentationEvent<object> { }

    public class TaskAddedForStatisticsEventData
    {
        /// <summary>
        /// Every data class here identifies the task by a Guid, and an unset id arrives as
        /// Guid.Empty.
        /// </summary>
        public Guid TaskId { get; set; }
        public DateTime DateWhen { get; set; }
        public string Title { get; set; }
    }

    public class TaskAddedForStatisticsEvent : CompositePresentationEvent<TaskAddedForStatisticsEventData>
    {
    }

    public class TaskDeletedForStatisticsEventData
    {
        public Guid TaskId { get; set; }
        public DateTime DateWhen { get; set; }
        public string State { get; set; }
        public string Title { get; set; }
    }

    public class TaskDeletedForStatisticsEvent : CompositePresentationEvent<TaskDeletedForStatisticsEventData>
    {
    }

    public class TaskMovedForStatisticsEventData
    {
        public Guid TaskId { get; set; }
        public DateTime DateWhen { get; set; }
        /// <summary>
        /// Carries a flag where the add and delete payloads carry a title or a state string
        /// instead.
        /// </summary>
        public bool MovedInWIP { get; set; }
        public string Title { get; set; }
    }

    public class TaskMovedForStatisticsEvent : CompositePresentationEvent<TaskMovedForStatisticsEventData>
    {
    }

    public class TaskPauseTrackingEvent : CompositePresentationEvent<object> { }

    public class TaskResumeTrackingEvent : CompositePresentationEvent<object> { }

    public class TaskStartedTrackingEvent : CompositePresentationEvent<object> { }

    public class TaskStopTrackingEvent : CompositePresentationEvent<object> { }

    /// <summary>
    /// Records one tracked session with its start, its end and the elapsed time.
    /// </summary>
    public class TaskTrackingStoppedEventData
    {
        public Guid TaskId { get; set; }
        public string TaskTitle { get; set; }
        public DateTime DateArchived { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        /// <summary>
        /// Set independently of the start and end times. Nothing here keeps it equal to EndTime
        /// minus StartTime.
        /// </summary>
        public TimeSpan TimeElapsed { get; set; }
    }

    public class TaskTrackingStoppedEvent : CompositePresentationEvent<TaskTrackingStoppedEventData> { }
}
