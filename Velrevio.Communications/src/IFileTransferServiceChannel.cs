using System.ServiceModel;
namespace Velrevio.Communications
{
    /// <summary>
    /// Provides the WCF channel of the file transfer service.
    /// </summary>
    public interface IFileTransferServiceChannel : IFileTransferService, IClientChannel
    {
    }
}
