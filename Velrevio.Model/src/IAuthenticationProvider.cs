using System.Net;

namespace Velrevio.Model
{
    /// <summary>
    /// Provider for the authentication
    /// </summary>
    public interface IAuthenticationProvider
    {
        /// <summary>
        /// Connect to the given server
        /// </summary>
        /// <param name="serverUrl">Server URL</param>
        /// <returns>Client context</returns>
        IVelrevioClientContext Connect(string serverUrl);

        /// <summary>
        /// Overload that states whether a valid user is required.
        /// </summary>
        IVelrevioClientContext Connect(string serverUrl, bool requireValidUser);

        /// <summary>
        /// Overload that also supplies explicit credentials.
        /// </summary>
        IVelrevioClientContext Connect(string serverUrl, bool requireValidUser, NetworkCredential credentials);

        /// <summary>
        /// Fetch network credentials
        /// </summary>
        /// <returns>Network cedentials from backup location if found</returns>
        NetworkCredential GetNetworkCredential();
        
        /// <summary>
        /// Clears any cached network credentials.
        /// </summary>
        void ClearCredentialCache();
    }
}
