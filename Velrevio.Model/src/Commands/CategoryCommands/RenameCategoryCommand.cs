/*
 * Renames a category, and the category reached through each of its tasks, and undoes that by
 * running the same rename with the previous name.
 */
using Velrevio.Model.Data;
using System;
using System.Linq;

namespace Velrevio.Model.Commands.CategoryCommands
{
    public class RenameCategoryCommand : VelrevioCommand<RenameCategoryCommandArgs, RenameCategoryCommandUndoArgs>
    {
        public RenameCategoryCommand()
        {
        }

        /// <summary>
        /// Needs no context, so both the command item and ExecuteUndo can use it.
        /// </summary>
        public RenameCategoryCommandArgs BuildCommandArgs(Guid userId, Guid categoryId, string newName)
        {
            return new RenameCategoryCommandArgs { CategoryId = categoryId, NewName = newName, UserId = userId };
        }

        /// <summary>
        /// Reads the name currently stored for the category, so the undo args hold the old name
        /// only if they are built before Execute changes it.
        /// </summary>
        public override RenameCategoryCommandUndoArgs BuildUndoCommandArgs(IObjectContext context, RenameCategoryCommandArgs args)
        {
            var category = context.GetRepository<Category>().Single(c => c.Id == args.CategoryId);
            return new RenameCategoryCommandUndoArgs { CategoryId = args.CategoryId, OldName = category.Name, UserId = args.UserId };
        }

        public override RenameCategoryCommandArgs BuildRedoCommandArgs(IObjectContext context, RenameCategoryCommandArgs oldArgs, RenameCategoryCommandUndoArgs undoArgs)
        {
            return oldArgs;
        }

        public override void Execute(IObjectContext context, RenameCategoryCommandArgs args)
        {
            var category = context.GetRepository<Category>().Single(c => c.Id == args.CategoryId);
            category.Name = args.NewName;
            var tasks = context.GetRepository<Task>().Find(t => t.CategoryId == args.CategoryId);
            // Each task with this category id also has the name set through its Category
            // navigation.
            tasks.Do(t => t.Category.Name = args.NewName);
        }

        public override void ExecuteUndo(IObjectContext context, RenameCategoryCommandUndoArgs undoArgs)
        {
            Execute(context, BuildCommandArgs(undoArgs.UserId, undoArgs.CategoryId, undoArgs.OldName));
        }
    }
}
