/*
 * Deletes a category together with its whole subtree, taking a snapshot first so the deletion can
 * be undone. BuildUndoCommandArgs walks the subtree parent-first and stores each category as a
 * XAML string plus the ids of the tasks and archived tasks assigned to it. Execute deletes the
 * same categories leaves-first. For each one it unlinks the category and either clears its tasks'
 * category or points them at the deleted root's parent. ExecuteUndo restores the snapshots in
 * stored order, so each parent is re-added before its children, and task assignments come back
 * with them. Redo reuses the original args.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;
using Velrevio.Common;
using Velrevio.Common.Utils;
using Velrevio.Model.Data;

namespace Velrevio.Model.Commands.CategoryCommands
{
    [DataContract]
    public class DeleteCategoryCommandArgs : VelrevioCommandArgs
    {
        [DataMember]
        public Guid CategoryId { get; set; }
        [DataMember]
        public bool ReassignTasksToParent { get; set; }
    }

    /// <summary>
    /// Holds one entry per category of the deleted subtree, in GetFlatCategoriesList order: the
    /// root first, then each child followed by its own descendants.
    /// </summary>
    [DataContract]
    public class DeleteCategoryCommandUndoArgs : VelrevioCommandUndoArgs
    {
        [DataMember]
        public List<SerializedCategory> SerializedFlatCategoriesList { get; set; }
    }

    /// <summary>
    /// Stores the category's XAML form and the ids of the tasks and archived tasks assigned to it
    /// at snapshot time. Ids are kept rather than objects, so undo looks the tasks up again by id.
    /// </summary>
    [DataContract]
    public class SerializedCategory
    {
        [DataMember]
        public string SerializedString { get; set; }
        [DataMember]
        public List<Guid> AssignedTaskIds { get; set; }
        [DataMember]
        public List<Guid> AssignedArchivedTaskIds { get; set; }
    }

    public class DeleteCategoryCommand : VelrevioCommand<DeleteCategoryCommandArgs, DeleteCategoryCommandUndoArgs>
    {
        #region VelrevioCommand implementation

        public DeleteCategoryCommandArgs BuildCommandArgs(Guid userId, Guid categoryId, bool reassignTasksToParent)
        {
            return new DeleteCategoryCommandArgs()
            {
                CategoryId = categoryId,
                ReassignTasksToParent = reassignTasksToParent,
                UserId = userId
            };
        }

        /// <summary>
        /// When the category is not found, the returned undo args carry only the user id and leave
        /// the list unset.
        /// </summary>
        public override DeleteCategoryCommandUndoArgs BuildUndoCommandArgs(IObjectContext context, DeleteCategoryCommandArgs args)
        {
            var category = context.GetRepository<Category>().Find(c => c.Id == args.CategoryId).FirstOrDefault();

            if (category != null)
            {
                var catsList = GetFlatCategoriesList(category).Select(i => SerializeCategory(context, i)).ToList();

                return new DeleteCategoryCommandUndoArgs()
                {
                    UserId = args.UserId,
                    SerializedFlatCategoriesList = catsList
                };
            }
            else
            {
                return new DeleteCategoryCommandUndoArgs()
                {
                    UserId = args.UserId
                };
            }
        }

        public override DeleteCategoryCommandArgs BuildRedoCommandArgs(IObjectContext context, DeleteCategoryCommandArgs oldArgs, DeleteCategoryCommandUndoArgs undoArgs)
        {
            return oldArgs;
        }

        /// <summary>
        /// Only the root's parent is used as the reassignment target, and it applies to every
        /// category in the subtree. With root R under P and R's child C, tasks of both R and C move
        /// to P. If the root has no parent, or reassignment is off, those tasks are left with no
        /// category.
        /// </summary>
        public override void Execute(IObjectContext context, DeleteCategoryCommandArgs args)
        {
            var category = context.GetRepository<Category>().Find(c => c.Id == args.CategoryId).FirstOrDefault();
            Category reassignCategory = args.ReassignTasksToParent && category != null ? category.ParentCategory : null;
            // Reverse buffers the whole subtree before any deletion clears a ChildCategories
            // collection, and it puts descendants ahead of their ancestors.
            if (category != null)
                GetFlatCategoriesList(category).Reverse().ToList().Do(c => DeleteCategory(context, c, reassignCategory));
        }

        public override void ExecuteUndo(IObjectContext context, DeleteCategoryCommandUndoArgs undoArgs)
        {
            undoArgs.SerializedFlatCategoriesList.Do(s => RestoreSerializedCategory(context, s));
        }

        #endregion

        #region Auxiliary

        /// <summary>
        /// For a Task, the Category navigation property is set, and CategoryId is cleared
        /// explicitly only when there is no target. An ArchivedTask is updated through CategoryId
        /// alone.
        /// </summary>
        private void DeleteCategory(IObjectContext context, Category category, Category reassignCategory)
        {
            if (category != null)
            {
                category.Workspace = null;
                category.ParentCategory = null;

                category.WorkspaceId = null;
                category.ParentCategoryId = null;

                category.ChildCategories.Clear();

                var tasks = context.GetRepository<Task>().AsQueryable().Where(t => t.CategoryId == category.Id);

                tasks.ToList().ForEach(t =>
                                       {
                                           t.Category = reassignCategory;
                                           if (reassignCategory == null)
                                               t.CategoryId = null;
                                       });

                var archivedTasks = context.GetRepository<ArchivedTask>().AsQueryable().Where(t => t.CategoryId == category.Id);
                archivedTasks.ToList().ForEach(t =>
                {
                    t.CategoryId = reassignCategory == null ? (Guid?) null : reassignCategory.Id;
                });

                context.GetRepository<Category>().Delete(category);
            }
        }

        /// <summary>
        /// Because the list is parent-first, a child's parent was re-added earlier in the same
        /// undo. The Contains checks keep the category from being added twice to a parent or
        /// workspace that already holds it. Restoration throws when the string does not deserialize
        /// to a Category.
        /// </summary>
        private void RestoreSerializedCategory(IObjectContext context, SerializedCategory serializedCategory)
        {
            var restoredCategory = XamlSerialization.Deserialize(serializedCategory.SerializedString) as Category;

            if (restoredCategory == null)
                throw new InvalidOperationException("Could not restore deleted category");

            context.GetRepository<Category>().Add(restoredCategory);

            if (restoredCategory.ParentCategoryId.HasValue)
            {
                var parentCategory = Category.FindCategoryInTree(context.GetRepository<Category>().AsQueryable(),
                    c => c.Id == restoredCategory.ParentCategoryId);
                if (parentCategory != null && !parentCategory.ChildCategories.Contains(restoredCategory))
                {
                    parentCategory.ChildCategories.Add(restoredCategory);
                }
            }

            var workspace = context.GetRepository<Workspace>().Single(w => w.Id == restoredCategory.WorkspaceId);
            if (!workspace.Categories.Contains(restoredCategory))
                workspace.Categories.Add(restoredCategory);

            foreach (var taskId in serializedCategory.AssignedTaskIds)
            {
                context.GetRepository<Task>().Single(t => t.Id == taskId).Category = restoredCategory;
            }

            foreach (var taskId in serializedCategory.AssignedArchivedTaskIds)
            {
                context.GetRepository<ArchivedTask>().Single(t => t.Id == taskId).CategoryId = restoredCategory.Id;
            }
        }

        /// <summary>
        /// Task ids are captured before Execute reassigns or clears them, so undo can return each
        /// task to this category. A null category yields a null entry.
        /// </summary>
        private SerializedCategory SerializeCategory(IObjectContext context, Category category)
        {
            if (category == null)
                return null;

            var s = new SerializedCategory();

            s.AssignedTaskIds = context.GetRepository<Task>().AsQueryable().Where(t => t.CategoryId == category.Id).Select(t => t.Id).ToList();
            s.AssignedArchivedTaskIds = context.GetRepository<ArchivedTask>().AsQueryable().Where(t => t.CategoryId == category.Id).Select(t => t.Id).ToList();

            s.SerializedString = XamlSerialization.Serialize(category);

            return s;
        }

        /// <summary>
        /// Yields lazily in pre-order. For R with children A (which has child A1) and B, it yields
        /// R, A, A1, B.
        /// </summary>
        public IEnumerable<Category> GetFlatCategoriesList(Category parent)
        {
            yield return parent;

            foreach (var child in parent.ChildCategories)
                foreach (var relative in GetFlatCategoriesList(child))
                    yield return relative;
        }

        #endregion
    }
}
