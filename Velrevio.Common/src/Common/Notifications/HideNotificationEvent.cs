/*
 * Prism aggregator event type whose payload is a Notification; it adds nothing to the base event.
 */
using Velrevio.Nui.Behaviors;
using Microsoft.Practices.Prism.Events;

namespace Velrevio.Common.Notifications
{
    public class HideNotificationEvent : CompositePresentationEvent<Notification>
    {
        public HideNotificationEvent()
            : base()
        { }
    }
}
