/*
 * Handles board commands and their enable checks: paste, hour and story point edits, subtask
 * drops, sending a task by mail, archiving, and syncing task details. Most CanExecute predicates
 * fill an event args object, publish it through the event aggregator and return the Result that
 * subscribers left in it, so other modules can veto an action. Paste checks for overflow on the
 * calling thread and then continues in Task.Run, sending each board change back to the UI
 * dispatcher and copying child tasks recursively. Archiving first resolves a task reference id
 * through TryGetReferenceId, which may add a reference before returning its id.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Velrevio.Model;
using Velrevio.Model.Commands.TaskCommands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Unity;
using System.Windows;
using System.Windows.Media;
using Velrevio.Common;
using Microsoft.Practices.Prism.Regions;
using System.Windows.Controls;
using System.Windows.Forms;
using Velrevio.Common.Events.TimeTracker;
using Velrevio.Model.Commands.AttachmentCommands;
using Velrevio.Common.Events;
using Velrevio.Model.Events;
using Velrevio.Common.Localization;
using Velrevio.Common.Utils;
using Velrevio.ImportExport;
using Velrevio.BoardModule.Views;
using System.Threading;
using System.Windows.Threading;
 using Velrevio.BoardModule.BoardUtils;
using SUT.PrintEngine.Utils;
 using Velrevio.BoardModule.ViewModels;
 using Velrevio.Model.DTOs;
 using Velrevio.Nui.Behaviors;
 using Velrevio.Ribbon.Events;
using Velrevio.BoardModule.Commands;
using Velrevio.BoardModule.Attachments;
using Task = Velrevio.Model.Task;

namespace Velrevio.BoardModule {
    public partial class BoardController {

        #region CanExectue
        #region MInus, Paste

        /// <summary>
        /// Finds the lane, section and row of the target cell and asks the overflow validator about
        /// them in order: row, then section, then lane. Whenever a check comes back false the paste
        /// stops. The clipboard task is read through CopyPasteController.Paste before any of these
        /// checks ends the method. The insertion itself runs in the background, so this method
        /// returns before the task is on the board.
        /// </summary>
        void ExecutePasteCommand( SectionRowColumnViewModel sectionRowColumnVM, TaskViewModel vm, bool pasteWithChildTasks )
        {
            // Get parenting specificties of new task
            LaneViewModel laneVM = _vmService.FindLane(sectionRowColumnVM.ColumnId);
            SectionViewModel sectionVW = _vmService.FindSection(laneVM.Id);
            RowViewModel rowVM = _vmService.FindRow(sectionRowColumnVM);

            // Check/confirm overflow
            string overflowMessage = ResourceManager.Current.GetString("BoardControllerCommanding.OverflowMsg2");

            // As the result is read below, null means the row check reached no decision and the
            // section check follows, false stops the paste, and true lets it go on.
            bool? rowOverflowValidation = _overFlowValidator.CheckForRowOverflow(rowVM, 1, overflowMessage);
            Task pastedTask = CopyPasteController.Paste();


            // For new tasks, the assigned to needs to be added from the database, because the assigned is not populated
            WorkspaceMember assignedTo = null;
            // The assignee is looked up by id in the memory repository. If no member matches,
            // assignedTo stays null, the pasted task goes in unassigned, and the lane check treats
            // it as not belonging to the current user.
            if (pastedTask.AssignedToId.HasValue)
                assignedTo =
                    _context.MemoryContext.GetRepository<WorkspaceMember>()
                        .Find(m => m.Id == pastedTask.AssignedToId.Value)
                        .FirstOrDefault();


            if (!rowOverflowValidation.HasValue)
            {
                // The section result uses the same three states as the row result. Only a null
                // here leads to the lane check, which is told whether the assignee is the current
                // user.
                bool? sectionOverflowValidation = _overFlowValidator.CheckForSectionOverflow(sectionVW, 1, overflowMessage);
                if (sectionOverflowValidation.HasValue)
                {
                    if (!sectionOverflowValidation.Value)
                        return;
                }
                else
                {
                    // If there are no row/section height overflows, check lane overflow
                    if (!_overFlowValidator.CheckForLaneOverflow(laneVM, 1, assignedTo != null && assignedTo.UserId.Equals(_context.ClientContext.CurrentUser.Id), overflowMessage))
                        return;
                }
            }
            else
            {
                // If there is a row overflow, return when dialog was denied
                if (!rowOverflowValidation.Value)
                    return;
            }

            // From here on, work that touches the board goes through
            // Application.Current.Dispatcher.Invoke. Only the lookups and the waits run on the
            // pool thread.
            System.Threading.Tasks.Task.Run(() =>
            {
                int insertIndex = 0;
                // With no target task the paste goes to index 0. Otherwise it takes the position
                // of the target task in the cell's Tasks list.
                if (vm != null)
                    insertIndex = sectionRowColumnVM.Tasks.IndexOf(vm);


                Guid? memberId = null;
                if (assignedTo != null)
                    memberId = assignedTo.Id;
                Guid? categoryId = null;
                
                // A category is kept only if an entry with that id still exists in the memory
                // repository. Otherwise the task is pasted with no category.
                if (pastedTask.CategoryId.HasValue)
                {
                    Category category =
                        _context.MemoryContext.GetRepository<Category>()
                            .Find(c => c.Id == pastedTask.CategoryId.Value)
                            .FirstOrDefault();
                    if (category != null)
                        categoryId = category.Id;
                }
               

                // The clipboard task gets a fresh id before AddTaskToBoardCI runs. The same
                // object, holding this new id, is later the parent handed to CopyChildTasks.
                pastedTask.Id = Guid.NewGuid();
                var valueToPaste = pastedTask;
                var insertIndexToPaste = insertIndex; 

                // Paste task
                Guid taskId = System.Windows.Application.Current.Dispatcher.Invoke<Guid>(() =>
                {
                    // The Guid that AddTaskToBoardCI.Do returns becomes taskId. That value goes
                    // unchanged to CopyChildTasks as its parentSectionRowId argument and from
                    // there to every AddSubtask call.
                    return new AddTaskToBoardCI(_context, _eventAggregator).Do(valueToPaste.Id, _board.Id, valueToPaste.Name,
                     _board.WorkspaceId, sectionRowColumnVM.ColumnId,
                     sectionRowColumnVM.SectionRowId, memberId, categoryId,
                     null, valueToPaste.Description, valueToPaste.StoryPoints, valueToPaste.Estimation, valueToPaste.Color, insertIndexToPaste,
                     valueToPaste.DueDate, valueToPaste.Alert, false, valueToPaste.StartDate,
                     valueToPaste.EndDate, true);

                });

                if (pasteWithChildTasks)
                {
                    // The background thread waits 50 ms after the add and before copying the child
                    // tasks.
                    System.Threading.Thread.Sleep(50);
                    CopyChildTasks(pastedTask, taskId);
                }


                // Analytics is published from the background thread once the task and any children
                // have been added.
                _eventAggregator.GetEvent<AnalyticsEvent>().Publish(new AnalyticsEventArgs { Title = "Board", Url = "Board/Tasks/PasteTask" });
            });


        }

        /// <summary>
        /// Works depth first with CopyChildTaskForPaste, passing the same parentSectionRowId at
        /// every level. For a task A with children B and D, where B has a child C, the subtasks are
        /// added in the order B, C, D.
        /// </summary>
        private void CopyChildTasks(Task parentTask, Guid parentSectionRowId)
        {
            foreach (Task childTask in parentTask.ChildTasks)
            {
             
                CopyChildTaskForPaste(parentTask, childTask, parentSectionRowId);
                
            }

        }

        /// <summary>
        /// Each child gets a new id and is added under its parent on the UI thread. The pool thread
        /// then waits 50 ms before going on to that child's own children. Counting the wait in
        /// ExecutePasteCommand, a pasted tree with three descendants sleeps 4 × 50 = 200 ms in all.
        /// </summary>
        private void CopyChildTaskForPaste(Task parent, Task childTask, Guid parentSectionRowId)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
              
                childTask.Id = Guid.NewGuid();
                AddSubtask(parent, childTask, parentSectionRowId);
            });

            

            Thread.Sleep(50);
            CopyChildTasks(childTask, parentSectionRowId);
        }

        /// <summary>
        /// Parsing with the invariant culture means "1.5" is one and a half hours in every locale.
        /// A string that is not a number makes double.Parse throw before the view model is touched.
        /// CanExecuteChangeHoursCommand parses the same way.
        /// </summary>
        private void ExecuteChangeHoursCommand(TaskViewModel vm, string value)
        {
            vm.EstimationHoursDouble = double.Parse(value, CultureInfo.InvariantCulture);
            UpdateTask(vm.Id, vm);
            _eventAggregator.GetEvent<AnalyticsEvent>().Publish(new AnalyticsEventArgs { Title = "Board", Url = "Board/Tasks/ChangeHoursForTask" });
        }

        /// <summary>
        /// Works like ExecuteChangeHoursCommand but for story points, with the same invariant
        /// parsing and the same exception on bad input.
        /// </summary>
        private void ExecuteChangeStoryPointsCommand(TaskViewModel vm, string value)
        {
            vm.StoryPoints = double.Parse(value, CultureInfo.InvariantCulture);
            UpdateTask(vm.Id, vm);
            _eventAggregator.GetEvent<AnalyticsEvent>().Publish(new AnalyticsEventArgs { Title = "Board", Url = "Board/Tasks/ChangeStoryPointsForTask" });
        }

        /// <summary>
        /// Anything that is not a SubtaskViewModel is ignored and returns an empty DropResult.
        /// </summary>
        public DropResult ExecuteDropSubtaskCommand(Object dropedObject, int insertIndex)
        {
            var subtaskVM = dropedObject as SubtaskViewModel;
            if (subtaskVM == null)
                return new DropResult(null);

            // SingleOrDefault throws if the board holds more than one reference to this task.
            var tr = _board.TaskReferences.SingleOrDefault(r => r.TaskId.Equals(subtaskVM.Task.Id));

            // If the subtask also sits on the board in a section row that holds more than one
            // reference, the drop is handled as an ordinary task drop into that cell. Otherwise
            // only its order among the subtasks changes.
            if (tr != null && tr.SectionRow != null && tr.SectionRow.TaskReferences.Count() > 1)
                return DropTask(_vmService.FindTaskContainer(tr.SectionRowId, tr.ColumnId), _vmService.FindTaskVM(subtaskVM.Task.Id), insertIndex);

            new RearrangeSubtaskCI(_context, _eventAggregator).Do(subtaskVM.ID, insertIndex);
            return new DropResult(null);
        }

        /// <summary>
        /// Shows the loader, downloads all of the task's attachments, and in the continuation hands
        /// the task, its assignee email, category name, id and file URLs to the export controller.
        /// </summary>
        private void ExecuteOpenTaskToOutlook(Task task, string boardName, string description, DateTime? dueDate)
        {
            _eventAggregator.GetEvent<ShowLoaderEvent>().Publish(ResourceManager.Current.GetString("sending_task_as_mail"));
            _unity.Resolve<AttachmentsController>().DownloadAllAttachmentsForTask(_context, task).ContinueWith(result =>
            {
                try
                {
                    // A failed download is rethrown here so that it takes the catch path. That
                    // path hides the loader and then rethrows inside the continuation.
                    if (result.Result.Exception != null)
                        throw result.Result.Exception;

                    string assignedToEmail = task.AssignedTo != null ? task.AssignedTo.Email : String.Empty;
                    string categoryName = task.Category != null ? task.Category.Name : String.Empty;

                    // GetTaskID is told whether a SyncId is set and gets both the item id and the
                    // SyncId to choose from.
                    string syncId = GetTaskID(string.IsNullOrEmpty(task.SyncId) == false, task.ItemId.ToString(), task.SyncId);

                    _unity.Resolve<ExportWizzardController>().ExportTaskToOutlook(task, boardName, syncId, assignedToEmail, dueDate, categoryName, description,
                        result.Result.FileUrls,  _context.WorkspaceUrl);
                }
                catch (Exception ex)
                {
                    _eventAggregator.GetEvent<HideLoaderEvent>().Publish(null);
                    throw ex;
                }
                _eventAggregator.GetEvent<HideLoaderEvent>().Publish(null);
                _eventAggregator.GetEvent<AnalyticsEvent>().Publish(new AnalyticsEventArgs { Title = "Board", Url = "Board/TaskDetails/ExportTaskToMail" });
            });

        }

        /// <summary>
        /// Single throws if no task with this id is in the memory repository.
        /// </summary>
        private void ExecuteArchiveTask(Guid taskId)
        {
            var task = _context.MemoryContext.GetRepository<Task>().Single(t => t.Id == taskId);
            var vm = _vmService.FindTaskVM(taskId);
            ExecuteArchiveTaskCommand(task, vm);
        }

        /// <summary>
        /// The order of steps matters. Focus moves to a sibling or the parent first, then the
        /// details view is hidden, then any time tracking is stopped. After that the reference id
        /// is resolved, possibly adding a reference, and only then is the archive command run and
        /// the view model marked deleted.
        /// </summary>
        private void ExecuteArchiveTaskCommand(Task task, TaskViewModel vm)
        {

            TaskViewModel siblingOrParent = _vmService.FindSiblingOrParent(task.Id);
            if (siblingOrParent != null)
                _eventAggregator.GetEvent<ActivateTaskEvent>().Publish(siblingOrParent.Id);

            ExecuteHideDetailsCommand(false, Guid.Empty, vm);
            if (vm.Tracking)
                ExecuteStopTrackingTaskCommand(task, vm);

            // This checks descendants only when the task itself was not the one being tracked
            // above.
            if (_timeTrackerState.HasActiveTask)
                StopSubTaskIfTracking(task);

            Guid referenceId = TryGetReferenceId(task.Id, vm.TaskReferenceId);

            new ArchiveTaskCI(_context, _eventAggregator).Do(referenceId, true);

            vm.IsDeleted = true;
            _eventAggregator.GetEvent<AnalyticsEvent>().Publish(new AnalyticsEventArgs { Title = "Board", Url = "Board/Tasks/ArchiveTask" });
        }

        private Boolean CanExecuteNavigateBackCommand(TaskDetailsViewModel previousDetails)
        {
            return previousDetails != null;
        }

        #endregion

        /// <summary>
        /// Goes down through the child tasks. When a child's id matches the tracked task id, it
        /// publishes TaskStopTrackingEvent carrying task, which is the parent of the matching
        /// child, and does not go further down that branch.
        /// </summary>
        private void StopSubTaskIfTracking(Task task)
        {
            task.ChildTasks.Do(tc =>
            {
                if (tc.Id.Equals(_timeTrackerState.TaskId))
                {
                    _eventAggregator.GetEvent<TaskStopTrackingEvent>().Publish(task);
                }
                else
                {
                    StopSubTaskIfTracking(tc);
                }
            });
        }


        /// <summary>
        /// The move is offered only when the target board exists, its first ordered section has at
        /// least one lane, and neither this board nor the target board has an IntegrationUrl.
        /// </summary>
        private Boolean CanExecuteMoveTaskToBoardCommand(Guid? boardId, TaskReference reference)
        {
            if (!boardId.HasValue || reference == null)
                return false;

            Board board =
                _context.MemoryContext.GetRepository<Board>().Find(b => b.Id.Equals(boardId.Value)).FirstOrDefault();
            if (board == null)
                return false;

            var section = board.OrderedSections.FirstOrDefault();
            if (section == null)
                return false;

            if (section.OrderedLanes.FirstOrDefault() == null)
                return false;

            return string.IsNullOrEmpty(_board.IntegrationUrl) && string.IsNullOrEmpty(board.IntegrationUrl);
        }

        /// <summary>
        /// Subscribers to CanDeleteTaskEvent set Result first. When the workspace forces
        /// permissions, that result is replaced by the current member's CanDeleteTasks flag, and a
        /// user who is not a member gets false. The member is matched on UserId, while Take and
        /// Follow match on User.Id.
        /// </summary>
        public Boolean CanExecuteDeleteTask(TaskViewModel vm)
        {
            var e = new CanDeleteTaskEventArgs()
            {
                BoardId = _board.Id,
                TaskId = vm.Id,
                TaskReferenceId = vm.TaskReferenceId
            };
            _eventAggregator.GetEvent<CanDeleteTaskEvent>().Publish(e);

            var currentUserId = _context.ClientContext.CurrentUser.Id;
            var currentUser = _context.MemoryContext.GetRepository<WorkspaceMember>().FirstOrDefault(u => u.UserId.Equals(currentUserId));

            if (_board.Workspace.ForcePermissions)
                e.Result = currentUser != null && currentUser.CanDeleteTasks;

            return e.Result;

        }

        /// <summary>
        /// All of these must hold for a drop: the payload is a task view model whose task exists,
        /// the task is not blocked unless UserSettings allows moving blocked tasks, the target
        /// column and section row exist, and no CanDropTaskEvent subscriber vetoes.
        /// </summary>
        private Boolean CanExecuteDropTask(SectionRowColumnViewModel columnVM, Object o, int i)
        {
            var taskVM = o as TaskViewModel;
            if (taskVM == null)
                return false;

            Task payloadTask = _context.MemoryContext.GetRepository<Task>().Find(t => t.Id.Equals(taskVM.Id)).FirstOrDefault();

            if (payloadTask == null)
                return false;

            if (!string.IsNullOrEmpty(payloadTask.Alert) && !UserSettings.AllowBlockedTaskMove)
                return false;

            BoardSectionRow targetSectionRow =
                _context.MemoryContext.GetRepository<BoardSectionRow>()
                    .Find(sr => sr.Id.Equals(columnVM.SectionRowId))
                    .FirstOrDefault();

            BoardColumn targetColumn =
                _context.MemoryContext.GetRepository<BoardColumn>()
                    .Find(c => c.Id.Equals(columnVM.ColumnId))
                    .FirstOrDefault();

            if (targetColumn == null)
                return false;

            if (targetSectionRow == null)
                return false;

            var e =
                new CanDropTaskEventArgs
                {
                    BoardId = _board.Id,
                    Task = payloadTask,
                    TaskReferenceId = taskVM.TaskReferenceId,
                    TargetColumn = targetColumn,
                    TargetSectionRow = targetSectionRow
                };
            _eventAggregator.GetEvent<CanDropTaskEvent>().Publish(e);
            if (!e.Result)
                return false;

            // Check if the movement of that task is allowed by this boards settings. If not, return false
            if (!_board.AllowChangeParent && targetSectionRow.MasterTaskReference != null && payloadTask.ParentTask != null)
            {
                // Reached only when the board forbids changing parents, the target row belongs to
                // a master task, and the task has a parent. The drop is then allowed only into the
                // row of the task's current parent.
                if (!targetSectionRow.MasterTaskReference.TaskId.Equals(payloadTask.ParentTaskId))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// The view model's row id and the board id are published, and the outcome is entirely what
        /// CanDeleteRowEvent subscribers leave in Result.
        /// </summary>
        public Boolean CanExecuteDeleteRow(RowViewModel vm)
        {
            var e = new CanDeleteRowEventArgs
            {
                BoardId = _board.Id,
                TargetRowId = vm.Id
            };
            _eventAggregator.GetEvent<CanDeleteRowEvent>().Publish(e);

            if (!e.Result)
                return false;

            return true;
        }

        /// <summary>
        /// Same veto pattern as CanExecuteDeleteRow, with the proposed name included so subscribers
        /// can reject it.
        /// </summary>
        public bool CanExecuteRenameRow(RowViewModel vm, string name)
        {
            var e = new CanRenameRowEventArgs
            {
                BoardId = _board.Id,
                TargetRowId = vm.Id,
                Name = name
            };
            _eventAggregator.GetEvent<CanRenameRowEvent>().Publish(e);

            if (!e.Result)
                return false;

            return true;
        }



        /// <summary>
        /// A null view model leaves InsertRowId unset, which is the case the parameterless overload
        /// below sends.
        /// </summary>
        public Boolean CanExecuteAddRow(RowViewModel vm)
        {
            var e = new CanAddRowEventArgs()
            {
                BoardId = _board.Id
            };
            if (vm != null)
                e.InsertRowId = vm.Id;
            _eventAggregator.GetEvent<CanAddRowEvent>().Publish(e);
            if (!e.Result)
                return false;

            return true;

        }

        public bool CanExecuteAddRow()
        {
            return CanExecuteAddRow(null);
        }
        public Boolean CanExecuteUnassignCommand(TaskViewModel taskVM)
        {
            return taskVM.AssignedTo != null;
        }

        /// <summary>
        /// True only while connected, when the current user is a workspace member and the task is
        /// unassigned or assigned to someone else.
        /// </summary>
        public Boolean CanExecuteTakeTaskCommand(TaskViewModel vm)
        {
            Guid currentUserId = _context.ClientContext.CurrentUser.Id;
            WorkspaceMember currentUser =
                _context.MemoryContext.GetRepository<WorkspaceMember>()
                    .Find(m => m.User.Id == currentUserId)
                    .FirstOrDefault();

            bool currentUserIsMember = currentUser != null;

            if (_context.ClientContext.IsConnected && currentUserIsMember &&
                ((vm.AssignedTo == null) || (vm.AssignedTo.User.Id != _context.ClientContext.CurrentUser.Id)))
                return true;

            return false;
        }

        public Boolean CanExecuteBlockTask(TaskViewModel vm)
        {
            return !vm.HasAlert;
        }

        public Boolean CanExecuteUnblockTask(TaskViewModel vm)
        {
            return vm.HasAlert;
        }
        /// <summary>
        /// False for a user who is not a member, or one who already has a TaskMap entry for this
        /// task.
        /// </summary>
        public Boolean CanExecuteFollowTaskCommand(TaskViewModel vm)
        {
            Guid currentUserId = _context.ClientContext.CurrentUser.Id;
            WorkspaceMember currentUser =
                _context.MemoryContext.GetRepository<WorkspaceMember>()
                    .Find(m => m.User.Id == currentUserId)
                    .FirstOrDefault();

            if (currentUser == null)
                return false;

            if (currentUser.TaskMaps.Any(tm => tm.TaskId.Equals(vm.Id)))
                return false;

            return true;
        }

        /// <summary>
        /// A task still carrying the placeholder Task.NewTaskName cannot get activities.
        /// CanExecuteStartTrackingtaskCommand applies the same rule to tracking.
        /// </summary>
        public Boolean CanExecutenAddTaskActivityCommand(TaskViewModel taskVM)
        {
            if (taskVM.Name == Task.NewTaskName)
                return false;

            return true;
        }


        private Boolean CanExecuteDropOnTaskCommand(Object payload)
        {
            return (payload is CategoryViewModel || payload is AssignableMemberViewModel);
        }


        private bool CanExecuteUnCompleteSubtaskCommand(Task t)
        {
            return t != null && t.IsComplete;
        }

        private bool CanExecuteCompleteSubtaskCommand(Task t)
        {
            return t != null && t.IsComplete == false;
        }
        /// <summary>
        /// With no value, the comparison with 0 is false, so the HasValue test is what rejects it.
        /// For example 0.5 allows a decrement and 0 does not.
        /// </summary>
        private bool CanExecuteMinusToEstimation(TaskViewModel tvm)
        {
            if (tvm.EstimationHoursDouble <= 0 || !tvm.EstimationHoursDouble.HasValue)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        private bool CanExecuteMinusToComplexity(TaskViewModel tvm)
        {
            if (tvm.StoryPoints <= 0 || !tvm.StoryPoints.HasValue)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        private bool CanExecuteDeepLink()
        {
            return !string.IsNullOrEmpty(_board.IntegrationUrl);
        }

        private bool CanExecuteStartTrackingtaskCommand(Task t)
        {
            return t.Name != Task.NewTaskName;
        }

        /// <summary>
        /// Disabled only when the open task already has exactly this color. Missing details or a
        /// task with no color allow the change.
        /// </summary>
        private bool CanExecuteChangeTaskColor(TaskDetailsViewModel taskDetails, int color)
        {
            if (taskDetails != null && taskDetails.TaskVM != null && taskDetails.TaskVM.Color.HasValue && taskDetails.TaskVM.Color.Value == color)
                return false;
            return true;
        }


        private Boolean CanExecutePasteCommand()
        {
            return CopyPasteController.CanPaste();
        }

        /// <summary>
        /// True when no hours are set yet or the parsed value differs. With 2.0 stored, "2" gives
        /// false and "2.5" gives true. Bad input throws instead of returning false.
        /// </summary>
        private Boolean CanExecuteChangeHoursCommand(TaskViewModel vm, string value)
        {
            var newHours = double.Parse(value, CultureInfo.InvariantCulture);
            return (!vm.EstimationHoursDouble.HasValue || !(vm.EstimationHoursDouble.Value == newHours));
        }

        private Boolean CanExecuteChangeStoryPointsCommand(TaskViewModel vm, string value)
        {
            var newStoryPoints = double.Parse(value, CultureInfo.InvariantCulture);
            return (!vm.StoryPoints.HasValue || !(vm.StoryPoints.Value == newStoryPoints));
        }

        public Boolean CanExecuteDropSubtaskCommand(Object o, int insertIndex)
        {
            return o is SubtaskViewModel;
        }
        #endregion

        #region Details

        /// <summary>
        /// Discards pending edits: the changed flag is cleared and the name and description fields
        /// are copied back from the board's task view model.
        /// </summary>
        private void ExecuteReloadDetails(Task task, TaskViewModel taskVM, TaskDetailsViewModel detailsVM)
        {
            detailsVM.HasChanged = false;
            SyncDetailsToTaskVM(detailsVM, taskVM);
        }

        private void SyncDetailsToTaskVM(TaskDetailsViewModel detailsVM, TaskViewModel taskVM)
        {
            detailsVM.Name = taskVM.Name;
            detailsVM.IsHTMLDescriptionDisabled = taskVM.IsHTMLDescriptionDisabled;
            detailsVM.Description = taskVM.Description;
            detailsVM.DescriptionHTML = taskVM.DescriptionHTML;
        }

        /// <summary>
        /// Returns the id of a TaskReference for the task and adds one when none exists. If a live
        /// reference exists, its id is returned and nothing is added. Otherwise the placement comes
        /// from an archived reference that has both a column and a row. Failing that, it comes from
        /// the reference parentTaskRefId, or stays Guid.Empty if that reference is not found.
        /// </summary>
        private Guid TryGetReferenceId(Guid taskId, Guid parentTaskRefId)
        {
            Guid boardColumnId = Guid.Empty;
            Guid boardSectionRowId = Guid.Empty;
            Guid referenceId = Guid.Empty;

            TaskReference tr =
                _context.MemoryContext.GetRepository<TaskReference>().Find(r => r.TaskId.Equals(taskId)).FirstOrDefault();

            if (tr == null) {
                // SingleOrDefault throws if the task has more than one archived reference.
                ArchivedTaskReference art = _context.MemoryContext.GetRepository<ArchivedTaskReference>().Find(r => r.TaskId.Equals(taskId)).SingleOrDefault();

                if (art == null || art.ColumnId.Equals(Guid.Empty) || art.SectionRowId.Equals(Guid.Empty)) {
                    TaskReference ptr = _context.MemoryContext.GetRepository<TaskReference>().Find(r => r.Id.Equals(parentTaskRefId)).SingleOrDefault();
                    if (ptr != null) {
                        boardColumnId = ptr.ColumnId;
                        boardSectionRowId = ptr.SectionRowId;
                    }
                }
                else {
                    boardColumnId = art.ColumnId;
                    boardSectionRowId = art.SectionRowId;
                }

                // When an archived reference exists, the returned id is its id, not that of the
                // reference added below.
                if (art != null)
                    referenceId = art.Id;
            }
            else {
                referenceId = tr.Id;
                boardColumnId = tr.ColumnId;
                boardSectionRowId = tr.SectionRowId;
            }

            // Runs only when no live reference was found, and uses whichever column and row the
            // branches above chose.
            if (tr == null)
                new AddTaskReferenceCI(_context, _eventAggregator).Do(_board.WorkspaceId, boardColumnId, boardSectionRowId, taskId, null, 0, true);

            // Without an archived reference, the returned id is that of the reference just added.
            if (referenceId.Equals(Guid.Empty))
                referenceId = _context.MemoryContext.GetRepository<TaskReference>().Find(r => r.TaskId.Equals(taskId)).Select(r => r.Id).FirstOrDefault();

            return referenceId;
        }  

        #endregion
    }
}
