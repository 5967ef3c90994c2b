/*
 * Declares the tracker state event and its payload struct, plus a minimize toggle event that
 * carries a bool.
 */
using Microsoft.Practices.Prism.Events;
using System;

namespace Velrevio.Common.Events.TimeTracker
{
    /// <summary>
    /// A struct, so each subscriber gets its own copy, and unset members stay false or Guid.Empty.
    /// </summary>
    public struct TrackerStateUpdatedEventData
    {
        public bool HasActiveTask { get; set; }
        public bool IsTracking { get; set; }
        public Guid TaskId { get; set; }
    }

    public class TrackerStateUpdatedEvent : CompositePresentationEvent<TrackerStateUpdatedEventData> { }

    public class TrackerToggledMinimizeEvent : CompositePresentationEvent<bool> { }
}
