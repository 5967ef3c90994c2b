/*
 * Sends command and undo-command requests over a channel made by the given factory, with each call
 * wrapped in the base class's Execute.
 */
using Velrevio.Communications.Client;
using Velrevio.Model.Commands;

namespace Velrevio.Communications
{
    public class CommandServiceAgent : ServiceAgent<ICommandServiceChannel>, ICommandService
    {
        public CommandServiceAgent(ChannelFactory<ICommandServiceChannel> channelFactory)
            : base(channelFactory)
        {
            // Registers the Velrevio.Model types on the endpoint before any call is made, so
            // command arguments of those types can be serialized.
            KnownTypesProvider.EnableKnownTypes(channelFactory.Endpoint, "Velrevio.Model");
        }

        public void ExecuteCommand(string typeName, VelrevioCommandArgs args)
        {
            Execute(c => c.ExecuteCommand(typeName, args));
        }

        public void ExecuteUndoCommand(string typeName, VelrevioCommandUndoArgs args)
        {
            Execute(c => c.ExecuteUndoCommand(typeName, args));
        }
    }
}
