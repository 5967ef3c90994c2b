/*
 * Builds the view models behind a board cell, meaning one section row crossed with one column, and
 * behind each task card in it. BuildSectionRowColumnViewModel finds the cell's lane and its
 * neighbouring lanes, wires the cell's commands, and fills the cell's Tasks in batches of two
 * through BuildTaskViewModel. It then hooks a collection handler that re-evaluates lane, section
 * and row capacity overflow as cards come and go. BuildTaskViewModel creates or reuses a card from
 * the shared _cache keyed by task id, binds it to its Task, and recurses into child tasks.
 * MapTaskProperties is a one-time copy of the same task properties.
 */
using Velrevio.BoardModule.BoardUtils;
using Velrevio.BoardModule.ViewModels;
using Velrevio.Common;
using Velrevio.Common.Events;
using Velrevio.Common.Utils;
using Velrevio.Model;
using Velrevio.Model.Utils;
using Velrevio.Nui.Behaviors;
using Microsoft.Practices.Prism.Commands;
using SUT.PrintEngine.Utils;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Media.Animation;
namespace Velrevio.BoardModule
{
    public partial class BoardController
    {
        #region Public methods

        /// <summary>
        /// Command lambdas capture currentLane, row and the neighbouring lanes as they are when
        /// this runs. A later change to the board layout is only seen by a cell built again.
        /// </summary>
        public SectionRowColumnViewModel BuildSectionRowColumnViewModel(BoardSectionRow sectionRow, ColumnViewModel columnVM, bool isDetail)
        {
            var srcVM = new SectionRowColumnViewModel();

            // Flattens every section's lanes in order and drops any lane that holds a detail
            // column, so detail lanes are never move targets and never count as first or last.
            var lanes = _board.OrderedSections
                .SelectMany(s => s.OrderedLanes)
                .Where(l => !l.OrderedColumns.Any(c => c.IsDetail))
                .ToList();

            // Is null when the column belongs to a dropped detail lane or to no lane. In that case
            // isFirst and isLast are both false and neither neighbour is set.
            var currentLane = lanes.SingleOrDefault(l => l.Columns.Any(c => c.Id == columnVM.Id));
            var isFirst = lanes.First() == currentLane;
            var isLast = lanes.Last() == currentLane;

            var row = sectionRow.Row;

            BoardLane previousLane = null;
            BoardLane nextLane = null;
            if(currentLane != null)
            {
                // With lanes A, B, C: current A gives next B only; current C gives previous B
                // only; current B gives both. A single lane is both first and last, so the Count >
                // 1 guards leave it with no neighbours.
                if (isFirst && lanes.Count > 1)
                    nextLane = lanes[lanes.IndexOf(currentLane) + 1];
                else if (isLast && lanes.Count > 1)
                    previousLane = lanes[lanes.IndexOf(currentLane) - 1];
                else if (lanes.Count > 2)
                {
                    nextLane = lanes[lanes.IndexOf(currentLane) + 1];
                    previousLane = lanes[lanes.IndexOf(currentLane) - 1];
                }
            }

            srcVM.ColumnId = columnVM.Id;
            srcVM.SectionRowId = sectionRow.Id;
            srcVM.IsSeparator = columnVM.IsSeparator;
            srcVM.IsSub = isDetail;
            
            srcVM.BoardsForContext = _boardsForContext;

            srcVM.AddTaskCommand = new DelegateCommand<object>(o => ExecuteAddTask(srcVM));
            
            srcVM.PasteTaskCommand = new Command<object>(o => ExecutePasteCommand(srcVM, null, false), o => CanExecutePasteCommand());
            srcVM.PasteWithChildTaskCommand = new Command<object>(o => ExecutePasteCommand(srcVM, null, true), o => CanExecutePasteCommand());
            srcVM.ArchiveAllTasksCommand = new DelegateCommand<object>(o => ExecuteArchiveSectionRowColumnTasks(sectionRow, currentLane));

            // Disabled in detail cells and at the edge lane that has no neighbour on that side.
            srcVM.MovePreviousLaneCommand = new DelegateCommand<object>(o => ExecuteMoveToLaneCommand(sectionRow, currentLane, row, previousLane), o => !isDetail && !isFirst);
            srcVM.MoveNextLaneCommand = new DelegateCommand<object>(o => ExecuteMoveToLaneCommand(sectionRow, currentLane, row, nextLane), o => !isDetail && !isLast);
            // CanExecute rejects a null id and the current board's id, so Execute can read
            // boardId.Value directly.
            srcVM.MoveTasksToBoardCommand = new DelegateCommand<Guid?>(boardId => ExecuteMoveTasksIncellToBoardCommand(sectionRow, currentLane, row, boardId.Value), boardId => boardId.HasValue && boardId.Value != _board.Id);

            srcVM.DropCommand = new ListDropCommand((o, i) => DropTask(srcVM, o, i), (o, i) => CanExecuteDropTask(srcVM, o, i));
            srcVM.DropMailCommand = new DelegateCommand<object>(o => DropMail(srcVM, o), o => CanExecuteDropMail(srcVM, o));

            bool hasTasks = false;

            if (sectionRow.Section != null)
            {
                // Keeps only this column's references, ordered by Order so cards appear in board
                // order.
                var refs = sectionRow.TaskReferences.Where(tr => tr.ColumnId.Equals(srcVM.ColumnId)).OrderBy(tr => tr.Order).ToArray();
                hasTasks = refs.Any();
                // Walks refs in slices of two. Five references give batches [0,1], [2,3] and [4],
                // and i advances by each slice's real size, so the last short slice still ends the
                // loop.
                for (int i = 0; i < refs.Count();)
                {
                    // Declared inside the loop so each Async closure captures its own slice rather
                    // than a shared, changing one.
                    var numberOfTasks = refs.Skip(i).Take(2).ToList();
                    i += numberOfTasks.Count();
                    Async(() =>
                    {
                        foreach (var f in numberOfTasks)
                        {
                            try
                            {
                                srcVM.Tasks.Add(BuildTaskViewModel(srcVM, f.Task, false, true, f));
                                // The overflow handler is attached only after the last reference's
                                // card is added. Building the initial cards therefore does not
                                // count against lane, section or row capacity.
                                if (hasTasks && f == refs.Last())
                                    SubscribeToTaskListChanges(srcVM, sectionRow);
                                // Checked per task right after its card exists, so a drag or drop
                                // waiting on that task id can go ahead.
                                CheckForPendingDragsAndDrops(f.TaskId);
                            }
                            catch (Exception e)
                            {
                                // One failing card is logged and skipped, and the remaining cards
                                // in the batch are still built.
                                ClientExceptionLogger.LogError(e, $"Failed to build model for task: {f.TaskId}Refid: {f.Id}SectionRow: { srcVM.SectionRowId}");
                            }
                        }
                    });
                }
            }

            // Covers cells with no references, or whose row has no Section, which never reach the
            // subscription inside the batch loop.
            if (!hasTasks)
                SubscribeToTaskListChanges(srcVM, sectionRow);

            // Reflects task references across the whole board, not just this cell.
            _viewModel.HasTasks = _board.TaskReferences.Any();

            return srcVM;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// The handler looks up the current lane, section and row view models on every change
        /// rather than holding them. If the row is no longer found, it stops before changing
        /// anything.
        /// </summary>
        private void SubscribeToTaskListChanges(SectionRowColumnViewModel srcVM, BoardSectionRow sectionRow)
        {
            srcVM.Tasks.CollectionChanged += (o, e) =>
            {
                var lane = _vmService.FindLane(srcVM.ColumnId);
                var section = _vmService.FindSection(lane.Id);
                var row = _vmService.FindRow(sectionRow.Row.Id);
                if (row == null) return;
                var br = sectionRow.Row;

                if (e.Action == NotifyCollectionChangedAction.Add)
                {
                    // Only the first item of a change is read, so each add or remove is treated as
                    // a single card.
                    var taskVM = e.NewItems[0] as TaskViewModel;
                    bool assignedToMe = taskVM.AssignedTo != null && _context.ClientContext.CurrentUser.Id.Equals(taskVM.AssignedTo.UserId);
                    // When the card is found by id, the validator receives that id. Otherwise it
                    // receives a count change of +1; removals pass -1.
                    if (srcVM.Tasks.Any(t => t.Id.Equals(taskVM.Id)))
                    {
                        lane.LaneCapacityOverflow = _overFlowValidator.EvaluateOverflow(lane, taskVM.Id, assignedToMe);
                        section.SectionCapacityOverflow = _overFlowValidator.EvaluateOverflow(section, taskVM.Id);
                        row.RowCapacityOverflow = _overFlowValidator.EvaluateOverflow(row, taskVM.Id);
                    }
                    else
                    {
                        lane.LaneCapacityOverflow = _overFlowValidator.EvaluateOverflow(lane, 1, assignedToMe);
                        section.SectionCapacityOverflow = _overFlowValidator.EvaluateOverflow(section, 1);
                        row.RowCapacityOverflow = _overFlowValidator.EvaluateOverflow(row, 1);
                    }

                }
                else if (e.Action == NotifyCollectionChangedAction.Remove)
                {
                    var taskVM = e.OldItems[0] as TaskViewModel;
                    bool assignedToMe = taskVM.AssignedTo != null && _context.ClientContext.CurrentUser.Id.Equals(taskVM.AssignedTo.UserId);
                    lane.LaneCapacityOverflow = _overFlowValidator.EvaluateOverflow(lane, -1, assignedToMe);
                    section.SectionCapacityOverflow = _overFlowValidator.EvaluateOverflow(section, -1);
                    row.RowCapacityOverflow = _overFlowValidator.EvaluateOverflow(row, -1);
                }
                // Three tasks in a row with a limit of 5 give "3/5". A row without a limit shows
                // an empty string.
                row.ActualComparedToLimit = br.Limit.HasValue ? string.Format("{0}/{1}", BoardStructureHelper.GetTaskCountFromRow(br), br.Limit.Value) : string.Empty;
                _viewModel.HasTasks = _board.TaskReferences.Count > 0;
            };
        }

        /// <summary>
        /// With useCaching, a task already in _cache returns that card as is, with no new bindings
        /// or commands. If building throws, the error is logged and the partly built card is
        /// returned. It is cached only if the failure came after the card was stored.
        /// </summary>
        private TaskViewModel BuildTaskViewModel(SectionRowColumnViewModel columnVM, Task task, bool childMode, bool useCaching, TaskReference taskReference = null)
        {
            TaskViewModel taskVM;

            if (useCaching && _cache.ContainsKey(task.Id))
                return _cache[task.Id];

            taskVM = new TaskViewModel();
            try
            {
                List<Guid> childIds = new List<Guid>();
                // Gathers the ids of the task's descendants and then the task itself, so logged
                // time covers the whole subtree. Durations of 1800 and 3600 sum to 5400 seconds,
                // shown as 1:30:00.
                BoardStructureHelper.CollectChildIds(task, childIds);
                childIds.Add(task.Id);

                var activities = this._context.MemoryContext.GetRepository<LoggedActivity>().Find(a => childIds.Contains(a.TaskId));
                var sum = activities.Sum(a => a.Duration);
                taskVM.ChildrenTimeSum = TimeSpan.FromSeconds(sum);

                taskVM.IsIdVisible = UserSettings.ShowTaskID;
                // The integration flag is true when the board has a non-empty IntegrationUrl. The
                // same expression is recomputed by the monitors and by MapTaskProperties.
                taskVM.TfsId = GetTaskID(!string.IsNullOrEmpty(this._board.IntegrationUrl), task.ItemId.ToString(), task.SyncId);
                taskVM.ShouldNotifyChanges = true;
                taskVM.IsVisible = true; //all gets loaded, but can be filtered in the UI
                taskVM.BoardVM = this._viewModel;

                taskVM.Id = task.Id;
                taskVM.TaskReferenceId = GetReferenceId(task.Id, taskReference);
                taskVM.HasSubtasks = task.ChildTasks.Count > 0;
                taskVM.HasAttachments = task.Attachments.Count > 0;
                taskVM.HasComments = task.Comments != null && task.Comments.LastOrDefault() != null;
                taskVM.BoardsForContext = _boardsForContext;

                MapBoardSettings(_viewModel, taskVM);

                // Marks the card as tracked only when it is the tracker's task and a task is
                // active. Pause then ends up as the opposite of IsTracking.
                if (task.Id.Equals(_timeTrackerState.TaskId) && _timeTrackerState.HasActiveTask)
                {
                    taskVM.Tracking = true;
                    if (_timeTrackerState.IsTracking)
                        taskVM.Pause = false;
                    else if (_timeTrackerState.HasActiveTask)
                        taskVM.Pause = true;
                }

                BindTaskState(taskVM, _context.MemoryContext, task, taskReference);

                #region Commands 

                //Tasks created after a child link don't have a ColumnVM.
                if (!childMode)
                    taskVM.InsertTaskCommand = new DelegateCommand<object>(o => ExecuteInsertTask(columnVM, taskVM));
                taskVM.RenameCommand = new DelegateCommand<string>(s => ExecuteRenameTask(taskVM, s));
                // The model task is passed alongside the card because deletion acts on the model
                // as well.
                taskVM.DeleteCommand = new DelegateCommand<object>(o => ExecuteDeleteTask(task, taskVM), o => CanExecuteDeleteTask(taskVM));
                taskVM.TakeTaskCommand = new Command<object>(o => ExecuteTakeTaskCommand(taskVM), o => CanExecuteTakeTaskCommand(taskVM));
                taskVM.BlockCommand = new Command<object>(o => ExecuteBlockTask(taskVM), o => CanExecuteBlockTask(taskVM));
                taskVM.UnblockCommand = new Command<object>(o => ExecuteUnblockTask(taskVM), o => CanExecuteUnblockTask(taskVM));
                taskVM.UnassignCommand = new Command<object>(o => ExecuteUnassignCommand(taskVM), o => CanExecuteUnassignCommand(taskVM));
                taskVM.FollowTaskCommand = new Command<object>(o => ExecuteFollowTaskCommand(taskVM), o => CanExecuteFollowTaskCommand(taskVM));

                taskVM.ShowDetailsCommand = new DelegateCommand<FrameworkElement>(o => ExecuteShowDetailsCommand(taskVM, task));
                taskVM.DropCommand = new DelegateCommand<object>(o => ExecuteDropOnTaskCommand(taskVM, o), o => CanExecuteDropOnTaskCommand(o));

                // A card's tracking state (Tracking, Pause) picks its menu items: Start when neither,
                // Pause and Stop while tracking, Resume and Stop while paused.
                taskVM.StartCommand = new Command<Task>(o => ExecuteStartTrackingTaskCommand(task, taskVM), o => CanExecuteStartTrackingtaskCommand(task) && !taskVM.Tracking && !taskVM.Pause);
                taskVM.ResumeCommand = new Command<Task>(o => ExecuteResumeTrackingTaskCommand(task, taskVM), o => taskVM.Pause);
                taskVM.PauseCommand = new Command<Task>(o => ExecutePauseTrackingTaskCommand(task, taskVM), o => taskVM.Tracking && !taskVM.Pause);
                taskVM.StopCommand = new Command<Task>(o => ExecuteStopTrackingTaskCommand(task, taskVM), o => taskVM.Tracking || taskVM.Pause);
                // Disabled while the card still carries the default new-task name.
                taskVM.AddHourToTrackerCommand = new Command<Task>(o => ExecuteAddHourToTrackerCommand(task, taskVM), o => taskVM.Name != Model.Task.NewTaskName);

                taskVM.DeepLinkCommand = new Command<TaskViewModel>(o => ExecuteDeepLink(_board.Id, task.SyncId), o => CanExecuteDeepLink());
                taskVM.CompleteTaskCommand = new Command<object>(o => ExecuteCompleteTaskCommand(task, taskVM), o => !task.IsComplete);
                taskVM.UncompleteTaskCommand = new Command<object>(o => ExecuteUncompleteTaskCommand(task, taskVM), o => { return task.IsComplete; });
                // taskReference can be null, for example for child cards built without a
                // reference, and is passed through to the check as is.
                taskVM.MoveTaskToBoardCommand = new Command<Guid?>(o => ExecuteMoveTaskToBoardCommand(taskVM.Id, o.Value), o => CanExecuteMoveTaskToBoardCommand(o, taskReference));

                taskVM.CopyCommand = new DelegateCommand(() => ExecuteCopyCommand(taskVM));
                taskVM.CopyLinkCommand = new DelegateCommand(() => ExecuteCopyLinkCommand(task.ItemId));

                if (!childMode)
                {
                    // Paste targets a cell, so only cards built with a column get it. Child cards
                    // are built with a null column.
                    taskVM.PasteCommand = new Command<object>(o => ExecutePasteCommand(columnVM, taskVM, false), o => CanExecutePasteCommand());
                    taskVM.PasteWithChildTaskCommand = new Command<object>(o => ExecutePasteCommand(columnVM, taskVM, true), o => CanExecutePasteCommand());
                }

                taskVM.ChangeHoursCommand = new Command<string>(d => ExecuteChangeHoursCommand(taskVM, d), v => CanExecuteChangeHoursCommand(taskVM, v));
                taskVM.ChangeStoryPointsCommand = new Command<string>(d => ExecuteChangeStoryPointsCommand(taskVM, d), v => CanExecuteChangeStoryPointsCommand(taskVM, v));

                taskVM.SendAsEmailCommand = new DelegateCommand(() => ExecuteOpenTaskToOutlook(task, _board.Name, task.Description, task.DueDate));
                taskVM.ArchiveTaskCommand = new DelegateCommand(() => ExecuteArchiveTaskCommand(task, taskVM));
                #endregion

                // Maintain subvm <-> model
                ExpressionHelper.Bind(() => taskVM.Category, () => task.Category, taskVM, task);
                ExpressionHelper.Bind(() => taskVM.AssignedTo, () => task.AssignedTo, taskVM, task);
                ExpressionHelper.Bind(() => taskVM.Name, () => task.Name, taskVM, task);
                ExpressionHelper.Bind(() => taskVM.ParentTask, () => task.ParentTask, taskVM, task);
                ExpressionHelper.Bind(() => taskVM.StoryPoints, () => task.StoryPoints, taskVM, task);
                ExpressionHelper.Bind(() => taskVM.Alert, () => task.Alert, taskVM, task);
                ExpressionHelper.Bind(() => taskVM.Color, () => task.Color, taskVM, task);
                ExpressionHelper.Bind(() => taskVM.Description, () => task.Description, taskVM, task);
                ExpressionHelper.Bind(() => taskVM.EstimationHoursDouble, () => task.Estimation, taskVM, task);
                ExpressionHelper.Bind(() => taskVM.IsTaskComplete, () => task.IsComplete, taskVM, task);
                ExpressionHelper.Bind(() => taskVM.DueDate, () => task.DueDate, taskVM, task);
                ExpressionHelper.Bind(() => taskVM.StartDate, () => task.StartDate, taskVM, task);
                ExpressionHelper.Bind(() => taskVM.EndDate, () => task.EndDate, taskVM, task);
                // ItemId and SyncId feed TfsId, so a change to either recomputes it with the same
                // inputs used above.
                ExpressionHelper.Monitor(() => task.ItemId, o => taskVM.TfsId = GetTaskID(!string.IsNullOrEmpty(this._board.IntegrationUrl), task.ItemId.ToString(), task.SyncId));
                ExpressionHelper.Monitor(() => task.SyncId, o => taskVM.TfsId = GetTaskID(!string.IsNullOrEmpty(this._board.IntegrationUrl), task.ItemId.ToString(), task.SyncId));
                // The id and the navigation property can change separately, so a changed
                // CategoryId or AssignedToId re-reads the object onto the card.
                ExpressionHelper.Monitor(() => task.CategoryId, o => taskVM.Category = task.Category);
                ExpressionHelper.Monitor(() => task.AssignedToId, o => taskVM.AssignedTo = task.AssignedTo);

                // Stored before fields and child tasks are built, so a recursive build that
                // reaches this task id gets this card instead of building another.
                _cache[taskVM.Id] = taskVM;

                // Fields..
                taskVM.Fields.BindCollection(task.Fields, f => f.ShowOnCard, f => BuildTaskFieldForCardVM(f));

                // Nested VMs..
                taskVM.ChildTasks.BindCollection(task.OrderedChildTasks, t => BuildTaskViewModel(null, t, true, useCaching));

                // These three flags are recomputed whenever the matching model collection changes,
                // using the same tests as the initial values above.
                task.Comments.Track(() => taskVM.HasComments = task.Comments != null && task.Comments.LastOrDefault() != null);
                task.ChildTasks.Track(() => taskVM.HasSubtasks = task.ChildTasks.Count > 0);
                task.Attachments.Track(() => taskVM.HasAttachments = task.Attachments.Count > 0);

                // Runs last, once the card is fully bound and already in the cache.
                _cache.ReplaceTaskVmInParents(taskVM);

            }
            catch (Exception e)
            {
                ClientExceptionLogger.LogError(e, "Failed to build model for task: " + task.Id);
            }
            return taskVM;
        }

        /// <summary>
        /// Copies the values that BuildTaskViewModel binds, but only once. Later model changes are
        /// not followed, and no commands or child cards are created.
        /// </summary>
        void MapTaskProperties(Task task, TaskViewModel taskVM)
        {
            taskVM.Category = task.Category;
            taskVM.AssignedTo = task.AssignedTo;
            taskVM.Name = task.Name;
            taskVM.ParentTask = task.ParentTask;
            taskVM.StoryPoints = task.StoryPoints;
            taskVM.Alert = task.Alert;
            taskVM.Color = task.Color;
            taskVM.Description = task.Description;
            taskVM.EstimationHoursDouble = task.Estimation;
            taskVM.IsTaskComplete = task.IsComplete;
            taskVM.DueDate = task.DueDate;
            taskVM.StartDate = task.StartDate;
            taskVM.EndDate = task.EndDate;
            // Uses the same TfsId formula as BuildTaskViewModel so both paths show the same id.
            taskVM.TfsId = GetTaskID(!string.IsNullOrEmpty(this._board.IntegrationUrl), task.ItemId.ToString(), task.SyncId);
            taskVM.Category = task.Category;
        }
        #endregion
    }
}
