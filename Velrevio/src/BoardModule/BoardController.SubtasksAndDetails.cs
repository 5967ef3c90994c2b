/*
 * Handles the board's subtask, task-details and bulk row/lane actions for BoardController. Most
 * actions build a command object from the shared _context and _eventAggregator, call its Do
 * method, and then publish events such as SubtaskStateEvent, ActivitiesUpdatedEvent or
 * AnalyticsEvent so that other views can refresh. The details popup keeps its state in
 * _detailsPopup and previousDetailedVMVisible. Showing the popup replaces any popup already open.
 * Hiding it unsubscribes its event tokens, detaches the model handlers, copies the edited name and
 * description back to the card, and updates the task. Archive and move actions collect only
 * top-level tasks, meaning those whose ParentTask is null.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Velrevio.BoardModule.ViewModels;
using Velrevio.BoardModule.Views;
using Velrevio.Common;
using Velrevio.Common.Events.TimeTracker;
using Velrevio.Common.Localization;
using Velrevio.Model.Commands.StatisticsCommands;
using Velrevio.Model.Commands.TaskCommands;
using Velrevio.Model.Utils;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;
using Task = Velrevio.Model.Task;
using Velrevio.Model.Commands.TaskCommands;
using Velrevio.BoardModule.Events;
using Velrevio.Common.Events;
using Microsoft.Practices.Unity;
using System;
using Velrevio.Common;
using System.Runtime.CompilerServices;
using System.Windows.Threading;
using Microsoft.Practices.Prism.Events;
using System.Windows.Media.Animation;
using Velrevio.Model;
using Velrevio.Model.Commands;

namespace Velrevio.BoardModule
{
    public partial class BoardController
    {
        /// <summary>
        /// Creates childTask as a subtask of parentTask through AddTaskCI. The child copies its
        /// category, description, story points, estimation, color and dates from childTask. Its
        /// order is parentTask.ChildTasks.Count, so it is placed after the existing children: with
        /// three subtasks already present, the new one gets order 3. The child is flagged as a
        /// legacy subtask only when the parent's task reference is the master task reference of its
        /// section row.
        /// </summary>
        private void AddSubtask(Task parentTask, Task childTask, Guid? parentSectionRowId = null)
        {
            bool isLegacySubtask = false;

            // SingleOrDefault returns null when the parent has no live reference, and the archive
            // helper then restores one temporarily. It throws if more than one reference matches
            // the task id.
            var parentTaskReferences = this._context.MemoryContext.GetRepository<TaskReference>().Find(tr => tr.TaskId.Equals(parentTask.Id)).SingleOrDefault() ?? ArchiveHelper.RestoreTaskReferenceTemporaryByTaskId(this._context.MemoryContext, parentTask.Id);
            if (parentTaskReferences != null)
            {
                // The SectionRow navigation may be unset, so the row is fetched by SectionRowId
                // with Exact.
                var sectionRow = parentTaskReferences.SectionRow ?? this._context.MemoryContext.GetRepository<BoardSectionRow>().Exact(parentTaskReferences.SectionRowId);
                isLegacySubtask = (parentTaskReferences == sectionRow.MasterTaskReference);
            }

            // An explicit parentSectionRowId takes priority; otherwise the helper works out which
            // section row the child belongs in.
            var sectionRowId = parentSectionRowId ?? BoardStructureHelper.GetSectionRowIdForChildTask(this._context.MemoryContext, parentTask);
            // This row is used only for its RowId. If no section row matches, the
            // sectionRow1.RowId access below throws.
            var sectionRow1 = this._context.MemoryContext.GetRepository<BoardSectionRow>().Find(sr => sr.Id.Equals(sectionRowId)).SingleOrDefault();

            new AddTaskCI(this._context, this._eventAggregator).Do(childTask.Id, childTask.Name, this._board.Id, this._board.WorkspaceId, parentTask.Id,
                sectionRow1.RowId,
                BoardStructureHelper.GetColumnIdForChildTask(this._context.MemoryContext, this._board, parentTask),
                sectionRowId,
                BoardStructureHelper.GetAssignmentIfRequired(this._context),
                childTask.CategoryId, string.Empty,
                childTask.Description, childTask.StoryPoints,
                childTask.Estimation, childTask.Color, isLegacySubtask, childTask.DueDate, null, false, parentTask.ChildTasks.Count,
                childTask.StartDate, childTask.EndDate, true);
        }

        #region Command Implementations

        /// <summary>
        /// Builds a fresh view model to learn whether the task is being timed. Tracking is stopped
        /// before the task is marked deleted and removed from the board. The command is given the
        /// board reference id, not the task id. Afterwards SubtaskStateEvent is published with
        /// true.
        /// </summary>
        void ExecuteRemoveSubtaskCommand(Guid taskId, TaskDetailsViewModel taskDetailsVM)
        {
            var t = this._context.MemoryContext.GetRepository<Task>().Exact(taskId);
            var tvm = this.BuildTaskViewModel(null, t, true, true);

            if (tvm.Tracking)
                this.ExecuteStopTrackingTaskCommand(t, tvm);

            tvm.IsDeleted = true;

            // RemoveTaskFromBoardCI works on the task reference, so the task id is resolved to a
            // reference id here, with the view model's TaskReferenceId passed along.
            var taskReferenceId = this.TryGetReferenceId(taskId, tvm.TaskReferenceId);

            new Commands.RemoveTaskFromBoardCI(this._context, this._eventAggregator).Do(this._board.Id, taskReferenceId, true);
            this._eventAggregator.GetEvent<SubtaskStateEvent>().Publish(true);

            this._eventAggregator.GetEvent<AnalyticsEvent>().Publish(new AnalyticsEventArgs() {Title = "Board", Url = "Board/Tasks/RemoveSubtak"});
        }

        void ExecuteRenameSubtaskCommand(Task t, string newName)
        {
            // For example, when the current name equals the localized Task.DefaultName string,
            // isChanged is false.
            var isChanged = !t.Name.Equals(ResourceManager.Current.GetString("Task.DefaultName")); //only once rename subtask will be changed manually

            new Commands.RenameTaskCI(this._context, this._eventAggregator).Do(this._board.Id, t.Id, newName, isChanged, true);

            this._eventAggregator.GetEvent<AnalyticsEvent>().Publish(new AnalyticsEventArgs() {Title = "Board", Url = "Board/Tasks/RenameSubtasks"});
        }

        void ExecuteCompleteSubtaskCommand(Task t)
        {
            // Re-sends every current field of the task unchanged and sets only the completion flag
            // to true. The uncomplete command below sends the same fields with false.
            new Commands.UpdateTaskCI(this._context, this._eventAggregator).Do(this._board.Id, t.Id, t.Name, t.Description, t.StoryPoints, t.Estimation, t.Color, t.Alert, t.AssignedToId, t.CategoryId, true, t.DueDate, t.StartDate, t.EndDate, true);
            this._eventAggregator.GetEvent<SubtaskStateEvent>().Publish(true);
        }

        void ExecuteUnCompleteSubtaskCommand(Task t)
        {
            new Commands.UpdateTaskCI(this._context, this._eventAggregator).Do(this._board.Id, t.Id, t.Name, t.Description, t.StoryPoints, t.Estimation, t.Color, t.Alert, t.AssignedToId, t.CategoryId, false, t.DueDate, t.StartDate, t.EndDate, true);

            // Both the complete and uncomplete commands publish SubtaskStateEvent, but only
            // uncomplete also publishes analytics.
            this._eventAggregator.GetEvent<SubtaskStateEvent>().Publish(true);

            this._eventAggregator.GetEvent<AnalyticsEvent>().Publish(new AnalyticsEventArgs() { Title = "Board", Url = "Board/Tasks/UncompleteSubtask" });
        }

        /// <summary>
        /// Lowers the estimate by one hour, never below zero. A value below 1 but above 0 drops to
        /// 0, and null or 0 is left as it is, because both comparisons are false for null.
        /// </summary>
        void ExecuteMinusToEstimation(TaskViewModel tvm)
        {
            if (tvm.EstimationHoursDouble >= 1)
            {
                // Rounding through decimal to one place removes binary noise. For example, 2.3
                // minus 1 gives 1.2999999999999998 as a double, and this rounds it to 1.3.
                tvm.EstimationHoursDouble -= 1; tvm.EstimationHoursDouble = (double)Math.Round((decimal)tvm.EstimationHoursDouble,1);
            }
            else if ((tvm.EstimationHoursDouble > 0) && (tvm.EstimationHoursDouble < 1))
            {
                tvm.EstimationHoursDouble = 0;
            }

        }

        /// <summary>
        /// Adds one hour, treating null as 0 first, so null becomes 1 and 0.5 becomes 1.5, rounded
        /// to one decimal.
        /// </summary>
        void ExecutePlusToEstimation(TaskViewModel tvm)
        {
            if (tvm.EstimationHoursDouble == null)
            {
                tvm.EstimationHoursDouble = 0;
            }
            tvm.EstimationHoursDouble += 1; tvm.EstimationHoursDouble = (double)Math.Round((decimal)tvm.EstimationHoursDouble,1);
        }

        /// <summary>
        /// Works the same way as the estimation decrement, but on StoryPoints: 2.5 becomes 1.5, 0.4
        /// becomes 0, and null stays null.
        /// </summary>
        void ExecuteMinusToComplexity(TaskViewModel tvm)
        {
            if (tvm.StoryPoints >= 1)
            {
                tvm.StoryPoints -= 1; tvm.StoryPoints = (double)Math.Round((decimal)tvm.StoryPoints,1);
            }
            else if ((tvm.StoryPoints > 0) && (tvm.StoryPoints < 1))
            {
                tvm.StoryPoints = 0;
            }
        }

        /// <summary>
        /// Works the same way as the estimation increment: a null StoryPoints value becomes 1.
        /// </summary>
        void ExecutePlusToComplexity(TaskViewModel tvm)
        {
            if (tvm.StoryPoints == null)
            {
                tvm.StoryPoints = 0;
            }
            tvm.StoryPoints += 1; tvm.StoryPoints = (double)Math.Round((decimal)tvm.StoryPoints,1);
        }

        void ExecuteManageTeam(TaskViewModel taskVM)
        {
            // The details popup is closed before the team configuration tab is requested, so the
            // tab is not opened underneath the popup.
            this.ExecuteHideDetailsCommand(false, Guid.Empty, taskVM);
            this._eventAggregator.GetEvent<ShowTeamConfigTabEvent>().Publish(null);
        }

        /// <summary>
        /// Asks the subscribers of CanDeepLinkEvent whether a link exists for this board's id and
        /// the given syncId. A subscriber fills in Result and DeepLink on the same args object. The
        /// link is opened through the shell only when Result is true.
        /// </summary>
        void ExecuteDeepLink(Guid boardId, string syncId)
        {
            var args = new Model.Events.CanDeepLinkEventArgs()
            {
                BoardId = this._board.Id,
                SyncId = syncId
            };
            this._eventAggregator.GetEvent<Model.Events.CanDeepLinkEvent>().Publish(args);
            if (args.Result)
                System.Diagnostics.Process.Start(args.DeepLink);
        }

        public void ExecuteChangeTaskColorCommand(TaskDetailsViewModel taskDetails, int taskColor)
        {
            taskDetails.TaskVM.Color = taskColor;
        }

        /// <summary>
        /// Opens the tracker editor prefilled with the current time and one hour. On confirm, it
        /// logs an activity with the chosen start, the duration truncated to whole seconds (1 h 30
        /// min gives 5400), an end time of start plus duration, and the server URL.
        /// </summary>
        public void ExecuteAddTaskActivityCommand(TaskViewModel taskVM)
        {
            var dialog = this._unity.Resolve<Dialogs.DialogController>();
            dialog.ShowTrackerEditDialog(DateTime.Now, TimeSpan.FromHours(1), (vm) =>
            {
                new AddLoggedActivityCI(this._context, this._eventAggregator).Do(taskVM.Id, taskVM.Name, vm.StartTime, (int) vm.Duration.TotalSeconds, vm.StartTime.Add(vm.Duration), this._context.ClientContext.ServerUrl);
            });
        }

        /// <summary>
        /// Handles a drag-and-drop payload. A category assigns that category to the task, and a
        /// member assigns the task to that user. Any other payload type is ignored.
        /// </summary>
        void ExecuteDropOnTaskCommand(TaskViewModel taskVM, object payload)
        {
            if (payload is CategoryViewModel)
            {
                var categoryVM = payload as CategoryViewModel;
                new AssignTaskCategoryCI(this._context, this._eventAggregator).Do(this._board.Id, taskVM.Id, categoryVM.Id, true);
            }

            if (payload is AssignableMemberViewModel)
            {
                var user = payload as AssignableMemberViewModel;
                new AssignTaskCI(this._context, this._eventAggregator).Do(this._board.Id, taskVM.Id, user.UserId, this._board.WorkspaceId, true);
            }
        }

        /// <summary>
        /// If the activity is no longer in memory, only ActivitiesUpdatedEvent is published so
        /// listeners resync. Otherwise the activity is removed, analytics is sent, and the same
        /// refresh event follows.
        /// </summary>
        public void ExecuteRemoveTaskActivityCommand(Guid activityId, Guid taskId)
        {
            var la = _context.MemoryContext
                                   .GetRepository<LoggedActivity>()
                                   .GetAll()
                                   .SingleOrDefault(a => a.Id.Equals(activityId));
            if (la == null)
            {
                _eventAggregator.GetEvent<ActivitiesUpdatedEvent>().Publish(taskId);
            }
            else
            {
                new RemoveActivityCI(this._context, this._eventAggregator).Do(activityId);
                this._eventAggregator.GetEvent<AnalyticsEvent>().Publish(new AnalyticsEventArgs() { Title = "Board", Url = "Board/Tasks/RemoveComment" });

                this._eventAggregator.GetEvent<ActivitiesUpdatedEvent>().Publish(taskId);
            }
        }

        /// <summary>
        /// Opens the tracker editor prefilled with the activity's stored start time and its
        /// duration converted from seconds.
        /// </summary>
        void ExecuteEditTaskActivityCommand(WorkLogItemViewModel activity, TaskDetailsViewModel taskDetailsVM)
        {
            var dialog = this._unity.Resolve<Dialogs.DialogController>();
            var d = TimeSpan.FromSeconds(activity.Duration);
            dialog.ShowTrackerEditDialog(activity.StartTime, d, (vm) =>
            {
                // The activity is looked up again when the dialog is confirmed, not when it opens.
                // If it is gone by then, only a refresh is published instead of an update.
                var la = _context.MemoryContext
                                   .GetRepository<LoggedActivity>()
                                   .GetAll()
                                   .SingleOrDefault(a => a.Id.Equals(activity.Id));
                if (la == null)
                {
                    _eventAggregator.GetEvent<ActivitiesUpdatedEvent>().Publish(taskDetailsVM.TaskVM.Id);
                }
                else
                {
                    // The new duration is passed on as a TimeSpan string, for example "01:30:00".
                    this.UpdateTaskActivity(vm.StartTime, vm.Duration.ToString(), taskDetailsVM, activity.Id);
                }
            });
        }

        /// <summary>
        /// Re-enables the card of any details view model still recorded as shown. It then
        /// deactivates the old popup and creates a new one, disables the current card, and
        /// activates the new popup in TOP_LAYER. The new view model is recorded as
        /// previousDetailedVMVisible, so the next call can re-enable this card.
        /// </summary>
        void ExecuteShowDetailsCommand(TaskViewModel taskVM, Task task)
        {
            if (previousDetailedVMVisible != null)
            {
                previousDetailedVMVisible.TaskVM.EnabledTaskCard = true;
            }

            IsDetailsVisible = true;

            if(_detailsPopup != null)
                this._regionService.DeactivateView(_detailsPopup, TOP_LAYER);
            _detailsPopup = new TaskDetailsPopupView();

            taskVM.EnabledTaskCard = false;
            // The previously shown details view model is passed in before
            // previousDetailedVMVisible is overwritten below.
            var vm = this.BuildTaskDetailsViewModel(task, taskVM, previousDetailedVMVisible);

            this._regionService.ActivateView(_detailsPopup, TOP_LAYER, vm);

            previousDetailedVMVisible = vm;
            this._eventAggregator.GetEvent<TaskDetailsOpenedEvent>().Publish(taskVM);

            _detailsPopup.Focus();
        }

        void ExecuteHideDetailsCommand(bool activate, Guid taskId, TaskViewModel taskVM)
        {
            // Both tokens are unsubscribed before the null check, so they are dropped even when no
            // popup is open.
            this._eventAggregator.GetEvent<ActivitiesUpdatedEvent>().Unsubscribe(this._activitiesUpdatedToken);
            this._eventAggregator.GetEvent<SubtaskStateEvent>().Unsubscribe(this._taskStateChangedToken);

            if (_detailsPopup == null) return;

            previousDetailedVMVisible = null;

            var t = this._context.MemoryContext.GetRepository<Task>().Find(t2 => t2.Id.Equals(taskVM.Id)).SingleOrDefault();



            // A null result means the task is no longer in memory. In that case the popup is only
            // deactivated, with no teardown or update.
            if (t == null)
            {
                this._regionService.DeactivateView(this._detailsPopup, TOP_LAYER);
                this._eventAggregator.GetEvent<TaskDetailsClosedEvent>().Publish(previousDetailedVMVisible);
            }
            else
            {
                var detailsVM = this._detailsPopup.DataContext as TaskDetailsViewModel;
                TearDownTaskDetailsModelBindings(detailsVM, t, taskVM);

                IsDetailsVisible = false;
                taskVM.EnabledTaskCard = true;

                // Focus moves to the hidden field before UpdateTaskIfRequired reads the details
                // view model's values.
                if (_detailsPopup != null)
                    _detailsPopup.FakeFieldToFocus.Focus();

                UpdateTaskIfRequired(detailsVM, taskVM);

                if (_detailsPopup != null)
                    this._regionService.DeactivateView(this._detailsPopup, TOP_LAYER);
                _detailsPopup = null;

                this._eventAggregator.GetEvent<TaskDetailsClosedEvent>().Publish(previousDetailedVMVisible);
            }
    }

        /// <summary>
        /// Always copies Name, Description and DescriptionHTML from the details popup onto the card
        /// view model, then hands the card to UpdateTask.
        /// </summary>
        void UpdateTaskIfRequired(TaskDetailsViewModel detailsVM, TaskViewModel taskVM)
        {
            taskVM.Name = detailsVM.Name;
            taskVM.Description = detailsVM.Description;
            taskVM.DescriptionHTML = detailsVM.DescriptionHTML;

            this.UpdateTask(taskVM.Id, taskVM);
        }

        /// <summary>
        /// Blocks hiding the popup while any field is invalid. A details view model with no fields
        /// can always be hidden.
        /// </summary>
        bool CanExecuteHideDetailsCommand(TaskDetailsViewModel detailsVM)
        {
            if (detailsVM.Fields.Any() && detailsVM.Fields.Any(f => !f.IsValid))
                return false;

            return true;
        }

        /// <summary>
        /// Detaches the four handlers listening to the task's child tasks, attachments, comments
        /// and properties, so the closed popup stops reacting to model changes. It also empties the
        /// details collections.
        /// </summary>
        void TearDownTaskDetailsModelBindings(TaskDetailsViewModel detailsVM, Task task, TaskViewModel taskVM)
        {
            task.OrderedChildTasks.CollectionChanged -= this._subtasksHandler;
            task.Attachments.CollectionChanged -= this._attachmentsHandler;
            CollectionObserver.StopTrack(task.Comments, this._commentsHandler);
            task.PropertyChanged -= this._taskPropertyChangedHandler;
            detailsVM.ScrollRequest = null;

            detailsVM.Users = null;
            detailsVM.Attachments.Clear();
            detailsVM.SubTasks.Clear();
            detailsVM.TaskActivities.Clear();
            detailsVM.TaskComments.Clear();
            detailsVM.TaskChanges.Clear();
        }

        void ExecuteShowRowLimitsCommand(RowViewModel viewModel)
        {
            this._eventAggregator.GetEvent<ShowRowLimitDialogEvent>().Publish(viewModel.Id);
        }

        /// <summary>
        /// Walks sections, section rows, lanes, columns and tasks to collect the reference ids of
        /// every top-level task in the row. Subtasks are skipped, and the collected ids are
        /// archived together.
        /// </summary>
        void ExecuteArchiveRowTasksCommand(RowViewModel rowVM)
        {
            var taskIdsToArchive = rowVM.Sections
                .SelectMany(s => s.SectionRows)
                .SelectMany(sr => sr.Lanes)
                .SelectMany(l => l.Columns)
                .SelectMany(c => c.Tasks)
                .Where(t => t.ParentTask == null)
                .Select(t => t.TaskReferenceId)
                .ToList();

            ArchiveAllTasks(taskIdsToArchive);
        }

        /// <summary>
        /// Covers the whole row that contains sectionRow. It archives the top-level tasks whose
        /// column belongs to currentLane, ordered by Order within each section row. A null lane
        /// does nothing.
        /// </summary>
        void ExecuteArchiveSectionRowColumnTasks(BoardSectionRow sectionRow, BoardLane currentLane)
        {
            if (currentLane == null) return;

            var taskIdsToArchive = sectionRow.Row.OrderedSectionRows
                .SelectMany(sr => sr.TaskReferences
                                    .Where(tr => tr.Task.ParentTask == null && currentLane.Columns.Any(c => c.Id == tr.ColumnId))
                                    .OrderBy(tr => tr.Order)
                ).Select(tr => tr.Id).ToList();

            ArchiveAllTasks(taskIdsToArchive);
        }

        /// <summary>
        /// Moves every top-level task in currentLane's columns across the row to the first column
        /// of the target lane. The tasks go into the row's section row whose SectionId matches the
        /// target lane's section. First() throws if the lane has no columns or no such section row
        /// exists.
        /// </summary>
        void ExecuteMoveToLaneCommand(BoardSectionRow sectionRow, BoardLane currentLane, BoardRow row,  
            BoardLane tagetLane)
        {
            if (currentLane == null) return;

            var toColumnId = tagetLane.OrderedColumns.First().Id;
            var toSectionRowId = row.OrderedSectionRows.First(sr => sr.SectionId == tagetLane.SectionId).Id;

            // taskRefIds holds the TaskReference objects themselves, kept in Order within each
            // section row.
            var taskRefIds = row.OrderedSectionRows
                .SelectMany(sr => sr.TaskReferences
                       .Where(tr => tr.Task.ParentTask == null && currentLane.Columns.Any(c => c.Id == tr.ColumnId))
                       .OrderBy(tr => tr.Order)
                       ).ToArray();

            // MoveTasks is skipped when the lane holds no top-level tasks.
            if (taskRefIds.Length > 0)
                MoveTasks(taskRefIds, toColumnId, toSectionRowId);
        }
        #endregion
    }
}
