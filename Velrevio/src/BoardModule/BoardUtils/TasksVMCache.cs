/*
 * Maps task ids to task view models and keeps their parent–child lists consistent when a view
 * model is replaced or a subtree removed; a parent is found by scanning every cached view model's
 * ChildTasks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velrevio.BoardModule.ViewModels;

namespace Velrevio.BoardModule.BoardUtils
{
    public class TasksVmCache : Dictionary<Guid, TaskViewModel>
    {
        /// <summary>
        /// The new view model takes the old one's index, keeping its place among its siblings.
        /// </summary>
        public void ReplaceTaskVmInParents(TaskViewModel newTaskVM)
        {
            var parentVM = GetParentVM(newTaskVM.Id);
            if (parentVM != null)
            {
                var oldChild = parentVM.ChildTasks.SingleOrDefault(c => c.Id.Equals(newTaskVM.Id));
                var index = parentVM.ChildTasks.IndexOf(oldChild);
                parentVM.ChildTasks.RemoveAt(index);
                parentVM.ChildTasks.Insert(index, newTaskVM);
            }
        }

        public void RemoveWithChildren(Guid taskId)
        {
            if (!ContainsKey(taskId))
                return;

            var taskToDelete = this[taskId];
            RemoveWithChildren(taskToDelete);
        }

        /// <summary>
        /// Recurses through ChildTasks so the whole subtree leaves the dictionary; ids already
        /// absent are skipped by Remove.
        /// </summary>
        public void RemoveWithChildren(TaskViewModel taskVM)
        { 
            Remove(taskVM.Id);
            taskVM.ChildTasks.Do(t => RemoveWithChildren(t));
        }

        /// <summary>
        /// Null for a root task; SingleOrDefault throws if two cached view models list the same
        /// child.
        /// </summary>
        public TaskViewModel GetParentVM(Guid taskId)
        {
            return Values
                .Where(t => t.ChildTasks.Any(c => c.Id.Equals(taskId)))
                .SingleOrDefault();
        }
    }
}
