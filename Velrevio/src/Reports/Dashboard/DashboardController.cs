/*
 * Builds the dashboard figures for the current board and the active report filter. Lanes whose
 * state is Closed count as done; if the board has none, every lane of the last ordered section
 * does instead. Top-level task references that pass the category and row filters are split into
 * done and open by the lane of their column, and sub-tasks are pulled in recursively when the
 * board counts them. From these lists it fills totals, sums, percentages, alert, due-today and
 * late lists, tracked time, and one summary per visible team member. Each listed task gets a
 * command that opens the board tab and then asks for that task to be activated.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;
using System.IO;
using Velrevio.BoardModule;
using Velrevio.Model;
using Velrevio.Common;
using Velrevio.Model.Events;
using Velrevio.Model.Utils;
using Velrevio.Common.Utils;
using Microsoft.Practices.Prism.Commands;
using System.Windows.Input;

namespace Velrevio.Reports.Dashboard
{
    public class DashboardController : ReportControllerBase<DashboardView, DashboardVM>
    {
        public DashboardController(IUnityContainer unity
                                 , IEventAggregator eventAggregator
                                 , IRegionService regionService
                                 , StatisticsController statisticsController) 
            : base(unity, eventAggregator, regionService, statisticsController)
        {
            CHART_REGION = RegionNames.DASHBOARD;
        }

        /// <summary>
        /// Stores the filter and reuses any existing view model, so unchanged values raise no
        /// property notifications. All list properties are replaced with new lists on every call.
        /// </summary>
        protected override DashboardVM BuildViewModel(ReportFilterViewModel reportFilterVM)
        {
            _reportFilterViewModel = reportFilterVM;

            if (ViewModel == null) ViewModel = new DashboardVM();

            var countSubTasks = _currentBoard.CountSubTasks;

            // Deferred query, evaluated separately by each of the next two lines.
            var lanesActingAsClosed = _currentBoard.Sections.SelectMany(s => s.Lanes).Where(l => l.LaneState == (int)LaneState.Closed);
            var lanesActingAsClosedIds = lanesActingAsClosed.Select(l => l.Id).ToList();
            var lanesActingAsClosedColumnsIds = lanesActingAsClosed.SelectMany(l => l.Columns).Select(c => c.Id).ToList();

            //If no closed lanes exist, will use last lane
            if (lanesActingAsClosedIds.Count == 0) lanesActingAsClosedColumnsIds = _currentBoard.OrderedSections.Last().OrderedLanes.SelectMany(l => l.Columns).Select(c => c.Id).ToList();
            // This must run after the line above, because that line tests the same count before it
            // is overwritten here. Example: lanes A and B in the first section, C and D in the
            // last, none Closed: closed lane ids become C and D.
            lanesActingAsClosedIds = (lanesActingAsClosedIds.Count == 0) ? _currentBoard.OrderedSections.Last().OrderedLanes.Select(l => l.Id).ToList() : lanesActingAsClosedIds;

            // Every lane not treated as closed; with the example above these are A and B.
            var notClosedLanes = _currentBoard.Sections.SelectMany(s => s.Lanes).Where(l => !lanesActingAsClosedIds.Contains(l.Id));
            var nonClosedLanesIds = notClosedLanes.Select(l => l.Id).ToList();
            var nonClosedLaneColumnIds = notClosedLanes.SelectMany(l => l.Columns).Select(c => c.Id).ToList();

            var completedTasks = new List<Task>();
            var notCompletedTasks = new List<Task>();
            var overallTasks = new List<Task>();

            List<TaskReference> overallTaskReference;
            // Only top-level tasks (no parent) in the filtered categories and rows. The query is
            // deferred, so it is re-run each time one of the queries below is enumerated.
            var boardTaskReferences = _currentBoard.TaskReferences.Where(tr => tr.Task.ParentTask == null
                                                                            && ValidateTaskForCategory(tr.Task.CategoryId)
                                                                            && rowIds.Contains(tr.SectionRow.RowId));
            // Done top-level tasks are those whose column sits in a closed lane; open ones, on the
            // next line, sit in any other lane.
            var boardTasks = boardTaskReferences.Where(tr => lanesActingAsClosedIds.Contains(tr.Column.LaneId) && ValidateTaskForCategory(tr.Task.CategoryId) && rowIds.Contains(tr.SectionRow.RowId)).Select(t => t.Task);
            var boardNotCompletedTasks = boardTaskReferences.Where(tr => nonClosedLanesIds.Contains(tr.Column.LaneId) && ValidateTaskForCategory(tr.Task.CategoryId) && rowIds.Contains(tr.SectionRow.RowId)).Select(t => t.Task);

            // Sub-tasks can appear under more than one reference, so the Contains checks keep each
            // task in the totals once. CollectSubTasks applies the same checks to the done and
            // open lists.
            if (countSubTasks)
            {
                // Each reference adds its task once and then walks all of that task's descendants.
                boardTaskReferences.Do(tr =>
                {
                    if (!overallTasks.Contains(tr.Task)) overallTasks.Add(tr.Task);

                    //collect sub-tasks
                    CollectSubTasks(tr.Task, overallTasks, completedTasks, notCompletedTasks,
                        lanesActingAsClosedColumnsIds, nonClosedLaneColumnIds);
                });

                // Top-level done and open tasks are added after the sub-tasks, skipping any
                // already present.
                boardTasks.Do(t =>
                {
                    if (!completedTasks.Contains(t)) completedTasks.Add(t);
                });

                boardNotCompletedTasks.Do(t =>
                {
                    if (!notCompletedTasks.Contains(t)) notCompletedTasks.Add(t);
                });

            }
            else
            {
                // This branch does no de-duplication: each qualifying reference adds one entry,
                // and sub-tasks are not counted.
                overallTaskReference = boardTaskReferences.ToList();
                completedTasks = boardTasks.ToList();
                notCompletedTasks = boardNotCompletedTasks.ToList();

                overallTasks = overallTaskReference.Select(tr => tr.Task).ToList();
            }

            ViewModel.Tasks = overallTasks.Count;
            ViewModel.TasksDone = completedTasks.Count;
            // Integer percent, truncated: 7 done of 9 gives 700 / 9 = 77. No tasks gives 0.
            ViewModel.TasksProgress = ViewModel.Tasks == 0 ? 0 : ViewModel.TasksDone * 100 / ViewModel.Tasks;
            // Tasks without an estimation add nothing to the sum; story points on the next lines
            // work the same way.
            ViewModel.Estimation = overallTasks.Where(t => t.Estimation.HasValue).Sum(t => t.Estimation.Value);
            ViewModel.EstimationDone = completedTasks.Where(t => t.Estimation.HasValue).Sum(t => t.Estimation.Value);
            // Floating-point ratio: 6 of 8 estimated gives 0.75 * 100 = 75.0.
            ViewModel.EstimationPercent = (ViewModel.EstimationDone / ViewModel.Estimation) * 100.0;
            ViewModel.Complexity = overallTasks.Where(t => t.StoryPoints.HasValue).Sum(t => t.StoryPoints.Value);
            ViewModel.ComplexityDone = completedTasks.Where(t => t.StoryPoints.HasValue).Sum(t => t.StoryPoints.Value);

            // Any task with a non-empty alert, whether done or not. The lambda captures t, so each
            // row's command targets its own task. The "#" id is built from SyncId when one is
            // present, otherwise from ItemId.
            ViewModel.TasksWithAlert = overallTasks.Where(t => !string.IsNullOrEmpty(t.Alert)).Select(t => new TaskDashboardVM()
            {
                ID = "#" + BoardController.GetTaskID(!string.IsNullOrEmpty(t.SyncId), t.ItemId.ToString(), t.SyncId),
                Name = t.Name,
                Info = t.Alert,
                TaskLinkCommand = new DelegateCommand(() => ExecuteTaskLinkCommand(t))
            }).ToList();

            // Compares only the date part against the local current date, and leaves out tasks
            // flagged IsComplete, whatever lane they are in.
            ViewModel.TasksDueToday = overallTasks.Where(t => t.DueDate.HasValue && t.DueDate.Value.Date == DateTime.Now.Date
                                                           && !t.IsComplete).Select(t => new TaskDashboardVM()
            {
                ID = "#" + BoardController.GetTaskID(!string.IsNullOrEmpty(t.SyncId), t.ItemId.ToString(), t.SyncId),
                Name = t.Name,
                Info = t.DueDate.Value.ToString("d"),
                TaskLinkCommand = new DelegateCommand(() => ExecuteTaskLinkCommand(t))
            }).ToList();

            // Due strictly before today's local date and not flagged complete; a task due today
            // goes only in the list above.
            ViewModel.TasksLate = overallTasks.Where(t => t.DueDate.HasValue && t.DueDate.Value.Date < DateTime.Now.Date
                                                        && !t.IsComplete).Select(t => new TaskDashboardVM()
            {
                ID = "#" + BoardController.GetTaskID(!string.IsNullOrEmpty(t.SyncId), t.ItemId.ToString(), t.SyncId),
                Name = t.Name,
                Info = t.DueDate.Value.ToString("d"),
                TaskLinkCommand = new DelegateCommand(() => ExecuteTaskLinkCommand(t))
            }).ToList();

            // Deferred, so the Contains check inside each repository query enumerates the task
            // list again.
            var taskIds = overallTasks.Select(x => x.Id);
            var memberLoggedActivities = _context.MemoryContext.GetRepository<LoggedActivity>().Find(la => taskIds.Contains(la.TaskId));
            // Durations are summed as seconds: 3600 + 1800 gives 1.5 hours.
            ViewModel.TrackedTime = TimeSpan.FromSeconds(memberLoggedActivities.Sum(l => l.Duration));

            ViewModel.Title = StatisticsUtilityMethods.GetDashboardTitle(_context.MemoryContext, reportFilterVM);

            // Doubles rather than bools: 1.0 when the total is positive, otherwise 0.2.
            ViewModel.IsTasksEnabled = ViewModel.Tasks > 0 ? 1.0 : 0.2;
            ViewModel.IsEstimationEnabled = ViewModel.Estimation > 0 ? 1.0 : 0.2;
            ViewModel.IsComplexityEnabled = ViewModel.Complexity > 0 ? 1.0 : 0.2;

            ViewModel.Members = new List<UserDashboardVM>();

            // Only members marked visible in the team, ordered by first name.
            foreach (var member in _context.Workspace.Members.Where(w => w.IsVisibleInTeam).OrderBy(m => m.User.Firstname))
            {
                // Only a non-empty photo is decoded from the stream, and frozen so it can be used
                // outside the thread that made it; an empty image is never initialized or used.
                var bitmapImage = new System.Windows.Media.Imaging.BitmapImage();
                if(member.User.UserPhoto != null && member.User.UserPhoto.Length > 0)
                {
                    bitmapImage.BeginInit();
                    if (member.User.UserPhoto != null)
                        bitmapImage.StreamSource = new MemoryStream(member.User.UserPhoto);
                    bitmapImage.EndInit();
                    bitmapImage.Freeze();
                }

                // Tasks are matched on the member's Id, while logged activities below are matched
                // on the member's UserId.
                var memberTasks = overallTasks.Where(t => t.AssignedToId.HasValue && t.AssignedToId.Value.Equals(member.Id));
                var memberUserVM = new UserDashboardVM()
                {
                    UserName = member.User.Firstname + " " + member.User.Lastname,
                    UserTasks = memberTasks.Count(),
                    UserTasksDone = completedTasks.Where(t => t.AssignedToId.HasValue && t.AssignedToId.Value.Equals(member.Id)).Count(),
                    Estimation = memberTasks.Where(t => t.Estimation.HasValue).Sum(t => t.Estimation.Value),
                    EstimationDone = completedTasks.Where(t => t.AssignedToId.HasValue && t.AssignedToId.Value.Equals(member.Id)).Where(t => t.Estimation.HasValue).Sum(t => t.Estimation.Value),
                    Complexity = memberTasks.Where(t => t.StoryPoints.HasValue).Sum(t => t.StoryPoints.Value),
                    ComplexityDone = completedTasks.Where(t => t.AssignedToId.HasValue && t.AssignedToId.Value.Equals(member.Id)).Where(t => t.StoryPoints.HasValue).Sum(t => t.StoryPoints.Value),
                    IsDefaultUserPhoto = (member.User.UserPhoto == null || member.User.UserPhoto.Length == 0),
                    UserPhoto = (member.User.UserPhoto != null && member.User.UserPhoto.Length > 0) ? bitmapImage : null,
                    UserInitials = UserNameUtil.GetUserInitials(member.User.Firstname, member.User.Lastname)
                };

                // Counts only activities this user logged against the dashboard's tasks, so each
                // member's time is part of the board total.
                var memberLoggedActivitiesOfTasks = _context.MemoryContext.GetRepository<LoggedActivity>()
                                                    .Find(la => la.UserId.Equals(member.UserId) && taskIds.Contains(la.TaskId));
                memberUserVM.TrackedTime = TimeSpan.FromSeconds(memberLoggedActivitiesOfTasks.Sum(l => l.Duration));


                memberUserVM.IsTasksVisible = memberUserVM.UserTasks > 0 ? 1.0 : 0.2;
                memberUserVM.IsEstimationVisible = memberUserVM.Estimation > 0 ? 1.0 : 0.2;
                memberUserVM.IsComplexityVisible = memberUserVM.Complexity > 0 ? 1.0 : 0.2;
                // Unlike the three values above, this is a bool.
                memberUserVM.IsTrackedTimeVisible = memberUserVM.TrackedTime.TotalSeconds > 0;

                ViewModel.Members.Add(memberUserVM);
            }


            return ViewModel;
        }

        /// <summary>
        /// Switches to the board tab and clears keyboard focus. Then, on a thread-pool task, it
        /// waits 500 ms and publishes the task id as an ActivateTaskEvent. The publish therefore
        /// happens off the calling thread.
        /// </summary>
        private void ExecuteTaskLinkCommand(Task t)
        {
            var velrevio = _unity.Resolve<VelrevioController>();
            velrevio.ViewModel.IsBoardTabSelected = true;
                        Keyboard.ClearFocus();
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                System.Threading.Thread.Sleep(500);
                _eventAggregator.GetEvent<ActivateTaskEvent>().Publish(t.Id);
            });
        }

        /// <summary>
        /// Depth-first walk over all descendants of t. Each child is added to the overall list
        /// once. It goes to the done list if its column is one of the closed-lane columns, and to
        /// the open list otherwise, including when no column is found for it.
        /// </summary>
        private void CollectSubTasks(Task t, List<Task> overallTasks, List<Task> completedTasks, List<Task> notCompletedTasks,
            IEnumerable<Guid> completedColumnIds, IEnumerable<Guid> notCompletedColumnIds)
        {
            t.ChildTasks.Do(c =>
            {
                if (!overallTasks.Contains(c)) overallTasks.Add(c);
                var taskColumnId = BoardStructureHelper.GetColumnIdForTask(_context.MemoryContext, c.Id);

                // GetColumnIdForTask may return no value; such a child falls to the open branch.
                if (taskColumnId.HasValue && completedColumnIds.Contains(taskColumnId.Value))
                {
                    if (!completedTasks.Contains(c)) completedTasks.Add(c);
                }
                else if (!notCompletedTasks.Contains(c))
                    notCompletedTasks.Add(c);

                CollectSubTasks(c, overallTasks, completedTasks,notCompletedTasks,completedColumnIds, notCompletedColumnIds);
            });
        }

        /// <summary>
        /// Category filter with three modes. With the filter off, every task passes. In
        /// uncategorized mode, only tasks with no category pass. Otherwise, the id must be in
        /// categoryIds, and a missing id is tested as Guid.Empty.
        /// </summary>
        public bool ValidateTaskForCategory(Guid? categoryId)
        {
            if (IsTurnOffCategoriesFilter)
            {
                return true;
            }
            else if (_IsUncategorized)
            {
                return !categoryId.HasValue;
            }
            else
            {
                return categoryIds.Contains(categoryId.HasValue ? categoryId.Value : Guid.Empty);
            }
        }
    }
}
