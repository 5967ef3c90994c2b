/*
 * Builds service agent proxies for a server URL. In ServiceAgentFactory, a service type must be
 * registered first, and proxies are cached per type and URL.
 */
using System.Net;

namespace Velrevio.Communications.Client
{
    /// <summary>
    /// Creates ServiceAgent proxies.
    /// </summary>
    public interface IServiceAgentFactory
    {
        TService GetService<TService>(string serverUrl) where TService : class;

        TService GetService<TService>(string serverUrl, NetworkCredential credential) where TService : class;

        void RegisterServiceAgent<TService, TAgent, TChannelFactory>(string serviceName) where TAgent : TService;
    }
}
