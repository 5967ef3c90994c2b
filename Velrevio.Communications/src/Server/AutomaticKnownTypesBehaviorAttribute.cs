using System;
using System.Collections.ObjectModel;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using Velrevio.Communications.Client;

namespace Velrevio.Communications.Server
{
    /// <summary>
    /// Service behavior that lets every endpoint of the service serialize the data contracts of the
    /// named assembly (the server side of KnownTypesProvider).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class AutomaticKnownTypesBehaviorAttribute : Attribute, IServiceBehavior
    {
        private readonly string assemblyName;

        /// <summary>
        /// The name is kept as given and passed unchanged to KnownTypesProvider.EnableKnownTypes
        /// for each endpoint.
        /// </summary>
        public AutomaticKnownTypesBehaviorAttribute(string assemblyName)
        {
            this.assemblyName = assemblyName;
        }

        /// <summary>
        /// Nothing to check here; the known types are added in AddBindingParameters.
        /// </summary>
        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
        }

        /// <summary>
        /// Called with all endpoints of the service, so each one gets the data contracts of the
        /// same assembly, whatever its contract.
        /// </summary>
        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
        {
            foreach (var endpoint in endpoints)
                KnownTypesProvider.EnableKnownTypes(endpoint, assemblyName);
        }

        /// <summary>
        /// No dispatch changes are needed; serialization is set up per endpoint above.
        /// </summary>
        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
        }
    }
}
