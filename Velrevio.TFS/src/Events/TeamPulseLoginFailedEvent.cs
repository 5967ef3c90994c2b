using Velrevio.Common.Login;
using Microsoft.Practices.Prism.Events;

namespace Velrevio.TFS.Events
{
    /// <summary>
    /// Login event
    /// </summary>
    public class TeamPulseLoginFailedEvent : CompositePresentationEvent<LoginEventArgs> { }

}
