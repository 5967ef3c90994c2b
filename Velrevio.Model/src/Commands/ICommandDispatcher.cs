/*
 * Declares how commands are run: a WCF service contract that names the command type by string, a
 * dispatcher with typed, string-named, callback-based async and undo entry points, and
 * notification hooks for workspace command items.
 */
using Velrevio.Communications;
using System;
using System.ServiceModel;

namespace Velrevio.Model.Commands {
    /// <summary>
    /// Operations in this contract carry the arguments through WCF, so the argument types pass
    /// through its serialization.
    /// </summary>
    [ServiceContract]
    public interface ICommandService {
        [OperationContract]
        void ExecuteCommand(string typeName, VelrevioCommandArgs args);
        [OperationContract]
        void ExecuteUndoCommand(string typeName, VelrevioCommandUndoArgs args);
    }

    public interface ICommandDispatcher {
        /// <summary>
        /// The constraints bind a command type to its own argument and undo-argument types, so a
        /// mismatched pairing fails at compile time.
        /// </summary>
        CommandResult ExecuteCommand<TCommand, TArgs, TUndoArgs>(TArgs args)
            where TCommand : VelrevioCommand<TArgs, TUndoArgs>
            where TArgs : VelrevioCommandArgs
            where TUndoArgs : VelrevioCommandUndoArgs;

        CommandResult ExecuteUndoCommand<TCommand, TArgs, TUndoArgs>(TUndoArgs args)
            where TCommand : VelrevioCommand<TArgs, TUndoArgs>
            where TArgs : VelrevioCommandArgs
            where TUndoArgs : VelrevioCommandUndoArgs;

        /// <summary>
        /// Overload for commands declared with no undo-argument type.
        /// </summary>
        CommandResult ExecuteCommand<TCommand, TArgs>(TArgs args)
            where TCommand : VelrevioCommand<TArgs>
            where TArgs : VelrevioCommandArgs;

        /// <summary>
        /// Async variants return nothing; the CommandResult arrives only through
        /// completionCallback.
        /// </summary>
        void ExecuteCommandAsync<TCommand, TArgs>(TArgs args, Action<CommandResult> completionCallback)
            where TCommand : VelrevioCommand<TArgs>
            where TArgs : VelrevioCommandArgs;

        void ExecuteCommandAsync<TCommand, TArgs, TUndoArgs>(TArgs args, Action<CommandResult> completionCallback)
            where TCommand : VelrevioCommand<TArgs, TUndoArgs>
            where TArgs : VelrevioCommandArgs
            where TUndoArgs : VelrevioCommandUndoArgs;

        void ExecuteUndoCommandAsync<TCommand, TArgs, TUndoArgs>(TUndoArgs args, Action<CommandResult> completionCallback)
            where TCommand : VelrevioCommand<TArgs, TUndoArgs>
            where TArgs : VelrevioCommandArgs
            where TUndoArgs : VelrevioCommandUndoArgs;

        /// <summary>
        /// String-named overloads mirror the service contract and let a caller pick a command type
        /// at runtime.
        /// </summary>
        CommandResult ExecuteCommand(string typeName, VelrevioCommandArgs args);
        CommandResult ExecuteUndoCommand(string typeName, VelrevioCommandUndoArgs args);
        TCommand ResolveCommand<TCommand>();
    }

    public interface ICommandItemDispatcher {
        bool ExecuteNotify(string typeName, VelrevioCommandArgs args);
        bool ExecuteNotifyUndo(string typeName, VelrevioCommandUndoArgs args);
        void InitializeMap();
    }

    /// <summary>
    /// Do and undo notifications take the same argument base types as the dispatcher's execute and
    /// undo calls.
    /// </summary>
    public interface IWorkspaceCommandItemNotify {
        void NotificationDo(VelrevioCommandArgs args);
        void NotificationUndo(VelrevioCommandUndoArgs args);
    }
}
