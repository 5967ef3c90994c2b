/*
 * Defines a server command that, when executed, publishes LockClientEvent through the Prism event
 * aggregator with the server URL from its arguments. The argument class holds only that URL and
 * serializes through its data contract. The undo argument class is empty. Undo is not supported:
 * building undo or redo arguments throws NotSupportedException, and ExecuteUndo does nothing, so
 * the command only ever runs forward.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;
using Velrevio.Model;
using Velrevio.Model.Commands;
using Velrevio.Model.Data;
using Microsoft.Practices.Prism.Events;

namespace Velrevio.Model.Commands.ServerCommands
{

    #region Command Args

    [DataContract]
    public class LockClientCommandArgs : VelrevioCommandArgs
    {
        [DataMember]
        public string ServerUrl { get; set; }
    }

    [DataContract]
    public class LockClientUndoCommandArgs : VelrevioCommandUndoArgs
    {
    }
    #endregion

    #region Command

    public class LockClientCommand : VelrevioCommand<LockClientCommandArgs, LockClientUndoCommandArgs>
    {
        private IEventAggregator eventAggregator;


        public LockClientCommand(IEventAggregator eventAggregator)
        {
            this.eventAggregator = eventAggregator;
        }
        /// <summary>
        /// The context parameter is not read; the arguments hold only the given URL.
        /// </summary>
        public LockClientCommandArgs BuildCommandArgs(IObjectContext context, string serverUrl)
        {
            return new LockClientCommandArgs
            {
                ServerUrl = serverUrl
            };
        }

        public override LockClientUndoCommandArgs BuildUndoCommandArgs(IObjectContext context, LockClientCommandArgs args)
        {
            throw new NotSupportedException();
        }

        public override LockClientCommandArgs BuildRedoCommandArgs(IObjectContext context, LockClientCommandArgs oldArgs, LockClientUndoCommandArgs undoArgs)
        {
            throw new NotSupportedException();
        }

        public override void Execute(IObjectContext context, LockClientCommandArgs args)
        {
            // Subscribers of LockClientEvent receive the URL string as the payload, and nothing in
            // the context is changed.
            eventAggregator.GetEvent<Common.Events.LockClientEvent>().Publish(args.ServerUrl);
        }

        public override void ExecuteUndo(IObjectContext context, LockClientUndoCommandArgs undoArgs)
        {
         
        }

    }

    #endregion
}
