using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace Velrevio.Communications.Client
{
    /// <summary>
    /// Provides a simple and consistent way to create ServiceAgent proxies.
    /// </summary>
    public class ServiceAgentFactory : IServiceAgentFactory
    {
        /// <summary>
        /// The dependency injection container.
        /// </summary>
        private readonly IUnityContainer unity;

        /// <summary>
        /// A simple dictionary of ChannelFactorys, one for each WCF service.
        /// </summary>
        private Dictionary<Type, Type> channelFactories = new Dictionary<Type, Type>();

        /// <summary>
        /// A dictionary of created ServiceAgents.
        /// </summary>
        private Dictionary<Type, Type> serviceAgents = new Dictionary<Type, Type>();

        /// <summary>
        /// A dictionary of service names.
        /// </summary>
        private Dictionary<Type, string> serviceNames = new Dictionary<Type, string>();

        /// <summary>
        /// Each entry holds the service type, the server URL as given, and the created proxy.
        /// Credentials are not part of the key.
        /// </summary>
        private List<Tuple<Type, string, object>> cache = new List<Tuple<Type, string, object>>();

        /// <summary>
        /// Creates a new instance of <see cref="ServiceAgentFactory"/>.
        /// </summary>
        /// <param name="unity">The dependency injection container.</param>
        public ServiceAgentFactory(IUnityContainer unity)
        {
            this.unity = unity;
        }

        /// <summary>
        /// Gets a ServiceAgent proxy for an interface with specified network credentials.
        /// </summary>
        /// <typeparam name="TService">The type of the interface for ServiceAgent proxy.</typeparam>
        /// <param name="serverUrl">The URL of the server providing the service.</param>
        /// <param name="credential">The network credentials for the service provider.
        /// Pass an instance of CredentialCache.DefaultNetworkCredentials or NetworkCredential.DefaultCredentials
        /// to indicates that Windows-based solicited authentication should be performed using the client and application process credentials.
        /// </param>
        /// <returns>ServiceAgent proxy for the specified interface. 
        /// This object will be reused for all subsequent requests with the same service type and server URL.
        /// To use a different credentials, set the instance to null.</returns>
        public TService GetService<TService>(string serverUrl,
        NetworkCredential credential) where TService : class
        {
            // A null credential means the process's default Windows credentials are used.
            if (credential == null)
                credential = CredentialCache.DefaultNetworkCredentials;

            //try to find a suitable object from cache, or create a new one

            TService agent = cache
                .Where(i => i.Item1.Equals(typeof(TService)) && i.Item2.Equals(serverUrl))
                .Select(i => i.Item3).FirstOrDefault() as TService;

            // A cached proxy is returned even when the credential differs from the one it was
            // built with.
            if (agent != null) return agent;

            // Without registration there is no factory, agent or service name to resolve, so the
            // lookup fails here with a clear message.
            if (!channelFactories.ContainsKey(typeof(TService)))
                throw new InvalidOperationException(string.Format(
                    "Service agent '{0}' must be registerd with RegisterServiceAgent before using it.",
                    typeof(TService).FullName));

            string bindingScheme =
                serverUrl.ToLower().StartsWith("https") ? "DefaultHttps" : "Default";
            // The channel factory is resolved first with binding, credential and address
            // overrides, then passed as the agent's "channelFactory" constructor argument; these
            // names must match the constructor parameters.
            agent =
                unity.Resolve(
                serviceAgents[typeof(TService)],
                new ParameterOverride(
                    "channelFactory",
                    unity.Resolve(
                    channelFactories[typeof(TService)],
                    new ParameterOverride("binding", new global::System.ServiceModel.BasicHttpBinding(bindingScheme)),
                    new ParameterOverride("networkCredential", credential),
                    new ParameterOverride("remoteAddress", MakeAddress(serverUrl, serviceNames[typeof(TService)])))
                )) as TService;

            // The list is not synchronized, so concurrent callers can create and add duplicate
            // proxies for the same key.
            cache.Add(new Tuple<Type, string, object>(typeof(TService), serverUrl, agent));

            return agent;

        }

        /// <summary>
        /// Gets a ServiceAgent proxy for an interface.
        /// Same as GetService(serverUrl, null) but when NetworkCredential.DefaultCredentials is used.
        /// </summary>
        public TService GetService<TService>(string serverUrl) where TService : class
        {
            return GetService<TService>(serverUrl, null);
        }

        /// <summary>
        /// Registers a ServiceAgent for an interface. 
        /// This has to be performed before calling GetService for the specified interface.
        /// </summary>
        /// <typeparam name="TService">The type of the interface which can be proxied by the specified agent.</typeparam>
        /// <typeparam name="TAgent">The type of the service agent. Must be subclass of the interface.</typeparam>
        /// <typeparam name="TChannelFactory">The type of the communications channel that is used by the agent.
        /// See WSChannelFactory and RESTChannelFactory.</typeparam>
        /// <param name="serviceName">The name of the service, which is appended to the base URL of the service when calling GetService.</param>
        public void RegisterServiceAgent<TService, TAgent, TChannelFactory>(string serviceName)
            where TAgent : TService
        {
            // Dictionary.Add throws on a second registration of the same service type, and the
            // first dictionary can be updated before a later one fails.
            channelFactories.Add(typeof(TService), typeof(TChannelFactory));
            serviceAgents.Add(typeof(TService), typeof(TAgent));
            serviceNames.Add(typeof(TService), serviceName);
        }

        private string MakeAddress(string url, string service)
        {
            if (!url.EndsWith("/"))
                url += "/";

            return url + service;
        }
    }
}
