/*
 * Declares the base classes concrete commands derive from: one for commands with a single argument
 * type, and one that also builds undo and redo arguments and can reverse itself. The dispatchers
 * call Execute or ExecuteUndo with an object context they own and save afterward.
 */
namespace Velrevio.Model.Commands
{
    using System;
    using System.Linq;
    using Velrevio.Model.Data;

    public abstract class VelrevioCommand<TArgs>
        where TArgs : VelrevioCommandArgs
    {
        protected VelrevioCommand()
        {
        }

        public abstract void Execute(IObjectContext context, TArgs args);
    }

    public abstract class VelrevioCommand<TArgs, TUndoArgs>
        where TArgs : VelrevioCommandArgs
        where TUndoArgs : VelrevioCommandUndoArgs
    {
        protected VelrevioCommand()
        {
        }

        public abstract TUndoArgs BuildUndoCommandArgs(IObjectContext context, TArgs args);

        public abstract TArgs BuildRedoCommandArgs(IObjectContext context, TArgs oldArgs, TUndoArgs undoArgs);

        public abstract void Execute(IObjectContext context, TArgs args);

        public abstract void ExecuteUndo(IObjectContext context, TUndoArgs undoArgs);

        /// <summary>
        /// Both hooks are empty by default, so subclasses override them only when they need to
        /// adjust arguments first.
        /// </summary>
        public virtual void UpdateUndoArgsBeforeUndo(IObjectContext context, TUndoArgs args)
        {
        }

        public virtual void UpdateRedoArgsBeforeRedo(IObjectContext context, TArgs args)
        {
        }

        protected int GetTaskItemId(IObjectContext context, Guid id)
        {
            // Get itemId
            var foundTask = context.GetRepository<Task>().Find(t => t.Id.Equals(id)).FirstOrDefault();
            // Returns 0 when no task has the given id; if several match, the first one found is
            // used.
            return foundTask == null ? 0 : foundTask.ItemId;
        }
    }
}
