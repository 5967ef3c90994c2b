/*
 * Builds the view models behind a board's task cards and task detail panel, including fields,
 * subtasks, comments, attachments, activities and change logs. BuildTaskDetailsViewModel is the
 * entry point: it copies task data onto a new TaskDetailsViewModel, then calls
 * BuildFieldsForDetails, BuildTaskActivitiesViewModel and BuildTaskDetailsCommands. It then binds
 * subtasks and attachments to the task's own collections and subscribes to activity and subtask
 * events. The returned handlers and tokens are stored in controller fields shared with the rest of
 * the partial class, so each new details build replaces the references held from the previous one.
 * Subtask rows stay in step with their Task through ExpressionHelper.MonitorObject.
 */
using Velrevio.Common.Utils;
using Velrevio.TFS;
using Velrevio.Model.Data;
using Velrevio.Model.Events;
using Velrevio.Common.Events;
using Velrevio.Common.Events.TimeTracker;
using Velrevio.Common.Localization;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Velrevio.Common;
using Velrevio.Model;
using Velrevio.Model.Utils;
using Velrevio.Nui.Behaviors;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;
using Velrevio.BoardModule.Attachments;
using Velrevio.BoardModule.Events;
using SUT.PrintEngine.Utils;
using Velrevio.BoardModule.Views;
using Velrevio.BoardModule.ViewModels;
using Velrevio.BoardModule.BoardUtils;

namespace Velrevio.BoardModule
{
    public partial class BoardController
    {
        /// <summary>
        /// Copies the board's visibility toggles onto one task view model as plain values, so a
        /// later change on the board is not carried over by this method.
        /// </summary>
        private void MapBoardSettings(BoardViewModel boardVM, TaskViewModel taskVM)
        {
            taskVM.ShowStoryComplexity = boardVM.ShowStoryComplexity;
            taskVM.ShowStoryHours = boardVM.ShowStoryHours;
            taskVM.ShowTaskComplexity = boardVM.ShowTaskComplexity;
            taskVM.ShowTaskHours = boardVM.ShowTaskHours;
            taskVM.ShowCategoryColor = boardVM.ShowCategoryColor;
            taskVM.AutoCollapseTasks = boardVM.AutoCollapseTasks;
        }

        /// <summary>
        /// Sets the task's column from the in-memory context. If the result is empty, a background
        /// task retries up to 10 times at 20 ms intervals, about 200 ms at most, and stops at the
        /// first non-empty name. If no name ever appears, Column stays empty.
        /// </summary>
        private void BindTaskState(TaskViewModel taskVM, IObjectContext objectContext, Task task, TaskReference taskReference)
        {
            taskVM.Column = BoardStructureHelper.GetColumnNameForTask(_context.MemoryContext, task, taskReference);
            if (String.IsNullOrEmpty(taskVM.Column))
            {
                // The retry runs off the calling thread, so BindTaskState returns at once and
                // Column may be assigned later from a worker thread.
                System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    var counter = 0;
                    // With no column found, the loop runs 10 sleeps of 20 ms and then exits
                    // because counter reaches 10.
                    while (String.IsNullOrEmpty(taskVM.Column) && counter < 10)
                    {
                        System.Threading.Thread.Sleep(20);
                        taskVM.Column = BoardStructureHelper.GetColumnNameForTask(_context.MemoryContext, task, taskReference);
                        counter++;
                    }                    

                });
            }
        }

        /// <summary>
        /// An explicit taskReference wins. Otherwise the first active TaskReference with this
        /// TaskId is used, then the first ArchivedTaskReference. The result is Guid.Empty when
        /// neither exists.
        /// </summary>
        private Guid GetReferenceId(Guid taskId, TaskReference taskReference = null)
        {
            var id = Guid.Empty;

            if (taskReference != null)
                id = taskReference.Id;
            else
            {
                var reference = _context.MemoryContext.GetRepository<TaskReference>().Find(tr => tr.TaskId.Equals(taskId)).FirstOrDefault();
                if (reference == null)
                {
                    // Archived references are searched only when no active reference matches, so
                    // an active reference takes priority over an archived one with the same
                    // TaskId.
                    var tra = _context.MemoryContext.GetRepository<ArchivedTaskReference>().Find(tr => tr.TaskId.Equals(taskId)).FirstOrDefault();
                    if (tra != null)
                        id = tra.Id;
                }
                else
                    id = reference.Id;
            }

            return id;
        }

        /// <summary>
        /// Either the integer "SourceId" read from syncId or the local item id is returned as text,
        /// so a synced item and a local item can show the same kind of number.
        /// </summary>
        public static string GetTaskID(bool isIntegration, string taskId, string syncId)
        {
            //we want to show TFS ID if item is Synced from TFS, otherwise we show ItemId from Velrevio Board
            if (isIntegration && !string.IsNullOrEmpty(syncId))
            {
                var id = SyncHelpers.GetSyncParameter<int>(syncId, "SourceId");
                return id.ToString();
            }
            else
            {
                // An item id of "0" shows as blank. For example, GetTaskID(false, "0", null)
                // returns "" and GetTaskID(false, "42", null) returns "42".
                return taskId == "0" ? string.Empty : taskId;
            }
        }

        /// <summary>
        /// Creates a card field view model whose Name and Value are tied to the TaskField through
        /// ExpressionHelper.Bind instead of being copied once.
        /// </summary>
        private TaskFieldForCardVM BuildTaskFieldForCardVM(TaskField tf)
        {
            var tfVM = new TaskFieldForCardVM();
            ExpressionHelper.Bind(() => tfVM.Name, () => tf.Name, tfVM, tf);
            ExpressionHelper.Bind(() => tfVM.Value, () => tf.Value, tfVM, tf);

            return tfVM;
        }

        /// <summary>
        /// Builds one subtask row. Properties are copied now and copied again by
        /// MapSubtaskProperties whenever MonitorObject reports a change on the task. Every command
        /// closes over both this subtask and the parent details model.
        /// </summary>
        private SubtaskViewModel BuildSubTaskViewModel(TaskDetailsViewModel detailsVM, Task t)
        {
            var subtaskVM = new SubtaskViewModel();
            MapSubtaskProperties(t, subtaskVM);
            ExpressionHelper.MonitorObject(t, (Task task) => MapSubtaskProperties(task, subtaskVM));
            subtaskVM.Task = t;
            // Whether the subtask counts as integrated is decided by its own SyncId, not by the
            // board, so any synced subtask shows its source id.
            subtaskVM.TfsId = GetTaskID(!string.IsNullOrEmpty(t.SyncId), t.ItemId.ToString(), t.SyncId);
            subtaskVM.IsIdVisible = UserSettings.ShowTaskID;
            subtaskVM.IsDefaultText = Task.NewTaskName == t.Name;
            subtaskVM.DeepLinkCommand = new DelegateCommand<TaskViewModel>(o => ExecuteDeepLink(_board.Id, t.SyncId), o => CanExecuteDeepLink());
            // Before switching to the subtask, UpdateTaskIfRequired handles the parent's details.
            // The subtask's details then open on a freshly built TaskViewModel.
            subtaskVM.ShowDetailsCommand = new DelegateCommand<FrameworkElement>(o =>
            {
                UpdateTaskIfRequired(detailsVM, detailsVM.TaskVM);
                ExecuteShowDetailsCommand(BuildTaskViewModel(null, t, true, true, null), t);
            });
            subtaskVM.RenameCommand = new DelegateCommand<string>(s => ExecuteRenameSubtaskCommand(t, s));
            subtaskVM.SelectTaskCommand = new DelegateCommand<string>(s => detailsVM.SelectedSubtask = subtaskVM);
            // Deletion goes by the row's ID, which MapSubtaskProperties keeps equal to the task's
            // Id.
            subtaskVM.DeleteSubtaskCommand = new DelegateCommand<object>(o => ExecuteRemoveSubtaskCommand(subtaskVM.ID, detailsVM));
            subtaskVM.CompleteSubtaskCommand = new Command<object>(o => ExecuteCompleteSubtaskCommand(t), o => CanExecuteCompleteSubtaskCommand(t));
            subtaskVM.UncompleteSubtaskCommand = new Command<object>(o => ExecuteUnCompleteSubtaskCommand(t), o => CanExecuteUnCompleteSubtaskCommand(t));

            return subtaskVM;
        }

        /// <summary>
        /// Copies the four values a subtask row shows. It runs once at build time and again on each
        /// monitored change.
        /// </summary>
        private void MapSubtaskProperties(Task task, SubtaskViewModel subtaskVM)
        {
            subtaskVM.Name = task.Name;
            subtaskVM.Color = task.Color;
            subtaskVM.ID = task.Id;
            subtaskVM.IsComplete = task.IsComplete;
        }

        /// <summary>
        /// previousDetails is passed only to the navigate-back command, so that command can return
        /// to the details shown before this one.
        /// </summary>
        private TaskDetailsViewModel BuildTaskDetailsViewModel(Task task, TaskViewModel taskVM, TaskDetailsViewModel previousDetails)
        {
            var detailsVM = new TaskDetailsViewModel();
            detailsVM.IsSpellCheckEnabled = UserSettings.IsSpellCheckEnabled;
            detailsVM.TaskVM = taskVM;
            taskVM.IsHTMLDescriptionDisabled = _board.DisableHtmlInDescription;
            SyncDetailsToTaskVM(detailsVM, taskVM);
            detailsVM.CreatedBy = GetCreatedBy(task.CreatedBy);
            detailsVM.CreatedDate = task.CreatedDate;
            _filter.TryFilterTaskVm(taskVM);
            // Refreshes each cached member's team visibility from the workspace. Single throws if
            // a cached member has no matching workspace member, or has more than one.
            _workspaceMembers.Do(wm => wm.IsVisibleInTeam = _context.Workspace.Members.Single(m => m.UserId.Equals(wm.UserId)).IsVisibleInTeam);
            detailsVM.Users = _workspaceMembers;
            detailsVM.TaskColors = _colors;
            detailsVM.IsIntegrated = !string.IsNullOrEmpty(_board.IntegrationUrl);
            // Integer percentage of completed subtasks, guarded against division by zero. For
            // example, 3 of 4 complete gives 300 / 4 = 75, 1 of 3 truncates to 33, and no subtasks
            // gives 0.
            detailsVM.SubtasksProgress = task.ChildTasks.Count() != 0 ? task.ChildTasks.Count(ct => ct.IsComplete) * 100 / task.ChildTasks.Count() : 0;
            detailsVM.AllSubtasks = task.ChildTasks.Count();
            detailsVM.CompletedSubtasks = task.ChildTasks.Count(ct => ct.IsComplete);
            detailsVM.DisableHtmlInDescription = _board.DisableHtmlInDescription;
            // Change logs are built only when DataLoadProgress equals exactly 1. Before that,
            // IsDataLoaded is false and TaskChanges stays unset.
            detailsVM.IsDataLoaded = SynchronizationContext.DataLoadProgress == 1;
            var currentUserAsMember =
                _context.MemoryContext.GetRepository<WorkspaceMember>().Find(m => m.UserId.Equals(_context.ClientContext.CurrentUser.Id)).FirstOrDefault();
            // The current user follows the task when their workspace member record holds a task
            // map for this task id. If there is no member record, the task counts as not followed.
            detailsVM.IsFollowed = currentUserAsMember != null && currentUserAsMember.TaskMaps.Any(t => t.TaskId.Equals(task.Id));

            // The count is only sent to the trace event, and it is computed even when change logs
            // are not built.
            var changeLogCount = _context.MemoryContext.GetRepository<TaskChangeLog>().Find(tcl => tcl.TaskId == task.Id).Count();
            _eventAggregator.GetEvent<TraceEvent>().Publish($"Changelogs for item #{task.ItemId}, count: {changeLogCount}");
            if (detailsVM.IsDataLoaded)
                detailsVM.TaskChanges = ChangeLogProvider.BuildTaskChangelogs(task, _context);

            BuildFieldsForDetails(detailsVM, task);
            BuildTaskActivitiesViewModel(detailsVM, task);
            BuildTaskDetailsCommands(detailsVM, taskVM, task, previousDetails);
            // Comments are built once here, and the tracker below rebuilds them each time the
            // task's Comments collection changes.
            TaskDetails.TaskDetailsCommanding.BuildCommentsVM(task, detailsVM, taskVM, _board, _context, _unity, _detailsPopup);

            _commentsHandler = task.Comments.Track(() => TaskDetails.TaskDetailsCommanding.BuildCommentsVM(task, detailsVM, taskVM, _board, _context, _unity, _detailsPopup));
            // Subtask rows mirror OrderedChildTasks, each built through BuildSubTaskViewModel with
            // this details model.
            _subtasksHandler = detailsVM.SubTasks.BindCollection(task.OrderedChildTasks, t => BuildSubTaskViewModel(detailsVM, t));
            // Each attachment row reports transfer progress into the same
            // AttachmentsTransferPercents property that the attachment commands use.
            _attachmentsHandler = detailsVM.Attachments.BindCollection(task.Attachments, (Attachment a) => _unity.Resolve<AttachmentsController>().BuildAttachmentVM(_context, a, p => { detailsVM.AttachmentsTransferPercents = p; }));            
            // The filter limits the rebuild to events carrying this task's id, and
            // ThreadOption.UIThread delivers it on the UI thread. The false argument makes Prism
            // hold the handler only weakly.
            _activitiesUpdatedToken = _eventAggregator.GetEvent<ActivitiesUpdatedEvent>()
                .Subscribe(guid => BuildTaskActivitiesViewModel(detailsVM, task), ThreadOption.UIThread, false, g => g.Equals(task.Id));
            // Every SubtaskStateEvent triggers a progress refresh for this details view, whatever
            // the event's payload.
            _taskStateChangedToken = _eventAggregator.GetEvent<SubtaskStateEvent>().Subscribe(o => RenewStateFroSubtaskProgressBar(detailsVM, task));

            return detailsVM;
        }

        /// <summary>
        /// Publishes a SortFieldsEvent so that a subscriber can fill OrderedResults with field
        /// names in display order. Those names are then matched against the task's fields, and
        /// names with no matching field are skipped.
        /// </summary>
        private void BuildFieldsForDetails(TaskDetailsViewModel detailsVM, Task task)
        {
            var fieldsArgs = new SortFieldsEventArgs
            {
                SyncId = task.SyncId,
                BoardId = _board.Id
            };

            _eventAggregator.GetEvent<SortFieldsEvent>().Publish(fieldsArgs);
            var fields = new List<TaskFieldVM>();
            // If nothing fills OrderedResults, Fields keeps its earlier value instead of being
            // emptied.
            if (fieldsArgs.OrderedResults != null)
            {
                foreach (string fieldName in fieldsArgs.OrderedResults)
                {
                    // SingleOrDefault throws if the task holds two fields with the same name.
                    TaskField field = task.Fields.SingleOrDefault(f => f.Name == fieldName);
                    if (field != null) fields.Add(TaskDetails.TaskDetailsBuilders.BuildTaskFieldVM(field, _board, _unity, _context));
                }
                detailsVM.Fields = new ObservableCollection<TaskFieldVM>(fields);
            }
        }

        /// <summary>
        /// Wires the details commands. Each lambda captures this task, taskVM and detailsVM, so a
        /// command keeps acting on them for as long as it is held. The method ends by subscribing
        /// to the task's PropertyChanged.
        /// </summary>
        private void BuildTaskDetailsCommands(TaskDetailsViewModel detailsVM, TaskViewModel taskVM, Task task, TaskDetailsViewModel previousDetailsVM = null)
        {
            var attachmentsController = _unity.Resolve<AttachmentsController>();

            detailsVM.HideDetailsCommand = new Command<object>(o => ExecuteHideDetailsCommand(true, Guid.Empty, taskVM),
                                                               o => CanExecuteHideDetailsCommand(detailsVM));
            detailsVM.AddTaskActivityCommand = new DelegateCommand<object>(o => ExecuteAddTaskActivityCommand(taskVM),
                                                                           o => CanExecutenAddTaskActivityCommand(taskVM));
            detailsVM.AddAlertCommand = new DelegateCommand<object>(o =>
            {
                // A new alert starts as the localized "BlockerPanel.EnterAlert" text, and the
                // remove command sets Alert back to null.
                taskVM.Alert = ResourceManager.Current.GetString("BlockerPanel.EnterAlert");
                _eventAggregator.GetEvent<AnalyticsEvent>().Publish(new AnalyticsEventArgs
                {
                    Title = "Board",
                    Url = "Board/TaskDetails/AddAlert"
                });
            });
            detailsVM.RemoveAlertCommand = new DelegateCommand(() =>
            {
                detailsVM.TaskVM.Alert = null;
                _eventAggregator.GetEvent<AnalyticsEvent>().Publish(new AnalyticsEventArgs
                {
                    Title = "Board",
                    Url = "Board/TaskDetails/RemoveAlert"
                });
            });
            detailsVM.ManageTeamCommand = new DelegateCommand(() => ExecuteManageTeam(taskVM));
            detailsVM.MinusToEstimationCommand = new Command<object>(o => ExecuteMinusToEstimation(taskVM),
                                                                     o => CanExecuteMinusToEstimation(taskVM));
            detailsVM.PlusToEstimationCommand = new DelegateCommand(() => ExecutePlusToEstimation(taskVM));
            detailsVM.MinusToComplexityCommand = new Command<object>(o => ExecuteMinusToComplexity(taskVM),
                                                                     o => CanExecuteMinusToComplexity(taskVM));
            detailsVM.PlusToComplexityCommand = new DelegateCommand(() => ExecutePlusToComplexity(taskVM));
            detailsVM.AddAttachmentCommand = new DelegateCommand<string>(filename =>
            {
                // Upload progress is written to AttachmentsTransferPercents on this details model.
                attachmentsController.AddAttachment(_context, task.Id, _context.ClientContext.CurrentUser.Id, filename, p => { detailsVM.AttachmentsTransferPercents = p; });
                _eventAggregator.GetEvent<AnalyticsEvent>().Publish(new AnalyticsEventArgs
                {
                    Title = "Board",
                    Url = "Board/TaskDetails/AddAttachment"
                });
            });
            detailsVM.RemoveDueDateCommand = new DelegateCommand(() =>
            {
                detailsVM.TaskVM.DueDate = null;
                _eventAggregator.GetEvent<AnalyticsEvent>().Publish(new AnalyticsEventArgs
                {
                    Title = "Board",
                    Url = "Board/TaskDetails/RemoveDueDate"
                });
            });
            detailsVM.SaveAttachmentCommand = new Command<object>(o =>
            {
                attachmentsController.SaveAttachment(_context, detailsVM.SelectedAttachment, p => { detailsVM.AttachmentsTransferPercents = p; });
                _eventAggregator.GetEvent<AnalyticsEvent>().Publish(new AnalyticsEventArgs
                {
                    Title = "Board",
                    Url = "Board/TaskDetails/SaveAttachment"
                });
            }, o => detailsVM.SelectedAttachment != null);
            detailsVM.DeleteAttachmentCommand = new Command<object>(o =>
            {
                attachmentsController.DeleteAttachment(_context, detailsVM.SelectedAttachment, task.Id);
                _eventAggregator.GetEvent<AnalyticsEvent>().Publish(new AnalyticsEventArgs
                {
                    Title = "Board",
                    Url = "Board/TaskDetails/DeleteAttachment"
                });
                // The selection is cleared after a delete, so the save, delete and update
                // commands, which all require a selected attachment, stop being executable.
                detailsVM.SelectedAttachment = null;
            }, o => detailsVM.SelectedAttachment != null);
            detailsVM.UpdateAttachmentCommand = new Command<object>(o =>
                attachmentsController.UpdateAttachment(_context, detailsVM.SelectedAttachment, task.Id, _context.ClientContext.CurrentUser.Id, p => { detailsVM.AttachmentsTransferPercents = p; })
                , o => detailsVM.SelectedAttachment != null && detailsVM.SelectedAttachment.HasChanges);

            // previousDetailsVM defaults to null and is handed unchanged to both the execute and
            // can-execute checks.
            detailsVM.NavigateBackCommand = new Command<object>(o => ExecuteNavigateBackCommand(previousDetailsVM),
                                                                o => CanExecuteNavigateBackCommand(previousDetailsVM));
            detailsVM.AddComment = new Command<object>(o => TaskDetails.TaskDetailsCommanding.ExecuteAddComment(taskVM, detailsVM, _unity, _context, _detailsPopup, _workspaceMembers),
              o => TaskDetails.TaskDetailsCommanding.CanExecuteAddComment(taskVM, _context.ClientContext.CurrentUser.Id, _workspaceMembers));


            detailsVM.AddSubtaskCommand = new DelegateCommand<object>(o => ExecuteAddSubtaskCommand(detailsVM, task));
            detailsVM.DropSubtaskCommand = new ListDropCommand(ExecuteDropSubtaskCommand, CanExecuteDropSubtaskCommand);
            detailsVM.SendTaskToMail = new DelegateCommand(() => ExecuteOpenTaskToOutlook(task, _board.Name, taskVM.Description, taskVM.DueDate));
            detailsVM.ReloadDetails = new DelegateCommand(() => ExecuteReloadDetails(task, taskVM, detailsVM));
            detailsVM.CloseHasChangedNotification = new DelegateCommand(() => detailsVM.HasChanged = false);

            detailsVM.FollowTaskCommand = new DelegateCommand(() => TaskDetails.TaskDetailsCommanding.ExecuteFollowTask(detailsVM, _context, _eventAggregator, task.Id, _context.ClientContext.CurrentUser.Id));
            detailsVM.UnfollowTaskCommand = new DelegateCommand(() => TaskDetails.TaskDetailsCommanding.ExecuteUnfollowTask(detailsVM, _context, _eventAggregator, task.Id, _context.ClientContext.CurrentUser.Id));

            // The handler is kept in a field as well as attached to the task's PropertyChanged, so
            // the same delegate instance stays reachable from the controller.
            _taskPropertyChangedHandler = (o, e) => Task_PropertyChanged(task, detailsVM, e);
            task.PropertyChanged += _taskPropertyChangedHandler;
        }

        /// <summary>
        /// Any task property change except CategoryId or AssignedToId sets HasChanged.
        /// CloseHasChangedNotification sets it back to false.
        /// </summary>
        private void Task_PropertyChanged(Task task, TaskDetailsViewModel taskDetailsVM, PropertyChangedEventArgs args)
        {
            if (args.PropertyName != "CategoryId" && args.PropertyName != "AssignedToId")
                taskDetailsVM.HasChanged = true;
        }

        /// <summary>
        /// Finds the first user whose Name matches and returns "Firstname Lastname" joined by a
        /// single space. An unknown name yields an empty string.
        /// </summary>
        private string GetCreatedBy(string createdByUserName)
        {
            User creatdBy = _context.MemoryContext.GetRepository<User>().Find(u => u.Name.Equals(createdByUserName)).FirstOrDefault();
            if (creatdBy != null)
                return creatdBy.Firstname + ' ' + creatdBy.Lastname;
            return String.Empty;
        }
    }
}
