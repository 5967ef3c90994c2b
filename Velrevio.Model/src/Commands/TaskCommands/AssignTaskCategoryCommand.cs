/*
 * Sets or clears a task's category as an undoable command. BuildCommandArgs creates a fresh
 * ActionId and prepares the mail message and recipients. BuildUndoCommandArgs records the task's
 * current category, which becomes the value undo restores. Execute applies the category and then
 * either logs the change under the ActionId or, for undo runs, removes the logs for that ActionId.
 * ExecuteUndo reuses Execute with the saved category and the original ActionId, so undoing also
 * erases the changelog entry the forward run wrote.
 */
using System;
using System.Linq;
using Velrevio.Common.Utils;
using Velrevio.Model.Data;
using Velrevio.Model.Utils;
using System.Linq.Expressions;
using System.Runtime.Serialization;

namespace Velrevio.Model.Commands.TaskCommands
{
    [DataContract]
    public class AssignTaskCategoryCommandArgs : VelrevioCommandArgs
    {
        [DataMember]
        public Guid TaskId { get; set; }

        [DataMember]
        public Guid? CategoryId { get; set; }

        [DataMember]
        public Guid ActionId { get; set; }

        [DataMember]
        public Guid BoardId { get; set; }

        /// <summary>
        /// When true, Execute removes the changelog entries for ActionId instead of adding one.
        /// </summary>
        [DataMember]
        public bool IsUndo { get; set; }
    }

    [DataContract]
    public class AssignTaskCategoryUndoCommandArgs : VelrevioCommandUndoArgs
    {
        [DataMember]
        public Guid TaskId { get; set; }

        [DataMember]
        public Guid? CategoryId { get; set; }

        [DataMember]
        public Guid ActionId { get; set; }
    }

    public class AssignTaskCategoryCommand : VelrevioCommand<AssignTaskCategoryCommandArgs, AssignTaskCategoryUndoCommandArgs>
    {
        public AssignTaskCategoryCommandArgs BuildCommandArgs(IObjectContext context, Guid boardId, Guid taskId, Guid? categoryId, Guid userId, bool isUndo, bool isUserInvoked)
        {
            var args = new AssignTaskCategoryCommandArgs 
            {
                TaskId = taskId,
                CategoryId = categoryId,
                ActionId = Guid.NewGuid(),
                UserId = userId,
                IsUndo = isUndo,
                BoardId = boardId,
                IsUserInvoked = isUserInvoked
            };
            args.EmailMessage = MailHelper.GetTaskCategoryChangedMessage(context, userId, taskId, categoryId);
            args.Recipients = MailHelper.CollectRecipientsForUpdated(context, userId, taskId);

            return args;
        }

        /// <summary>
        /// The undo value is the task's category at the moment this runs. It has to run before
        /// Execute for undo to restore the earlier category, and a null value means undo clears it.
        /// </summary>
        public override AssignTaskCategoryUndoCommandArgs BuildUndoCommandArgs(IObjectContext context, AssignTaskCategoryCommandArgs args)
        {
            var task = context.GetRepository<Task>().Single(t => t.Id == args.TaskId);
            var undoArgs = new AssignTaskCategoryUndoCommandArgs
            {
                TaskId = args.TaskId,
                CategoryId = task.CategoryId,
                UserId = args.UserId,
                ActionId = args.ActionId
            };
            undoArgs.EmailMessage = MailHelper.GetUndoMessage(args.EmailMessage);
            undoArgs.Recipients = args.Recipients;
            return undoArgs;
        }

        /// <summary>
        /// Redo keeps the original ActionId, so a later undo still removes the matching changelog
        /// entry.
        /// </summary>
        public override AssignTaskCategoryCommandArgs BuildRedoCommandArgs(IObjectContext context, AssignTaskCategoryCommandArgs oldArgs, AssignTaskCategoryUndoCommandArgs undoArgs)
        {            
            return oldArgs;
        }

        public override void Execute(IObjectContext context, AssignTaskCategoryCommandArgs args)
        {
            var task = context.GetRepository<Task>().Single(t => t.Id == args.TaskId);

            var oldCategoryId = task.CategoryId;
            Category category = null;
            // Both null and Guid.Empty mean no category.
            if (args.CategoryId != null && args.CategoryId != Guid.Empty)
                category = context.GetRepository<Category>().Single(c => c.Id == args.CategoryId);

            task.Category = category;
            // The id is cleared along with the navigation property, so the two stay consistent.
            if (category == null)
                task.CategoryId = null;

            if (args.IsUndo)
                ChangelogHelper.RemoveLogsForAction(context, args.ActionId);
            else
                ChangelogHelper.LogTaskCategoryUpdated(
                    context,
                    args.ActionId,
                    args.BoardId,
                    args.TaskId,
                    task.WorkspaceId,
                    oldCategoryId,
                    args.CategoryId,
                    args.UserId,
                    args.IsUserInvoked);
        }

        public override void ExecuteUndo(IObjectContext context, AssignTaskCategoryUndoCommandArgs undoArgs)
        {
            // IsUndo is true here, so Execute does no logging and the empty board id is never
            // read. The new ActionId that BuildCommandArgs makes is overwritten on the next line.
            var args = this.BuildCommandArgs(
                    context,
                    Guid.Empty,
                    undoArgs.TaskId,
                    undoArgs.CategoryId,
                    undoArgs.UserId,
                    true,
                    false);
            // RemoveLogsForAction only finds the forward entries if the original ActionId is used.
            args.ActionId = undoArgs.ActionId;
            Execute(context, args);
        }
    }
}
