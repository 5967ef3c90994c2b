/*
 * Prism event with a string payload and no behavior of its own.
 */
using Microsoft.Practices.Prism.Events;

namespace Velrevio.Ribbon.Events
{
    public class ShowLoaderEvent : CompositePresentationEvent<string>
    {
        public ShowLoaderEvent()
            : base()
        { }
    }
}
