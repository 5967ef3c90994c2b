using Velrevio.Common.Login;
using Microsoft.Practices.Prism.Events;

namespace Velrevio.TFS.Events
{
    /// <summary>
    /// Jira Login failed Event Arguments
    /// </summary>
    /// <seealso cref="Velrevio.Common.Login.LoginEventArgs" />
    public class JiraLoginEventArgs : LoginEventArgs
    {
        /// <summary>
        /// Gets or sets the login token.
        /// </summary>
        /// <value>
        /// The login token.
        /// </value>
        public string LoginToken { get; set; }
    }
    /// <summary>
    /// Carries JiraLoginEventArgs, which adds a login token to the base login arguments.
    /// </summary>
    public class JiraLoginFailedEvent : CompositePresentationEvent<JiraLoginEventArgs> { }

}
