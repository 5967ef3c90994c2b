/*
 * Converts tasks and their related records between three shapes: live entities, archived entities
 * and serializable command-argument models. The Archive* and *FromArchive pairs copy each field
 * across and keep the original Id, so a record can be archived and later restored as the same
 * record. Methods that take an IObjectContext resolve related entities through its repositories;
 * only BoardRowFromArchive and SectionRowFromArchive add what they build to the context. A task
 * restored with a known parent is appended to that parent's ChildTasks. A reference is rebuilt
 * around an existing Task object, so the task must be built first.
 */
namespace Velrevio.Model.Commands.TaskCommands.Move
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Data.Entity;

    using Velrevio.Model.Data;
    using Model.Commands.TaskCommands.CommandArgsModels;

    public static class MoveHelpers
    {
        /// <summary>
        /// Rebuilds a live reference for the given task, keeping the archived Id, board, section
        /// row, order and creator. Example: a reference archived in column X, which was later
        /// removed, comes back with ColumnId set to the Id of the first column of the first lane of
        /// the board's first section, not X. The board itself must still exist, because Single
        /// throws otherwise.
        /// </summary>
        public static TaskReference TaskReferenceFromArchive(IObjectContext context, ArchivedTaskReference archived, Task task)
        {
            // The board column specified by the archived task reference may have been deleted if a cutback 
            // operation has been performed since it was archived. To handle this, we will check to make sure it still
            // exists, and if not, then substitute the first column of the board for the new task reference.
            // Also, if the column no longer exists, the task itself may no longer exist, so we need to check on
            // the task also.
            BoardColumn column = context.GetRepository<BoardColumn>().Find(c => c.Id.Equals(archived.ColumnId)).FirstOrDefault();
            if (column == null)
            {
                column = context.GetRepository<Board>().Single(b => b.Id.Equals(archived.BoardId)).OrderedSections.First().OrderedLanes.First().OrderedColumns.First();
                // Only the parent's ChildTasks collection changes; the task's own ParentTask and
                // ParentTaskId stay set.
                if (task.ParentTask != null)
                    task.ParentTask.ChildTasks.Remove(task);
            }
            var reference = new TaskReference
                                {
                                    Id = archived.Id,
                                    BoardId = archived.BoardId,
                                    SectionRowId = archived.SectionRowId,
                                    Order = archived.Order,
                                    TaskId = archived.TaskId,
                                    Task = task,
                                    ColumnId = column.Id,
                                    Column = column,
                                    CreatedBy = archived.CreatedBy,
                                    CreatedDate = archived.CreatedDate
                                };
            return reference;
        }

        /// <summary>
        /// Same rebuild from a serializable reference. Here the fallback to the board's first
        /// column applies only when the id is missing from live columns and present among archived
        /// ones. The id must name a live or an archived column: if it names neither, column stays
        /// null and reading column.Id below throws NullReferenceException.
        /// </summary>
        public static TaskReference TaskReferenceFromArchive(IObjectContext context, CommandArgsTaskReference commandArgsTaskRef, Task task)
        {
            // The board column specified by the task reference may have been deleted if a cutback 
            // operation has been performed since it was archived. To handle this, we will check to make sure it still
            // exists, and if not, then substitute the first column of the board for the new task reference.
            // Also, if the column no longer exists, the task itself may no longer exist, so we need to check on
            // the task also.
            BoardColumn column = context.GetRepository<BoardColumn>().Find(c => c.Id.Equals(commandArgsTaskRef.ColumnId)).FirstOrDefault();
            // The archived-column query runs only when no live column was found, because && stops
            // as soon as column is non-null.
            if (column == null && context.GetRepository<ArchivedBoardColumn>().Find(c => c.Id.Equals(commandArgsTaskRef.ColumnId)).FirstOrDefault() != null)
            {
                column = context.GetRepository<Board>().Single(b => b.Id.Equals(commandArgsTaskRef.BoardId)).OrderedSections.First().OrderedLanes.First().OrderedColumns.First();
                if (task.ParentTask != null)
                    task.ParentTask.ChildTasks.Remove(task);
            }
            var reference = new TaskReference
            {
                Id = commandArgsTaskRef.Id,
                Order = commandArgsTaskRef.Order,
                Task = task,
                Column = column,
                CreatedBy = commandArgsTaskRef.CreatedBy,
                CreatedDate = commandArgsTaskRef.CreatedDate,
                BoardId = commandArgsTaskRef.BoardId,
                SectionRowId = commandArgsTaskRef.SectionRowId,
                TaskId = commandArgsTaskRef.TaskId,
                ColumnId = column.Id
            };
            return reference;
        }

        /// <summary>
        /// Builds an archived copy of a reference with the same Id, without adding it to any
        /// repository. It is stamped with the user's name and the local time from DateTime.Now.
        /// archiveParent is stored as given and may be null, as CommandArgsBoardTarget passes.
        /// </summary>
        public static ArchivedTaskReference ArchiveFromTaskReference(User user, TaskReference taskReference, Guid? archiveParent)
        {
            var result = new ArchivedTaskReference
            {
                Id = taskReference.Id,
                Order = taskReference.Order,
                BoardId = taskReference.BoardId,
                TaskId = taskReference.TaskId,
                ColumnId = taskReference.ColumnId,
                SectionRowId = taskReference.SectionRowId,
                CreatedBy = taskReference.CreatedBy,
                CreatedDate = taskReference.CreatedDate,
                ArchivedBy = user.Name,
                ArchivedDate = DateTime.Now,
                ArchivedParent = archiveParent,
            };
            return result;
        }

        /// <summary>
        /// Rebuilds a Task with the archived Id and resolves workspace, category and assignee
        /// through the context. The workspace must exist, and so must the category and member when
        /// their ids are set, because Single throws otherwise. The new task is not added to a
        /// repository.
        /// </summary>
        public static Task TaskFromArchive(IObjectContext context, ArchivedTask archived, Task knownParent)
        {
            // A caller holding the parent passes it and skips this query. Otherwise the parent is
            // looked up by ParentTaskId, and SingleOrDefault yields null when that task has been
            // deleted.
            if (knownParent == null && archived.ParentTaskId.HasValue)
            {
                knownParent = context.GetRepository<Task>().Find(t => t.Id.Equals(archived.ParentTaskId.Value)).SingleOrDefault();
            }
            // The next items are checks if the item has been deleted, we don't want inconsistency errors so we dismiss.
            Task task;
            // With no parent found, the archived record itself is changed, and the new task copies
            // the cleared id. Example: archived.ParentTaskId is P and task P no longer exists, so
            // knownParent stays null, archived.ParentTaskId becomes null, and the task is restored
            // at top level.
            if (knownParent == null)
            {
                archived.ParentTaskId = null;
            }
            task = new Task
            {
                Id = archived.Id,
                WorkspaceId = archived.Workspace,
                Workspace = context.GetRepository<Workspace>().Single(w => w.Id.Equals(archived.Workspace)),
                CreatedBy = archived.CreatedBy,
                CreatedDate = archived.CreatedDate,
                CategoryId = archived.CategoryId,
                Category = !archived.CategoryId.HasValue ? null : context.GetRepository<Category>().Single(c => c.Id == archived.CategoryId),
                Name = archived.Name,
                Description = archived.Description,
                IsComplete = archived.IsComplete,
                AssignedTo = !archived.AssignedTo.HasValue ? null : context.GetRepository<WorkspaceMember>().Single(m => m.Id.Equals(archived.AssignedTo.Value)),
                ParentTaskId = archived.ParentTaskId,
                ParentTask = knownParent,
                Order = archived.Order,
                StoryPoints = archived.StoryPoints,
                Estimation = archived.Estimation,
                Color = archived.Color,
                Alert = archived.Alert,
                SyncId = archived.SyncId,
                ItemId = archived.ItemId,
                DueDate = archived.DueDate,                
                StartDate = archived.StartDate,
                EndDate = archived.EndDate
            };
            // Adding to ChildTasks keeps the parent's collection in step with ParentTask. It
            // happens only when a parent was passed in or found.
            if (knownParent != null)
                knownParent.ChildTasks.Add(task); 
            return task;
        }

        /// <summary>
        /// Rebuilds a Task from a serializable task. Unlike the archived overload, a missing parent
        /// is not tolerated: without knownParent, a set ParentTaskId is resolved with Single, which
        /// throws if that task does not exist. ParentTaskId is copied from the arguments even when
        /// knownParent is passed.
        /// </summary>
        public static Task TaskFromArchive(IObjectContext context, CommandArgsTask commandArgsTask, Task knownParent)
        {
            var task = new Task
            {
                Id = commandArgsTask.Id,
                WorkspaceId = commandArgsTask.WorkspaceId,
                Workspace = context.GetRepository<Workspace>().Single(w => w.Id.Equals(commandArgsTask.WorkspaceId)),
                CreatedBy = commandArgsTask.CreatedBy,
                CreatedDate = commandArgsTask.CreatedDate,
                CategoryId = commandArgsTask.CategoryId,
                Category = commandArgsTask.CategoryId.HasValue ? context.GetRepository<Category>().Single(c => c.Id == commandArgsTask.CategoryId) : null,
                Name = commandArgsTask.Name,
                Description = commandArgsTask.Description,
                IsComplete = commandArgsTask.IsComplete,
                AssignedTo = commandArgsTask.AssignedToId.HasValue ? context.GetRepository<WorkspaceMember>().Single(m => m.Id.Equals(commandArgsTask.AssignedToId.Value)) : null,
                ParentTask = knownParent != null ? knownParent : ( commandArgsTask.ParentTaskId.HasValue ? context.GetRepository<Task>().Single(t => t.Id.Equals(commandArgsTask.ParentTaskId.Value)) : null),
                ParentTaskId = commandArgsTask.ParentTaskId,
                Order = commandArgsTask.Order,
                StoryPoints = commandArgsTask.StoryPoints,
                Estimation = commandArgsTask.Estimation,
                Color = commandArgsTask.Color,
                Alert = commandArgsTask.Alert,
                SyncId = commandArgsTask.SyncId,
                ItemId = commandArgsTask.ItemId,
                DueDate = commandArgsTask.DueDate,
                StartDate = commandArgsTask.StartDate,
                EndDate = commandArgsTask.EndDate
            };
            // Only a knownParent passed in by the caller gets the task added to its ChildTasks; a
            // parent found by the lookup above does not.
            if (knownParent != null)
                knownParent.ChildTasks.Add(task);
            return task;
        }

        /// <summary>
        /// Builds an archived copy of a task that holds ids instead of related objects:
        /// AssignedToId, WorkspaceId and CategoryId. It is stamped with the user's name and
        /// DateTime.Now, and isDeleted is stored as given. The copy is not added to a repository.
        /// </summary>
        public static ArchivedTask ArchiveFromTask(User user, Task task, Guid? archiveParent, bool isDeleted)
        {
            var result = new ArchivedTask
            {
                Id = task.Id,
                ArchivedBy = user.Name,
                ArchivedDate = DateTime.Now,
                ArchivedParent = archiveParent,
                CategoryId = task.CategoryId,
                Workspace = task.WorkspaceId,
                CreatedBy = task.CreatedBy,
                CreatedDate = task.CreatedDate,
                Name = task.Name,
                Description = task.Description,
                IsComplete = task.IsComplete,
                AssignedTo = task.AssignedToId,
                Order = task.Order,
                ParentTaskId = task.ParentTaskId,
                StoryPoints = task.StoryPoints,
                Estimation = task.Estimation,
                Color = task.Color,
                Alert = task.Alert,
                SyncId = task.SyncId,
                DueDate = task.DueDate,
                IsDeleted = isDeleted,
                StartDate = task.StartDate,
                EndDate = task.EndDate,
                ItemId = task.ItemId
            };
            return result;
        }

        /// <summary>
        /// Archived fields hang off their task by ArchivedTaskId, which takes the live TaskId. Task
        /// ids are kept when archiving, so TaskFieldFromArchive restores the link unchanged.
        /// </summary>
        public static ArchivedTaskField ArchiveFromTaskField(TaskField field)
        {
            return new ArchivedTaskField
            {
                ArchivedTaskId = field.TaskId,
                Id = field.Id,
                Name = field.Name,
                Type = field.Type,
                ShowOnCard = field.ShowOnCard,
                Value = field.Value,
                AllowHtml = field.AllowHtml
            };
        }

        /// <summary>
        /// Copies a comment with its Id, task id, author id and date; no repository is touched.
        /// </summary>
        public static ArchivedComment ArchiveFromComment(Comment comment)
        {
            return new ArchivedComment
            {
                TaskId = comment.TaskId,
                Id = comment.Id,
                Content = comment.Content,
                CreatedById = comment.CreatedById,
                Date = comment.Date
            };
        }

        /// <summary>
        /// Copies the task-to-member link with its Id.
        /// </summary>
        public static ArchivedNotifyMap ArchiveFromNotifyMap(NotifyMap map)
        {
            return new ArchivedNotifyMap
            {
                Id = map.Id,
                TaskId = map.TaskId,
                WorkspaceMemberId = map.WorkspaceMemberId
            };
        }

        /// <summary>
        /// Copies a logged activity with its start, end and Duration as stored, plus its task, user
        /// and workspace ids.
        /// </summary>
        public static ArchivedLoggedActivity ArchiveFromLoggedActivity(LoggedActivity activity)
        {
            return new ArchivedLoggedActivity
            {
                Id = activity.Id,
                Duration = activity.Duration,
                EndTime = activity.EndTime,
                StartTime = activity.StartTime,
                TaskId = activity.TaskId,
                UserId = activity.UserId,
                WorkspaceId = activity.WorkspaceId
            };
        }

        /// <summary>
        /// Inverse of ArchiveFromTaskField: ArchivedTaskId becomes TaskId again.
        /// </summary>
        public static TaskField TaskFieldFromArchive(ArchivedTaskField archivedField)
        {
            return new TaskField
            {
                Id = archivedField.Id,
                Name = archivedField.Name,
                TaskId = archivedField.ArchivedTaskId,
                Type = archivedField.Type,
                Value = archivedField.Value,
                ShowOnCard = archivedField.ShowOnCard,
                AllowHtml = archivedField.AllowHtml
            };
        }

        /// <summary>
        /// Inverse of ArchiveFromComment, keeping the Id.
        /// </summary>
        public static Comment CommentFromArchive(ArchivedComment archivedComment)
        {
            return new Comment
            {
                Id = archivedComment.Id,
                Content = archivedComment.Content,
                TaskId = archivedComment.TaskId,
                CreatedById = archivedComment.CreatedById,
                Date = archivedComment.Date
            };
        }
        
        /// <summary>
        /// Inverse of ArchiveFromNotifyMap.
        /// </summary>
        public static NotifyMap NotifyMapFromArchive(ArchivedNotifyMap archivedNotifyMap)
        {
            return new NotifyMap
            {
                Id = archivedNotifyMap.Id,
                TaskId = archivedNotifyMap.TaskId,
                WorkspaceMemberId = archivedNotifyMap.WorkspaceMemberId
            };
        }

        /// <summary>
        /// Flattens a task to its serializable form. Related objects such as Workspace, Category,
        /// AssignedTo and ParentTask travel only as their ids.
        /// </summary>
        public static CommandArgsTask ConvertTaskToCommandArgsTask(Task task)
        {
            CommandArgsTask commandArgsTask = new CommandArgsTask()
            {
                AssignedToId = task.AssignedToId,
                CreatedBy = task.CreatedBy,
                CreatedDate = task.CreatedDate,
                Description = task.Description,
                Id = task.Id,
                IsComplete = task.IsComplete,
                ParentTaskId = task.ParentTaskId,
                Name = task.Name,
                Order = task.Order,
                WorkspaceId = task.WorkspaceId,
                StoryPoints = task.StoryPoints,
                Estimation = task.Estimation,
                Color = task.Color,
                Alert = task.Alert,
                SyncId = task.SyncId,
                CategoryId = task.CategoryId,
                ItemId = task.ItemId,
                DueDate = task.DueDate,
                StartDate = task.StartDate,
                EndDate = task.EndDate
            };
            return commandArgsTask;
        }

        /// <summary>
        /// Copies a reference's ids, order and creator but not its Task or Column objects, so
        /// TaskReferenceFromArchive looks the column up again on the way back.
        /// </summary>
        public static CommandArgsTaskReference ConvertTaskReferenceToCommandArgsTaskReference(TaskReference taskReference)
        {
            CommandArgsTaskReference commandArgsTaskReference = new CommandArgsTaskReference()
            {
                BoardId = taskReference.BoardId,
                ColumnId = taskReference.ColumnId,
                CreatedBy = taskReference.CreatedBy,
                CreatedDate = taskReference.CreatedDate,
                Id = taskReference.Id,
                Order = taskReference.Order,
                SectionRowId = taskReference.SectionRowId,
                TaskId = taskReference.TaskId
            };

            return commandArgsTaskReference;
        }

        /// <summary>
        /// Snapshots a row with its section rows in OrderedSectionRows order. Each section row in
        /// turn carries its references and their tasks, so one call captures the row's whole
        /// content.
        /// </summary>
        public static CommandArgsBoardRow ConvertRowToCommandArgsRow(IObjectContext context, BoardRow row)
        {
            CommandArgsBoardRow commandArgsBoardRow = new CommandArgsBoardRow()
            {
                BoardId = row.BoardId,
                CreatedBy = row.CreatedBy,
                CreatedDate = row.CreatedDate,
                Id = row.Id,
                Name = row.Name,
                Order = row.Order,
                IsHidden = row.IsHidden,
                SyncId = row.SyncId,
                Limit = row.Limit
            };
            // The new List enumerates the Select at once, so every section row is converted before
            // this method returns.
            commandArgsBoardRow.SectionRows = new List<CommandArgsBoardSectionRow>(row.OrderedSectionRows.Select(sr => ConvertSectionRowToCommandArgsSectionRow(context, sr)));
            return commandArgsBoardRow;
        }

        public static CommandArgsBoardSectionRow ConvertSectionRowToCommandArgsSectionRow(IObjectContext context, BoardSectionRow sectionRow)
        {
            CommandArgsBoardSectionRow commandArgsBoardSectionRow = new CommandArgsBoardSectionRow()
            {
                CreatedBy = sectionRow.CreatedBy,
                CreatedDate = sectionRow.CreatedDate,
                Id = sectionRow.Id,
                Order = sectionRow.Order,
                RowId = sectionRow.RowId,
                SectionId = sectionRow.SectionId,
            };
            // References keep the order of sectionRow.TaskReferences, which is not sorted here.
            commandArgsBoardSectionRow.TaskReferences = new List<CommandArgsTaskReference>(sectionRow.TaskReferences.Select(tr => ConvertTaskReferenceToCommandArgsTaskReference(tr)));
            // Each task is loaded by its reference's TaskId, so Tasks lines up index for index
            // with TaskReferences. Single throws if a referenced task is missing, and a task
            // referenced twice appears twice.
            commandArgsBoardSectionRow.Tasks = commandArgsBoardSectionRow.TaskReferences.Select(tr => ConvertTaskToCommandArgsTask(context.GetRepository<Task>().Single(t => t.Id.Equals(tr.TaskId)))).ToList();
            return commandArgsBoardSectionRow;
        }

        /// <summary>
        /// Rebuilds a row and its section rows from a snapshot and adds all of them to the context.
        /// Only the section rows' own fields are used; their TaskReferences and Tasks lists are not
        /// read. SectionRows must not be null.
        /// </summary>
        public static BoardRow BoardRowFromArchive(IObjectContext context, CommandArgsBoardRow argsRow)
        {
            var row = new BoardRow
            {
                BoardId = argsRow.BoardId,
                CreatedBy = argsRow.CreatedBy,
                CreatedDate = argsRow.CreatedDate,
                Id = argsRow.Id,
                Name = argsRow.Name,
                Order = argsRow.Order,
                IsHidden = argsRow.IsHidden,
                SyncId = argsRow.SyncId,
                Limit = argsRow.Limit
            };
            foreach (var sr in argsRow.SectionRows)
            {
                // SectionRowFromArchive has already added each section row to its repository
                // before the row itself is added below.
                row.OrderedSectionRows.Add(SectionRowFromArchive(context, sr));
            }
            context.GetRepository<BoardRow>().Add(row);
            return row;
        }

        /// <summary>
        /// The section must already exist, because Single throws otherwise. Only RowId is set, not
        /// a row object.
        /// </summary>
        public static BoardSectionRow SectionRowFromArchive(IObjectContext context, CommandArgsBoardSectionRow argsSectionRow)
        {
            var sectionRow = new BoardSectionRow
            {
                CreatedBy = argsSectionRow.CreatedBy,
                CreatedDate = argsSectionRow.CreatedDate,
                Id = argsSectionRow.Id,
                Order = argsSectionRow.Order,
                RowId = argsSectionRow.RowId,
                SectionId = argsSectionRow.SectionId,
                Section = context.GetRepository<BoardSection>().Single(s => s.Id.Equals(argsSectionRow.SectionId)),
            };
            context.GetRepository<BoardSectionRow>().Add(sectionRow);
            return sectionRow;
        }

        /// <summary>
        /// Only the attachment's metadata and ContentId are copied, so the archived attachment
        /// refers to the same stored content by id. TaskId becomes ArchivedTaskId.
        /// </summary>
        public static ArchivedAttachment ArchiveFromAttachment(Attachment attachment)
        {
            ArchivedAttachment archivedAttachment = new ArchivedAttachment()
            {
                Id = attachment.Id,
                ArchivedTaskId = attachment.TaskId,
                ContentId = attachment.ContentId,
                CreatedByUserId = attachment.CreatedByUserId,
                CreatedDate = attachment.CreatedDate,
                FileName = attachment.FileName,
                Length = attachment.Length
            };
            return archivedAttachment;
        }

        /// <summary>
        /// Inverse of ArchiveFromAttachment: ArchivedTaskId becomes TaskId, and the same ContentId
        /// is reused.
        /// </summary>
        public static Attachment AttachmentFromArchive(ArchivedAttachment archivedAttachment)
        {
            Attachment attachment = new Attachment()
            {
                Id = archivedAttachment.Id,
                ContentId = archivedAttachment.ContentId,
                CreatedByUserId = archivedAttachment.CreatedByUserId,
                CreatedDate = archivedAttachment.CreatedDate,
                FileName = archivedAttachment.FileName,
                Length = archivedAttachment.Length,
                TaskId = archivedAttachment.ArchivedTaskId
            };
            return attachment;
        }

        /// <summary>
        /// Inverse of ArchiveFromLoggedActivity, keeping the Id and every other id.
        /// </summary>
        public static LoggedActivity LoggedActivityFromArchive(ArchivedLoggedActivity archivedActivity)
        {
            return new LoggedActivity
            {
                Id = archivedActivity.Id,
                Duration = archivedActivity.Duration,
                EndTime = archivedActivity.EndTime,
                StartTime = archivedActivity.StartTime,
                TaskId = archivedActivity.TaskId,
                UserId = archivedActivity.UserId,
                WorkspaceId = archivedActivity.WorkspaceId
            };
        }
    }

}
