/*
 * Forwards commands to the server's command service instead of running them locally. Each override
 * stamps the client session id on the arguments and resolves a service agent factory from the
 * container. It then obtains an ICommandService proxy for the configured server URL with the
 * stored credential and sends the call. Failures along the way, including exceptions raised by the
 * remote call, are logged on the client and returned as a failed CommandResult.
 */
namespace Velrevio.Model.Commands
{
    using System;
    using System.Net;
    using Velrevio.Common.Utils;
    using Microsoft.Practices.Unity;

    public class RemoteCommandDispatcher : CommandDispatcher
    {
        private readonly IVelrevioClientContext clientContext;
        /// <summary>
        /// Passed to the service agent factory on every call, so all remote commands from this
        /// dispatcher share one identity.
        /// </summary>
        private readonly NetworkCredential networkCredential;

        public RemoteCommandDispatcher(IUnityContainer container, IVelrevioClientContext clientContext,
            NetworkCredential networkCredential)
            : base(container)
        {
            this.clientContext = clientContext;
            this.networkCredential = networkCredential;
        }

        public override CommandResult ExecuteCommand<TCommand, TArgs>(TArgs args)
        {
            try
            {
                // Overwrites whatever SessionId the caller set, changing the caller's own args
                // object.
                args.SessionId = this.clientContext.SessionId;
                // The factory and proxy are fetched again on each call rather than kept in a
                // field.
                var serviceAgentFactory = this.container.Resolve<Communications.Client.IServiceAgentFactory>();
                var service = serviceAgentFactory.GetService<ICommandService>(this.clientContext.ServerUrl,
                    this.networkCredential);
                service.ExecuteCommand<TCommand, TArgs>(args);
            }
            catch (Exception exception)
            {
                ClientExceptionLogger.LogError(exception);
                return new CommandResult(exception);
            }
            return new CommandResult();
        }

        public override CommandResult ExecuteCommand<TCommand, TArgs, TUndoArgs>(TArgs args)
        {
            try
            {
                args.SessionId = this.clientContext.SessionId;
                var serviceAgentFactory = this.container.Resolve<Communications.Client.IServiceAgentFactory>();
                var service = serviceAgentFactory.GetService<ICommandService>(this.clientContext.ServerUrl,
                    this.networkCredential);
                service.ExecuteCommand<TCommand, TArgs, TUndoArgs>(args);
            }
            catch (Exception exception)
            {
                ClientExceptionLogger.LogError(exception);
                return new CommandResult(exception);
            }
            return new CommandResult();
        }

        public override CommandResult ExecuteUndoCommand<TCommand, TArgs, TUndoArgs>(TUndoArgs args)
        {
            try
            {
                // Undo arguments carry their own SessionId, so the undo path stamps it the same
                // way.
                args.SessionId = this.clientContext.SessionId;
                var serviceAgentFactory = this.container.Resolve<Communications.Client.IServiceAgentFactory>();
                var service = serviceAgentFactory.GetService<ICommandService>(this.clientContext.ServerUrl,
                    this.networkCredential);
                service.ExecuteUndoCommand<TCommand, TArgs, TUndoArgs>(args);
            }
            catch (Exception exception)
            {
                ClientExceptionLogger.LogError(exception);
                return new CommandResult(exception);
            }
            return new CommandResult();
        }
    }
}
