/*
 * Prism event that carries a single bool payload to its subscribers.
 */
using Microsoft.Practices.Prism.Events;

namespace Velrevio.BoardModule.Events
{
    public class SubtaskStateEvent : CompositePresentationEvent<bool>
    {
    }
}
