/*
 * Exposes command execution as a WCF service on the server. Each call hands the command type name
 * and arguments to the dispatcher from the shared Unity container. On success it emails the listed
 * recipients and publishes a notification event through the event aggregator. A failed result is
 * logged and its exception rethrown, so neither mail nor event goes out for it.
 */
namespace Velrevio.Model.Commands
{
    using System.Net;
    using System.ServiceModel;
    using Microsoft.Practices.Prism.Events;
    using Microsoft.Practices.Unity;
    using Velrevio.Common.Utils;
    using Velrevio.Model.Utils;
    using Velrevio.Communications.Server;

    /// <summary>
    /// One service instance handles every call, and WCF admits only one call at a time to it.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single,
        ConcurrencyMode = ConcurrencyMode.Single)]
    [AutomaticKnownTypesBehavior("Velrevio.Model")]
    public class CommandService : ICommandService
    {
        private readonly ICommandDispatcher dispatcher;
        private readonly IUnityContainer unity;
        private readonly IEventAggregator eventAggregator;

        /// <summary>
        /// VelrevioServerContext.Unity must already be populated, with a dispatcher and an event
        /// aggregator registered, before WCF creates the instance.
        /// </summary>
        public CommandService()
        {
            this.unity = VelrevioServerContext.Unity;
            this.dispatcher = this.unity.Resolve<ICommandDispatcher>();
            this.eventAggregator = this.unity.Resolve<IEventAggregator>();
        }

        private static object SyncObject = new object();

        public void ExecuteCommand(string typeName, VelrevioCommandArgs args)
        {
            // The static lock serializes the whole dispatch, mail and publish sequence across
            // every instance of this class.
            lock (SyncObject)
            {
                var result = this.dispatcher.ExecuteCommand(typeName, args);
                if (!result.IsSuccessful)
                {
                    ExceptionLoggerServer.LogError(result.Exception);
                    throw result.Exception;
                }
                MailHelper.NotifyUsers(args.EmailMessage, args.Recipients, CredentialCache.DefaultNetworkCredentials);
                this.eventAggregator.GetEvent<CommandNotificationEvent>().Publish(new CommandNotificationEventArgs
                {
                    TypeName = typeName,
                    CommandArgs = args
                });
            }
        }

        public void ExecuteUndoCommand(string typeName, VelrevioCommandUndoArgs args)
        {
            var result = this.dispatcher.ExecuteUndoCommand(typeName, args);
            if (!result.IsSuccessful)
            {
                ExceptionLoggerServer.LogError(result.Exception);
                throw result.Exception;
            }
            MailHelper.NotifyUsers(args.EmailMessage, args.Recipients, CredentialCache.DefaultNetworkCredentials);
            this.eventAggregator.GetEvent<CommandUndoNotificationEvent>().Publish(new CommandUndoNotificationEventArgs
            {
                TypeName = typeName,
                CommandUndoArgs = args
            });
        }
    }
}
