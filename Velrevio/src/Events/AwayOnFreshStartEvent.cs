/*
 * Prism aggregator event type carrying an untyped object payload.
 */
using Microsoft.Practices.Prism.Events;

namespace Velrevio.Events
{
    public class AwayOnFreshStartEvent : CompositePresentationEvent<object>
    {
    }
}
