using Velrevio.Model;
using Microsoft.Practices.Prism.Events;

namespace Velrevio.TFS.Events
{
    /// <summary>
    /// Event args class
    /// </summary>
    public class EditConfigEventArgs
    {
        /// <summary>
        /// The velrevio workspace context
        /// </summary>
        public IVelrevioWorkspaceContext Context { get; set; }
        /// <summary>
        /// Board the editor reads its URL, config and type from, and saves back to by its Id.
        /// </summary>
        public Board Board { get; set; }
    }

    /// <summary>
    /// Edit config event
    /// </summary>
    public class EditConfigEvent : CompositePresentationEvent<EditConfigEventArgs> { }

}
