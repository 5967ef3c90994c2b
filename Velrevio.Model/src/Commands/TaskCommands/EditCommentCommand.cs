using Velrevio.Model.Commands;
using Velrevio.Model.Data;
using System;
using System.Linq;
using System.Runtime.Serialization;
using Velrevio.Model.Utils;

namespace Velrevio.Model.Commands.TaskCommands
{
    /// <summary>
    /// Command args for the command EditCommentCommand
    /// </summary>
    [DataContract]
    public class EditCommentCommandArgs : VelrevioCommandArgs
    {
        #region Parameters
        [DataMember]
        public Guid Id { get; set; }

        /// <summary>
        /// Carried along with the comment id so the task that owns the edited comment is known
        /// without a further lookup.
        /// </summary>
        [DataMember]
        public Guid TaskId { get; set; }

        [DataMember]
        public string Content { get; set; }

        #endregion

        /// <Summary>
        /// Parameterless constructors  
        /// </Summary>
        public EditCommentCommandArgs()
        {
        }
    }

    /// <summary>
    /// Undo command args for the command EditCommentCommand
    /// </summary>
    [DataContract]
    public class EditCommentUndoCommandArgs : VelrevioCommandUndoArgs
    {
        #region Parameters
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public Guid TaskId { get; set; }

        /// <summary>
        /// In the undo args this holds the content from before the edit, not the new text.
        /// </summary>
        [DataMember]
        public string Content { get; set; }
        #endregion
        /// <Summary>
        /// Parameterless constructors  
        /// </Summary>
        public EditCommentUndoCommandArgs()
        {
        }
    }
  
    /// <summary>
    /// Edit comment command
    /// </summary> 
    public class EditCommentCommand : VelrevioCommand<EditCommentCommandArgs, EditCommentUndoCommandArgs>
    {
        /// <Summary>
        /// Build command args
        /// </Summary>
        public EditCommentCommandArgs BuildCommandArgs(IObjectContext context, Guid id, string content)
        {
            // Single throws when no comment has this id, so an unknown id fails while the args are
            // being built.
            Guid taskId =
                context.GetRepository<Comment>().Single(c => c.Id.Equals(id)).TaskId;

            EditCommentCommandArgs args = new EditCommentCommandArgs();

            args.Id = id;
            args.TaskId = taskId;
            args.Content = content;
            return args;
        }

        /// <summary>
        /// Build the undo args
        /// Stores task id and previous content of the comment
        /// </summary>
        public override EditCommentUndoCommandArgs BuildUndoCommandArgs(IObjectContext context, EditCommentCommandArgs args)
        {
            // This must run before Execute, because it captures the current content, which Execute
            // then overwrites.
            Comment comment =
                context.GetRepository<Comment>().Single(c => c.Id.Equals(args.Id));

            EditCommentUndoCommandArgs undoArgs = new EditCommentUndoCommandArgs()
            {
                Id = args.Id,
                TaskId = args.TaskId,
                Content = comment.Content
            };

            return undoArgs;
        }

        /// <Summary>
        /// Builds the Redo command args
        /// </Summary>
        public override EditCommentCommandArgs BuildRedoCommandArgs(
            IObjectContext context, EditCommentCommandArgs oldArgs, EditCommentUndoCommandArgs undoArgs)
        {
            // Redo applies the same new content again; nothing here depends on the state left by
            // the undo.
            return oldArgs;
        }
          

        /// <Summary>
        /// Command's core business logic
        /// </Summary>
        public override void Execute(IObjectContext context, EditCommentCommandArgs args)
        {      

            Comment comment =
                context.GetRepository<Comment>().Single(c => c.Id.Equals(args.Id));

            // Only the content changes; the task link and the author stay as they were.
            comment.Content = args.Content;
        }

        /// <summary>
        /// Roll back current command action
        /// </summary>
        public override void ExecuteUndo(IObjectContext context, EditCommentUndoCommandArgs undoArgs)
        {
            Comment comment =
                context.GetRepository<Comment>().Single(r => r.Id.Equals(undoArgs.Id));

            // Restores the text captured in BuildUndoCommandArgs; a null captured there is written
            // back as null.
            comment.Content = undoArgs.Content;
        }
    }
}
