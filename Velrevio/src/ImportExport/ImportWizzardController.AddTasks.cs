using System;
using System.Linq;
using Velrevio.BoardModule.Commands;
using Velrevio.Model;
using Velrevio.Model.Commands.TaskCommands;

namespace Velrevio.ImportExport
{
	public partial class ImportWizzardController
	{
		/// <summary>
		/// Runs on the UI thread. Puts one top-level item on the board through AddTaskToBoardCI, in
		/// the lane named by its state and the row named by its row, and returns the new task id and
		/// the section row the command placed it in (Guid.Empty when the add was cancelled).
		/// </summary>
		private Tuple<Guid, Guid> AddTaskFirstLevel(Board board, SerializableTask task)
		{
			var column = FindBestMatchingColumn(task.State, board, false);
			var sectionRow = FindBestMatchingSectionRow(task.Row, board, column);
			var taskId = Guid.NewGuid();
			var sectionRowId = new AddTaskToBoardCI(workspaceContext, eventAggregator).Do(taskId, board.Id, task.Title, board.WorkspaceId, column.Id, sectionRow.Id,
				FindMemberId(board, task.Assignee), FindCategoryId(board, task.Category), null, task.Description, task.Complexity, task.Estimate, task.Color, -1,
				task.DueDate, task.Alert, task.IsCompleted, task.StartDate, task.EndDate, true);
			if (sectionRowId != Guid.Empty)
			{
				counter++;
				AddAttachments(task.AttachmentPaths, taskId);
			}
			return Tuple.Create(taskId, sectionRowId);
		}

		/// <summary>
		/// Runs on the UI thread. Adds a subtask under an imported task through AddTaskCI, as the
		/// board adds subtasks, then its own subtasks under it. Nothing is added under a parent whose
		/// add was cancelled.
		/// </summary>
		private void AddChildTask(Board board, Guid parentTaskId, SerializableTask task, Guid parentSectionRowId)
		{
			var memory = workspaceContext.MemoryContext;
			if (parentSectionRowId == Guid.Empty || !memory.GetRepository<Task>().Find(t => t.Id.Equals(parentTaskId)).Any())
				return;
			var parentTask = memory.GetRepository<Task>().Exact(parentTaskId);
			var sectionRow = memory.GetRepository<BoardSectionRow>().Exact(parentSectionRowId);
			var parentReference = memory.GetRepository<TaskReference>().Find(tr => tr.TaskId.Equals(parentTaskId)).SingleOrDefault();
			// Only a subtask of the row's master task gets its own card, as on the board. The board
			// export reads every description, so none is left null.
			bool addTaskReference = parentReference != null && parentReference == sectionRow.MasterTaskReference;
			var column = FindBestMatchingColumn(task.State, board, true);
			var taskId = Guid.NewGuid();
			new AddTaskCI(workspaceContext, eventAggregator).Do(taskId, task.Title, board.Id, board.WorkspaceId, parentTaskId, sectionRow.RowId, column.Id, parentSectionRowId,
				FindMemberId(board, task.Assignee), FindCategoryId(board, task.Category), null, task.Description ?? string.Empty, task.Complexity, task.Estimate, task.Color,
				addTaskReference, task.DueDate, task.Alert, task.IsCompleted, parentTask.ChildTasks.Count, task.StartDate, task.EndDate, true);
			if (!memory.GetRepository<Task>().Find(t => t.Id.Equals(taskId)).Any())
				return;
			counter++;
			AddAttachments(task.AttachmentPaths, taskId);
			foreach (var childTask in task.ChildTasks)
				AddChildTask(board, taskId, childTask, parentSectionRowId);
		}

		/// <summary>
		/// The member of the board's workspace whose user name is the given assignee, if any.
		/// </summary>
		private Guid? FindMemberId(Board board, string userName)
		{
			var member = workspaceContext.MemoryContext.GetRepository<WorkspaceMember>()
				.Find(m => m.WorkspaceId.Equals(board.WorkspaceId) && m.User != null && m.User.Name == userName).FirstOrDefault();
			return member == null ? (Guid?)null : member.Id;
		}

		private Guid? FindCategoryId(Board board, string categoryName)
		{
			var category = workspaceContext.MemoryContext.GetRepository<Category>()
				.Find(c => c.WorkspaceId.Equals(board.WorkspaceId) && c.Name == categoryName).FirstOrDefault();
			return category == null ? (Guid?)null : category.Id;
		}
	}
}
