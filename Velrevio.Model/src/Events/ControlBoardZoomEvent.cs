/*
 * Prism event whose only payload is a string, handed to each subscriber on publish.
 */
using Microsoft.Practices.Prism.Events;

namespace Velrevio.Model.Events
{
    public class ControlBoardZoomEvent : CompositePresentationEvent<string> { }
}
