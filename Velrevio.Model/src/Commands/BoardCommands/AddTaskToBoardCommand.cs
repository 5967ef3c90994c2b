/*
 * Adds a new task to a board cell, given as a column and a section row, with undo and redo.
 * BuildCommandArgs fixes the new reference id and its placement. Execute then creates the task,
 * places it through BoardTarget.PutTasks, logs it under ActionId and saves. Undo args hold only
 * the reference id until UpdateUndoArgsBeforeUndo fills them from the reference's current
 * position. Redo reuses the original args together with a snapshot of the cell's ordering.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Prism.Events;
using Velrevio.Common.Utils;
using Velrevio.Model.Commands.TaskCommands;
using Velrevio.Model.Commands.TaskCommands.CommandArgsModels;
using Velrevio.Model.Commands.TaskCommands.Move;
using Velrevio.Model.Data;
using Velrevio.Model.Events;

namespace Velrevio.Model.Commands.BoardCommands
{
	public class AddTaskToBoardCommand : VelrevioCommand<AddTaskToBoardCommandArgs, AddTaskToBoardUndoCommandArgs>
	{
		/// <summary>
		/// Color for a task that has a parent task after placement, used only when the caller
		/// passed no color.
		/// </summary>
		private const int DEFAULT_SUBTASK_COLOR = 8;

		private readonly IEventAggregator eventAggregator;

		public AddTaskToBoardCommand(IEventAggregator eventAggregator)
		{
			this.eventAggregator = eventAggregator;
		}

		public AddTaskToBoardCommandArgs BuildCommandArgs(IObjectContext context,
			Guid userId,
			Guid workspaceId,
			Guid taskId,
			string name,
			Guid columnId,
			Guid sectionRowId,
			Guid? assignedMemberId,
			Guid? categoryId,
			string syncId,
			string description,
			double? storyPoints,
			double? estimationInHours,
			int? color,
			int insertIndex,
			DateTime? dueDate,
			string alert,
			bool isCompleted,
			DateTime? startDate,
			DateTime? endDate,
			bool isUserInvoked)
		{
			var sectionRow = context.GetRepository<BoardSectionRow>().Single(sr => sr.Id.Equals(sectionRowId));
			var column = context.GetRepository<BoardColumn>().Single(c => c.Id.Equals(columnId));

			// Created here rather than in Execute, so that undo and redo refer to the same
			// reference that Execute creates.
			var taskReferenceId = Guid.NewGuid();

			var references = context.GetRepository<TaskReference>().Find(tr => tr.ColumnId.Equals(columnId) && tr.SectionRowId.Equals(sectionRowId)).OrderBy(tr => tr.Order);

			var orderList = ListMerger.BuildInsertList(references, r => r.Id, taskReferenceId, insertIndex);

			var targetInfo = new BoardTarget().GetMoveInfo(context, column, sectionRow, taskReferenceId, insertIndex, false);

			return new AddTaskToBoardCommandArgs
			{
				UserId = userId,
				WorkspaceId = workspaceId,
				Name = name,
				AssignedMemberId = assignedMemberId,
				SyncId = syncId,
				Description = description,
				StoryPoints = storyPoints,
				EstimationInHours = estimationInHours,
				Color = color,
				TaskId = taskId,
				TaskReferenceId = taskReferenceId,
				TargetInfo = targetInfo,
				ActionId = Guid.NewGuid(),
				CategoryId = categoryId,
				DueDate = dueDate,
				Alert = alert,
				IsCompleted = isCompleted,
				StartDate = startDate,
				EndDate = endDate,
				IsUserInvoked = isUserInvoked
			};
		}

		/// <summary>
		/// Only the reference id is known here; the rest of SourceInfo is filled in by
		/// UpdateUndoArgsBeforeUndo. ActionId lets undo remove this command's changelog entries.
		/// </summary>
		public override AddTaskToBoardUndoCommandArgs BuildUndoCommandArgs(IObjectContext context, AddTaskToBoardCommandArgs args)
		{
			return new AddTaskToBoardUndoCommandArgs
			{
				UserId = args.UserId,
				SourceInfo = new BoardSourceInfo
				{
					TaskReference = new CommandArgsTaskReference
					{
						Id = args.TaskReferenceId
					}
				},
				ActionId = args.ActionId,
			};
		}

		/// <summary>
		/// Taken just before undo, so a task moved after creation is removed from where it is now.
		/// If the reference is gone, the stub is kept.
		/// </summary>
		public override void UpdateUndoArgsBeforeUndo(IObjectContext context, AddTaskToBoardUndoCommandArgs args)
		{
			var reference = context.GetRepository<TaskReference>().Find(tr => tr.Id.Equals(args.SourceInfo.TaskReference.Id)).FirstOrDefault();
			if (reference == null) return;

			var sourceInfo = new BoardSource().GetMoveInfo(context, reference, false, false);

			args.SourceInfo = sourceInfo;
		}

		/// <summary>
		/// Stores the ids of all references in the task's cell, in Order, so that redo can restore
		/// the same slot. If the reference no longer exists, oldArgs comes back unchanged;
		/// otherwise it is modified in place.
		/// </summary>
		public override AddTaskToBoardCommandArgs BuildRedoCommandArgs(IObjectContext context, AddTaskToBoardCommandArgs oldArgs,
			AddTaskToBoardUndoCommandArgs undoArgs)
		{
			var taskReference = context.GetRepository<TaskReference>().Find(tr => tr.Id.Equals(oldArgs.TaskReferenceId)).FirstOrDefault();
			if (taskReference == null) return oldArgs;

			var list = context.GetRepository<TaskReference>().Find(tr => tr.ColumnId.Equals(taskReference.ColumnId) && tr.SectionRowId.Equals(taskReference.SectionRowId)).OrderBy(tr => tr.Order).ToList();
			var desiredList = list.Select(l => l.Id).ToList();

			oldArgs.TargetInfo.DesiredTaskReferenceList = desiredList;

			return oldArgs;
		}

		/// <summary>
		/// When a new section row was requested, row stays null and the method returns early,
		/// keeping the stored TargetInfo. A deleted row or column has the same effect.
		/// </summary>
		public override void UpdateRedoArgsBeforeRedo(IObjectContext context, AddTaskToBoardCommandArgs args)
		{
			var row = args.TargetInfo.CreateNewSectionRow ? null : context.GetRepository<BoardSectionRow>().GetAll().SingleOrDefault(sr => sr.Id.Equals(args.TargetInfo.SectionRowId));
			var column = context.GetRepository<BoardColumn>().GetAll().SingleOrDefault(c => c.Id.Equals(args.TargetInfo.ColumnId));

			if (row == null || column == null) return;

			var targetInfo = new BoardTarget().GetMoveInfo(context, column, row, args.TaskReferenceId, args.TargetInfo.DesiredTaskReferenceList, false);

			args.TargetInfo = targetInfo;
		}

		public override void Execute(IObjectContext context, AddTaskToBoardCommandArgs args)
		{
			var user = context.GetRepository<User>().Single(u => u.Id.Equals(args.UserId));
			var column = context.GetRepository<BoardColumn>().Single(c => c.Id.Equals(args.TargetInfo.ColumnId));
			var workspace = context.GetRepository<Workspace>().Single(w => w.Id.Equals(args.WorkspaceId));
			// The board and the row are used only for the changelog entry.
			var board = column.Lane.Section.Board;
			var row = context.GetRepository<BoardRow>().Single(r => r.Id.Equals(args.TargetInfo.RowId));

			// A missing description becomes empty and a missing color becomes 3. ItemId comes from
			// args, which Execute fills after saving.
			var task = new Task
			{
				Id = args.TaskId,
				Name = args.Name,
				Description = args.Description ?? string.Empty,
				IsComplete = args.IsCompleted,
				CreatedBy = user.Name,
				CreatedDate = DateTime.Now,
				Color = args.Color ?? 3,
				StoryPoints = args.StoryPoints,
				Estimation = args.EstimationInHours,
				DueDate = args.DueDate,
				Alert = args.Alert,
				StartDate = args.StartDate,
				EndDate = args.EndDate,
				SyncId = args.SyncId,
				ItemId = args.ItemId
			};

			if (args.AssignedMemberId != null)
			{
				var member = context.GetRepository<WorkspaceMember>().Single(m => m.Id == args.AssignedMemberId);
				task.AssignedTo = member;
			}

			// Guid.Empty counts as no category.
			if (args.CategoryId != null && args.CategoryId != null && args.CategoryId != Guid.Empty)
			{
				var category = context.GetRepository<Category>().Single(c => c.Id == args.CategoryId);
				task.Category = category;
			}
			
			workspace.Tasks.Add(task);

			var reference = new TaskReference
			{
				Id = args.TaskReferenceId,
				Task = task,
				Column = column,
				CreatedBy = user.Name,
				CreatedDate = DateTime.Now,
			};

			var taskMoveData = new TaskMoveData
			{
				Task = task,
				References = new List<TaskReference> { reference }
			};

			new BoardTarget().PutTasks(context, user, taskMoveData, args.TargetInfo, true, true, false, false);

			// Checked after PutTasks has placed the task, and an explicit color always wins. For
			// example, with Color null and a parent task present, the color goes from 3 to 8.
			if (task.ParentTask != null && args.Color == null)
			{
				task.Color = DEFAULT_SUBTASK_COLOR;
			}
			
			// Each field keeps its own Id and is added both to task.Fields and to the TaskField
			// repository.
			if (args.Fields != null)
			{
				args.Fields.Do(f =>
				{
					var field = new TaskField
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

			// ExecuteUndo removes exactly these entries through RemoveLogsForAction.
			ChangelogHelper.LogTaskAdded(context, args.ActionId, task, workspace.Id, args.UserId, board, column, null, row, args.IsUserInvoked);

			context.SaveChanges();

			// The task is read back after saving and its ItemId copied into args, so a redo with
			// these args recreates the same ItemId.
			var t = context.GetRepository<Task>().Single(tt => tt.Id.Equals(task.Id));
			args.ItemId = t.ItemId;
		}

		/// <summary>
		/// Relies on UpdateUndoArgsBeforeUndo: the reference must still exist, and SourceInfo.Task
		/// supplies the id for the deletion event.
		/// </summary>
		public override void ExecuteUndo(IObjectContext context, AddTaskToBoardUndoCommandArgs args)
		{
			var taskReference = context.GetRepository<TaskReference>().Single(tr => tr.Id.Equals(args.SourceInfo.TaskReference.Id));
			var rowId = context.GetRepository<BoardSectionRow>().Single(bsr => bsr.Id.Equals(taskReference.SectionRowId)).RowId;
			var parentId = taskReference.Task.ParentTask == null ? (Guid?)null : taskReference.Task.ParentTask.Id;
			// Master-column references go through BoardMasterSource, all others through
			// BoardSource. A non-null DeletedSectionRowId is passed on as a flag.
			if (taskReference.Column.IsMaster) new BoardMasterSource().TakeTasks(context, taskReference, args.SourceInfo.DeletedSectionRowId != null, true, true, true, true, true);
			else new BoardSource().TakeTasks(context, taskReference, args.SourceInfo.DeletedSectionRowId != null, true, true, true, true, true);

			eventAggregator.GetEvent<TaskDeletedEvent>().Publish(args.SourceInfo.Task.Id);
			ChangelogHelper.RemoveLogsForAction(context, args.ActionId);
		}
	}
}
