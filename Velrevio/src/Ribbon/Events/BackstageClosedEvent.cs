using Microsoft.Practices.Prism.Events;

namespace Velrevio.Ribbon.Events
{
    /// <summary>
    /// Event notified when the entire Backstage (and all content hosted inside) is closed.
    /// </summary>
    public class BackstageClosedEvent : CompositePresentationEvent<object>
    {
    }
}
