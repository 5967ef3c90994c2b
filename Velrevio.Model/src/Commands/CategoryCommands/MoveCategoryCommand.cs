/*
 * Re-parents a category and undoes the move by moving it back. BuildUndoCommandArgs records the
 * parent id as it stands when called. ExecuteUndo turns that id into ordinary move args and runs
 * Execute again, so undo takes the same path and publishes the same events. Execute publishes
 * CategoryMovedToTopEvent or CategoryMovedToChildEvent, through the aggregator given to the
 * constructor, when the category switches between top level and child. Redo reuses the original
 * args.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using Velrevio.Common;
using Velrevio.Common.Events;
using Velrevio.Model.Data;
using Microsoft.Practices.Prism.Events;


namespace Velrevio.Model.Commands.CategoryCommands
{
    [DataContract]
    public class MoveCategoryCommandArgs : VelrevioCommandArgs
    {
        [DataMember]
        public Guid CategoryId { get; set; }
        [DataMember]
        public Guid? NewParentCategoryId { get; set; }
    }

    [DataContract]
    public class MoveCategoryUndoCommandArgs : VelrevioCommandUndoArgs
    {
        [DataMember]
        public Guid CategoryId { get; set; }
        [DataMember]
        public Guid? OldParentCategoryId { get; set; }
    }

    public class MoveCategoryCommand : VelrevioCommand<MoveCategoryCommandArgs, MoveCategoryUndoCommandArgs>
    {
        /// <summary>
        /// This is read only by Execute, to announce switches between top level and child.
        /// </summary>
        readonly IEventAggregator eventAggregator;

        public MoveCategoryCommand(IEventAggregator eventAggregator)
        {
            this.eventAggregator = eventAggregator;
        }

        #region VelrevioCommand implementation

        public MoveCategoryCommandArgs BuildCommandArgs(Guid userId, Guid categoryId, Guid? newParentCategoryId)
        {
            return new MoveCategoryCommandArgs()
            {
                CategoryId = categoryId,
                NewParentCategoryId = newParentCategoryId,
                UserId = userId
            };
        }

        /// <summary>
        /// The parent id is read from the category's current state, so it is the old parent only if
        /// this runs before Execute.
        /// </summary>
        public override MoveCategoryUndoCommandArgs BuildUndoCommandArgs(IObjectContext context, MoveCategoryCommandArgs args)
        {
            var category = context.GetRepository<Category>().Single(c => c.Id == args.CategoryId);

            return new MoveCategoryUndoCommandArgs()
            {
                CategoryId = args.CategoryId,
                OldParentCategoryId = category.ParentCategoryId,
                UserId = args.UserId
            };
        }

        public override MoveCategoryCommandArgs BuildRedoCommandArgs(IObjectContext context, MoveCategoryCommandArgs oldArgs, MoveCategoryUndoCommandArgs undoArgs)
        {
            return oldArgs;
        }

        public override void Execute(IObjectContext context, MoveCategoryCommandArgs args)
        {
            var category = context.GetRepository<Category>().Single(c => c.Id == args.CategoryId);

            // Moving to the current parent, including null to null, changes nothing and publishes
            // no event.
            if (!(category.ParentCategoryId == args.NewParentCategoryId))
            {
                Category newParentCategory = null;

                if (args.NewParentCategoryId != null)
                {
                    newParentCategory = context.GetRepository<Category>().Single(c => c.Id == args.NewParentCategoryId);
                }

                // The category has become a top level category
                if (args.NewParentCategoryId == null && category.ParentCategory != null)
                    eventAggregator.GetEvent<CategoryMovedToTopEvent>().Publish(category.Id);

                // The category has become a child category (formerly a top level category)
                if (args.NewParentCategoryId != null && category.ParentCategoryId == null)
                    eventAggregator.GetEvent<CategoryMovedToChildEvent>().Publish(category.Id);

                // The events above test the category's parent before this assignment, so moving
                // the assignment earlier would stop them from firing. For a new parent only the
                // navigation property is set; ParentCategoryId is cleared explicitly when moving
                // to the top level.
                category.ParentCategory = newParentCategory;

                if (newParentCategory == null)
                    category.ParentCategoryId = null;
            }
        }

        public override void ExecuteUndo(IObjectContext context, MoveCategoryUndoCommandArgs undoArgs)
        {
            Execute(context, BuildCommandArgs(undoArgs.UserId, undoArgs.CategoryId, undoArgs.OldParentCategoryId));
        }

        #endregion

        #region Auxiliary

        /// <summary>
        /// Follows ParentCategory links upward and returns the first category that has no parent.
        /// For A under B under C, it returns C.
        /// </summary>
        Category FindCategoryTopParent(Category category)
        {
            if (category.ParentCategory != null)
                return FindCategoryTopParent(category.ParentCategory);
            else
                return category;
        }

        #endregion
    }
}
