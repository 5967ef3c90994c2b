using System.ServiceModel;
namespace Velrevio.Communications
{
    /// <summary>
    /// Provides the WCF channel of the session service.
    /// </summary>
    public interface ISessionServiceChannel : ISessionService, IClientChannel
    {
    }
}
