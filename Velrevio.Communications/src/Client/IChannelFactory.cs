using System.ServiceModel;

namespace Velrevio.Communications.Client
{
    /// <summary>
    /// A channel factory that creates channels to a preconfigured endpoint.
    /// </summary>
    /// <typeparam name="TChannel">The type of the channel produced.</typeparam>
    public interface IChannelFactory<TChannel> : System.ServiceModel.Channels.IChannelFactory<TChannel>, System.ServiceModel.Channels.IChannelFactory, ICommunicationObject
    {
        /// <summary>
        /// Takes no address, because the endpoint is fixed when the factory is built.
        /// </summary>
        TChannel CreateChannel();
    }
}
