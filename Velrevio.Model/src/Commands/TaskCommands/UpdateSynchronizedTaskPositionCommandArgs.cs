/*
 * Defines the serializable args and undo args for updating a synchronized task's position. It also
 * defines a command item that builds those args in the memory context for the current user and
 * dispatches them. ParentTaskId is required in the args but nullable in the undo args.
 */
using System;
using System.Runtime.Serialization;
using Velrevio.Model.Data;
using Microsoft.Practices.Prism.Events;

namespace Velrevio.Model.Commands.TaskCommands
{
    /// <summary>
    /// Carries the board, task, column and parent task that identify the new position, plus an
    /// ActionId.
    /// </summary>
    [DataContract]
    public class UpdateSynchronizedTaskPositionCommandArgs : VelrevioCommandArgs
    {
        [DataMember]
        public Guid BoardId { get; set; }

        [DataMember]
        public Guid TaskId { get; set; }

        [DataMember]
        public Guid ColumnId { get; set; }

        [DataMember]
        public Guid ParentTaskId { get; set; }

        [DataMember]
        public Guid ActionId { get; set; }
    }

    /// <summary>
    /// Mirrors the command args, except that ParentTaskId may be absent.
    /// </summary>
    [DataContract]
    public class UpdateSynchronizedTaskPositionUndoCommandArgs : VelrevioCommandUndoArgs
    {
        [DataMember]
        public Guid BoardId { get; set; }

        [DataMember]
        public Guid TaskId { get; set; }

        [DataMember]
        public Guid ColumnId { get; set; }

        [DataMember]
        public Guid? ParentTaskId { get; set; }
        
        [DataMember]
        public Guid ActionId { get; set; }
    }

    public class UpdateSynchronizedTaskPositionCI : WorkspaceCommandItem<UpdateSynchronizedTaskPositionCommand, UpdateSynchronizedTaskPositionCommandArgs, UpdateSynchronizedTaskPositionUndoCommandArgs>
    {
        /// <summary>
        /// Overrides RegisterUndo to return false for this item.
        /// </summary>
        public override Boolean RegisterUndo { get { return false; } }

        public UpdateSynchronizedTaskPositionCI(IVelrevioWorkspaceContext context, IEventAggregator eventAggregator)
            : base(context, eventAggregator)
        {

        }

        public void Do(Guid boardId, Guid taskId, Guid columnId, Guid parentTaskId)
        {
            var command = workspaceContext.MemoryCommandDispatcher.ResolveCommand<UpdateSynchronizedTaskPositionCommand>();
            // The current user's id comes before the board id, following BuildCommandArgs'
            // parameter order.
            var args = command.BuildCommandArgs(workspaceContext.MemoryContext, workspaceContext.ClientContext.CurrentUser.Id, boardId, taskId, columnId, parentTaskId);

            base.Do(args);
        }

        public override void OnDoFailure( CommandResult result )
        {
            // Do, undo and redo failures each show a localized message built from this item.
            ShowFailureNotification( CommandFailureLocalizeHelper.LocalizeDoFailure( this ) );
        }

        public override void OnUndoFailure( CommandResult result )
        {
            ShowFailureNotification( CommandFailureLocalizeHelper.LocalizeUndoFailure( this ) );
        }

        protected override void OnRedoFailure( CommandResult result )
        {
            ShowFailureNotification( CommandFailureLocalizeHelper.LocalizeRedoFailure( this ) );
        }
    }
}
