namespace Velrevio.Common.Events
{
    using Microsoft.Practices.Prism.Events;

    /// <summary>
    /// Payload is the message text that VelrevioConsole shows.
    /// </summary>
    public class TraceEvent : CompositePresentationEvent<string> { }
}
