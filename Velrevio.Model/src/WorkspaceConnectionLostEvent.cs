/*
 * Prism event whose payload carries the URL of the workspace whose connection was lost.
 */
using Microsoft.Practices.Prism.Events;


namespace Velrevio.Model
{
    public class WorkspaceConnectionLostEventData
    {
        public string WorkspaceUrl { get; set; }
    }

    public class WorkspaceConnectionLostEvent : CompositePresentationEvent<WorkspaceConnectionLostEventData> { }
}
