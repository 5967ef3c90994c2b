/*
 * Event handling and teardown for the board controller, which keeps the board's view models in
 * step with time-tracker state, model changes, settings changes and simulated drag and drop
 * requests. Simulated drag or drop requests for a task or row that has no view model yet are
 * queued in the Pending lists and replayed when a matching task reference is added, or all at once
 * through CheckForPendingSimulateRequests. Work sent through Async is counted in AsyncCount, which
 * drives the loading flags and publishes BoardLoadedEvent when the count returns to zero. Cleanup
 * undoes the subscriptions, region activation and pending state.
 */
namespace Velrevio.BoardModule {
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Linq;
	using System.Collections.Specialized;
	using System.ComponentModel;
	using System.Threading;
	using System.Threading.Tasks;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Media.Animation;
	using BoardUtils;
	using Velrevio.BoardModule.Events;
	using Velrevio.BoardModule.TaskDetails;
	using Velrevio.Common;
	using Velrevio.Common.Events;
	using Velrevio.Common.Events.TimeTracker;
	using Velrevio.Common.Integration;
	using Velrevio.Common.Utils;
	using Velrevio.Model;
	using Velrevio.Model.Events;
	using Velrevio.Nui.Behaviors;
	using Velrevio.BoardModule.ViewModels;
	using Velrevio.BoardModule.Views;
	using Microsoft.Practices.Prism.Events;
	using Microsoft.Practices.Unity;
	using Application = System.Windows.Application;
	using Clipboard = System.Windows.Clipboard;
	using Point = System.Windows.Point;
	using Settings_BoardModule = Velrevio.BoardModule.Properties.Settings_BoardModule;
	using Timer = System.Threading.Timer;

	public partial class BoardController {

		/// <summary>
		/// Tears the controller down: closes the integration, empties the view model cache, hides
		/// any open details panel and drops queued simulate requests before deactivating the view
		/// and unsubscribing every stored event token.
		/// </summary>
		public void Cleanup() {
			if(integration != null)
				integration.Close();
			_cache.Clear();
			if (previousDetailedVMVisible != null && previousDetailedVMVisible.HideDetailsCommand != null)
				previousDetailedVMVisible.HideDetailsCommand.Execute(null);
			PendingRowDrags.Clear();
			PendingRowDrops.Clear();
			PendingTaskDrags.Clear();
			PendingTaskDrops.Clear();
			_regionService.DeactivateView(_view, BOARD_REGION);
			// Detaching from the members collection and the aggregator tokens stops these handlers
			// from being called on this controller after it is cleaned up.
			_context.Workspace.Members.CollectionChanged -= RebuildAssignableWorkspaceMembers;
			_eventAggregator.GetEvent<ActivateRowEvent>().Unsubscribe(activateRowToken);
			_eventAggregator.GetEvent<ActivateTaskEvent>().Unsubscribe(activateTaskToken);
			_eventAggregator.GetEvent<SimulateRowDragEvent>().Unsubscribe(simulateRowDragToken);
			_eventAggregator.GetEvent<SimulateRowDropEvent>().Unsubscribe(simulateRowDropToken);
			_eventAggregator.GetEvent<SimulateTaskDragEvent>().Unsubscribe(simulateTaskDragToken);
			_eventAggregator.GetEvent<SimulateTaskDropEvent>().Unsubscribe(simulateTaskDropToken);
			_eventAggregator.GetEvent<WorkspaceClosedEvent>().Unsubscribe(closeWorkspaceToken);
			_eventAggregator.GetEvent<CloseBoardsEvent>().Unsubscribe(closeBoardToken);
			_eventAggregator.GetEvent<UpdateTaskViewEvent>().Unsubscribe(updateTaskViewToken);
			_eventAggregator.GetEvent<UserFilterSelectedEvent>().Unsubscribe(userFilterSelectedToken);
			_eventAggregator.GetEvent<CategoryFilterSelectedEvent>().Unsubscribe(categorieFilterSelectedToken);
			_eventAggregator.GetEvent<SearchTextFilterEvent>().Unsubscribe(searchTextFilterToken);
			_eventAggregator.GetEvent<ShowOnlyMyTasksSettingChanged>().Unsubscribe(showOnlyMyTasksToken);
			_eventAggregator.GetEvent<TrackerStateUpdatedEvent>().Unsubscribe(trackerStateUpdatesToken);
			_eventAggregator.GetEvent<OpenBoardEvent>().Unsubscribe(openBoardToken);
			_eventAggregator.GetEvent<BoardLoadedEvent>().Unsubscribe(boardLoadedToken);
			_eventAggregator.GetEvent<BoardLoadedEvent>().Unsubscribe(boardLoadedToken);
			_eventAggregator.GetEvent<SelectScopeEvent>().Unsubscribe(selectScopeToken);
			_eventAggregator.GetEvent<PrintBoardEvent>().Unsubscribe(printBoardToken);
			_eventAggregator.GetEvent<RowVisibilityChangedEvent>().Unsubscribe(rowVisibilityChangedToken);
			_eventAggregator.GetEvent<DataLoadingEvent>().Unsubscribe(dataLoadingToken);
			_eventAggregator.GetEvent<ActivitiesUpdatedEvent>().Unsubscribe(activitiesUpdatedToken);
			_eventAggregator.GetEvent<TaskIdVisibilityChangedEvent>().Unsubscribe(taskIdVisibilityChangedToken);
			_eventAggregator.GetEvent<ShowTaskDetailsEvent>().Unsubscribe(showTaskDetailsToken);
			_eventAggregator.GetEvent<HideEmptyRowsSettingChanged>().Unsubscribe(hideEmptyRowsToken);
			_eventAggregator.GetEvent<PinFirstSectionSettingChanged>().Unsubscribe(pinFirstSectionToken);
			_eventAggregator.GetEvent<ShowCategoryColorsChanged>().Unsubscribe(showCategoryColorToken);
			_eventAggregator.GetEvent<FullCategoryPathSettingChanged>().Unsubscribe(fullCategoryPathToken);
			_eventAggregator.GetEvent<GetBoardLogsEvent>().Unsubscribe(getBoardLogsToken);
			_eventAggregator.GetEvent<ToggleBoardModeEvent>().Unsubscribe(toggleBoardToken);
			_eventAggregator.GetEvent<ControlBoardZoomEvent>().Unsubscribe(boardZoomChangedToken);
			_eventAggregator.GetEvent<UpdateBoardEstimationUnitsEvent>().Unsubscribe(estimationUnitsChangedToken);
			_eventAggregator.GetEvent<DeleteTaskEvent>().Unsubscribe(deleteTaskEventToken);
			_eventAggregator.GetEvent<ArchiveTaskEvent>().Unsubscribe(archiveTaskEventToken);
		}

		/// <summary>
		/// Rebuilds the assignable member list from the workspace's members, sorted by first name,
		/// building one view model per member.
		/// </summary>
		private void RebuildAssignableWorkspaceMembers(object sender, NotifyCollectionChangedEventArgs e) {
			// The handler is detached during the rebuild and reattached afterwards, so a change to
			// Members made while building does not re-enter this method, and the handler stays
			// subscribed only once.
			_context.Workspace.Members.CollectionChanged -= RebuildAssignableWorkspaceMembers;
			_workspaceMembers.Clear();
			foreach (WorkspaceMember member in _context.Workspace.Members.OrderBy(m => m.User.Firstname))
				_workspaceMembers.Add(TaskDetailsBuilders.BuildWorkspaceMemberViewModel(member, _unity, _board, _context));
			_context.Workspace.Members.CollectionChanged += RebuildAssignableWorkspaceMembers;
		}

		public void ActivateView() {
			_regionService.ActivateView(_view, BOARD_REGION);
		}

		/// <summary>
		/// Moves the Tracking and Pause flags from the previously tracked task to the one named in
		/// the new tracker state. For example, when tracking switches from task A to task B, B gets
		/// Tracking true and Pause false, and A has both cleared.
		/// </summary>
		public void TrackerStateUpdate(TrackerStateUpdatedEventData state) {
			_timeTrackerState = state;
			TaskViewModel activeTask = _vmService.FindTaskVM(state.TaskId);
			TaskViewModel lastTrackedTask = _vmService.FindTaskVM(lastTrackedTaskId);
			if (activeTask != null && state.HasActiveTask) {
				activeTask.Tracking = true;
				// A task that has an active tracker but is not currently tracking is shown as
				// paused.
				if(state.IsTracking) {
					activeTask.Pause = false;
				} else if(state.HasActiveTask){
					activeTask.Pause = true;
				}
			}
			// The previous task is cleared only when it differs from the active one, so a pause or
			// resume on the same task keeps its Tracking flag.
			if (lastTrackedTask != null && lastTrackedTask != activeTask && !lastTrackedTaskId.Equals(Guid.Empty)) {
				lastTrackedTask.Pause = false;
				lastTrackedTask.Tracking = false;
			}
			// Stored after the flags are updated so the next call can find and reset this task.
			lastTrackedTaskId = state.TaskId;
		}

		/// <summary>
		/// When the setting disables simulate animations the request is dropped, not queued.
		/// </summary>
		private void SimulateTaskDrag(Guid taskId) {
			if (Settings_BoardModule.Default.DisableSimulateAnimations)
				return;
			var container = _vmService.FindTaskContainer(taskId);
			var task = _vmService.FindTaskVM(taskId);
			// The request is raised on the task's container; otherwise the id is queued until
			// TaskReferenceAdded or CheckForPendingSimulateRequests retries it.
			if (container != null && task != null)
				container.SimulateDragRequest.Raise(new SimulateDragData<TaskViewModel>(taskId, _vmService.FindTaskVM(taskId)));
			else if (_viewModel.IsLoading || container == null || task == null) {
				PendingTaskDrags.Add(taskId);
			}
		}
		private void SimulateTaskDrop(Guid taskId) {
			if (Settings_BoardModule.Default.DisableSimulateAnimations)
				return;
			var container = _vmService.FindTaskContainer(taskId);
			var task = _vmService.FindTaskVM(taskId);
			if (container != null && task != null)
				container.SimulateDropRequest.Raise(new SimulateDragData<TaskViewModel>(taskId, _vmService.FindTaskVM(taskId)));
			else if (_viewModel.IsLoading || container == null || task == null) {
				PendingTaskDrops.Add(taskId);
			}
		}
		/// <summary>
		/// Same as the task variant, but the row is looked up directly and the request is raised on
		/// the board view model.
		/// </summary>
		private void SimulateRowDrag(Guid rowId) {
			if (Settings_BoardModule.Default.DisableSimulateAnimations)
				return;
			RowViewModel rowVM = _vmService.FindRow(rowId);
			if (rowVM != null)
				_viewModel.SimulateDragRequest.Raise(new SimulateDragData<RowViewModel>(rowId, _vmService.FindRow(rowId)));
			else if (_viewModel.IsLoading || rowVM == null)
				PendingRowDrags.Add(rowId);
		}
		private void SimulateRowDrop(Guid rowId) {
			if (Settings_BoardModule.Default.DisableSimulateAnimations)
				return;
			RowViewModel rowVM = _vmService.FindRow(rowId);
			if (rowVM != null)
				_viewModel.SimulateDropRequest.Raise(new SimulateDragData<RowViewModel>(rowId, _vmService.FindRow(rowId)));
			else if (_viewModel.IsLoading || rowVM == null)
				PendingRowDrops.Add(rowId);
		}

		/// <summary>
		/// Does nothing while a details panel is visible or animations are disabled.
		/// </summary>
		private void ActivateTask(Guid id) {
			if (Settings_BoardModule.Default.DisableSimulateAnimations || IsDetailsVisible)
				return;
			var task = _vmService.FindTaskVM(id);
			if (task != null) {
				// The task's reference is looked up in the in-memory repository so the owning
				// board id can be published before the task's own activate request is raised.
				var tr = _context.MemoryContext.GetRepository<TaskReference>().Find(t => t.Id.Equals(task.TaskReferenceId)).SingleOrDefault();
				if (tr != null)
					_eventAggregator.GetEvent<ActivateBoardEvent>().Publish(tr.BoardId);
				task.ActivateRequest.Raise(null);
			}
		}
		private void ActivateRow(Guid id) {
			if (Settings_BoardModule.Default.DisableSimulateAnimations || IsDetailsVisible)
				return;
			var rvm = _vmService.FindRow(id);
			if (rvm != null)
				rvm.ActivateRequest.Raise(null);
		}

		/// <summary>
		/// Ignores updates addressed to other boards by comparing board ids.
		/// </summary>
		public void UpdateBoardEstimationUnitsView(BoardViewModel viewModel, UpdateBoardEstimationUnitsEventArgs args) {
			if (!_board.Id.Equals(args.BoardId))
				return;
			EstimateUnitsFlags estimationUnits = args.EstimationUnits;
			// All four flags are reset before the bits are tested, so a unit removed from the
			// flags is hidden. For example, StoryHours combined with TaskHours leaves only
			// ShowStoryHours and ShowTaskHours true.
			viewModel.ShowStoryComplexity = false;
			viewModel.ShowStoryHours = false;
			viewModel.ShowTaskComplexity = false;
			viewModel.ShowTaskHours = false;

			if((estimationUnits & EstimateUnitsFlags.StoryComplexity) == EstimateUnitsFlags.StoryComplexity)
				viewModel.ShowStoryComplexity = true;
			if((estimationUnits & EstimateUnitsFlags.StoryHours) == EstimateUnitsFlags.StoryHours)
				viewModel.ShowStoryHours = true;
			if((estimationUnits & EstimateUnitsFlags.TaskComplexity) == EstimateUnitsFlags.TaskComplexity)
				viewModel.ShowTaskComplexity = true;
			if((estimationUnits & EstimateUnitsFlags.TaskHours) == EstimateUnitsFlags.TaskHours)
				viewModel.ShowTaskHours = true;
			// Copies the new settings onto every cached task view model.
			_cache.Values.Do(t => MapBoardSettings(viewModel, t));
		}

		private void HideEmptyRowsOptionChanged() {
			_viewModel.Rows.Do(r => _overFlowValidator.ChangeRowVisibility(r));
		}
		private void CategoryColorVisibilityChanged() {
			_viewModel.ShowCategoryColor = UserSettings.ShowCategoryColors;
			_cache.Values.Do(t => t.ShowCategoryColor = _viewModel.ShowCategoryColor);
		}
		private void FullCategoryPathOptionChanged() {
			if (_cache != null)
				_cache.Values.Do(t => {
					if (t.Category != null)
						t.Category.NotifyCategoryChanges();
				});
		}

		/// <summary>
		/// Builds a view model for the added task reference and places it at its Order within the
		/// matching container, or skips it when no container exists.
		/// </summary>
		private void TaskReferenceAdded(TaskReference tr) {
			var container = _vmService.FindTaskContainer(tr.SectionRowId, tr.ColumnId);
			if (container == null)
				return;
			var task = BuildTaskViewModel(container, tr.Task, false, false, tr);
			// An Order beyond the current count appends instead: with three tasks and Order 5 the
			// task lands at index 3.
			if (container.Tasks.Count >= tr.Order)
				container.Tasks.Insert(tr.Order, task);
			else
				container.Tasks.Add(task);
			// A drag or drop requested before this task existed is replayed now that its view
			// model is present.
			CheckForPendingDragsAndDrops(tr.TaskId);
		}

		private void TaskReferenceRemoved(TaskReference tr) {
			var container = _vmService.FindTaskContainer(tr.SectionRowId, tr.ColumnId);
			if (container == null)
				return;
			// SingleOrDefault throws if the container holds the same task id twice.
			container.Tasks.Remove(container.Tasks.SingleOrDefault(t => t.Id.Equals(tr.TaskId)));
			// The removed task's cached view model and its children's are dropped from the cache
			// too.
			_cache.RemoveWithChildren(tr.TaskId);
		}

		private void InvalidateLaneVM(SectionViewModel sectionVM, LaneViewModel laneVM) {
			var lane = _context.MemoryContext.GetRepository<BoardLane>().Exact(laneVM.Id);
			// A lane counts as a detail lane when any of its columns is a detail column.
			laneVM.IsDetail = lane.Columns.Select(c => c.IsDetail).Contains(true);
			laneVM.IsBeforeDetail = lane.Section.AllowSubtasks && !laneVM.IsDetail;
		}

		/// <summary>
		/// Non-queue columns go to their index in the lane's ordered columns. A queue column first
		/// makes sure a separator column exists and is inserted one place further, past that
		/// separator.
		/// </summary>
		private void ColumnAdded(LaneViewModel laneVM, BoardLane lane, BoardColumn column) {
			ColumnViewModel columnVM = BuildColumnViewModel(column);
			if (!column.IsQueue) {
				int index = lane.OrderedColumns.IndexOf(column);
				laneVM.Columns.Insert(lane.OrderedColumns.IndexOf(column), columnVM);
			} else {
				if (!laneVM.Columns.Any(i => i.IsSeparator))
					laneVM.Columns.Add(new ColumnViewModel() { IsSeparator = true });
				laneVM.Columns.Insert(lane.OrderedColumns.IndexOf(column) + 1, columnVM);
			}
		}

		private void ColumnRemoved(LaneViewModel laneVM, BoardLane lane, BoardColumn column) {
			// First throws if no column view model has the removed column's id.
			laneVM.Columns.Remove(laneVM.Columns.First(c => c.Id.Equals(column.Id)));
			// The separator is only removed once no queue columns remain.
			if (laneVM.Columns.Count(c => c.IsQueue) == 0) {
				var separator = laneVM.Columns.FirstOrDefault(c => c.IsSeparator);
				if (separator != null)
					laneVM.Columns.Remove(separator);
			}
		}
		/// <summary>
		/// Keeps IsLoaded and IsLoading as opposites: any nonzero count means loading.
		/// </summary>
		public int AsyncCount {
			get { return asyncCount; }
			set {
				asyncCount = value;
				_viewModel.IsLoaded = asyncCount == 0;
				_viewModel.IsLoading = asyncCount != 0;
			}
		}
		/// <summary>
		/// Queues action on the UI dispatcher at Input priority and counts it as pending until it
		/// has run.
		/// </summary>
		private void Async(Action action)
		{
			// Incremented before queueing so the board reads as loading while the work waits on
			// the dispatcher.
			AsyncCount++;
			Application.Current.Dispatcher.BeginInvoke(new Action(() =>
			{
				action.Invoke();
				// If action throws, this decrement is skipped and the count stays above zero.
				AsyncCount--;
				// The last pending action publishes the elapsed render time in seconds, rounded to
				// one decimal (1240 ms gives 1.2), and then BoardLoadedEvent.
				if (AsyncCount == 0)
				{
					_eventAggregator.GetEvent<TraceEvent>().Publish(string.Format("Done rendering tasks: {0}s", Math.Round(_sw.ElapsedMilliseconds / 1000d, 1)));
					_eventAggregator.GetEvent<BoardLoadedEvent>().Publish(null);
				}
			}), System.Windows.Threading.DispatcherPriority.Input);
		}

		/// <summary>
		/// Sets subtask counts and an integer percentage: two of three complete gives 200 / 3 = 66.
		/// With no child tasks the progress is 0, which avoids dividing by zero.
		/// </summary>
		private void RenewStateFroSubtaskProgressBar(TaskDetailsViewModel detailsVM, Model.Task task) {
			detailsVM.AllSubtasks = task.ChildTasks.Count();
			detailsVM.CompletedSubtasks = task.ChildTasks.Count(ct => ct.IsComplete);
			detailsVM.SubtasksProgress = task.ChildTasks.Count() == 0 ? 0 : (task.ChildTasks.Count(ct => ct.IsComplete) * 100) / task.ChildTasks.Count();
		}

		/// <summary>
		/// Removes a comment and recomputes IsSameUser on the comment that moves into its place,
		/// since that flag depends on the comment before it.
		/// </summary>
		public void RemoveCommentAndFixList(ObservableCollection<CommentViewModel> cvmList, Guid commentId) {
			// Single throws if no comment, or more than one, has this id.
			CommentViewModel cvmToRemove = cvmList.Single(c => c.Id.Equals(commentId));
			int cvmToRemoveIndex = cvmList.IndexOf(cvmToRemove);
			// Middle comment: the following comment is marked same-user when its author matches
			// the preceding comment's.
			if (cvmToRemoveIndex > 0 && cvmToRemoveIndex < cvmList.Count() - 1) {
				CommentViewModel prevComment = cvmList.ElementAt(cvmToRemoveIndex - 1);
				CommentViewModel nextComment = cvmList.ElementAt(cvmToRemoveIndex + 1);
				int nextCommentOldIndex = cvmList.IndexOf(nextComment);
				nextComment.IsSameUser = prevComment.wsMember.Id == nextComment.wsMember.Id;
				// Removing and reinserting at the same index makes the collection raise change
				// notifications for that item, so bound views pick up the new IsSameUser value.
				cvmList.RemoveAt(nextCommentOldIndex);
				cvmList.Insert(nextCommentOldIndex, nextComment);
				cvmList.Remove(cvmToRemove);
			} else if (cvmToRemoveIndex == 0 && cvmList.Count > 1) {
				CommentViewModel nextComment = cvmList.ElementAt(cvmToRemoveIndex + 1);
				int nextCommentOldIndex = cvmList.IndexOf(nextComment);
				cvmList.RemoveAt(nextCommentOldIndex);
				nextComment.IsSameUser = false;
				cvmList.Insert(nextCommentOldIndex, nextComment);
				cvmList.Remove(cvmToRemove);
			} else if (cvmToRemoveIndex == cvmList.Count() - 1 || (cvmList.Count == 1 && cvmToRemoveIndex == 0)) {
				cvmList.Remove(cvmToRemove);
			}
		}

		/// <summary>
		/// Each id is removed from its queue before replaying. If the view model is still missing,
		/// the Simulate method queues it again, so it stays in the queue once.
		/// </summary>
		void CheckForPendingDragsAndDrops(Guid taskId) {
			if (PendingTaskDrops.Contains(taskId)) {
				PendingTaskDrops.Remove(taskId);
				SimulateTaskDrop(taskId);
			}
			if (PendingTaskDrags.Contains(taskId)) {
				PendingTaskDrags.Remove(taskId);
				SimulateTaskDrag(taskId);
			}
		}
		void CheckForPendingRowDragsAndDrops(Guid rowId) {
			if (PendingRowDrops.Contains(rowId)) {
				PendingRowDrops.Remove(rowId);
				SimulateRowDrop(rowId);
			}
			if (PendingRowDrags.Contains(rowId)) {
				PendingRowDrags.Remove(rowId);
				SimulateRowDrag(rowId);
			}
		}
		/// <summary>
		/// Retries every queued request. Each list is copied with ToList first because the Simulate
		/// methods may add to the same lists while they run.
		/// </summary>
		void CheckForPendingSimulateRequests() {
			PendingRowDrags.ToList().Do(r => SimulateRowDrag(r));
			PendingRowDrops.ToList().Do(r => SimulateRowDrop(r));
			PendingTaskDrags.ToList().Do(t => SimulateTaskDrag(t));
			PendingTaskDrops.ToList().Do(t => SimulateTaskDrop(t));
		}
	}
}
