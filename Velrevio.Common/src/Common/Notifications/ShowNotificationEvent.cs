/*
 * Prism aggregator event type whose payload is a Notification, with nothing added.
 */
using Microsoft.Practices.Prism.Events;

namespace Velrevio.Common.Notifications
{
    public class ShowNotificationEvent : CompositePresentationEvent<Notification>
    {
        public ShowNotificationEvent()
            : base()
        { }
    }
}
