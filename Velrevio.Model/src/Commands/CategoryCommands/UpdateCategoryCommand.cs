/*
 * Overwrites a category's name, SyncId and color, and undoes the change by writing the previous
 * values back. BuildUndoCommandArgs takes a snapshot of the three current values. ExecuteUndo
 * turns them into normal update args and runs Execute again, so do and undo share one code path.
 * Redo reuses the original args.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using Velrevio.Common;
using Velrevio.Model.Data;


namespace Velrevio.Model.Commands.CategoryCommands
{
    [DataContract]
    public class UpdateCategoryArgs : VelrevioCommandArgs
    {
        [DataMember]
        public Guid CategoryId { get; set; }
        [DataMember]
        public string NewName { get; set; }
        [DataMember]
        public string NewSyncId { get; set; }
        [DataMember]
        public string Color { get; set; }
    }

    [DataContract]
    public class UpdateCategoryUndoArgs : VelrevioCommandUndoArgs
    {
        [DataMember]
        public Guid CategoryId { get; set; }
        [DataMember]
        public string OldName { get; set; }
        [DataMember]
        public string OldSyncId { get; set; }
        /// <summary>
        /// This holds the color from before the update, even though it has the same name as
        /// UpdateCategoryArgs.Color.
        /// </summary>
        [DataMember]
        public string Color { get; set; }
    }

    public class UpdateCategoryCommand : VelrevioCommand<UpdateCategoryArgs, UpdateCategoryUndoArgs>
    {
        #region VelrevioCommand implementation

        public UpdateCategoryArgs BuildCommandArgs(Guid userId, Guid categoryId, string newName, string newSyncId, string color)
        {
            return new UpdateCategoryArgs()
            {
                CategoryId = categoryId,
                NewName = newName,
                NewSyncId = newSyncId,
                UserId = userId,
                Color = color
            };
        }

        /// <summary>
        /// The category's current values are read here, so they are the old ones only if this runs
        /// before Execute.
        /// </summary>
        public override UpdateCategoryUndoArgs BuildUndoCommandArgs(IObjectContext context, UpdateCategoryArgs args)
        {
            var categoryRepo = context.GetRepository<Category>();
            var category = categoryRepo.Single(c => c.Id == args.CategoryId);

            return new UpdateCategoryUndoArgs()
            {
                CategoryId = args.CategoryId,
                OldName = category.Name,
                OldSyncId = category.SyncId,
                UserId = args.UserId,
                Color = category.Color
            };
        }

        public override UpdateCategoryArgs BuildRedoCommandArgs(IObjectContext context, UpdateCategoryArgs oldArgs, UpdateCategoryUndoArgs undoArgs)
        {
            return oldArgs;
        }

        public override void Execute(IObjectContext context, UpdateCategoryArgs args)
        {
            var categories = context.GetRepository<Category>();
            var category = categories.Single(c => c.Id == args.CategoryId);

            category.SyncId = args.NewSyncId;
            category.Name = args.NewName;
            category.Color = args.Color;

            // Name is also set on the Category reference of every task whose CategoryId matches
            // this category.
            var tasks = context.GetRepository<Task>().Find(t => t.CategoryId == args.CategoryId);
            tasks.Do(t => t.Category.Name = args.NewName);

        }

        /// <summary>
        /// Undo runs Execute with the old values, so the task categories get their old name back
        /// too.
        /// </summary>
        public override void ExecuteUndo(IObjectContext context, UpdateCategoryUndoArgs undoArgs)
        {
            Execute(context, BuildCommandArgs(undoArgs.UserId, undoArgs.CategoryId, undoArgs.OldName, undoArgs.OldSyncId, undoArgs.Color));
        }

        #endregion
    }
}
