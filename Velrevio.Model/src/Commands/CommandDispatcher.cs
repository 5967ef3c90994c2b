/*
 * Runs commands of the VelrevioCommand family in three ways: directly through abstract
 * ExecuteCommand and ExecuteUndoCommand overloads that subclasses implement, on a thread-pool
 * task, or by a type name resolved through reflection. The three async wrappers share one static
 * gate and one static pending callback across every dispatcher instance. Each wrapper waits on the
 * gate, flushes any callback left by the previous command, and starts its own command. On
 * completion it stores the callback and reopens the gate. A continuation on the UI scheduler then
 * runs the stored callback, unless the next dispatch has already run it. The string overloads read
 * the command's base-type generic arguments and close the matching generic overload before
 * invoking it.
 */
using System;
using System.Linq;
using System.ServiceModel;
using Microsoft.Practices.Unity;
using System.Reflection;
using Velrevio.Common.Utils;
using System.Threading.Tasks;
using Velrevio.Common;
using System.Threading;

namespace Velrevio.Model.Commands
{
    public abstract class CommandDispatcher : ICommandDispatcher
    {
        /// <summary>
        /// Held for subclasses; the base class itself uses it only in ResolveCommand.
        /// </summary>
        protected readonly IUnityContainer container;
        /// <summary>
        /// Starts signaled so the first async dispatch passes at once; as an AutoResetEvent, each
        /// successful WaitOne closes it again until the finishing command calls Set, so in normal
        /// flow one async command runs at a time across all instances.
        /// </summary>
        private static AutoResetEvent lockHandle = new AutoResetEvent(true);
        private static object completedActionLock = new object();
        /// <summary>
        /// Callback of the last finished async command that has not run yet; read and cleared only
        /// under completedActionLock, so it runs at most once, either at the next dispatch or on
        /// the UI scheduler.
        /// </summary>
        private static Action completedAction;

        /// <summary>
        /// Implemented by subclasses; the async wrappers and the string-based ExecuteCommand call
        /// into these overloads.
        /// </summary>
        public abstract CommandResult ExecuteCommand<TCommand, TArgs, TUndoArgs>(TArgs args)
            where TCommand : VelrevioCommand<TArgs, TUndoArgs> where TArgs : VelrevioCommandArgs where TUndoArgs : VelrevioCommandUndoArgs;

        public abstract CommandResult ExecuteUndoCommand<TCommand, TArgs, TUndoArgs>(TUndoArgs args)
            where TCommand : VelrevioCommand<TArgs, TUndoArgs> where TArgs : VelrevioCommandArgs where TUndoArgs : VelrevioCommandUndoArgs;

        public abstract CommandResult ExecuteCommand<TCommand, TArgs>(TArgs args) where TCommand : VelrevioCommand<TArgs> where TArgs : VelrevioCommandArgs;

        public CommandDispatcher(IUnityContainer container)
        {
            this.container = container;
        }
        
        /// <summary>
        /// Returns immediately; the command runs on a thread-pool task and completionCallback later
        /// receives its result, or a CommandResult built from the exception if the command threw.
        /// </summary>
        public void ExecuteCommandAsync<TCommand, TArgs>(TArgs args, Action<CommandResult> completionCallback)
            where TCommand : VelrevioCommand<TArgs> where TArgs : VelrevioCommandArgs
        {
            // A null callback would otherwise only fail later, inside the continuation.
            if (completionCallback == null)
                throw new ArgumentNullException("completionCallback");

            // The return value of WaitOne is not checked, so if the previous command has not
            // finished within 10 seconds this call proceeds without the gate.
            lockHandle.WaitOne(10000);
            lock (completedActionLock)
            {
                // Runs a callback whose command finished but whose UI continuation has not run
                // yet, so callbacks fire in dispatch order before the next command starts; here it
                // runs on the calling thread.
                if (completedAction != null)
                    completedAction();
                completedAction = null;
            }

            System.Threading.Tasks.Task.Factory.StartNew(() => ExecuteCommand<TCommand, TArgs>(args))
                .ContinueWith(t =>
                {
                    lock (completedActionLock)
                    {
                        // Stores rather than calls the callback; t.Exception is an
                        // AggregateException, so its InnerException is the command's own
                        // exception.
                        completedAction = () => completionCallback(t.IsFaulted ? new CommandResult(t.Exception.InnerException) : t.Result);
                        // Set inside the lock, so a dispatch that wakes on the gate finds the
                        // callback already stored and can flush it.
                        lockHandle.Set();
                    }
                    // Reading Result rethrows a faulted command's exception into this task; the
                    // callback gets it as a failed result, and the gate is set either way.
                    return t.Result;
                }).ContinueWith(t =>
                {
                    // This continuation has no continuation options, so it also runs when the
                    // previous step faulted by rethrowing; the null check skips the callback if
                    // the next dispatch already ran it.
                    lock (completedActionLock)
                    {
                        if (completedAction != null)
                        {
                            completedAction();
                        }
                        completedAction = null;
                    }
                }, Common.SynchronizationContext.UIScheduler);
        }

        /// <summary>
        /// Same gate and callback flow as the two-argument overload, for commands that also declare
        /// undo arguments.
        /// </summary>
        public void ExecuteCommandAsync<TCommand, TArgs, TUndoArgs>(TArgs args, Action<CommandResult> completionCallback)
            where TCommand : VelrevioCommand<TArgs, TUndoArgs> where TArgs : VelrevioCommandArgs where TUndoArgs : VelrevioCommandUndoArgs
        {
            if (completionCallback == null)
                throw new ArgumentNullException("completionCallback");

            lockHandle.WaitOne(10000);
            lock (completedActionLock)
            {
                if (completedAction != null)
                    completedAction();
                completedAction = null;
            }

            System.Threading.Tasks.Task.Factory.StartNew(() => ExecuteCommand<TCommand, TArgs, TUndoArgs>(args))
                .ContinueWith(t =>
                {
                    lock (completedActionLock)
                    {
                        completedAction = () => completionCallback(t.IsFaulted ? new CommandResult(t.Exception.InnerException) : t.Result);
                        lockHandle.Set();
                    }
                    return t.Result;
                }).ContinueWith(t =>
                {
                    lock (completedActionLock)
                    {
                        if (completedAction != null)
                        {
                            completedAction();
                        }
                        completedAction = null;
                    }                    
                }, Common.SynchronizationContext.UIScheduler);
        }

        /// <summary>
        /// Same flow again, but the task runs ExecuteUndoCommand with the undo arguments.
        /// </summary>
        public void ExecuteUndoCommandAsync<TCommand, TArgs, TUndoArgs>(TUndoArgs args, Action<CommandResult> completionCallback)
            where TCommand : VelrevioCommand<TArgs, TUndoArgs> where TArgs : VelrevioCommandArgs where TUndoArgs : VelrevioCommandUndoArgs
        {
            if (completionCallback == null)
                throw new ArgumentNullException("completionCallback");

            lockHandle.WaitOne(10000);
            lock (completedActionLock)
            {
                if (completedAction != null)
                    completedAction();
                completedAction = null;
            }

            System.Threading.Tasks.Task.Factory.StartNew(() => ExecuteUndoCommand<TCommand, TArgs, TUndoArgs>(args))
                .ContinueWith(t =>
                {
                    lock (completedActionLock)
                    {
                        // As in the execute variants, the undo callback is only stored here and
                        // runs on the UI scheduler or in the next dispatch.
                        completedAction = () => completionCallback(t.IsFaulted ? new CommandResult(t.Exception.InnerException) : t.Result);
                        lockHandle.Set();
                    }
                    return t.Result;
                }).ContinueWith(t =>
                {
                    lock (completedActionLock)
                    {
                        if (completedAction != null)
                        {
                            completedAction();
                        }
                        completedAction = null;
                    }                    
                }, Common.SynchronizationContext.UIScheduler);
        }

        /// <summary>
        /// Invoke wraps anything the command throws in a TargetInvocationException, and the as cast
        /// yields null if the invoked method returns something other than a CommandResult.
        /// </summary>
        public CommandResult ExecuteCommand(string typeName, VelrevioCommandArgs args)
        {
            MethodInfo method = FindExecuteOverload(typeName, "ExecuteCommand");
            if (method != null)
                return method.Invoke(this, new object[] { args }) as CommandResult;
            throw new InvalidOperationException(string.Format("Failed to resolve ExecuteCommand on Dispatcher for {0}", typeName));
        }

        public CommandResult ExecuteUndoCommand(string typeName, VelrevioCommandUndoArgs args)
        {
            MethodInfo method = FindExecuteOverload(typeName, "ExecuteUndoCommand");
            if (method != null)
                return method.Invoke(this, new object[] { args }) as CommandResult;
            // Reached, for example, for a command derived from VelrevioCommand<TArgs>: only the
            // three-type-argument ExecuteUndoCommand overload exists, so no overload matches.
            throw new InvalidOperationException(string.Format("Failed to resolve ExecuteUndoCommand on Dispatcher for {0}", typeName));
        }

        /// <summary>
        /// Finds the VelrevioCommand base at most two levels up, then closes the generic method that
        /// matches its one or two type arguments.
        /// </summary>
        private MethodInfo FindExecuteOverload(string commandTypeName, string methodName)
        {
            // Type.GetType needs an assembly-qualified name unless the type lives in the calling
            // assembly or mscorlib.
            Type commandType = Type.GetType(commandTypeName);
            if (commandType == null)
                throw new InvalidOperationException(string.Format("Failed to resolve type {0}", commandTypeName));

            Type commandBaseType = commandType.BaseType;
            // Allows one intermediate class between the command and its VelrevioCommand base.
            if (!commandBaseType.Name.StartsWith("VelrevioCommand"))
                commandBaseType = commandBaseType.BaseType;
            if (!commandBaseType.Name.StartsWith("VelrevioCommand"))
                throw new InvalidOperationException(string.Format("Type {0} is not derived from VelrevioCommand", commandTypeName));

            Type[] args = commandBaseType.GetGenericArguments();
            MethodInfo genericExecuteMethod = null;
            foreach (var m in GetType().GetMethods().Where(m => m.Name.Equals(methodName)))
            {
                // Skips the string-taking ExecuteCommand and ExecuteUndoCommand, which have two
                // parameters.
                if (m.GetParameters().Length != 1)
                    continue;

                // Example: for Foo : VelrevioCommand<FooArgs>, args holds FooArgs and the result
                // is ExecuteCommand<Foo, FooArgs>; with two base arguments the three-type-argument
                // overload is closed as <Foo, FooArgs, FooUndoArgs>.
                if (args.Length == 1)
                {
                    if (m.GetGenericArguments().Length != 2)
                        continue;
                    genericExecuteMethod = m.MakeGenericMethod(commandType, args[0]);
                    break;
                }
                else if (args.Length == 2)
                {
                    // There is no break here, so if several overloads qualify, the last one found
                    // wins; MakeGenericMethod throws ArgumentException if the types break the
                    // overload's constraints.
                    if (m.GetGenericArguments().Length == 3)
                        genericExecuteMethod = m.MakeGenericMethod(commandType, args[0], args[1]);
                }
            }
            return genericExecuteMethod;
        }


        /// <summary>
        /// Lets callers obtain command instances from the same Unity container the dispatcher was
        /// built with.
        /// </summary>
        public TCommand ResolveCommand<TCommand>()
        {
            return container.Resolve<TCommand>();
        }
    }
}
