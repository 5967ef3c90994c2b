using System.ServiceModel;

namespace Velrevio.Model.Commands
{
    /// <summary>
    /// Client channel of Command.svc (the contract plus the channel's own open/close).
    /// </summary>
    public interface ICommandServiceChannel : ICommandService, IClientChannel
    {
    }
}
