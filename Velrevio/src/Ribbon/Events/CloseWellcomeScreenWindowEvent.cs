/*
 * Prism event type with an object payload that declares no members of its own.
 */
using Microsoft.Practices.Prism.Events;

namespace Velrevio.Ribbon.Events
{
    public class CloseWellcomeScreenWindowEvent : CompositePresentationEvent<object>
    {
    }
}
