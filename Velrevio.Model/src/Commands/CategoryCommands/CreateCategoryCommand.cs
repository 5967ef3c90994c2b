/*
 * Defines the serializable argument types and the command that adds a category to a workspace and
 * removes it again on undo. BuildCommandArgs creates the new category's Guid once, and the undo
 * args copy that id, so Execute and ExecuteUndo act on the same row. Redo returns the original
 * args unchanged, which recreates the category with the same id. Execute links the category to its
 * workspace and, when one is given, to its parent before adding it to the Category repository.
 * ExecuteUndo unlinks it, clears it from tasks that reference it, and deletes it.
 */
using System;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;
using Velrevio.Common;
using Velrevio.Model.Data;


namespace Velrevio.Model.Commands.CategoryCommands
{
    [DataContract]
    public class CreateCategoryCommandArgs : VelrevioCommandArgs
    {
        [DataMember]
        public Guid CategoryId { get; set; }
        [DataMember]
        public Guid WorkspaceId { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string SyncId { get; set; }
        [DataMember]
        public Guid? ParentCategoryId { get; set; }
        [DataMember]
        public string Color { get; set; }
    }

    [DataContract]
    public class CreateCategoryUndoCommandArgs : VelrevioCommandUndoArgs
    {
        [DataMember]
        public Guid CategoryId { get; set; }
    }

    public class CreateCategoryCommand : VelrevioCommand<CreateCategoryCommandArgs, CreateCategoryUndoCommandArgs>
    {
        #region VelrevioCommand implementation

        /// <summary>
        /// The id is generated here rather than in Execute. Redo returns these same args, so the
        /// category comes back with an identical id that the undo args can still find.
        /// </summary>
        public CreateCategoryCommandArgs BuildCommandArgs(IObjectContext context, Guid userId, Guid workspaceId, string name, string syncId, Guid? ParentCategoryId, string color)
        {
            return new CreateCategoryCommandArgs()
            {
                CategoryId = System.Guid.NewGuid(),
                WorkspaceId = workspaceId,
                Name = name,
                SyncId = syncId,
                ParentCategoryId = ParentCategoryId,
                UserId = userId,
                Color = color
            };
        }

        public override CreateCategoryUndoCommandArgs BuildUndoCommandArgs(IObjectContext context, CreateCategoryCommandArgs args)
        {

            return new CreateCategoryUndoCommandArgs()
            {
                CategoryId = args.CategoryId,
                UserId = args.UserId
            };
        }
        /// <summary>
        /// Nothing needs refreshing here, because the undo args hold only the category id and user
        /// id, and neither changes between do and undo.
        /// </summary>
        public override void UpdateUndoArgsBeforeUndo(IObjectContext context, CreateCategoryUndoCommandArgs args)
        {
        }

        public override CreateCategoryCommandArgs BuildRedoCommandArgs(IObjectContext context, CreateCategoryCommandArgs oldArgs, CreateCategoryUndoCommandArgs undoArgs)
        {
            return oldArgs;
        }

        public override void UpdateRedoArgsBeforeRedo(IObjectContext context, CreateCategoryCommandArgs args)
        {
        }

        /// <summary>
        /// Both branches set WorkspaceId and add the category to the workspace's Categories. Only
        /// the child branch also sets ParentCategoryId and adds the category to the parent's
        /// ChildCategories.
        /// </summary>
        public override void Execute(IObjectContext context, CreateCategoryCommandArgs args)
        {
            var workspaces = context.GetRepository<Workspace>();
            var workspace = workspaces.Single(w => w.Id.Equals(args.WorkspaceId));

            var category = new Category() { Id = args.CategoryId, Name = args.Name, SyncId = args.SyncId, Color = args.Color };

            if (args.ParentCategoryId != null)
            {
                category.ParentCategoryId = args.ParentCategoryId;
                category.WorkspaceId = args.WorkspaceId;

                var parentCategory = context.GetRepository<Category>().Single(c => c.Id == args.ParentCategoryId.Value);

                parentCategory.ChildCategories.Add(category);
                workspace.Categories.Add(category);
            }
            else
            {
                category.ParentCategoryId = null;
                category.WorkspaceId = args.WorkspaceId;
                workspace.Categories.Add(category);
            }

            context.GetRepository<Category>().Add(category);
        }

        /// <summary>
        /// All links are cleared before Delete, and every task whose CategoryId matches gets a null
        /// CategoryId, so no task keeps pointing at the removed category. ChildCategories is
        /// emptied, but any children themselves are not deleted here.
        /// </summary>
        public override void ExecuteUndo(IObjectContext context, CreateCategoryUndoCommandArgs undoArgs)
        {
            var repository = context.GetRepository<Category>();
            var category = repository.Single(c => c.Id == undoArgs.CategoryId);

            category.ParentCategory = null;
            category.Workspace = null;
            category.WorkspaceId = null;
            category.ParentCategoryId = null;
            category.ChildCategories.Clear();

            var tasks = context.GetRepository<Task>().AsQueryable().Where(t => t.CategoryId == category.Id);

            tasks.ToList().ForEach(t => { t.CategoryId = null; });

            repository.Delete(category);
        }

        #endregion
    }
}
