/*
 * Prism event with an object payload and no behavior of its own.
 */
using Microsoft.Practices.Prism.Events;

namespace Velrevio.Ribbon.Events
{
    public class HideLoaderEvent : CompositePresentationEvent<object>
    {
        public HideLoaderEvent()
            : base()
        { }
    }
}
