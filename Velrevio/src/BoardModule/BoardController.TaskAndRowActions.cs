/*
 * Handles the board's command completions for tasks, rows, lanes and the task details popup,
 * changing the model through the command objects (the names ending in CI) and announcing the
 * results on the event aggregator. Bulk moves and archives ask for confirmation first. They then
 * run a long-running background task that hands each per-task command to the UI dispatcher one at
 * a time, with loader events around the batch. Tracking actions set the Tracking and Pause flags
 * on the task view model before publishing tracker events. Card edits go through UpdateTask, which
 * saves every card field at once. Almost every action ends by publishing an AnalyticsEvent, and
 * the methods share _context, _board, _viewModel, _vmService and the details popup state.
 */
using System;
using System.Linq;
using System.Threading;
using Velrevio.Common;
using Velrevio.Common.Events;
using Velrevio.Common.Events.TimeTracker;
using Velrevio.Common.Localization;
using Velrevio.Common.Utils;
using Velrevio.Model;
using Velrevio.Model.Commands.BoardCommands;
using Velrevio.Model.Commands.StatisticsCommands;
using Velrevio.Model.Commands.TaskCommands;
using Velrevio.Model.Commands.WorkspaceCommands;
using Velrevio.Model.Utils;
using Velrevio.BoardModule.BoardUtils;
using Velrevio.BoardModule.Commands;
using Velrevio.BoardModule.ViewModels;
using Velrevio.Ribbon.Events;
using Velrevio.BoardModule.Views;
using System.Windows;
using System.Collections.Generic;
using Velrevio.BoardModule.Events;
using Velrevio.Model.Events;
using Velrevio.Nui;
using Microsoft.Practices.Prism.Events;

namespace Velrevio.BoardModule
{
    public partial class BoardController
    {
        #region Command Completion

        /// <summary>
        /// Moves every top-level task in the given row whose column belongs to currentLane to the
        /// board boardId, after the user confirms the count.
        /// </summary>
        private void ExecuteMoveTasksIncellToBoardCommand(BoardSectionRow sectionRow, BoardLane currentLane, BoardRow row, Guid boardId)
        {
            // Section rows keep their OrderedSectionRows order and OrderBy sorts only inside each
            // section row. For example, section row A with orders 2 and 1, followed by B with
            // order 0, yields A1, A2, B0. Subtasks, which have a ParentTask, are left out of the
            // list.
            var taskReferences = row.OrderedSectionRows
                .SelectMany(sr => sr.TaskReferences
                                    .Where(tr => tr.Task.ParentTask == null && 
                                                 currentLane.Columns.Any(c => c.Id == tr.ColumnId))
                              .OrderBy(tr => tr.Order))
                .ToArray();

            // With nothing to move, the user is not asked at all.
            if (taskReferences.Length == 0)
                return;

            MessageBoxResult result = MessageBoxResult.None;
            
                // The message resource is a format string and receives the number of tasks found.
                result = MessageBox.Show(string.Format(ResourceManager.Current.GetString("message_confirm_tasks_move"), taskReferences.Length), string.Empty, MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result != MessageBoxResult.Yes)
                    return;

                // The loader is shown before the background task starts, and the continuation
                // below hides it again.
                _eventAggregator.GetEvent<ShowLoaderEvent>().Publish(ResourceManager.Current.GetString("loading"));
                // The background thread only sequences the moves. Dispatcher.Invoke is
                // synchronous, so each MoveTaskToBoardCI runs on the UI thread and finishes before
                // the next one starts.
                System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    foreach (var taskRef in taskReferences)
                    {
                        // A per-iteration copy, so the closure passed to Invoke reads this
                        // reference.
                        var taskRefLocal = taskRef;
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            var command = new MoveTaskToBoardCI(_context, _eventAggregator);
                            command.Do(boardId, taskRefLocal.TaskId, true);
                        });
                    }
                }, System.Threading.Tasks.TaskCreationOptions.LongRunning).ContinueWith(r =>
                {
                    // ContinueWith runs whether the loop finished or faulted, so the loader is
                    // hidden even if a move throws.
                    _eventAggregator.GetEvent<HideLoaderEvent>().Publish(null);
                });
        }

        /// <summary>
        /// Moves the given references into column newColumnId and section row sectionRowId on the
        /// current board. Unlike the in-cell variant, there is no empty check, so an empty array
        /// still shows the prompt with a count of 0.
        /// </summary>
        private void MoveTasks(TaskReference[] taskReferences, Guid newColumnId, Guid sectionRowId)
        {
            MessageBoxResult result = MessageBox.Show(string.Format(ResourceManager.Current.GetString("message_confirm_tasks_move"), taskReferences.Length), string.Empty, MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result != MessageBoxResult.Yes)
                return;

            _eventAggregator.GetEvent<ShowLoaderEvent>().Publish(ResourceManager.Current.GetString("loading"));

            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                foreach (var taskRef in taskReferences)
                {
                    // The command object is created on the background thread, but Do runs on the
                    // UI thread. Each reference passes its own Order, so the tasks keep their
                    // relative order in the target column.
                    var command = new MoveTaskCI(_context, _eventAggregator);
                    var taskRefLocal = taskRef;
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        command.Do(_board.Id, taskRefLocal.TaskId, taskRefLocal.Id, newColumnId, sectionRowId, taskRefLocal.Order, true);
                    });
                }
            }, System.Threading.Tasks.TaskCreationOptions.LongRunning).ContinueWith(r =>
            {
                _eventAggregator.GetEvent<HideLoaderEvent>().Publish(null);
            });
        }

        /// <summary>
        /// Archives each task reference in the list after one confirmation, dispatching the
        /// ArchiveTaskCI calls to the UI thread one at a time.
        /// </summary>
        private void ArchiveAllTasks(List<Guid> taskReferenceIds)
        {
            if (!taskReferenceIds.Any())
                return;

            var result = MessageBox.Show(string.Format(ResourceManager.Current.GetString("message_confirm_tasks_archive"), taskReferenceIds.Count), string.Empty, MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result != MessageBoxResult.Yes)
                return;

            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                // The loader is shown only for three or more items, but the continuation publishes
                // HideLoaderEvent in every case, including one or two items.
                if (taskReferenceIds.Count > 2)
                {
                    _eventAggregator.GetEvent<ShowLoaderEvent>().Publish(ResourceManager.Current.GetString("loading"));
                }
                foreach (Guid refId in taskReferenceIds)
                {
                    var command = new ArchiveTaskCI(_context, _eventAggregator);
                    // Each item waits 10 ms before its dispatch, so archiving 100 references adds
                    // at least one second in total.
                    Thread.Sleep(10);
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        // Invoke blocks until Do returns, so refId is consumed before the loop
                        // moves to the next id.
                        command.Do(refId, true);
                    });
                }
            }, System.Threading.Tasks.TaskCreationOptions.LongRunning).ContinueWith(r =>
            {
                _eventAggregator.GetEvent<HideLoaderEvent>().Publish(null);
            });
        }

        /// <summary>
        /// The view model flags are set before the event is published, so the card shows tracking
        /// and not paused at the moment the tracker is told to start.
        /// </summary>
        private void ExecuteStartTrackingTaskCommand(Task t, TaskViewModel taskViewModel)
        {
            taskViewModel.Tracking = true;
            taskViewModel.Pause = false;
            _eventAggregator.GetEvent<TaskStartedTrackingEvent>().Publish(t);
            _eventAggregator.GetEvent<AnalyticsEvent>().Publish(new AnalyticsEventArgs { Title = "Board", Url = "Board/Tasks/StartTracking" });
        }

        /// <summary>
        /// Sets the same flag pair as starting, but publishes the resume event instead of the start
        /// event.
        /// </summary>
        private void ExecuteResumeTrackingTaskCommand(Task t, TaskViewModel taskViewModel)
        {
            taskViewModel.Pause = false;
            taskViewModel.Tracking = true;
            _eventAggregator.GetEvent<TaskResumeTrackingEvent>().Publish(t);
            _eventAggregator.GetEvent<AnalyticsEvent>().Publish(new AnalyticsEventArgs { Title = "Board", Url = "Board/Tasks/ResumeTracking" });
        }

        private void ExecutePauseTrackingTaskCommand(Task t, TaskViewModel taskViewModel)
        {
            // The task may already be gone from the in-memory repository. In that case, the
            // details popup for this card is hidden and no pause event is published.
            IEnumerable<Task> foundTask = _context.MemoryContext.GetRepository<Task>()
                .Find(til => til.Id.Equals(taskViewModel.Id));

            if (foundTask.Count() == 0)
            {
                ExecuteHideDetailsCommand(false, Guid.Empty, taskViewModel);
                return;
            }

            // Paused means Pause is true and Tracking is false, the reverse of the start and
            // resume pair.
            taskViewModel.Pause = true;
            taskViewModel.Tracking = false;
            _eventAggregator.GetEvent<TaskPauseTrackingEvent>().Publish(t);
            _eventAggregator.GetEvent<AnalyticsEvent>().Publish(new AnalyticsEventArgs { Title = "Board", Url = "Board/Tasks/PauseTracking" });
        }

        private void ExecuteStopTrackingTaskCommand(Task t, TaskViewModel taskViewModel)
        {
            // Same existence check as pausing. A missing task only closes its details.
            IEnumerable<Task> foundTask = _context.MemoryContext.GetRepository<Task>()
                .Find(til => til.Id.Equals(taskViewModel.Id));

            if (foundTask.Count() == 0)
            {
                ExecuteHideDetailsCommand(false, Guid.Empty, taskViewModel);
                return;
            }

            // Stopping clears both flags, which is what distinguishes it from pausing.
            taskViewModel.Tracking = false;
            taskViewModel.Pause = false;
            _eventAggregator.GetEvent<TaskStopTrackingEvent>().Publish(t);
            _eventAggregator.GetEvent<AnalyticsEvent>().Publish(new AnalyticsEventArgs { Title = "Board", Url = "Board/Tasks/StopTracking" });
        }

        /// <summary>
        /// Logs one hour of activity on the task and then recomputes the card's ChildrenTimeSum
        /// from the repository.
        /// </summary>
        private void ExecuteAddHourToTrackerCommand(Task t, TaskViewModel taskViewModel)
        {
            // One hour, passed below as 3600 seconds.
            TimeSpan ts = new TimeSpan(1, 0, 0);
            // Both date arguments read DateTime.Now separately. The server URL of the client
            // context goes with the activity.
            new AddLoggedActivityCI(_context, _eventAggregator).Do(t.Id,
                                                                        t.Name,
                                                                        DateTime.Now,
                                                                        (int)ts.TotalSeconds,
                                                                        DateTime.Now,
                                                                        _context.ClientContext.ServerUrl);

            // The sum covers the ids gathered by CollectChildIds plus the task's own id. For
            // example, 1800 s already logged on the task and 3600 s on a child give 1800 + 3600 +
            // 3600 = 9000 s after this call, shown as 2.5 hours.
            List<Guid> childIds = new List<Guid>();
            BoardStructureHelper.CollectChildIds(t, childIds);
            childIds.Add(t.Id);

            var result = _context.MemoryContext.GetRepository<LoggedActivity>().Find(a => childIds.Contains(a.TaskId));
            // Duration is summed as seconds, matching the TimeSpan.FromSeconds conversion below.
            double sum = result.Sum(a => a.Duration);

			taskViewModel.ChildrenTimeSum = TimeSpan.FromSeconds(sum);

            _eventAggregator.GetEvent<ActivitiesUpdatedEvent>().Publish(t.Id);
            _eventAggregator.GetEvent<AnalyticsEvent>().Publish(new AnalyticsEventArgs { Title = "Board", Url = "Board/Tasks/AddOneHour" });
        }

        private void ExecuteCompleteTaskCommand(Task t, TaskViewModel taskViewModel)
        {
            // The flag is set on the view model first because UpdateTask reads every value,
            // including IsTaskComplete, from it.
            taskViewModel.IsTaskComplete = true;
            UpdateTask(t.Id, taskViewModel);
        }

        /// <summary>
        /// Saves the values of the card (or of the details popup copied onto it) to the task.
        /// </summary>
        private void UpdateTask(Guid taskId, TaskViewModel vm)
        {
            // All card fields are sent together, so any other pending edits on the view model are
            // saved as well. A missing assignee or category is sent as a null id.
            new Commands.UpdateTaskCI(_context, _eventAggregator).Do(_board.Id, taskId, vm.Name, vm.Description, vm.StoryPoints, vm.EstimationHoursDouble, vm.Color, vm.Alert,
                vm.AssignedTo?.Id, vm.Category?.Id, vm.IsTaskComplete, vm.DueDate, vm.StartDate, vm.EndDate, true);
        }

        private void ExecuteUncompleteTaskCommand(Task t, TaskViewModel taskViewModel)
        {
            // Mirrors completion but with the flag cleared. Unlike completion, this also publishes
            // an analytics event.
            taskViewModel.IsTaskComplete = false;
            UpdateTask(t.Id, taskViewModel);
            _eventAggregator.GetEvent<AnalyticsEvent>().Publish(new AnalyticsEventArgs { Title = "Board", Url = "Board/Tasks/UncompleteTask" });
        }

        private void OnToggleBoard(bool isBoardMode)
        {
            // The loader is shown on the calling thread, and the mode switch happens 100 ms later
            // on a background thread before the loader is hidden.
            _eventAggregator.GetEvent<ShowLoaderEvent>().Publish(null);
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                Thread.Sleep(100);
                _viewModel.IsBoardView = isBoardMode;
                _eventAggregator.GetEvent<HideLoaderEvent>().Publish(null);
            });
        }

        private void ExecuteMoveTaskToBoardCommand(Guid taskId, Guid boardId)
        {
            Guid referenceId = TryGetReferenceId(taskId, Guid.Empty);
            // The task is moved to the board boardId through the same command the in-cell bulk
            // move uses, one task at a time.
            var command = new MoveTaskToBoardCI(_context, _eventAggregator);
            command.Do(boardId, taskId, true);
        }

        #endregion

        #region Task Actions

        public void ExecuteTakeTaskCommand(TaskViewModel vm)
        {
            // Finds the workspace member for the signed-in user. Single throws if there is no such
            // member or more than one.
            var currentUserId = _context.ClientContext.CurrentUser.Id;
            var member = _context.MemoryContext.GetRepository<WorkspaceMember>().Single(m => m.User.Id == currentUserId);
            new AssignTaskCI(_context, _eventAggregator).Do(_board.Id, vm.Id, member.Id, _context.Workspace.Id, true);
            _eventAggregator.GetEvent<AnalyticsEvent>().Publish(new AnalyticsEventArgs { Title = "Board", Url = "Board/Tasks/TakeTask" }); 
        }

        public void ExecuteBlockTask(TaskViewModel vm)
        {    
            // Blocking is expressed only as the localized blocked text in Alert, saved through
            // UpdateTask with all other card fields.
            vm.Alert = ResourceManager.Current.GetString("task_blocked");
            UpdateTask(vm.Id, vm);
            _eventAggregator.GetEvent<AnalyticsEvent>().Publish(new AnalyticsEventArgs { Title = "Board", Url = "Board/Tasks/BlockTask" }); 
        }

        public void ExecuteUnblockTask(TaskViewModel vm)
        {
            // Clearing Alert to null is what unblocks the task.
            vm.Alert = null;
            UpdateTask(vm.Id, vm);
            _eventAggregator.GetEvent<AnalyticsEvent>().Publish(new AnalyticsEventArgs { Title = "Board", Url = "Board/Tasks/UnblockTask" }); 
        }

		public void ExecuteFollowTaskCommand(TaskViewModel vm)
		{
			var currentUserId = _context.ClientContext.CurrentUser.Id;
			// Uses the same member lookup as taking a task, so the same Single rules apply.
			var member = _context.MemoryContext.GetRepository<WorkspaceMember>().Single(m => m.User.Id == currentUserId);
            // Adds the current user's member id to the task's notify list.
            new AddMemberToNotifyListCI(_context, _eventAggregator).Do(member.Id, vm.Id);
			_eventAggregator.GetEvent<AnalyticsEvent>().Publish(new AnalyticsEventArgs { Title = "Board", Url = "Board/Tasks/FollowTask" }); 
		}

        public void ExecuteUnassignCommand(TaskViewModel taskVM)
        {
            var command = new UnassignTaskCI(_context, _eventAggregator);
			// Clears the assignee of the task on the current board within the current workspace.
			command.Do(_board.Id, taskVM.Id, _context.Workspace.Id, true);
            _eventAggregator.GetEvent<AnalyticsEvent>().Publish(new AnalyticsEventArgs { Title = "Board", Url = "Board/Tasks/Unassign" }); 
        }

        #endregion

        #region Row Actions

        public void ExecuteAddRow()
        {            
            var command = new AddRowCI(_context, _eventAggregator);
            // Appends a row with the localized default name. The -1 index is the value used here
            // for adding without a position.
            command.Do(_board.Id, ResourceManager.Current.GetString("BoardControllerCommanding.NewRow"), -1);
            _eventAggregator.GetEvent<AnalyticsEvent>().Publish(new AnalyticsEventArgs { Title = "Board", Url = "Board/Row/AddRow" });
        }

        public void ExecuteInsertRow(RowViewModel vm)
        {
            // The new row goes at the position of vm in the view model's Rows. If vm is not in
            // Rows, IndexOf yields -1, the same value ExecuteAddRow passes.
            int index = _viewModel.Rows.IndexOf(vm);
            var command = new AddRowCI(_context, _eventAggregator);
            command.Do(_board.Id, ResourceManager.Current.GetString("BoardControllerCommanding.NewRow"), index);
            _eventAggregator.GetEvent<AnalyticsEvent>().Publish(new AnalyticsEventArgs { Title = "Board", Url = "Board/Row/InsertRow" });
        }

        public void ExecuteRenameRow(RowViewModel vm, string name)
        {
            // Rows already marked deleted are not renamed, since ExecuteDeleteRow sets IsDeleted
            // after removing the row.
            if (vm.IsDeleted)
                return;

            // The row model supplies SyncId. The dates and limit are sent unchanged from the view
            // model, so only the name changes.
            var row = _context.MemoryContext.GetRepository<BoardRow>().Exact(vm.Id);
            var command = new UpdateRowCI(_context, _eventAggregator);
            command.Do(_board.Id, vm.Id, name, vm.StartDate, vm.EndDate, vm.Limit, row.SyncId);
            _eventAggregator.GetEvent<AnalyticsEvent>().Publish(new AnalyticsEventArgs { Title = "Board", Url = "Board/Row/RenameRow" });
        }

        public void ExecuteDeleteRow(RowViewModel vm)
        {         
            // The row name fills the delete_x_item message. Anything but a yes leaves the row
            // untouched.
            bool result = MessageBoxService.DisplayMessageYesNo(ResourceManager.Current.GetString("attention"),
                                                                ResourceManager.Current.GetString("delete_x_item"), vm.Name);
            if (!result)
                return;

            new RemoveRowCI(_context, _eventAggregator).Do(_board.Id, vm.Id, true);
            // The flag is set after the removal command so later renames of this view model are
            // skipped.
            vm.IsDeleted = true;
            _eventAggregator.GetEvent<AnalyticsEvent>().Publish(new AnalyticsEventArgs { Title = "Board", Url = "Board/Tasks/RemoveRow" });
        }

        #endregion

        #region Task Actions

        /// <summary>
        /// Adds a new task with the default name at the end of the given cell after the row,
        /// section and lane overflow checks allow it.
        /// </summary>
        private void ExecuteAddTask(SectionRowColumnViewModel sectionRowColumnVM)
        {
            LaneViewModel lane = _vmService.FindLane(sectionRowColumnVM.ColumnId);
            SectionViewModel section = _vmService.FindSection(lane.Id);
            RowViewModel row = _vmService.FindRow(sectionRowColumnVM);
            string overflowMessage = ResourceManager.Current.GetString("BoardControllerCommanding.OverflowMsg");
            bool? result = null;
            
            // The row and section checks return null when they do not decide. True accepts the
            // task and skips the later checks, and false cancels. The lane check is reached only
            // when both are null and returns a plain bool.
            result = _overFlowValidator.CheckForRowOverflow(row, 1, overflowMessage);
            if (result == null)
            {
                result = _overFlowValidator.CheckForSectionOverflow(section, 1, overflowMessage);
                if (result != null && !result.Value)
                    return;
                else if (result == null &&
                    !_overFlowValidator.CheckForLaneOverflow(lane, 1, UserSettings.IsAutoAssignEnabled, overflowMessage))
                {
                    // When the lane check refuses, the section's ActualCount is lowered by one
                    // before returning.
                    section.ActualCount--;
                    return;
                }
            }
            else if (!result.Value)
                return;

            // The -1 index adds the task without a position. The assignment comes from
            // GetAssignmentIfRequired.
            new AddTaskToBoardCI(_context, _eventAggregator).Do(Guid.NewGuid(), _board.Id, Task.NewTaskName, _board.WorkspaceId, sectionRowColumnVM.ColumnId, sectionRowColumnVM.SectionRowId,
                                            BoardStructureHelper.GetAssignmentIfRequired(_context), -1, true);
            _eventAggregator.GetEvent<AnalyticsEvent>().Publish(new AnalyticsEventArgs { Title = "Board", Url = "Board/Tasks/AddTask" });
        }

        public void ExecuteInsertTask(SectionRowColumnViewModel sectionRowColumnVM, TaskViewModel vm)
        {
            LaneViewModel lane = _vmService.FindLane(sectionRowColumnVM.ColumnId);
            SectionViewModel section = _vmService.FindSection(lane.Id);
            RowViewModel row = _vmService.FindRow(sectionRowColumnVM);
            // Runs the same row, section and lane overflow chain as ExecuteAddTask but with the
            // OverflowMsg2 text. A lane refusal here only returns.
            string overflowMessage = ResourceManager.Current.GetString("BoardControllerCommanding.OverflowMsg2");
            bool? result = null;

            result = _overFlowValidator.CheckForRowOverflow(row, 1, overflowMessage);
            if (result == null)
            {
                result = _overFlowValidator.CheckForSectionOverflow(section, 1, overflowMessage);
                if (result != null && !result.Value)
                    return;
                else if (result == null &&
                    !_overFlowValidator.CheckForLaneOverflow(lane, 1, UserSettings.IsAutoAssignEnabled, overflowMessage))
                    return;
            }
            else if (!result.Value)
                return;

            // The new task is placed at the index of vm in the cell's Tasks list.
            int targetIndex = sectionRowColumnVM.Tasks.IndexOf(vm);

            new AddTaskToBoardCI(_context, _eventAggregator).Do(Guid.NewGuid(), _board.Id, Task.NewTaskName, _board.WorkspaceId, sectionRowColumnVM.ColumnId, sectionRowColumnVM.SectionRowId,
                                    BoardStructureHelper.GetAssignmentIfRequired(_context), targetIndex, true);
        }

        public void ExecuteRenameTask(TaskViewModel vm, string name)
        {
            // A card already marked deleted is ignored.
            if (!vm.IsDeleted)
            {
                var task = _context.MemoryContext.GetRepository<Task>().Exact(vm.Id);
                // The fourth argument is true when the task's current name differs from the
                // localized default task name.
                new RenameTaskCI(_context, _eventAggregator).Do(_board.Id, vm.Id, name,
                    !task.Name.Equals(ResourceManager.Current.GetString("Task.DefaultName")), true);
                _eventAggregator.GetEvent<AnalyticsEvent>().Publish(new AnalyticsEventArgs { Title = "Board", Url = "Board/Tasks/RenameTask" });
            }
        }

        private void ExecuteDeleteTask(Guid taskId)
        {
            // Resolves the model and card for the id and hands both to the main overload. Single
            // throws if the id is not in the repository.
            var model = _context.MemoryContext.GetRepository<Task>().Single(t => t.Id == taskId);
            var vm = _vmService.FindTaskVM(taskId);
            ExecuteDeleteTask(model, vm);
        }

        private void ExecuteDeleteTask(Task t, TaskViewModel vm)
        {
            // A sibling or parent card is activated before removal, if one exists.
            var sibling = _vmService.FindSiblingOrParent(t.Id);
            if (sibling != null)
                _eventAggregator.GetEvent<ActivateTaskEvent>().Publish(sibling.Id);
            
            // The details are closed and tracking is stopped before the removal command runs.
            // Subtask tracking is stopped only while the time tracker has an active task.
            ExecuteHideDetailsCommand(false, Guid.Empty, vm);
            if (vm.Tracking)
                ExecuteStopTrackingTaskCommand(t, vm);
            if (_timeTrackerState.HasActiveTask)
                StopSubTaskIfTracking(t);
            // The reference id is looked up from the task id, with the card's TaskReferenceId
            // passed as the fallback.
            Guid taskReferenceId = TryGetReferenceId(t.Id, vm.TaskReferenceId);
            new RemoveTaskFromBoardCI(_context, _eventAggregator).Do(_board.Id, taskReferenceId, true);
            // Marking the card deleted makes ExecuteRenameTask skip it afterwards.
            vm.IsDeleted = true;
            _eventAggregator.GetEvent<AnalyticsEvent>().Publish(new AnalyticsEventArgs { Title = "Board", Url = "Board/Tasks/RemoveTask" }); 
        }

        #endregion

        #region Lane Commands

        private void ExecuteArrangeTasksInLane(LaneViewModel laneVM)
        {
            // Loads the lane model and counts its regular columns and its queue columns
            // separately.
            var lane = _context.MemoryContext.GetRepository<BoardLane>().Exact(laneVM.Id);
            var columnsCount = lane.Columns.Where(c => !c.IsQueue).Count();
            var queueCount = lane.Columns.Where(c => c.IsQueue).Count();
        }

        #endregion

        #region Details

        private void ExecuteNavigateBackCommand(TaskDetailsViewModel previousDetails)
        {
            // Any details popup that is currently open is closed first, and its card is enabled
            // again.
            if(previousDetailedVMVisible != null)
            {
                previousDetailedVMVisible.TaskVM.EnabledTaskCard = true;
                ExecuteHideDetailsCommand(false, previousDetailedVMVisible.TaskVM.Id, previousDetailedVMVisible.TaskVM);
            }
            // The details being reopened become the stored current details, so the next call
            // closes them.
            previousDetailedVMVisible = previousDetails;
            IsDetailsVisible = true;
            _detailsPopup = new Views.TaskDetailsPopupView();
            // The card behind the open popup stays disabled until its details are closed by the
            // call above.
            previousDetails.TaskVM.EnabledTaskCard = false;
            // The popup view is created fresh on every call and shown in the top layer with the
            // previous details as its data.
            _regionService.ActivateView(_detailsPopup, TOP_LAYER, previousDetails);
            _eventAggregator.GetEvent<TaskDetailsOpenedEvent>().Publish(previousDetails.TaskVM);
            // Focus goes to the popup after the opened event has been published.
            _detailsPopup.Focus();

        }

        private void ExecuteCopyCommand(TaskViewModel vm)
        {
            // Copies the task model, not the view model, into CopyPasteController.
            var t = _context.MemoryContext.GetRepository<Task>().Exact(vm.Id);
            CopyPasteController.Copy(t);
            _eventAggregator.GetEvent<AnalyticsEvent>().Publish(new AnalyticsEventArgs { Title = "Board", Url = "Board/Tasks/CopyTask" }); 
        }

        private void ExecuteCopyLinkCommand(int id)
        {
            // The link is built from the workspace URL and the task's numeric id and replaces the
            // clipboard text.
            System.Windows.Clipboard.SetText(LinkHelper.GetTaskLink(_context.WorkspaceUrl, id));
            _eventAggregator.GetEvent<AnalyticsEvent>().Publish(new AnalyticsEventArgs { Title = "Board", Url = "Board/Tasks/CopyTaskLink" }); 
        }

        #endregion
    }
}
