/*
 * Builds work-log view models for the task details panel and keeps their totals in step with
 * edits. It also handles rows, tasks and mail items dropped onto board cells, checking row,
 * section and lane limits before it issues move or add commands. Other members answer board
 * events, zoom and print requests, and a scope popup that shows or hides rows. Shared rows go
 * through commands, while personal scope is saved as a board state. Data is read from the
 * in-memory repositories into view models, and changes go out as command objects built with
 * _context and _eventAggregator. The class-level _board, _cache, _viewModel, _vmService and
 * _overFlowValidator are shared with the rest of the partial class.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using Velrevio.BoardModule.Attachments;
using Velrevio.BoardModule.BoardUtils;
using Velrevio.BoardModule.Commands;
using Velrevio.BoardModule.Events;
using Velrevio.BoardModule.ViewModels;
using Velrevio.BoardModule.Views;
using Velrevio.Common;
using Velrevio.Common.Events;
using Velrevio.Common.Localization;
using Velrevio.Common.ServiceContracts;
using Velrevio.Common.ServiceContracts.ContractClasses;
using Velrevio.Common.Utils;
using Velrevio.ImportExport;
using Velrevio.Model;
using Velrevio.Model.Commands.BoardCommands;
using Velrevio.Model.Commands.StatisticsCommands;
using Velrevio.Model.Events;
using Velrevio.Model.Utils;
using Velrevio.Nui.Behaviors;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;
using Task = Velrevio.Model.Task;

namespace Velrevio.BoardModule
{
    public partial class BoardController
    {

        #region Commands execution

        /// <summary>
        /// Resets TotalTime and TaskActivities, then refills them from the task's logged
        /// activities. Each item's commands capture the activity id and task id, so later edits and
        /// removals hit the right records. ChildrenTimeSum is the seconds logged on all descendants
        /// plus this task's own TotalTime; for example, 1800 s on children and 3600 s on the task
        /// give 1:30:00.
        /// </summary>
        private void BuildTaskActivitiesViewModel(TaskDetailsViewModel taskDetailsVM, Task task)
        {
            taskDetailsVM.TotalTime = new TimeSpan();
            taskDetailsVM.TaskActivities = new ObservableCollection<WorkLogItemViewModel>();

            var taskActivities = _context.MemoryContext.GetRepository<LoggedActivity>().Find(a => a.TaskId == task.Id);
            // The activities are materialised with ToList before they are ordered by StartTime, so
            // the list shown runs from earliest to latest start.
            taskActivities = taskActivities.ToList().OrderBy(a => a.StartTime);

            taskActivities.Do(a =>
            {
                // Duration is held in whole seconds, so 90 becomes 00:01:30 here and in
                // TotalDuration below.
                taskDetailsVM.TotalTime += new TimeSpan(0,0,a.Duration);
                // A user that no longer exists gives null, and the row shows the localized
                // removed-member text; SingleOrDefault throws if two users share the id.
                User user = _context.MemoryContext.GetRepository<User>().Find(u => u.Id == a.UserId).SingleOrDefault();

                var activity = new WorkLogItemViewModel()
                {
                    Id = a.Id,
                    StartTime = a.StartTime,
                    EndTime = a.EndTime,
                    UserId = a.UserId,
                    Duration = a.Duration,
                    Username = user != null ? $"{user.Firstname} {user.Lastname}" : ResourceManager.Current.GetString("BoardController.RemovedMember"),
                    TotalDuration = new TimeSpan(0, 0, a.Duration),
                    RemoveTaskActivityCommand = new Command<object>(o => ExecuteRemoveTaskActivityCommand(a.Id, task.Id)),
                };
                // The event sender itself is passed as the duration argument, so
                // UpdateTaskActivity must be able to parse its ToString() as a TimeSpan.
                activity.TotalDurationChanged += (o, e) => UpdateTaskActivity(o, taskDetailsVM, activity.Id);
                // Switching edit mode goes through ChangeActivityEditMode for the whole list, so
                // opening one item closes any other that was open.
                activity.ChangeEditModeCommand = new Command<object>(o => ChangeActivityEditMode(taskDetailsVM, a.Id));
                activity.EditCommand = new DelegateCommand(() => ExecuteEditTaskActivityCommand(activity, taskDetailsVM));
                taskDetailsVM.TaskActivities.Add(activity);
            });


            List<Guid> childIds = new List<Guid>();
            // The task's own seconds are not taken from childIds; they are added from TotalTime on
            // the last line.
            BoardStructureHelper.CollectChildIds(task, childIds);

            var childrenActivities = _context.MemoryContext.GetRepository<LoggedActivity>().Find(a => childIds.Contains(a.TaskId));
            double childrenDurationSum = childrenActivities.Select(a => a.Duration).Sum();

            taskDetailsVM.ChildrenTimeSum = TimeSpan.FromSeconds(childrenDurationSum + taskDetailsVM.TotalTime.TotalSeconds);
        }

        /// <summary>
        /// Sets IsInEditMode to true only on the item whose Id equals activityId and to false on
        /// every other item, so at most that one item is editable.
        /// </summary>
        public void ChangeActivityEditMode(TaskDetailsViewModel taskDetailsVM, Guid activityId)
        {
            taskDetailsVM.TaskActivities.Do(a =>
            {
                if (a.Id.Equals(activityId))
                {
                    a.IsInEditMode = true;
                }
                else
                {
                    a.IsInEditMode = false;
                }
            });
        }

        /// <summary>
        /// Convenience overload for duration-only changes, which forwards a null start date.
        /// </summary>
        public void UpdateTaskActivity(object duration,  TaskDetailsViewModel taskDetailsVM, Guid activityId)
        {
            UpdateTaskActivity(null, duration, taskDetailsVM, activityId);
        }

        public void UpdateTaskActivity(DateTime? startDate, object duration, TaskDetailsViewModel taskDetailsVM, Guid activityId)
        {
            // The duration is round-tripped through its string form, so "01:30:00" gives 5400 s;
            // text TimeSpan.Parse rejects throws, and fractional seconds are cut off by the int
            // cast.
            var dur = TimeSpan.Parse(duration.ToString());
            var durationInSec = (int)dur.TotalSeconds;

            // The edit is committed before the totals are rebuilt, so TotalTime already reflects
            // the new duration; ChildrenTimeSum is not recomputed here.
            new EditLoggedActivityCI(_context, _eventAggregator).Do(activityId, startDate, durationInSec);
            _eventAggregator.GetEvent<AnalyticsEvent>().Publish(new AnalyticsEventArgs
            {
                Title = "Board",
                Url = "Board/Tasks/UpdateActivity"
            });
            // TotalTime is summed again from the repository rather than adjusted by the
            // difference, so it always matches the stored activities.
            var activities = _context.MemoryContext.GetRepository<LoggedActivity>().Find(a => a.TaskId.Equals(taskDetailsVM.TaskVM.Id));
            activities = activities.ToList().OrderBy(a => a.StartTime);
            taskDetailsVM.TotalTime = new TimeSpan();

            activities.Do(a =>
            {
                taskDetailsVM.TotalTime += new TimeSpan(0,0,a.Duration);
            });
        }

        /// <summary>
        /// Moves the dropped row to index i through MoveRowCI, then returns the row view model
        /// looked up again after the move so the drop target can select it.
        /// </summary>
        private DropResult DropRow(object o, int i)
        {
            RowViewModel vm = o as RowViewModel;

            new MoveRowCI(_context, _eventAggregator).Do(_board.Id, vm.Id, i);
            return new DropResult(new List<object> { _vmService.FindRow(vm.Id) });
        }

        /// <summary>
        /// The stored row is read only for its SyncId; all the other values passed to UpdateRowCI
        /// come from the edited view model.
        /// </summary>
        public void UpdateRow(object o)
        {
            RowViewModel vm = o as RowViewModel;
            BoardRow row = _context.MemoryContext.GetRepository<BoardRow>().Exact(vm.Id);

            new UpdateRowCI(_context, _eventAggregator).Do(_board.Id, vm.Id, vm.Name, vm.StartDate, vm.EndDate, vm.Limit, row.SyncId);
        }

        /// <summary>
        /// Applies at most one overflow check per drop. The row check runs only when the row
        /// changes. The section check runs only if the row check did not run or returned null and
        /// the section changes. The lane check runs only if both earlier results are null and the
        /// lane changes. For example, a row check that returns true skips the section and lane
        /// checks. An empty DropResult means the drop is refused.
        /// </summary>
        private DropResult DropTask(SectionRowColumnViewModel columnVM, object o, int i)
        {
            var lane = _vmService.FindLane(columnVM.ColumnId);
            var task = o as TaskViewModel;

            if (task != null)
            {
                var reference = _context.MemoryContext.GetRepository<TaskReference>().Find(r => r.Id.Equals(task.TaskReferenceId)).FirstOrDefault();
                // A task with no stored reference cannot be placed, so the drop is refused without
                // moving anything.
                if (reference == null) return new DropResult(new List<object>());

                var originLane = _vmService.FindLane(reference.ColumnId);
                var origin = _vmService.FindSection(originLane.Id);

                var target = _vmService.FindSection(lane.Id);

                var targetRow = _vmService.FindRow(columnVM);
                var sourceRowlink = _context.MemoryContext.GetRepository<BoardSectionRow>().Exact(reference.SectionRowId);

                var sourceRow = _vmService.FindRow(sourceRowlink.RowId);

                var overflowMsg = ResourceManager.Current.GetString("BoardController.OverflowMsg");
                bool? result = null;

                if (sourceRow != targetRow)
                {
                    // A false result from the validator means the limit was exceeded, and the drop
                    // stops; true or null lets it continue.
                    result = _overFlowValidator.CheckForRowOverflow(targetRow, 1, overflowMsg);
                    if (result.HasValue && !result.Value) return new DropResult(new List<object>());
                }

                if (origin != target && result == null)
                {
                    result = _overFlowValidator.CheckForSectionOverflow(target, 1, overflowMsg);
                    if (result.HasValue && !result.Value) return new DropResult(new List<object>());
                }

                if (originLane != lane && result == null)
                {
                    // The third argument tells the validator whether the task is assigned to the
                    // current user.
                    if (!_overFlowValidator.CheckForLaneOverflow(lane, 1, task.AssignedTo != null && task.AssignedTo.UserId.Equals(_context.ClientContext.CurrentUser.Id), overflowMsg))
                    {
                        // When the lane refuses the task, the target section's ActualCount is
                        // decremented before the drop is refused.
                        target.ActualCount--;
                        return new DropResult(new List<object>());
                    }
                }

                // The move is issued only after all checks pass, using the target column, section
                // row and drop index i.
                new MoveTaskCI(_context, _eventAggregator).Do(_board.Id, task.Id, task.TaskReferenceId, columnVM.ColumnId, columnVM.SectionRowId, i, true);

                // If the task now sits in the dropped-on column, its view model is returned
                // directly. Otherwise a deferred DropResult is returned that publishes
                // SimulateTaskDropEvent for the task id.
                if (_vmService.FindTaskContainer(task.Id) == columnVM) return new DropResult(new List<object> { _vmService.FindTaskVM(task.Id) });
                else
                {
                    return new DropResult(task.Id, (id) =>
                    {
                        _eventAggregator.GetEvent<SimulateTaskDropEvent>().Publish(task.Id);
                    });
                }
            }

            return new DropResult(new List<object>());
        }

        /// <summary>
        /// Turns each selected mail item into a new task in the target cell, then uploads its
        /// attachments. The overflow checks run once for a count of 1 whatever the number of mails,
        /// and they do not compare against a source because the tasks are new.
        /// </summary>
        private void DropMail(SectionRowColumnViewModel columnVM, object o)
        {
            // Call ImportWizzard library
            var wizzard = _unity.Resolve<ImportWizzardController>();

            var mails = wizzard.GetSelectedMailItems(o);

            //Overflow check
            var lane = _vmService.FindLane(columnVM.ColumnId);
            var target = _vmService.FindSection(lane.Id);

            var targetRow = _vmService.FindRow(columnVM);
            var overflowMsg = ResourceManager.Current.GetString("BoardControllerCommanding.OverflowMsg");
            bool? result = null;

            // The row check always runs. A null result falls through to the section check, then to
            // the lane check; false from any check aborts the drop.
            result = _overFlowValidator.CheckForRowOverflow(targetRow, 1, overflowMsg);
            if (result == null)
            {
                result = _overFlowValidator.CheckForSectionOverflow(target, 1, overflowMsg);
                if (result.HasValue && !result.Value) return;

                if (result == null)
                {
                    // False is passed as the assignment flag, since new mail tasks are not
                    // assigned to anyone here.
                    if (!_overFlowValidator.CheckForLaneOverflow(lane, 1, false, overflowMsg))
                    {
                        target.ActualCount--;
                        return;
                    }
                }
            }
            else if(!result.Value) return;

            _eventAggregator.GetEvent<AnalyticsEvent>().Publish(new AnalyticsEventArgs
            {
                Title = "Board",
                Url = "Board/Tasks/AddEmailTask"
            });

            foreach (var mail in mails)
            {
                // The new id is generated here so that the attachments below can be linked to the
                // task just created.
                var taskId = Guid.NewGuid();
                new AddTaskToBoardCI(_context, _eventAggregator)
                    .Do(taskId, _board.Id, mail.Title, _board.WorkspaceId, columnVM.ColumnId, columnVM.SectionRowId, null, null, null, mail.Description, null, null, null, -1, null, null, false, null, null, true);


                if (mail.AttachmentPaths.Count > 0)
                {
                    var attachController = _unity.Resolve<AttachmentsController>();
                    foreach (var attachment in mail.AttachmentPaths)
                    {
                        // A failing attachment is logged and skipped, so the remaining attachments
                        // and mails are still processed.
                        try
                        {
                            attachController.AddAttachment(_context, taskId, _context.ClientContext.CurrentUser.Id, attachment, f => { });
                        }
                        catch (Exception e)
                        {
                            ClientExceptionLogger.LogError(e, $"Error while uploading attachment {attachment}");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Accepts any IDataObject; deciding which mail items it holds is left to
        /// GetSelectedMailItems in DropMail.
        /// </summary>
        private bool CanExecuteDropMail(SectionRowColumnViewModel columnVM, object o)
        {
            // Any object with certain type should be accepted (file, mail, document, image or url)
            return o is IDataObject;
        }

        public void UpdateTaskViewEventHandler(object o)
        {
            // Uses a direct cast, so null returns early, while an object of another type throws
            // InvalidCastException.
            var task = (Task)o;
            if (task == null) return;

            var vm = _vmService.FindTaskVM(task.Id);
            if (vm == null) return;

            // Only Description and StoryPoints are copied onto the cached view model.
            vm.Description = task.Description;
            vm.StoryPoints = task.StoryPoints;
        }

        /// <summary>
        /// Recomputes ChildrenTimeSum only for tasks with a cached view model. Here the task's own
        /// id is added to childIds, so one query sums both the task and its descendants.
        /// </summary>
        private void ActivitiesUpdated(Guid taskId)
        {
            if (_cache.ContainsKey(taskId))
            {
                var taskVM = _cache[taskId];

                var task = _context.MemoryContext.GetRepository<Task>().Find(t => t.Id.Equals(taskId)).SingleOrDefault();

                if (task == null) return;

                List<Guid> childIds = new List<Guid>();
                BoardStructureHelper.CollectChildIds(task, childIds);
                childIds.Add(task.Id);

                var activities = _context.MemoryContext.GetRepository<LoggedActivity>().Find(a => childIds.Contains(a.TaskId));
                double sum = activities.Sum(a => a.Duration);

                taskVM.ChildrenTimeSum = TimeSpan.FromSeconds(sum);
            }
        }

        /// <summary>
        /// Applies the flag to every cached task view model.
        /// </summary>
        private void TaskIdVisibilityChanged(bool isVisible)
        {
            for (int i = 0; i < _cache.Values.Count; i++)
            {
                var task = _cache.Values.ElementAt(i);
                task.IsIdVisible = isVisible;
            }
        }

        private void ShowTaskDetailsRequested(ShowTaskDetailsEventArgs args)
        {
            // Requests for other boards are ignored; the board is activated before the task is
            // looked up and its details are shown.
            if (!_board.Id.Equals(args.BoardId)) return;

            _eventAggregator.GetEvent<TraceEvent>().Publish("Attempting to view task details");
            _eventAggregator.GetEvent<ActivateBoardEvent>().Publish(args.BoardId);

            var task = _context.MemoryContext.GetRepository<Task>().Find(t => t.Id.Equals(args.TaskId)).SingleOrDefault();
            if (task == null) return;

            // A fresh task view model is built for the details panel rather than taken from
            // _cache.
            var taskVM = BuildTaskViewModel(null, task, true, true);

            _eventAggregator.GetEvent<TraceEvent>().Publish("Executing view task details");
            ExecuteShowDetailsCommand(taskVM, task);
        }

        /// <summary>
        /// Unknown mode strings do nothing. Zoom moves in 0.1 steps, and ZoomOut is skipped once
        /// Zoom is 0.2 or less, so 0.25 goes to 0.15 and then stays there.
        /// </summary>
        public void ChangeBoardZoom(string zoomMode)
        {
            switch (zoomMode)
            {
                case "FitToScreen":
                    _viewModel.FitToScreenRequest.Raise(null, true);
                    break;
                case "ZoomToNormalSize":
                    _viewModel.ZoomToNormalSizeRequest.Raise(null, true);
                    break;
                case "FitToWidth":
                    _viewModel.FitToWidthRequest.Raise(null, true);
                    break;
                case "ZoomIn":
                    _viewModel.Zoom += 0.1;
                    break;
                case "ZoomOut":
                    if (_viewModel.Zoom > 0.2)
                        _viewModel.Zoom -= 0.1;
                    break;
                default:
                    break;
            }
        }
        public void ShowPrint()
        {
            ExecutePrintBoardCommand();
        }
        /// <summary>
        /// Printing is only requested by publishing SelectPrintBoardTabEvent with true; the print
        /// itself is handled by whoever subscribes.
        /// </summary>
        private void ExecutePrintBoardCommand()
        {
            _eventAggregator.GetEvent<SelectPrintBoardTabEvent>().Publish(true);
           
        }
        /// <summary>
        /// Builds the scope popup from _board.OrderedRows. IsInScope starts as the opposite of
        /// IsHidden, and OriginalScopeValue keeps that starting value so that only changed rows are
        /// applied on accept. The popup is shown on TOP_LAYER and closed by deactivating the same
        /// view.
        /// </summary>
        public void ExecuteSelectScopeCommand()
        {
            var view = new ScopePopupView();
            var viewModel = new ScopePopupViewModel();

            viewModel.ClosePopupCommand = new Command<object>(o => { _regionService.DeactivateView(view, TOP_LAYER); });
            viewModel.Rows = new ObservableCollection<ScopeRowViewModel>(_board.OrderedRows.Select(o => new ScopeRowViewModel() { Id = o.Id, IsInScope = !o.IsHidden, OriginalScopeValue = !o.IsHidden, Name = o.Name, IsVisible = true }));
            viewModel.AcceptChangesCommand = new Command<ScopePopupViewModel>(ExecuteAcceptScopeChangesCommand, CanExecuteAcceptChangesCommand);
            viewModel.ToggleScopeRow = new Command<ScopeRowViewModel>(o => o.IsInScope = !o.IsInScope);
            // Sets the flag on every row in Rows, including rows hidden by IsVisible.
            viewModel.SelectAllCommand = new Command<Boolean>(o => { foreach(var row in viewModel.Rows) { row.IsInScope = o; } });
            viewModel.ClearFilterQueryCommand = new Command<Object>(o => viewModel.FilterQuery = String.Empty);
            viewModel.IsIntegration = !string.IsNullOrEmpty(_board.IntegrationType);

            

            view.DataContext = viewModel;
            _regionService.ActivateView(view, TOP_LAYER);
        }
        public void ExecuteAcceptScopeChangesCommand(ScopePopupViewModel viewModel)
        {
            // rowsToUpdate is a deferred query over the popup rows, so it is evaluated when it is
            // enumerated below; it still sees the same flags because nothing resets them.
            var rowsToUpdate = viewModel.Rows.Where(o => o.IsInScope != o.OriginalScopeValue);

            viewModel.ClosePopupCommand.Execute(null);

            // Shared scope changes the stored rows through commands, while personal scope changes
            // only this user's saved state and the local rows.
            if (_board.IsSharedScope) UpdateSharedScope(viewModel, rowsToUpdate);
            else UpdatePersonalScope(viewModel, rowsToUpdate);

            if (rowsToUpdate.Any()) _eventAggregator.GetEvent<ScopeChangedEvent>().Publish(_board.Id);

            // Overflows are refreshed even when no row changed.
            _overFlowValidator.RefreshBoardOverflows();
        }

        /// <summary>
        /// Saves the visibility of every row, changed or not, under the board id string. Only the
        /// changed rows are then updated locally, and RowVisibilityChangedEvent is published for
        /// each of them.
        /// </summary>
        private void UpdatePersonalScope(ScopePopupViewModel viewModel,IEnumerable<ScopeRowViewModel> rowsToUpdate)
        {
            BoardState boardState = new BoardState();
            boardState.BoardId = _board.Id;
            boardState.RowStates = new List<BoardRowState>();

            viewModel.Rows.Do(r =>
            {
                boardState.RowStates.Add(new BoardRowState() { RowId = r.Id, IsVisible = r.IsInScope });
            });

            _persistenceService.WriteValue(_board.Id.ToString(), boardState);

            foreach (var row in rowsToUpdate)
            {
                _board.Rows.First(r => r.Id.Equals(row.Id)).IsHidden = !row.IsInScope;
                _eventAggregator.GetEvent<RowVisibilityChangedEvent>().Publish(row.Id);
            }
        }

        private void UpdateSharedScope(ScopePopupViewModel viewModel, IEnumerable<ScopeRowViewModel> rowsToUpdate)
        {
            // The command receives the hidden flag, which is the opposite of IsInScope.
            foreach (var row in rowsToUpdate)
                new ChangeRowVisibilityCI(_context, _eventAggregator).Do(row.Id, !row.IsInScope);
        }

        /// <summary>
        /// Shows or hides the row view model for rowId. Index counts the rows before it in board
        /// order that are currently shown, so a reshown row returns to its place. For example, with
        /// A shown and B hidden, showing B gives index 1 and inserts B after A.
        /// </summary>
        private void UpdateRowVisibility(Guid rowId)
        {
            int index = 0;

            for (int i = 0; i < _board.OrderedRows.Count(); i++)
            {
                if (rowId.Equals(_board.OrderedRows[i].Id))
                {
                    if (_board.OrderedRows[i].IsHidden) _viewModel.Rows.Remove(_vmService.FindRow(_board.OrderedRows[i].Id));
                    else
                    {
                        // The insert happens only if the row is not already present, so a repeated
                        // event cannot add it twice.
                        if(_viewModel.Rows.Where(r => r.Id.Equals(_board.OrderedRows[i].Id)).Count() == 0)
                        {
                            _viewModel.Rows.Insert(index, BuildRowViewModel(_board.OrderedRows[i], _viewModel));
                            index++;
                        }
                    }
                    break;
                }
                else
                {
                    if (_vmService.FindRow(_board.OrderedRows[i].Id) != null) index++;
                }
            }
        }

        /// <summary>
        /// Accept is enabled only while at least one row stays in scope, so the scope can never
        /// hide every row.
        /// </summary>
        public bool CanExecuteAcceptChangesCommand(ScopePopupViewModel viewModel)
        {
            if (viewModel != null) return viewModel.Rows.Any(o => o.IsInScope);
            else return false;
        }

        public void ExecuteHideRow(RowViewModel vm)
        {
            // Passes the opposite of the current IsHidden value, so the same call hides a shown
            // row and shows a hidden one.
            new ChangeRowVisibilityCI(_context, _eventAggregator).Do(vm.Id, !vm.IsHidden);
        }

        /// <summary>
        /// While progress is below 1.0, an open details panel is marked as not loaded. At 1.0 or
        /// more, its view model is rebuilt from the repository and set on the popup again.
        /// </summary>
        public void DataLoading(double progress)
        {
            if(progress < 1.0)
            {
                if (previousDetailedVMVisible != null && IsDetailsVisible) previousDetailedVMVisible.IsDataLoaded = false;
            }
            else
            {
                if (previousDetailedVMVisible != null && IsDetailsVisible)
                {
                    var task = _context.MemoryContext.GetRepository<Task>().Exact(previousDetailedVMVisible.TaskVM.Id);

                    previousDetailedVMVisible = BuildTaskDetailsViewModel(task, previousDetailedVMVisible.TaskVM, previousDetailedVMVisible);

                    _detailsPopup.DataContext = previousDetailedVMVisible;
                }
            }
        }
        /// <summary>
        /// An empty subtask name falls back to Task.NewTaskName. The name field is cleared after
        /// SubtaskStateEvent is published, so the next subtask starts blank.
        /// </summary>
        private void ExecuteAddSubtaskCommand(TaskDetailsViewModel detailsVM, Task t)
        {
            var name = string.IsNullOrEmpty(detailsVM.SubTaskName) ? Task.NewTaskName : detailsVM.SubTaskName;

            Task task = new Task() { Id = Guid.NewGuid(), Name = name, Description = string.Empty, Color = 8 };

            AddSubtask(t, task);
            _eventAggregator.GetEvent<SubtaskStateEvent>().Publish(true);

            detailsVM.SubTaskName = string.Empty;
        }

        #endregion

    }
}
