/*
 * Defines the serializable do and undo arguments for adding a task, and the command that applies
 * them to an object context. BuildCommandArgs gathers the caller's values, fresh ids for the task
 * reference and the changelog action, and the parent's desired child order. Execute creates the
 * task under its parent and places it on the board through either a live or an archived task
 * reference. It also copies custom fields, logs the addition and saves. BuildUndoCommandArgs keeps
 * only what ExecuteUndo needs to delete the task, its fields and reference and drop the logged
 * action, and redo reuses the original args unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Velrevio.Common.Utils;
using Velrevio.Model.Data;
using Velrevio.Model.Queries;
using Velrevio.Model.Utils;
using Velrevio.Model.Commands.TaskCommands.CommandArgsModels;
using Microsoft.Practices.Prism.Events;
using Velrevio.Common.Events;

namespace Velrevio.Model.Commands.TaskCommands
{
    /// <summary>
    /// Runtime Args
    /// Only has to support doing
    /// </summary>
    [DataContract]
    public class AddTaskCommandArgs : VelrevioCommandArgs
    {
        [DataMember]
        public Guid WorkspaceId { get; set; }
        [DataMember]
        public Guid TaskId { get; set; }
        /// <summary>
        /// Generated once in BuildCommandArgs and used as the Id of whichever reference Execute
        /// creates, live or archived.
        /// </summary>
        [DataMember]
        public Guid TaskReferenceId { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public Guid? ParentTaskId { get; set; }
        [DataMember]
        public Guid BoardId { get; set; }
        [DataMember]
        public Guid ColumnId { get; set; }
        [DataMember]
        public Guid SectionRowId { get; set; }
        [DataMember]
        public Nullable<Guid> AssignedMemberId { get; set; }
        [DataMember]
        public string SyncId { get; set; }
        [DataMember]
        public string Description { get; set; }
        [DataMember]
        public double? StoryPoints { get; set; }
        [DataMember]
        public double? EstimationInHours { get; set; }
        [DataMember]
        public int? Color {get;set;}
        [DataMember]
        public Guid? CategoryId { get; set; }
        /// <summary>
        /// True places the task on the board with a TaskReference; false files it as an
        /// ArchivedTaskReference instead.
        /// </summary>
        [DataMember]
        public bool AddTaskReference { get; set; }
        /// <summary>
        /// Generated once per BuildCommandArgs call; Execute logs the changelog entry under it, and
        /// undo removes entries by the same id.
        /// </summary>
        [DataMember]
        public Guid ActionId { get; set; }
        /// <summary>
        /// Used by AddTaskCI to find the dialog's target row; Execute does not read it and works
        /// the row out from the section row or the parent's reference instead.
        /// </summary>
        [DataMember]
        public Guid RowId { get; set; }
        /// <summary>
        /// BuildCommandArgs does not fill this in; when it is null, Execute adds no fields.
        /// </summary>
        [DataMember]
        public List<CommandArgsTaskField> Fields { get; set; }
        [DataMember]
        public DateTime? DueDate { get; set; }
        [DataMember]
        public string Alert { get; set; }
        [DataMember]
        public bool IsCompleted { get; set; }
        /// <summary>
        /// The parent's child ids in the wanted order, built from the insert index; the list stays
        /// empty when there is no parent task.
        /// </summary>
        [DataMember]
        public List<Guid> DesiredList { get; set; }
        [DataMember]
        public DateTime? StartDate { get; set; }
        [DataMember]
        public DateTime? EndDate { get; set; }
        /// <summary>
        /// Stays at zero until Execute copies the saved task's ItemId back here; since redo reuses
        /// these args, a redone task is created with that value.
        /// </summary>
        [DataMember]
        public int ItemId { get; set; }
    }

    /// <summary>
    /// Undo args
    /// Contain data required to undo a command
    /// </summary>
    [DataContract]
    public class AddTaskUndoCommandArgs : VelrevioCommandUndoArgs
    {
        [DataMember]
        public Guid TaskId { get; set; }
        [DataMember]
        public Guid BoardId { get; set; }
        /// <summary>
        /// Carries the do args' ActionId so undo can remove the changelog entries that Execute
        /// logged.
        /// </summary>
        [DataMember]
        public Guid ActionId { get; set; }
        /// <summary>
        /// Tells ExecuteUndo whether to delete a live TaskReference or an ArchivedTaskReference.
        /// </summary>
        [DataMember]
        public bool AddTaskReference { get; set; }
    }

    public class AddTaskCommand : VelrevioCommand<AddTaskCommandArgs, AddTaskUndoCommandArgs>
    {
        private readonly IEventAggregator eventAggregator;

        public AddTaskCommand(IEventAggregator eventAggregator)
        {
            this.eventAggregator = eventAggregator;
        }

        /// <summary>
        /// Builds do args from the caller's values plus the current user id; a given parentTaskId
        /// has to name exactly one existing task, because Single is used to fetch it.
        /// </summary>
        public AddTaskCommandArgs BuildCommandArgs(Velrevio.Model.Data.IObjectContext context, Guid userId, Guid boardId,  Guid workspaceId, Guid taskId, string name, Guid? parentTaskId, Guid rowId, Guid columnId,  Guid sectionRowId, Guid? assignedMemberId, Guid? categoryId, string syncId, string description, double? storyPoints, double? estimationInHours, int? color, bool addTaskReference, DateTime? dueDate, string alert, bool isCompleted, int insertIndex, DateTime? startDate, DateTime? endDate, bool isUserInvoked)
        {
            List<Guid> list = new List<Guid>();

            if (parentTaskId.HasValue)
            {
                var parentTask = context.GetRepository<Task>().Single(t => t.Id.Equals(parentTaskId));
                // ListMerger.BuildMoveList takes the parent's current child order, the new task id
                // and insertIndex, and returns the id list later handed to
                // OrderedChildTasks.Insert.
                list = ListMerger.BuildMoveList<Task>(parentTask.OrderedChildTasks, r => r.Id, taskId, insertIndex);
            }

            // insertIndex only shapes DesiredList, while ItemId and Fields keep their defaults
            // here.
            return new AddTaskCommandArgs()
            {
                UserId = userId,
                BoardId = boardId,
                WorkspaceId = workspaceId,
                ParentTaskId = parentTaskId,
                TaskId = taskId,
                TaskReferenceId = Guid.NewGuid(),
                Name = name,
                ColumnId = columnId,
                SectionRowId = sectionRowId,
                SyncId = syncId,
                AssignedMemberId = assignedMemberId,
                Description = description,
                StoryPoints = storyPoints,
                EstimationInHours = estimationInHours,
                Color = color,
                CategoryId = categoryId,
                AddTaskReference = addTaskReference,
                ActionId = Guid.NewGuid(),
                RowId = rowId,
                DueDate = dueDate,
                Alert = alert,
                IsCompleted = isCompleted,
                DesiredList = list,
                StartDate = startDate,
                EndDate = endDate,
                IsUserInvoked = isUserInvoked
            };
        }

        /// <summary>
        /// Copies only ids and the reference flag; UserId is later passed to
        /// ArchiveHelper.ArchiveOnlyTask during undo.
        /// </summary>
        public override AddTaskUndoCommandArgs BuildUndoCommandArgs(Velrevio.Model.Data.IObjectContext context, AddTaskCommandArgs args)
        {         
            return new AddTaskUndoCommandArgs()
            {
                TaskId = args.TaskId,
                ActionId = args.ActionId,
                AddTaskReference = args.AddTaskReference,
                BoardId = args.BoardId,
                UserId = args.UserId
            };
        }

        /// <summary>
        /// Redo reruns Execute with the same args, so the task, reference and action ids match the
        /// first run and its logs stay removable by ActionId.
        /// </summary>
        public override AddTaskCommandArgs BuildRedoCommandArgs(Velrevio.Model.Data.IObjectContext context, AddTaskCommandArgs oldArgs, AddTaskUndoCommandArgs undoArgs)
        {
            return oldArgs;
        }

        /// <summary>
        /// Every lookup uses Single, so a missing user, workspace, parent task, board or column
        /// throws before anything changes; ParentTaskId must have a value.
        /// </summary>
        public override void Execute(Velrevio.Model.Data.IObjectContext context, AddTaskCommandArgs args)
        {
            var user = context.GetRepository<User>().Single(u => u.Id.Equals(args.UserId));
            var ws = context.GetRepository<Workspace>().Single(w => w.Id.Equals(args.WorkspaceId));
            var parentTask = context.GetRepository<Task>().Single(t => t.Id.Equals(args.ParentTaskId.Value));
            var board = context.GetRepository<Board>().Single(b => b.Id.Equals(args.BoardId));
            var column = context.GetRepository<BoardColumn>().Single(c => c.Id.Equals(args.ColumnId));
                       
            // CreatedBy holds the user's name and CreatedDate holds local time; ParentTaskId comes
            // from the fetched parent.
            var task = new Task()
            {
                Id = args.TaskId,
                Name = args.Name,
                Description = args.Description,
                IsComplete =  args.IsCompleted,
                CreatedBy = user.Name,
                CreatedDate = DateTime.Now,
                SyncId = args.SyncId,
                ParentTaskId = parentTask.Id,
                Color = args.Color,
                Estimation = args.EstimationInHours,
                StoryPoints = args.StoryPoints,
                DueDate = args.DueDate,
                Alert = args.Alert,
                StartDate = args.StartDate,
                EndDate = args.EndDate,
                ItemId = args.ItemId
            };

            // Assignee
            if (args.AssignedMemberId != null)
            {
                // The assignee has to be a member of the workspace, or Single throws.
                var assignedMember = ws.Members.Single(u => u.Id == args.AssignedMemberId);
                task.AssignedTo = assignedMember;
            }
            //Category
            if (args.CategoryId != null && args.CategoryId != default(Guid))
            {
                // Reached only for a non-null, non-default CategoryId, which must match exactly
                // one category.
                var category = context.GetRepository<Category>().Single(c => c.Id == args.CategoryId);
                task.Category = category;
            }

            // May be null; the row lookup further down falls back to the parent's reference when
            // it is.
            var sectionRow = context.GetRepository<BoardSectionRow>().Find(sr => sr.Id.Equals(args.SectionRowId)).FirstOrDefault();
            
            if (args.AddTaskReference)
            {
                var newTaskRef = new TaskReference()
                {
                    Id = args.TaskReferenceId,
                    BoardId = board.Id,
                    Column = column,
                    CreatedBy = task.CreatedBy,
                    CreatedDate = DateTime.Now,
                    SectionRowId = args.SectionRowId,
                    SectionRow = sectionRow,
                    TaskId = args.TaskId,
                    Task = task
                };

                // The live reference goes both into the board's collection and into the
                // repository, and undo removes it from both.
                board.TaskReferences.Add(newTaskRef);
                context.GetRepository<TaskReference>().Add(newTaskRef);
            } 
            else
            {
                var newArchivedTaskRef = new ArchivedTaskReference()
                {
                    Id = args.TaskReferenceId,
                    BoardId = args.BoardId,
                    TaskId = task.Id,
                    ColumnId = args.ColumnId,
                    SectionRowId = args.SectionRowId,
                    CreatedBy = task.CreatedBy,
                    CreatedDate = task.CreatedDate,
                    ArchivedBy = user.Name,
                    ArchivedDate = DateTime.Now,
                    ArchivedParent = task.ParentTaskId
                };

                // Counts the archived references already in the same column and section row so the
                // new one goes last: with 2 there, Order becomes 3.
                int refCount = context.GetRepository<ArchivedTaskReference>().Find(tr => tr.ColumnId.Equals(args.ColumnId) && tr.SectionRowId.Equals(args.SectionRowId)).Count();
                newArchivedTaskRef.Order = refCount + 1;

                context.GetRepository<ArchivedTaskReference>().Add(newArchivedTaskRef);
            }

            // Places the task among the parent's children following DesiredList from
            // BuildCommandArgs.
            parentTask.OrderedChildTasks.Insert(task, args.DesiredList);

            context.GetRepository<Task>().Add(task);
            ws.Tasks.Add(task);
            
            // Resolves the row for the changelog from the section row when one was found.
            // Otherwise it goes through the parent task's live reference and that reference's
            // section row, both of which must exist.
            BoardRow row = null;
            if (sectionRow != null)
                row = context.GetRepository<BoardRow>().Single(r => r.Id.Equals(sectionRow.RowId));
            else
            {
                var parentTaskRef = context.GetRepository<TaskReference>().Single(tr => tr.TaskId.Equals(args.ParentTaskId));
                var parentSectionRow = context.GetRepository<BoardSectionRow>().Single(sr => sr.Id.Equals(parentTaskRef.SectionRowId));
                row = context.GetRepository<BoardRow>().Single(r => r.Id.Equals(parentSectionRow.RowId));
            }

            //Fields
            if (args.Fields != null)
            {
                args.Fields.Do(f => 
                {
                    // Each field keeps its own Id and is linked to the new task both through
                    // TaskId and through the task's Fields collection.
                    var field = new TaskField()
                    {
                        Id = f.Id,
                        Name = f.Name,
                        TaskId = args.TaskId,
                        Type = f.Type,
                        Value = f.Value,
                        AllowHtml = f.AllowHtml,
                        ShowOnCard = f.ShowOnCard
                    };

                    task.Fields.Add(field);
                    context.GetRepository<TaskField>().Add(field);
                });
            }

            // Logged under args.ActionId so ExecuteUndo can drop it with RemoveLogsForAction.
            ChangelogHelper.LogTaskAdded(context, args.ActionId, task, ws.Id, args.UserId, board, column, null, row, args.IsUserInvoked);
            context.SaveChanges();

            // Re-reads the task after SaveChanges and stores its ItemId in args, so the caller can
            // see the value and redo carries it over.
            var currentTask = context.GetRepository<Task>().Single(t => t.Id.Equals(task.Id));
            args.ItemId = currentTask.ItemId;
            return;
        }

        

        /// <summary>
        /// Reverses Execute: it deletes the task's fields, archives and deletes the task, and
        /// removes its live or archived reference according to AddTaskReference. It then drops the
        /// changelog entries of the action.
        /// </summary>
        public override void ExecuteUndo(Velrevio.Model.Data.IObjectContext context, AddTaskUndoCommandArgs args)
        {
            var task = context.GetRepository<Task>().Single(o => o.Id == args.TaskId);
            //Remove TaskFields
            task.Fields.ToList().Do(f => context.GetRepository<TaskField>().Delete(f));
            //Clear Fields
            task.Fields.Clear();

            ArchiveHelper.ArchiveOnlyTask(context, args.UserId, null, task);

            context.GetRepository<Task>().Delete(task);

            if (args.AddTaskReference)
                {
                    var board = context.GetRepository<Board>().Single(b => b.Id.Equals(args.BoardId));
                    // Single expects exactly one live reference for the task, matching the one
                    // Execute created.
                    var taskRef = context.GetRepository<TaskReference>().Single(tr => tr.TaskId.Equals(args.TaskId));
                    board.TaskReferences.Remove(taskRef);
                    context.GetRepository<TaskReference>().Delete(taskRef);
                }
                else
                {
                    // Matches the one archived reference Execute created when AddTaskReference was
                    // false.
                    var taskRef = context.GetRepository<ArchivedTaskReference>().Single(tr => tr.TaskId.Equals(args.TaskId));
                    context.GetRepository<ArchivedTaskReference>().Delete(taskRef);
                }

            ChangelogHelper.RemoveLogsForAction(context, args.ActionId);
        }
    }
}
