/*
 * Sets a row's IsHidden flag and announces the change through the event aggregator. Undo writes
 * the opposite value, and redo replays the original args unchanged. Execute and ExecuteUndo
 * publish the same two events after writing the flag, so subscribers observe the updated value.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using Velrevio.Common;
using Velrevio.Model.Data;
using Velrevio.Model.Events;
using Microsoft.Practices.Prism.Events;

namespace Velrevio.Model.Commands.BoardCommands
{
    [DataContract]
    public class ChangeRowVisibilityCommandArgs : VelrevioCommandArgs
    {
        [DataMember]
        public bool IsHidden { get; set; }

        [DataMember]
        public Guid RowId { get; set; }
    }
    [DataContract]
    public class ChangeRowVisibilityUndoCommandArgs : VelrevioCommandUndoArgs
    {
        [DataMember]
        public bool IsHidden { get; set; }   

        [DataMember]
        public Guid RowId { get; set; }
    }

    public class ChangeRowVisibilityCommand : VelrevioCommand<ChangeRowVisibilityCommandArgs, ChangeRowVisibilityUndoCommandArgs>
    {
         /// <summary>
         /// Injected through the constructor and used only to publish the refresh and
         /// row-visibility events.
         /// </summary>
         IEventAggregator eventAggregator;

        public ChangeRowVisibilityCommand(IEventAggregator eventAggregator)
        {
            this.eventAggregator = eventAggregator;
        }

        public ChangeRowVisibilityCommandArgs BuildCommandArgs(IObjectContext context, Guid rowId, bool isHidden)
        {
            return new ChangeRowVisibilityCommandArgs
            {
                IsHidden = isHidden,
                RowId = rowId
            };
        }

        public override ChangeRowVisibilityUndoCommandArgs BuildUndoCommandArgs(IObjectContext context, ChangeRowVisibilityCommandArgs args)
        {
            // The undo value is the negation of the requested one, not a read of the row. A
            // request with IsHidden true is undone by writing false, and a request with false by
            // writing true.
            return new ChangeRowVisibilityUndoCommandArgs
            {
                IsHidden = !args.IsHidden,
                RowId = args.RowId
            };
        }

        public override void Execute(IObjectContext context, ChangeRowVisibilityCommandArgs args)
        {
            var row = context.GetRepository<BoardRow>().Single(r => r.Id == args.RowId);
            row.IsHidden = args.IsHidden;

            // Published after the flag is written: first a My Tasks refresh with no payload, then
            // the row id so listeners can react to that specific row.
            eventAggregator.GetEvent<InvokeMyTasksRefreshEvent>().Publish(null);
            eventAggregator.GetEvent<RowVisibilityChangedEvent>().Publish(args.RowId);

        }

        public override void ExecuteUndo(IObjectContext context, ChangeRowVisibilityUndoCommandArgs undoArgs)
        {
            var row = context.GetRepository<BoardRow>().Single(r => r.Id == undoArgs.RowId);
            row.IsHidden = undoArgs.IsHidden;

            eventAggregator.GetEvent<InvokeMyTasksRefreshEvent>().Publish(null);
            eventAggregator.GetEvent<RowVisibilityChangedEvent>().Publish(undoArgs.RowId);

        }

        /// <summary>
        /// Redo needs nothing from the board, because Execute only writes IsHidden to the row named
        /// in the args.
        /// </summary>
        public override ChangeRowVisibilityCommandArgs BuildRedoCommandArgs(IObjectContext context, ChangeRowVisibilityCommandArgs oldArgs, ChangeRowVisibilityUndoCommandArgs undoArgs)
        {
            return oldArgs;
        }
    }
}
