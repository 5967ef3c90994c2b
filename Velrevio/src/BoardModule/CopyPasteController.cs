using Velrevio.Model;
using Velrevio.Model.Data;
using System;
using System.Collections.ObjectModel;

namespace Velrevio.BoardModule
{
    /// <summary>
    /// There is one clipboard per process, shared by every board; each Copy replaces what was
    /// copied before.
    /// </summary>
    public static class CopyPasteController
    {
        private static Task _ClipboardTask = null;

        public static void Copy(Task taskToCopy)
        {
            // do a shallow copy here so that if the original object was deleted, the
            // clipboard task is left alone
            _ClipboardTask = ShallowCopyTask(taskToCopy);

            // create a replica of the task heirarchy
            foreach (var childTask in taskToCopy.ChildTasks)
            {
                // Each child branch is replicated recursively, so the copy keeps the full depth of
                // the hierarchy.
                CopyChildTasks(_ClipboardTask, childTask);
            }
        }

        private static void CopyChildTasks(Task parent, Task source)
        {
            // A freshly built Task may have no ChildTasks collection, so one is created before the
            // first child is added.
            if (parent.ChildTasks == null)
                parent.ChildTasks = new ObservableCollection<Task>();

            var newTask = ShallowCopyTask(source);
            parent.ChildTasks.Add(newTask);

            // loop through all the children of the original and then do recursive copy
            foreach (var childTask in source.ChildTasks)
                CopyChildTasks(newTask, childTask);
        }

        /// <summary>
        /// Only the listed properties are copied. Id, ItemId, SyncId, fields, comments and
        /// attachments are not carried over.
        /// </summary>
        private static Task ShallowCopyTask(Task source)
        {
            var newTask = new Task
            {
                Name            = source.Name,
                Description     = source.Description,
                StoryPoints     = source.StoryPoints,
                Estimation      = source.Estimation,
                Color           = source.Color,
                DueDate         = source.DueDate,
                AssignedToId    = source.AssignedToId,
                CategoryId      = source.CategoryId,
                StartDate       = source.StartDate,
                EndDate         = source.EndDate
            };

            return newTask;
        }

        public static Boolean CanPaste()
        {
            return _ClipboardTask != null;
        }

        /// <summary>
        /// The same instance is returned on every paste, so changes to it affect later pastes.
        /// </summary>
        public static Task Paste()
        {
            return _ClipboardTask;
        }
    }
}
