/*
 * Prism event with an object payload and no behavior of its own.
 */
using Microsoft.Practices.Prism.Events;

namespace Velrevio.BoardModule.Events
{
    public class UpdateTaskViewEvent : CompositePresentationEvent<object>
    {
        public UpdateTaskViewEvent()
            : base()
        { }
    }
}
