/*
 * Declares a small success/exception result type and the abstract base for undoable workspace
 * command items. Subclasses must supply memory undo and redo, undo removal, and failure handlers.
 */
namespace Velrevio.Model.Commands
{
    using System;
    using System.Threading;
    using Velrevio.Common.Undo;

    class CIResult
    {
        public Exception Exception { get; set; }

        public bool IsSuccessful { get; set; }
    }

    public abstract class WorkspaceCommandItem : CommandItem
    {
        // objects to get across thread boundary
        protected static AutoResetEvent lockHandle = new AutoResetEvent(true);
        protected static object completedActionLock = new object();
        protected static Action completedAction = null;

        public bool ForceClientOnlyOperations { get; set; }

        public abstract void RemoveUndo();

        public abstract void MemoryUndo();

        public abstract void MemoryRedo();

        public virtual void OnDoSuccess(CommandResult result)
        {
        }

        public abstract void OnDoFailure(CommandResult result);

        public virtual void OnUndoSuccess(CommandResult result)
        {
        }

        public abstract void OnUndoFailure(CommandResult result);
    }
}
