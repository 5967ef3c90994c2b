using Velrevio.Communications.Client;
using Microsoft.Practices.Prism.Events;

namespace Velrevio.Communications
{
    public class VelrevioSessionClient : SessionClientBase
    {
        public VelrevioSessionClient(ChannelFactory<ISessionServiceChannel> channelFactory, IEventAggregator eventAggregator)
            : base(channelFactory, eventAggregator)
        {
            // Lets the session channel serialize the concrete types found in the Velrevio.Model
            // assembly; it runs before the base class uses the factory.
            KnownTypesProvider.EnableKnownTypes(channelFactory.Endpoint, "Velrevio.Model");
        }
    }
}
