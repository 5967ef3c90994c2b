/*
 * Prism event type whose payload is a mutable SelectTemplateEventArgs instance.
 */
using Microsoft.Practices.Prism.Events;

namespace Velrevio.Ribbon.Events
{
    public class SelectTemplateEvent : CompositePresentationEvent<SelectTemplateEventArgs>
    {
    }
}
