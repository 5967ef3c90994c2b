/*
 * Renames a task, with an undo that restores the previous name. BuildUndoCommandArgs reads the
 * current name, so it has to run before Execute overwrites it. A per-call ActionId ties any
 * changelog entries to this rename, and undo removes them by that id when AddLog is set.
 */
using System;
using System.Runtime.Serialization;
using Velrevio.Model.Data;
using Velrevio.Model.Utils;

namespace Velrevio.Model.Commands.TaskCommands
{
    /// <summary>
    /// Carries the new name together with the ids needed for the changelog entry.
    /// </summary>
    [DataContract]
    public class RenameTaskCommandArgs : VelrevioCommandArgs
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public Guid ActionId { get; set; }

        [DataMember]
        public Guid WorkspaceId { get; set; }

        [DataMember]
        public Guid BoardId { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public bool AddLog { get; set; }
    }

    /// <summary>
    /// Carries the name to restore and the ActionId whose log entries undo removes.
    /// </summary>
    [DataContract]
    public class RenameTaskUndoCommandArgs : VelrevioCommandUndoArgs
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public Guid ActionId { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public bool AddLog { get; set; }
    }

    public class RenameTaskCommand : VelrevioCommand<RenameTaskCommandArgs, RenameTaskUndoCommandArgs>
    {
        public RenameTaskCommandArgs BuildCommandArgs(IObjectContext context, Guid userId, Guid taskId, Guid boardId, string name, bool addLog, bool isUserInvoked)
        {
            var board = context.GetRepository<Board>().Single(b => b.Id.Equals(boardId));

            // A new ActionId is made on each call, and WorkspaceId is taken from the board rather
            // than passed in.
            var args = new RenameTaskCommandArgs { UserId = userId, ActionId = Guid.NewGuid(), Id = taskId, WorkspaceId = board.WorkspaceId, BoardId = boardId, Name = name, AddLog = addLog, IsUserInvoked = isUserInvoked };
            args.EmailMessage = MailHelper.GetTaskRenamedMessage(context, userId, taskId, name);
            args.Recipients = MailHelper.CollectRecipientsForUpdated(context, userId, taskId);
            return args;
        }

        public override RenameTaskUndoCommandArgs BuildUndoCommandArgs(IObjectContext context, RenameTaskCommandArgs args)
        {
            var task = context.GetRepository<Task>().Single(r => r.Id.Equals(args.Id));
            // Example: renaming "Draft" to "Final" stores "Draft" here, because the task still
            // holds its old name at this point.
            var undoArgs = new RenameTaskUndoCommandArgs { UserId = args.UserId, Id = args.Id, Name = task.Name, ActionId = args.ActionId, AddLog = args.AddLog };
            undoArgs.EmailMessage = MailHelper.GetUndoMessage(args.EmailMessage);
            undoArgs.Recipients = args.Recipients;
            return undoArgs;
        }

        public override RenameTaskCommandArgs BuildRedoCommandArgs(IObjectContext context, RenameTaskCommandArgs oldArgs, RenameTaskUndoCommandArgs undoArgs)
        {
            // Redo keeps the same ActionId, so the log entries it writes can be removed by a later
            // undo.
            return oldArgs;
        }

        public override void Execute(IObjectContext context, RenameTaskCommandArgs args)
        {
            var task = context.GetRepository<Task>().Single(r => r.Id.Equals(args.Id));
            // Each field except the name is passed with the same old and new value, so the entry
            // records only the name change. It must precede the assignment below, because
            // task.Name supplies the old value.
            if (args.AddLog) ChangelogHelper.LogTaskUpdated(context, args.ActionId, args.Id, args.UserId, args.WorkspaceId, args.BoardId, task.StoryPoints, task.StoryPoints, task.Estimation, task.Estimation, task.Name, args.Name, task.Description, task.Description, task.Alert, task.Alert, task.IsComplete, task.IsComplete, task.AssignedToId, task.AssignedToId, task.CategoryId, task.CategoryId, args.IsUserInvoked, task.DueDate, task.DueDate);

            task.Name = args.Name;    
        }

        public override void ExecuteUndo(IObjectContext context, RenameTaskUndoCommandArgs args)
        {
            var task = context.GetRepository<Task>().Single(r => r.Id.Equals(args.Id));
            task.Name = args.Name;

            // Logs exist for this action only when AddLog was set, so removal is skipped
            // otherwise.
            if (args.AddLog) ChangelogHelper.RemoveLogsForAction(context, args.ActionId);
        }
    }
}
