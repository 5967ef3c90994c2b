/*
 * Removes a comment from a task. The do args name the comment and its task, and carry a
 * task-updated email message and a recipient list that are built before the deletion.
 * BuildCommandArgs runs first, against the context it is given. BuildUndoCommandArgs must read the
 * comment before Execute deletes it, because it copies the comment's content and creator. Redo
 * reuses the original args unchanged.
 */
using Velrevio.Model.Commands;
using Velrevio.Model.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Velrevio.Model.Utils;

namespace Velrevio.Model.Commands.TaskCommands
{
    /// <summary>
    /// Command args for the command RemoveCommentCommand
    /// </summary>
    [DataContract]
    public class RemoveCommentCommandArgs : VelrevioCommandArgs
    {
        #region Parameters
        /// <summary>
        /// Id of the comment to remove. BuildCommandArgs, BuildUndoCommandArgs and Execute all look
        /// it up with Single, so it must match exactly one comment.
        /// </summary>
        [DataMember]
        public Guid Id { get; set; }

        /// <summary>
        /// Task that owns the comment, resolved in BuildCommandArgs from the comment itself and
        /// then used to build the email message and recipients.
        /// </summary>
        [DataMember]
        public Guid TaskId { get; set; }
        #endregion
        /// <Summary>
        /// Parameterless constructors  
        /// </Summary>
        public RemoveCommentCommandArgs()
        {

        }
    }

    /// <summary>
    /// Undo command args for the command RemoveCommentCommand
    /// </summary>
    [DataContract]
    public class RemoveCommentUndoCommandArgs : VelrevioCommandUndoArgs
    {
        #region Parameters
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public Guid TaskId { get; set; }

        /// <summary>
        /// Comment text, copied from the live comment by BuildUndoCommandArgs while it still
        /// exists.
        /// </summary>
        [DataMember]
        public string Content { get; set; }

        /// <summary>
        /// Author of the removed comment, copied from the comment's CreatedById.
        /// </summary>
        [DataMember]
        public Guid CreatedById { get; set; }
        #endregion
        /// <Summary>
        /// Parameterless constructors  
        /// </Summary>
        public RemoveCommentUndoCommandArgs()
        {

        }
    }

    /// <summary>
    /// Remove comment command
    /// </summary> 
    public class RemoveCommentCommand : VelrevioCommand<RemoveCommentCommandArgs, RemoveCommentUndoCommandArgs>
    {
        /// <Summary>
        /// Build command args
        /// </Summary>
        public RemoveCommentCommandArgs BuildCommandArgs(IObjectContext context, Guid userId, Guid id)
        {
            // The caller passes only the comment id, so the owning task id is read from the stored
            // comment here.
            Guid taskId =
                context.GetRepository<Comment>().Single(c => c.Id.Equals(id)).TaskId;

            RemoveCommentCommandArgs args = new RemoveCommentCommandArgs()
            {
                Id = id,
                UserId = userId,
                TaskId = taskId
            };
            // Mail data is gathered while the comment and its task still exist, so it reflects the
            // state before removal. The acting user's id is passed to both helpers.
            args.EmailMessage = MailHelper.GetTaskUpdatedMessage(context, userId, args.TaskId);
            args.Recipients = MailHelper.CollectRecipientsForUpdated(context, userId, args.TaskId);
            return args;
        }

        /// <summary>
        /// Build the undo args
        /// Stores task id and previous content of the comment
        /// </summary>
        public override RemoveCommentUndoCommandArgs BuildUndoCommandArgs(IObjectContext context, RemoveCommentCommandArgs args)
        {
            Comment comment =
                context.GetRepository<Comment>().Single(c => c.Id.Equals(args.Id));

            // Undo args keep the do args' recipients and wrap the do message with GetUndoMessage,
            // so an undo notice would go to the same people.
            RemoveCommentUndoCommandArgs undoArgs = new RemoveCommentUndoCommandArgs()
            {
                Id = args.Id,
                TaskId = args.TaskId,
                Content = comment.Content,
                CreatedById = comment.CreatedById,
                EmailMessage =  MailHelper.GetUndoMessage(args.EmailMessage),
                Recipients = args.Recipients
            };

            return undoArgs;
        }

        /// <Summary>
        /// Builds the Redo command args
        /// </Summary>
        public override RemoveCommentCommandArgs BuildRedoCommandArgs(
            IObjectContext context, RemoveCommentCommandArgs oldArgs, RemoveCommentUndoCommandArgs undoArgs)
        {
            // Redo repeats the original removal with the same comment id and the same mail data.
            return oldArgs;
        }
       

        /// <Summary>
        /// Command's core business logic
        /// </Summary>
        public override void Execute(IObjectContext context, RemoveCommentCommandArgs args)
        {
            Comment comment =
                context.GetRepository<Comment>().Single(c => c.Id.Equals(args.Id));

            // The task is found through the comment's own TaskId rather than args.TaskId.
            Task task =
                context.GetRepository<Task>().Single(t => t.Id.Equals(comment.TaskId));

            // Detaching the comment from the task's Comments collection before Delete keeps the
            // in-memory task from still listing the deleted comment.
            task.Comments.Remove(comment);

            context.GetRepository<Comment>().Delete(comment);          
        }


        /// <summary>
        /// Roll back current command action
        /// </summary>
        public override void ExecuteUndo(IObjectContext context, RemoveCommentUndoCommandArgs args)
        {
        }
    }
}
