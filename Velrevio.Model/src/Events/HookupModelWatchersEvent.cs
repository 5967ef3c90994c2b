/*
 * Prism event with an untyped object payload, so publishers may send any value.
 */
using Microsoft.Practices.Prism.Events;

namespace Velrevio.Model.Events
{
    public class HookupModelWatchersEvent : CompositePresentationEvent<object> {}
}
