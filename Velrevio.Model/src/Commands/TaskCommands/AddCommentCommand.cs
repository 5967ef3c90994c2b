/*
 * Defines the serializable arguments for adding a comment to a task and for undoing it, and the
 * command that applies them to an object context. BuildCommandArgs stamps the local time and
 * attaches a comment-added mail message and its recipients. Execute creates the Comment under the
 * caller's id, adds it to the Comment repository and appends it to the task's Comments collection.
 * The undo arguments carry only that id plus mail data, which ExecuteUndo needs to find and delete
 * the comment. Redo replays the original arguments, so the same id and date come back.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using Velrevio.Model.Data;
using Velrevio.Model.Utils;

namespace Velrevio.Model.Commands.TaskCommands
{
    [DataContract]
    public class AddCommentCommandArgs : VelrevioCommandArgs
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public string Content { get; set; }

        [DataMember]
        public DateTime Date { get; set; }

        [DataMember]
        public Guid CreatedById { get; set; }

        [DataMember]
        public Guid TaskId { get; set; }
    }

    [DataContract]
    public class AddCommentUndoCommandArgs : VelrevioCommandUndoArgs
    {
        [DataMember]
        public Guid Id { get; set; }
    }

    public class AddCommentCommand : VelrevioCommand<AddCommentCommandArgs, AddCommentUndoCommandArgs>
    {
        #region Command

        public AddCommentCommandArgs BuildCommandArgs(IObjectContext context,
            string content, Guid userId, Guid createdById,
            Guid taskId, Guid id)
        {
            // Date is read once, here, with DateTime.Now. Redo reuses these arguments, so a redone
            // comment keeps its first timestamp rather than getting a new one.
            var commandArgs = new AddCommentCommandArgs
            {
                Id = id,
                Content = content,
                Date = DateTime.Now,
                CreatedById = createdById,
                UserId = userId,
                TaskId = taskId,
                EmailMessage = MailHelper.GetTaskCommentAddedMessage(context, userId, taskId, content),
                Recipients = MailHelper.CollectRecipientsForUpdated(context, userId, taskId)
            };
            return commandArgs;
        }

        /// <summary>
        /// The undo message is derived from the forward message, and the recipient list is reused
        /// as is, so undoing notifies the same people who were told of the addition.
        /// </summary>
        public override AddCommentUndoCommandArgs BuildUndoCommandArgs(IObjectContext context, AddCommentCommandArgs args)
        {
            var undoArgs = new AddCommentUndoCommandArgs { 
                Id = args.Id, 
                UserId = args.UserId, 
                EmailMessage = MailHelper.GetUndoMessage(args.EmailMessage),
                Recipients = args.Recipients
            };
            return undoArgs;
        }

        public override AddCommentCommandArgs BuildRedoCommandArgs(
                                              IObjectContext context, AddCommentCommandArgs oldArgs, 
                                              AddCommentUndoCommandArgs undoArgs)
        {
            // Redo needs nothing from the undo arguments: replaying the first arguments recreates
            // the comment with its original id, content, author and date.
            return oldArgs;
        }

        public override void Execute(IObjectContext context, AddCommentCommandArgs args)
        {
            var comment = new Comment
            {
                Id = args.Id,
                Content = args.Content,
                Date = args.Date,
                TaskId = args.TaskId,
                CreatedById = args.CreatedById
            };

            // Add to context
            context.GetRepository<Comment>().Add(comment);

            // Add to task comments collection
            var task = context.GetRepository<Task>().Single(t => t.Id.Equals(args.TaskId));
            // Single requires exactly one task with TaskId and throws on none or several. The
            // comment is placed both in the repository and in this collection.
            task.Comments.Add(comment);
        }

        public override void ExecuteUndo(IObjectContext context, AddCommentUndoCommandArgs undoArgs)
        {
            // Remove comment
            var comment = context.GetRepository<Comment>().Single(c => c.Id == undoArgs.Id);
            // Single likewise requires that a comment with this id still exists in the repository
            // when undo runs.
            context.GetRepository<Comment>().Delete(comment);
        }
        #endregion        
    }
}
