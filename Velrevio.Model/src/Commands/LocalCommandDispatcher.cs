/*
 * Runs commands in-process against a fresh object context obtained from the supplied factory on
 * each call. Every override resolves the command, runs Execute or ExecuteUndo, then saves. Any
 * exception, including one from resolving the command, is logged on the client and returned inside
 * a CommandResult instead of thrown.
 */
using Microsoft.Practices.Unity;

namespace Velrevio.Model.Commands
{
    using System;
    using Velrevio.Common.Utils;
    using Velrevio.Model.Data;

    public class LocalCommandDispatcher : CommandDispatcher
    {
        /// <summary>
        /// Called once per command; the context it returns is disposed when that command finishes.
        /// </summary>
        private readonly Func<IObjectContext> getContext;

        public LocalCommandDispatcher(IUnityContainer container, Func<IObjectContext> getContext)
            : base(container)
        {
            this.getContext = getContext;
        }

        public override CommandResult ExecuteCommand<TCommand, TArgs>(TArgs args)
        {
            try
            {
                var command = ResolveCommand<TCommand>();
                using (var context = this.getContext())
                {
                    command.Execute(context, args);
                    // Reached only if Execute did not throw, so a failed command saves nothing
                    // from this context.
                    context.SaveChanges();
                }
            }
            catch (Exception exception)
            {
                ClientExceptionLogger.LogError(exception);
                return new CommandResult(exception);
            }
            // The parameterless result marks success; callers check IsSuccessful rather than
            // catching.
            return new CommandResult();
        }

        public override CommandResult ExecuteCommand<TCommand, TArgs, TUndoArgs>(TArgs args)
        {
            try
            {
                var command = ResolveCommand<TCommand>();
                using (var context = this.getContext())
                {
                    command.Execute(context, args);
                    context.SaveChanges();
                }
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
                var command = ResolveCommand<TCommand>();
                using (var context = this.getContext())
                {
                    // Same unit of work as the forward path, but the undo arguments drive
                    // ExecuteUndo.
                    command.ExecuteUndo(context, args);
                    context.SaveChanges();
                }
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
