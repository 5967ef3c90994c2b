/*
 * Prism event carrying an opened workspace context to its subscribers.
 */
using Microsoft.Practices.Prism.Events;
using Velrevio.Model;


namespace Velrevio.Events
{
    public class WorkspaceOpenedEvent : CompositePresentationEvent<IVelrevioWorkspaceContext>
    {
    }
}
