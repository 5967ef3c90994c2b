using System.ServiceModel;
namespace Velrevio.Communications
{
    /// <summary>
    /// Provides the WCF channel of the update service.
    /// </summary>
    public interface IUpdateServiceChannel : IUpdateService, IClientChannel
    {
    }
}
