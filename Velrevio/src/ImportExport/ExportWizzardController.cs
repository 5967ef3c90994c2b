/*
 * Exports board tasks, tracked activities, workflows, board logs and users to files, and sends
 * single tasks by email. For a board, ExportBoard stores the board and workspace context, builds a
 * view model of selectable rows, and shows a step view in the top region. That view's export
 * command asks for a save path, picks a writer from the chosen filter, and turns the tasks in the
 * selected rows into serializable objects, with their child tasks and comments, before writing
 * them. The other exports follow the same path: save dialog, loader shown, writer called, loader
 * hidden, any error rethrown, then the saved file selected in Explorer. FileSaveResult carries the
 * dialog's chosen path and 1-based filter index.
 */
using System;
using System.Collections.Generic;
using Velrevio.Common.Localization;
using Velrevio.Ribbon.Events;
using Velrevio.Model.Entities;
using Velrevio.Common;
using Velrevio.Model;
using Velrevio.ImportExport.ViewModels;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;
using Microsoft.Win32;
using Velrevio.Common.Events;
using System.Linq;
using Velrevio.ImportExport.IOSources;
using Velrevio.ImportExport.Views;
using Velrevio.Model.Utils;
using System.IO;
using System.Diagnostics;
using System.Windows.Controls;
using Velrevio.Common.Utils;

namespace Velrevio.ImportExport
{
	public class ExportWizzardController
	{
		private readonly IUnityContainer container;
		private readonly IEventAggregator eventAggregator;
		private readonly IRegionService regionService;
		/// <summary>
		/// Set by ExportBoard; BuildSerializableTask and BuildExportableComment read its
		/// MemoryContext, so the board export only works after ExportBoard has run.
		/// </summary>
		private IVelrevioWorkspaceContext workspaceContext;
		/// <summary>
		/// Board-export writer, replaced on each board export by InitializeSource from the chosen
		/// filter index.
		/// </summary>
		private IIOSource source;
		private ExportWizzardViewModel viewModel;
		private Board currentBoard = null;

		private const string TOP_REGION = "TopLayerRegion";
		/// <summary>
		/// The view currently shown in the top region; it is deactivated before a new step view is
		/// shown and before an export writes its file.
		/// </summary>
		private UserControl lastView = null;

		public ExportWizzardController(IUnityContainer container, IEventAggregator eventAggregator,
			IRegionService regionService)
		{
			this.container = container;
			this.eventAggregator = eventAggregator;
			this.regionService = regionService;
		}

		/// <summary>
		/// The board and context are stored first because BuildViewModel reads the board's rows and
		/// the later export reads the context.
		/// </summary>
		public void ExportBoard (Board board, IVelrevioWorkspaceContext workspaceContext)
		{
			this.workspaceContext = workspaceContext;
			currentBoard = board;

			BuildViewModel();
			WizardStep1();
		}

		public void ExportTrackedActivities(IEnumerable<ExportableActivity> activities)
		{
			Exception exception = null;
			string successMessage = ResourceManager.Current.GetString ("ExportWizzardController.ExportSuccessful");
			var fileName = string.Empty;

			// Sorting by parent task name, then task name, keeps the activities of one parent task
			// next to each other in the file.
			activities = activities.OrderBy(t => t.ParentTaskName).ThenBy(t => t.TaskName);

			try
			{
				var result = GetFilePathToSave ("Excel open xml document (*.xlsx)|*.xlsx|Excel csv document (*.csv)|*.csv",
												$"{ResourceManager.Current.GetString("tracked_time")} {DateTime.Now:yyyy-MM-dd}");

				if (!result.IsSuccess)
					return;

				IOSourceBase source = null;
				// SaveFileDialog's FilterIndex is 1-based, so 1 is the xlsx pair and 2 the csv
				// pair of the filter string above.
				switch (result.FilterIndex)
				{
					case 1:
						source = new XLSXSource();
						break;
					case 2:
						source = new CSVSource();
						break;
					default:
						throw new InvalidOperationException("Not supported index");
				}

				regionService.DeactivateView(lastView, TOP_REGION);

				fileName = result.FileName;

				eventAggregator.GetEvent<ShowLoaderEvent>().Publish(ResourceManager.Current.GetString("ExportWizzardController.Exporting"));

				// A failure can come back in the result's Exception as well as being thrown; both
				// end up in the same variable so the loader is hidden before rethrowing.
				exception = source.ExportTrackedActivities(fileName, activities).Exception;
				eventAggregator.GetEvent<HideLoaderEvent>().Publish(null);
			}
			catch (Exception exc)
			{
				exception = exc;
			}

			// Reached after success or any failure, but not after a cancelled dialog, because that
			// path returns from inside the try.
			eventAggregator.GetEvent<HideLoaderEvent>().Publish(null);

			// Whichever error was captured, returned or thrown, is passed on to the caller, and no
			// file is opened.
			if (exception != null)
				throw exception;

			// Runs only when no error occurred; OpenPath does nothing if the file does not exist.
			OpenPath(fileName);
		}

		public void ExportWorkflow (WorkflowVM workflowVM)
		{
			Exception exception = null;
			string successMessage = ResourceManager.Current.GetString ("ExportWizzardController.ExportSuccessful");
			var fileName = string.Empty;

			try
			{
				var result = GetFilePathToSave ("Excel open xml document (*.xlsx)|*.xlsx",
					$"{ResourceManager.Current.GetString ("workflow")} {workflowVM.DateHeader}".Replace ("/", "-"));

				if (!result.IsSuccess)
					return;

				var newSource = new XLSXSource ();

				regionService.DeactivateView(lastView, TOP_REGION);

				fileName = result.FileName;

				eventAggregator.GetEvent<ShowLoaderEvent>().Publish(ResourceManager.Current.GetString("ExportWizzardController.Exporting"));

				exception = newSource.ExportWorkflow (fileName, workflowVM).Exception;
				eventAggregator.GetEvent<HideLoaderEvent>().Publish(null);
			}
			catch (Exception exc)
			{
				exception = exc;
			}

			eventAggregator.GetEvent<HideLoaderEvent>().Publish(null);

			if (exception != null)
				throw exception;

			OpenPath(fileName);
		}

		public void ExportBoardLogs (IEnumerable<BoardLog> boardLogs)
		{
			Exception exception = null;
			string successMessage = ResourceManager.Current.GetString ("ExportWizzardController.ExportSuccessful");
			var fileName = string.Empty;

			try
			{
				var result = GetFilePathToSave ("Excel files (*.xlsx)|*.xlsx",
					$"{ResourceManager.Current.GetString ("changelog")} {DateTime.Now:yyyy-MM-dd}");

				if (!result.IsSuccess)
					return;

				var newSource = new XLSXSource ();

				regionService.DeactivateView(lastView, TOP_REGION);

				fileName = result.FileName;

				eventAggregator.GetEvent<ShowLoaderEvent>().Publish(ResourceManager.Current.GetString("ExportWizzardController.Exporting"));

				exception = newSource.ExportBoardLogs (fileName, boardLogs).Exception;
				eventAggregator.GetEvent<HideLoaderEvent>().Publish(null);
			}
			catch (Exception exc)
			{
				exception = exc;
			}

			eventAggregator.GetEvent<HideLoaderEvent>().Publish(null);

			if (exception != null)
				throw exception;

			OpenPath(fileName);
		}

		public void ExportUsers(IEnumerable<User> users)
		{
			Exception exception = null;
			string successMessage = ResourceManager.Current.GetString("ExportWizzardController.ExportSuccessful");
			var fileName = string.Empty;

			try
			{
				// This suggested name is fixed text plus the date and is not taken from the
				// localized resources.
				var result = GetFilePathToSave("Excel files (*.csv)|*.csv", string.Format("{0} {1}", "velrevio_users", DateTime.Now.ToString("yyyy-MM-dd")));

				if (!result.IsSuccess)
					return;

				var newSource = new CSVSource();

				fileName = result.FileName;

				eventAggregator.GetEvent<ShowLoaderEvent>().Publish(ResourceManager.Current.GetString("ExportWizzardController.Exporting"));

				exception = newSource.ExportUsers(fileName, users).Exception;
				eventAggregator.GetEvent<HideLoaderEvent>().Publish(null);
			}
			catch (Exception exc)
			{
				exception = exc;
			}

			eventAggregator.GetEvent<HideLoaderEvent>().Publish(null);

			if (exception != null)
				throw exception;

			OpenPath(fileName);
		}

		public void ExportTaskToOutlook(Task task, string boardName, string taskId, string recipient, DateTime? dueDate, string categoryName, string description, List<string> attachmentUrls, string workspaceUrl)
		{
			try
			{
				// The Outlook route is tried first.
				OutlookSource outlookSource = new OutlookSource(eventAggregator);
				outlookSource.SendTaskToOutlook(task, boardName, taskId, recipient, dueDate, categoryName, description, attachmentUrls, workspaceUrl);
			}
			catch (Exception ex)
			{
				// Any failure of the Outlook route is logged and the same arguments are sent
				// through MAPI instead; an exception there reaches the caller.
				ClientExceptionLogger.LogError(ex, "Failed to export to outlook");

				MAPISource mapiSource = new MAPISource(eventAggregator);
				mapiSource.SendTaskToEmail(task, boardName, taskId, recipient, dueDate, categoryName, description, attachmentUrls, workspaceUrl);
			}
		}

		private FileSaveResult GetFilePathToSave(string filter, string fileName = null, string defaultExt = null)
		{
			var fileSave = new SaveFileDialog();
			fileSave.Filter = filter;
			fileSave.FileName = fileName;
			if (!string.IsNullOrEmpty(defaultExt))
				fileSave.DefaultExt = defaultExt;

			var result = fileSave.ShowDialog();

			// A cancelled dialog, a null dialog result or an empty name all give a result with a
			// null name and index 0, whose IsSuccess is false.
			if (result == null || !result.Value || string.IsNullOrEmpty(fileSave.FileName))
				return new FileSaveResult(null, 0);
			else
				return new FileSaveResult(fileSave.FileName, fileSave.FilterIndex);
		}

		private void BuildViewModel()
		{
			viewModel = new ExportWizzardViewModel();
			viewModel.Rows = new List<ScopeRowViewModel>();

			currentBoard.Rows.Do(row =>
			{
				// Rows start selected unless they are hidden on the board.
				viewModel.Rows.Add(new ScopeRowViewModel { ID = row.Id, IsSelected = !row.IsHidden, Name = row.Name });
			});

			viewModel.ToggleScopeRow = new Command<ScopeRowViewModel>(o => o.IsSelected = !o.IsSelected);

			// The parameter is applied to every row, so true selects all rows and false clears
			// all.
			viewModel.SelectAllCommand = new Command<bool>(o =>
			{
				foreach (ScopeRowViewModel row in viewModel.Rows)
				{
					row.IsSelected = o;
				}
			});

			viewModel.ClearFilterQueryCommand = new Command<object>(o => viewModel.FilterQuery = string.Empty);
		}

		private void Export()
		{
			Exception exception = null;
			string successMessage = ResourceManager.Current.GetString("ExportWizzardController.ExportSuccessful");
			var fileName = string.Empty;

			try
			{
				// The file name is always "Velrevio tasks" followed by today's date; the chosen
				// format gives the extension.
				var result = GetFilePathToSave("Excel csv document (*.xlsx)|*.xlsx|Excel csv document (*.csv)|*.csv|XML document (*.xml)|*.xml", 
					string.Format("Velrevio tasks {0}", DateTime.Now.ToString("yyyy-MM-dd")));

				if (!result.IsSuccess)
					return;

				// Filter index 1 gives XLSX, 2 gives CSV and 3 gives XML, matching the order of
				// the filter string above.
				InitializeSource(result.FilterIndex);

				regionService.DeactivateView(lastView, TOP_REGION);

				fileName = result.FileName;

				eventAggregator.GetEvent<ShowLoaderEvent>().Publish(ResourceManager.Current.GetString("ExportWizzardController.Exporting"));

				// Only the IDs of selected rows form the scope, so tasks in unselected rows are
				// left out of the file.
				exception = source.ExportTo(fileName, BuildTaskListFromBoard(currentBoard, viewModel.Rows.Where(r => r.IsSelected).Select(r => r.ID))).Exception;
				eventAggregator.GetEvent<HideLoaderEvent>().Publish(null);
				// The analytics URL uses the writer's type name, for example "Export/CSVSource"
				// when the csv filter was chosen.
				eventAggregator.GetEvent<AnalyticsEvent>().Publish(new AnalyticsEventArgs() { Title = "Export", Url = "Export/" + source.GetType().Name });
			}
			catch (Exception exc)
			{
				exception = exc;
			}

			eventAggregator.GetEvent<HideLoaderEvent>().Publish(null);

			if (exception != null)
				throw exception;

			OpenPath(fileName);
		}

		private void InitializeSource (int filterIndex)
		{
			switch (filterIndex)
			{
				case 1:
					{
						source = new XLSXSource();
						break;
					}
				case 2:
					{
						source = new CSVSource();
						break;
					}
				case 3:
					{
						source = new XMLSource();
						break;
					}
			}
		}

		private List<SerializableTask> BuildTaskListFromBoard (Board board, IEnumerable<Guid> scope)
		{
			var tasks = new List<SerializableTask>();

			// Only top-level tasks placed in a section row whose row ID is in scope are taken;
			// subtasks come in through their parent's ChildTasks, whatever their own row.
			board.TaskReferences.Where(tr => tr.Task.ParentTaskId == null && tr.SectionRow != null && scope.Contains(tr.SectionRow.RowId)).Do(t =>
			{
				tasks.Add(BuildSerializableTask(t.Task, board));
			});

			return tasks;
		}
		
		private SerializableTask BuildSerializableTask(Task task, Board board)
		{
			//Checks if the task is archived
			var isArchived = false;
			// SingleOrDefault throws if the board holds more than one reference to the same task.
			var taskReference = board.TaskReferences.SingleOrDefault(tr => tr.TaskId.Equals(task.Id));
			if (taskReference == null)
			{
				// No reference on this board means the reference is looked up in the archive; the
				// task is flagged archived even if that lookup returns null.
				taskReference = ArchiveHelper.RestoreTaskReferenceTemporaryByTaskId(workspaceContext.MemoryContext, task.Id);
				isArchived = true;
			}

			//Determines if the status (lane) and row exist. 
			BoardLane lane = null;
			BoardRow row = null;
			if (taskReference != null)
			{
				// The lane name is reached through the reference's column and the row name through
				// its section row; any missing link leaves that field empty.
				var column = workspaceContext.MemoryContext.GetRepository<BoardColumn>().Find(c => c.Id.Equals(taskReference.ColumnId)).SingleOrDefault();
				if (column != null)
					lane = workspaceContext.MemoryContext.GetRepository<BoardLane>().Find(l => l.Id.Equals(column.LaneId)).SingleOrDefault();

				var sectionRow = workspaceContext.MemoryContext.GetRepository<BoardSectionRow>().Find(sr => sr.Id.Equals(taskReference.SectionRowId)).SingleOrDefault();
				if (sectionRow != null)
					row = workspaceContext.MemoryContext.GetRepository<BoardRow>().Find(r => r.Id.Equals(sectionRow.RowId)).SingleOrDefault();
			}
			
			//Gets the total tracked time for the task
			var totalTime = new TimeSpan();
			// Duration counts seconds, so activities of 90 and 30 seconds add up to a TrackedTime
			// of 2 minutes.
			var loggedActivities = workspaceContext.MemoryContext.GetRepository<LoggedActivity>().Find(a => a.TaskId == task.Id).ToList().OrderBy(a => a.StartTime);
			loggedActivities.Do(a => totalTime += new TimeSpan(0, 0, a.Duration));

            var sTask = new SerializableTask() {
                Assignee = task.AssignedTo != null ? task.AssignedTo.User.Name : string.Empty,
                Category = task.Category != null ? task.Category.Name : string.Empty,
				Color = task.Color ?? 0,
                State = lane != null ? lane.Name : string.Empty,
                Complexity = task.StoryPoints ?? 0,
                Estimate = task.Estimation ?? 0,
                Description = task.Description.Replace(Environment.NewLine, " "),
                Row = row != null ? row.Name : string.Empty,
                Title = task.Name,
                IsTaskReferenceArchived = isArchived,
                Alert = task.Alert,
                ID = task.Id.ToString(),
                TrackedTime = totalTime,
                ParentID = task.ParentTaskId?.ToString(),
                ChildTasks = task.ChildTasks.Select(childTask => BuildSerializableTask(childTask, board)).ToList(),
                DueDate = task.DueDate,
                StartDate = task.StartDate,
                EndDate = task.EndDate,
                IsCompleted = task.IsComplete,
				UserVisibleId = task.ItemId,
				Comments = task.Comments.Select(c => BuildExportableComment(c)).ToList(),
            };

			return sTask;
        }

		private ExportableComment BuildExportableComment(Comment comment)
		{
			// The comment author is looked up by the creator ID; the exported name is first name
			// and last name joined by a space.
			var user = workspaceContext.MemoryContext.GetRepository<WorkspaceMember>().Exact(comment.CreatedById);
			return new ExportableComment
			{
				Text = comment.Content,
				TimeStamp = comment.Date,
				UserFullName = $"{user.User.Firstname} {user.User.Lastname}"
			};
		}

		private void WizardStep1()
		{
			viewModel.CancelCommand = new DelegateCommand(() =>
			{
				regionService.DeactivateView(lastView, TOP_REGION);
			});

			// Export is enabled only while at least one row is selected, so clearing every row
			// disables it.
			viewModel.ExportCommand = new Command<object>(o => Export(),
				o => viewModel != null && viewModel.Rows != null && viewModel.Rows.Where(r => r.IsSelected).Count() > 0);
			
			regionService.DeactivateView(lastView, TOP_REGION);

			// Each wizard run gets a new step view bound to the freshly built view model.
			lastView = new ExportWizardStep1();
			regionService.ActivateView(lastView, TOP_REGION, viewModel);
		}

		private void OpenPath(string pathName)
		{
			if (File.Exists (pathName))
			{
				// Explorer's /select opens the containing folder with the file highlighted; the
				// quotes keep paths with spaces as one argument.
				Process.Start ("explorer.exe", $"/select, \"{pathName}\"");
			}
		}
	}

	public class FileSaveResult
	{
		/// <summary>
		/// Success depends only on the file name; the filter index is not checked.
		/// </summary>
		public bool IsSuccess => !string.IsNullOrEmpty(FileName);
		public string FileName { get; set; }
		public int FilterIndex { get; set; }

		public FileSaveResult (string fileName, int filterIndex)
		{
			FileName = fileName;
			FilterIndex = filterIndex;
		}
	}
}
