// Stand-in for the TFS client libraries (Microsoft.TeamFoundation), written from the project's calls.
// No TFS server is reachable here: every call that needs one throws this exception, as an
// unreachable server does.
using System;

namespace Microsoft.TeamFoundation
{
    public class TeamFoundationServiceUnavailableException : Exception
    {
        public TeamFoundationServiceUnavailableException(string message) : base(message)
        {
        }

        internal static TeamFoundationServiceUnavailableException For(Uri server)
        {
            return new TeamFoundationServiceUnavailableException(string.Format(
                "Team Foundation services are not available from server {0}: no TFS server is reachable.", server != null ? server.ToString() : "(none)"));
        }
    }
}
