// Stand-in for Microsoft.Practices.Prism 4's interaction requests
// (Microsoft.Practices.Prism.Interactivity.InteractionRequest), written from the project's calls.
// The project only imports this namespace (its own InteractionRequest<T> lives in Velrevio.Nui),
// so only the payload type is here.
namespace Microsoft.Practices.Prism.Interactivity.InteractionRequest
{
    public class Notification
    {
        public string Title { get; set; }
        public object Content { get; set; }
    }
}
