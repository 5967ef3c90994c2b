/*
 * Prism event with a last-activity DateTime; it opens the away dialog.
 */
using System;
using Microsoft.Practices.Prism.Events;

namespace Velrevio.Events
{
    public class InactivityEvent : CompositePresentationEvent<DateTime>
    {
    }
}
