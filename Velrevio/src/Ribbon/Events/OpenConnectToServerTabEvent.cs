/*
 * Prism event type with an object payload; it adds nothing to the base class.
 */
using Microsoft.Practices.Prism.Events;

namespace Velrevio.Ribbon.Events
{
    public class OpenConnectToServerTabEvent : CompositePresentationEvent<object>
    {

    }
}
