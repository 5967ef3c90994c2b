using Microsoft.Practices.Prism.Events;

namespace Velrevio.Ribbon.Events
{
    /// <summary>
    /// Event notified when the entire Backstage (and all content hosted inside) is opened.
    /// </summary>
    public class BackstageOpenedEvent : CompositePresentationEvent<object>
    {
    }
}
