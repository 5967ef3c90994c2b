using System.Collections.Generic;
using Microsoft.Practices.Prism.Commands;

namespace Velrevio.Common.Undo
{
    /// <summary>
    /// One undoable step on a command stack.
    /// </summary>
    public abstract class CommandItem
    {
        public abstract void Undo();

        public abstract void Redo();

        /// <summary>
        /// Folds a newer item into this one; true when merged, so the newer item is not stacked.
        /// </summary>
        public virtual bool Merge(CommandItem newItem)
        {
            return false;
        }
    }

    /// <summary>
    /// Undo and redo history: a new item clears the redo history.
    /// </summary>
    public class CommandStack
    {
        private readonly List<CommandItem> undoItems = new List<CommandItem>();
        private readonly List<CommandItem> redoItems = new List<CommandItem>();

        public bool CanUndo { get { return undoItems.Count > 0; } }

        public bool CanRedo { get { return redoItems.Count > 0; } }

        public void Enqueue(CommandItem item)
        {
            redoItems.Clear();
            if (undoItems.Count > 0 && undoItems[undoItems.Count - 1].Merge(item))
                return;
            undoItems.Add(item);
        }

        public void Undo()
        {
            if (!CanUndo)
                return;
            var item = undoItems[undoItems.Count - 1];
            undoItems.RemoveAt(undoItems.Count - 1);
            redoItems.Add(item);
            item.Undo();
        }

        public void Redo()
        {
            if (!CanRedo)
                return;
            var item = redoItems[redoItems.Count - 1];
            redoItems.RemoveAt(redoItems.Count - 1);
            undoItems.Add(item);
            item.Redo();
        }

        public void RemoveCommand(CommandItem item)
        {
            undoItems.Remove(item);
            redoItems.Remove(item);
        }

        public void Clear()
        {
            undoItems.Clear();
            redoItems.Clear();
        }
    }

    public interface ICommandStackController
    {
        DelegateCommand<object> UndoCommand { get; }

        DelegateCommand<object> RedoCommand { get; }

        void Start();
    }
}
