using Microsoft.Practices.Prism.Events;

namespace Velrevio.Ribbon.Events
{
    /// <summary>
    /// Event notified when the entire Backstage (and all content hosted inside) should be closed.
    /// </summary>
    public class CloseBackstageEvent : CompositePresentationEvent<object>
    {
    }
}
