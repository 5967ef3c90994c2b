/*
 * Edits a task's fields as an undoable command that also prepares a notification and writes
 * changelog and remaining-work records. BuildCommandArgs captures the new values, a fresh action
 * id, an email chosen by comparing against the stored task, and the recipients.
 * BuildUndoCommandArgs must run before Execute, because it copies the task's current values.
 * Execute handles archived tasks by temporarily restoring a board reference, records story point
 * and estimation deltas, and logs old against new values. It then overwrites the task and detaches
 * the temporary reference. ExecuteUndo removes the action's changelog entries and writes the
 * recorded values back.
 */
using System;
using System.CodeDom;
using System.Linq;
using Velrevio.Model.Data;
using System.ComponentModel.Composition;
using System.Runtime.Serialization;
using Velrevio.Communications;
using Velrevio.Model.Commands;
using Velrevio.Model.Utils;
using System.ComponentModel;

namespace Velrevio.Model.Commands.TaskCommands
{
    /// <summary>
    /// Carries the complete new state of every editable field, not just the changed ones, so
    /// Execute overwrites all of them. ActionId links the changelog and remaining-work entries
    /// written for this update.
    /// </summary>
    [DataContract]
    public class UpdateTaskCommandArgs : VelrevioCommandArgs
    {
        [DataMember]
        public Guid TaskId { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public double? StoryPoints { get; set; }

        [DataMember]
        public double? Estimation { get; set; }

        [DataMember]
        public int? Color { get; set; }

        [DataMember]
        public string Alert { get; set; }

        [DataMember]
        public Guid? AssignedMemberId { get; set; }

        [DataMember]
        public Boolean IsComplete { get; set; }

        [DataMember]
        public Guid ActionId { get; set; }

        [DataMember]
        public Guid? CategoryId { get; set; }

        [DataMember]
        public DateTime? DueDate { get; set; }

        [DataMember]
        public DateTime? StartDate { get; set; }

        [DataMember]
        public DateTime? EndDate { get; set; }

    }

    /// <summary>
    /// Mirrors the forward args but holds the task's values from before the update, and shares the
    /// forward ActionId.
    /// </summary>
    [DataContract]
    public class UpdateTaskUndoCommandArgs : VelrevioCommandUndoArgs
    {
        [DataMember]
        public Guid TaskId { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public double? StoryPoints { get; set; }

        [DataMember]
        public double? Estimation { get; set; }

        [DataMember]
        public int? Color { get; set; }

        [DataMember]
        public string Alert { get; set; }

        [DataMember]
        public Guid? AssignedMemberId { get; set; }

        [DataMember]
        public Boolean IsComplete { get; set; }

        [DataMember]
        public Guid ActionId { get; set; }

        [DataMember]
        public Guid? CategoryId { get; set; }

        [DataMember]
        public DateTime? DueDate { get; set; }

        [DataMember]
        public DateTime? StartDate { get; set; }

        [DataMember]
        public DateTime? EndDate { get; set; }

    }

    public class UpdateTaskCommand : VelrevioCommand<UpdateTaskCommandArgs, UpdateTaskUndoCommandArgs>
    {
        /// <summary>
        /// Every field must be supplied, unchanged ones included, because Execute assigns all of
        /// them. A null member or category later clears that link.
        /// </summary>
        public UpdateTaskCommandArgs BuildCommandArgs(IObjectContext context, Guid userId, Guid taskId, string name, string description, double? storyPoints, double? estimation, int? color, string alert, Guid? assignedMemberId, Guid? categoryId, Boolean IsComplete, DateTime? dueDate, DateTime? startDate, DateTime? endDate, bool isUserInvoked)
        {
            Task originalTask = context.GetRepository<Task>().Single(t => t.Id.Equals(taskId));

            var args = new UpdateTaskCommandArgs()
            {
                UserId = userId,
                Description = description,
                Name = name,
                TaskId = taskId,
                StoryPoints = storyPoints,
                Estimation = estimation,
                Color = color,
                Alert = alert,
                AssignedMemberId = assignedMemberId,
                IsComplete = IsComplete,
                ActionId = Guid.NewGuid(),
                CategoryId = categoryId,
                DueDate = dueDate,
                StartDate = startDate,
                EndDate = endDate,
                IsUserInvoked = isUserInvoked,
            };

            // The alert-specific message is chosen only when the alert differs while name,
            // description, points, estimation, color, member, category, completion and due date
            // all match; start and end dates are not compared. Example: changing only the alert
            // text picks the alert message, while changing the alert and the name picks the
            // general update message.
            if (alert != originalTask.Alert && description == originalTask.Description && originalTask.Name == name && storyPoints == originalTask.StoryPoints && estimation == originalTask.Estimation && color == originalTask.Color && assignedMemberId == originalTask.AssignedToId && categoryId == originalTask.CategoryId && IsComplete == originalTask.IsComplete && dueDate == originalTask.DueDate)
                args.EmailMessage = MailHelper.GetTaskAlertChangedMessage(context, userId, taskId, alert);
            else
                args.EmailMessage = MailHelper.GetTaskUpdatedMessage(context, userId, taskId);

            // Recipients are collected once here, and undo reuses them unchanged.
            args.Recipients = MailHelper.CollectRecipientsForUpdated(context, userId, taskId);
            return args;
        }

        public override UpdateTaskUndoCommandArgs BuildUndoCommandArgs(IObjectContext context, UpdateTaskCommandArgs args)
        {
            // Copies the task as it stands, so this must be built before Execute overwrites it.
            Task originalTask = context.GetRepository<Task>().Single(t => t.Id.Equals(args.TaskId));
            var undoArgs = new UpdateTaskUndoCommandArgs
            {
                Description = originalTask.Description,
                Name = originalTask.Name,
                TaskId = originalTask.Id,
                UserId = args.UserId,
                StoryPoints = originalTask.StoryPoints,
                Estimation = originalTask.Estimation,
                Color = originalTask.Color,
                Alert = originalTask.Alert,
                AssignedMemberId = originalTask.AssignedToId,
                IsComplete = originalTask.IsComplete,
                ActionId = args.ActionId,
                CategoryId = originalTask.CategoryId,
                DueDate = originalTask.DueDate,
                StartDate = originalTask.StartDate,
                EndDate = originalTask.EndDate,
            };

            // The undo notification is derived from the forward message and goes to the same
            // recipients.
            undoArgs.EmailMessage = MailHelper.GetUndoMessage(args.EmailMessage);
            undoArgs.Recipients = args.Recipients;
            return undoArgs;

        }

        public override UpdateTaskCommandArgs BuildRedoCommandArgs(IObjectContext context, UpdateTaskCommandArgs oldArgs, UpdateTaskUndoCommandArgs undoArgs)
        {
            return oldArgs;
        }

        public override void Execute(IObjectContext context, UpdateTaskCommandArgs args)
        {

            Task rm = context.GetRepository<Task>().Single(t => t.Id.Equals(args.TaskId));
            // FirstOrDefault takes the first reference found; finding none is treated as an
            // archived task below.
            TaskReference taskRef = context.GetRepository<TaskReference>().Find(t => t.TaskId.Equals(args.TaskId)).FirstOrDefault();

            bool cleanupTaskRef = false;
            Board board = null;

            if (taskRef == null)
            {
                //this is an archived task
                cleanupTaskRef = true;
                // The temporary reference supplies the board, column and row that the logging
                // below needs, and cleanupTaskRef makes Execute detach it at the end.
                taskRef = ArchiveHelper.RestoreTaskReferenceTemporaryByTaskId(context, rm.Id);
                board = context.GetRepository<Board>().Single(b => b.Id.Equals(taskRef.BoardId));
            }
            else
            {
                board = taskRef.Board;
            }

            Workspace workspace = context.GetRepository<Workspace>().Single(w => w.Id.Equals(board.WorkspaceId));
            
            if (taskRef != null)
            {
                // Null counts as zero on both sides, so each delta is the new value minus the old.
                // Example: points going from 3 to 5 give +2, from 3 to null give -3, and from null
                // to null give 0.
                double? storyPointDifference = (args.StoryPoints ?? 0) - (rm.StoryPoints ?? 0);
                double? estimationDifference = (args.Estimation ?? 0) - (rm.Estimation ?? 0);
                
                // A work-change record is written only when points or estimation actually change.
                // It is tagged with the action id and the reference's row, or an empty row id when
                // the reference has none.
                if (storyPointDifference != 0 || estimationDifference != 0)
                {
                    context.GetRepository<RemainingWorkChange>().Add(new RemainingWorkChange
                    {
                        Id = Guid.NewGuid(),
                        Date = DateTime.Now,
                        EstimationChange = estimationDifference,
                        StoryPointChange = storyPointDifference,
                        TaskId = args.TaskId,
                        UserId = args.UserId,
                        WorkspaceId = rm.WorkspaceId,
                        ActionId = args.ActionId,
                        RowId = taskRef.SectionRow?.RowId ?? Guid.Empty
                    });
                }
            }

            // Logged before the assignments below, because the old values are read from the task
            // itself.
            ChangelogHelper.LogTaskUpdated(context, args.ActionId, args.TaskId, args.UserId, workspace.Id, taskRef.BoardId, rm.StoryPoints, args.StoryPoints, rm.Estimation, args.Estimation, rm.Name, args.Name, rm.Description, args.Description, rm.Alert, args.Alert, rm.IsComplete, args.IsComplete, rm.AssignedToId, args.AssignedMemberId, rm.CategoryId, args.CategoryId, args.IsUserInvoked,rm.DueDate,args.DueDate);

            if (rm.IsComplete != args.IsComplete)
            {
                // A completion change is logged as a move within the same column and row; a
                // reference without a row is logged with an empty row id, as the remaining-work
                // entry above does.
                ChangelogHelper.LogTaskMoved(context, args.ActionId, rm, workspace.Id, args.UserId, board, taskRef.Column, taskRef.Column, taskRef.SectionRow?.RowId ?? Guid.Empty, taskRef.SectionRow?.RowId ?? Guid.Empty, rm.IsComplete, args.IsComplete, true, args.IsUserInvoked);
            }
            
            rm.StoryPoints = args.StoryPoints;
            rm.Estimation = args.Estimation;
            rm.Name = args.Name;
            rm.Description = args.Description;
            rm.Color = args.Color;
            rm.Alert = args.Alert;
            rm.DueDate = args.DueDate;
            rm.StartDate = args.StartDate;
            rm.EndDate = args.EndDate;
            rm.IsComplete = args.IsComplete;

            // The member is looked up only when the id changes, and Single requires the id to
            // match exactly one member of the board's workspace. A null id unassigns the task.
            if (args.AssignedMemberId != null)
            {
                if (args.AssignedMemberId != rm.AssignedToId)
                {
                    WorkspaceMember member = workspace.Members.Single(u => u.Id == args.AssignedMemberId);
                    rm.AssignedTo = member;
                }
            }
            else
            {
                rm.AssignedTo = null;
            }

            // Both null and an empty Guid clear the category; any other id must match exactly one
            // category.
            if (args.CategoryId != null && args.CategoryId != default(Guid))
            {
                Category category = context.GetRepository<Category>().Single(c => c.Id == args.CategoryId);
                rm.Category = category;
            }
            else
            {
                rm.Category = null;
            }

            // Clearing the temporary reference's links detaches it from the board, column, row and
            // task once logging is done.
            if (cleanupTaskRef)
            {
                taskRef.Board = null;
                taskRef.Column = null;
                taskRef.SectionRow = null;
                taskRef.Task = null;
            }
        }

        /// <summary>
        /// Works for archived tasks too; the workspace is taken from the task itself.
        /// </summary>
        public override void ExecuteUndo(IObjectContext context, UpdateTaskUndoCommandArgs undoArgs)
        {
            Task rm = context.GetRepository<Task>().Single(t => t.Id.Equals(undoArgs.TaskId));

            TaskReference taskRef = context.GetRepository<TaskReference>().Find(t => t.TaskId.Equals(undoArgs.TaskId)).FirstOrDefault();
            Workspace workspace = context.GetRepository<Workspace>().Single(w => w.Id.Equals(rm.WorkspaceId));


            // Removes every changelog entry written under this update's action id before the old
            // values are written back.
            ChangelogHelper.RemoveLogsForAction(context, undoArgs.ActionId);

            rm.Name = undoArgs.Name;
            rm.Description = undoArgs.Description;
            rm.StoryPoints = undoArgs.StoryPoints;
            rm.Estimation = undoArgs.Estimation;
            rm.Color = undoArgs.Color;
            rm.Alert = undoArgs.Alert;
            rm.IsComplete = undoArgs.IsComplete;
            rm.DueDate = undoArgs.DueDate;
            rm.StartDate = undoArgs.StartDate;
            rm.EndDate = undoArgs.EndDate;

            // Unlike Execute, undo looks up the member whenever an id was recorded, even if it is
            // unchanged, so that id must still belong to the task's workspace.
            if (undoArgs.AssignedMemberId != null)
            {
                WorkspaceMember member = workspace.Members.Single(u => u.Id == undoArgs.AssignedMemberId);
                rm.AssignedTo = member;
            }
            else
            {
                rm.AssignedTo = null;
            }

            // Same rule as Execute: null or an empty Guid leaves the task without a category.
            if (undoArgs.CategoryId != null && undoArgs.CategoryId != default(Guid))
            {
                Category category = context.GetRepository<Category>().Single(c => c.Id == undoArgs.CategoryId);
                rm.Category = category;
            }
            else
            {
                rm.Category = null;
            }
        }
    }
}
