/*
 * Prism event type with a string payload that declares no members of its own.
 */
using Microsoft.Practices.Prism.Events;

namespace Velrevio.Ribbon.Events
{
    public class RemoveServerEvent : CompositePresentationEvent<string>
    {
    }
}
