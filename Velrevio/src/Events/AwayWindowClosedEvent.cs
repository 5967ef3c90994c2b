/*
 * Payload and Prism event published when the away dialog is accepted; OptionDescription is set
 * only for Break.
 */
using System;
using Microsoft.Practices.Prism.Events;
using Velrevio.AwayDialog;

namespace Velrevio.Events
{
    public class AwayWindowClosedEventData
    {
        public AwayOption AwayOption { get; set; }
        public TimeSpan TimeOffsetToRemoveFromTracker { get; set; }
        public bool ContinueTracking { get; set; }
        public string OptionDescription { get; set; }
    }

    public class AwayWindowClosedEvent : CompositePresentationEvent<AwayWindowClosedEventData>
    {
    }
}
