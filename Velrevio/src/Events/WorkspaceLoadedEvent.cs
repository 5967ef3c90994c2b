using Microsoft.Practices.Prism.Events;

namespace Velrevio.Events
{
    /// <summary>Published when a workspace has finished opening and its tabs are enabled.</summary>
    public class WorkspaceLoadedEvent : CompositePresentationEvent<object>
    {
    }
}
