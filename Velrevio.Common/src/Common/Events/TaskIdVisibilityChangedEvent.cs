/*
 * Prism event whose payload is a single bool value.
 */
namespace Velrevio.Common.Events
{
    using Microsoft.Practices.Prism.Events;

    public class TaskIdVisibilityChangedEvent : CompositePresentationEvent<bool>
    { }
}
