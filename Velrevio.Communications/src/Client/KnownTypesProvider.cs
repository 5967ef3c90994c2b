using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.ServiceModel.Description;

namespace Velrevio.Communications.Client
{
    /// <summary>
    /// Lets every operation of an endpoint serialize the data contracts of the named assembly.
    /// </summary>
    public static class KnownTypesProvider
    {
        public static void EnableKnownTypes(ServiceEndpoint endpoint, string assemblyName)
        {
            var knownTypes = Assembly.Load(assemblyName).GetTypes()
                .Where(t => !t.IsAbstract && !t.IsGenericTypeDefinition && t.IsDefined(typeof(DataContractAttribute), false))
                .ToList();
            foreach (OperationDescription operation in endpoint.Contract.Operations)
                foreach (var type in knownTypes)
                    if (!operation.KnownTypes.Contains(type))
                        operation.KnownTypes.Add(type);
        }
    }
}
