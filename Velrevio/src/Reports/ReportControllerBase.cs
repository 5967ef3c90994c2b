/*
 * Generic base for report controllers that build a chart view model in the background and show it
 * in a region. ShowChart displays a loader, stores the workspace context, board and filter, and
 * creates a fresh view. It then runs FilterRowsByScope, FilterCategories and the derived
 * BuildViewModel on a task, whose continuation binds the result to the view and the statistics
 * scroll viewer, swaps the loader for the chart and records timing. The id lists and category
 * flags set by the filters are shared state that the GetState methods read later.
 * TransformActivities and ExportToExcel turn logged activities into exportable rows.
 */
using System;
using System.Collections.Generic;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Prism.Events;
using Velrevio.Common;
using System.Linq;
using Velrevio.Common.Events;
using Velrevio.Common.Utils;
using System.Diagnostics;
using Velrevio.WorkspaceArea;
using Velrevio.Model;
using System.Threading.Tasks;
using Velrevio.ImportExport.ViewModels;
using Velrevio.ImportExport;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Threading;
using Task = Velrevio.Model.Task;

namespace Velrevio.Reports
{
    public abstract class ReportControllerBase<TView, TViewModel> : IReportController where TView : UserControl, new() where TViewModel : IReportViewModel
    {
        protected IUnityContainer _unity;
        protected IEventAggregator _eventAggregator;
        protected IRegionService _regionService;
        protected IVelrevioWorkspaceContext _context;
        protected bool _isInitialized;
        protected ReportFilterViewModel _reportFilterViewModel;

        protected Guid _currentBoardId;
        protected Board _currentBoard;

        /// <summary>
        /// Started in the constructor, so the build and display times below are measured from when
        /// the controller was constructed.
        /// </summary>
        protected Stopwatch _counter = new Stopwatch();
        protected long _milisecondsToBuildVM = 0;
        protected ReportsLoader loaderView = null;

        /// <summary>
        /// In multi-board scope this may be a deferred query, which is re-evaluated each time it is
        /// enumerated.
        /// </summary>
        protected IEnumerable<Guid> rowIds;
        protected List<Guid> categoryIds;
        /// <summary>
        /// Both flags are read by the GetState methods; the turn-off flag is checked first, so a
        /// stale _IsUncategorized has no effect while it is set.
        /// </summary>
        protected bool _IsUncategorized;
        protected bool IsTurnOffCategoriesFilter;

        private TView view;
        protected TViewModel ViewModel;
        /// <summary>
        /// Must hold the chart region name before ShowChart or CloseChart runs.
        /// </summary>
        protected string CHART_REGION;

        protected StatisticsController _statisticsController;
        protected List<ExportableActivity> _activities;

        protected List<LoggedActivity> _loggedActivities;

        /// <summary>
        /// Set as a side effect of GetTaskById; GetStateForMoveLog relies on it.
        /// </summary>
        protected Guid? _LastUsedTaskCategoryId;

        public TView View
        {
            get { return view; }
            set
            {
                view = value;
            }
        }
        /// <summary>
        /// Initialize is virtual and called here, so an override runs before any derived
        /// constructor body and before _statisticsController is assigned; it must not rely on
        /// either.
        /// </summary>
        public ReportControllerBase(IUnityContainer unity, IEventAggregator eventAggregator, IRegionService regionService, StatisticsController statisticsController)
        {
            _counter.Start();
            _unity = unity;
            _eventAggregator = eventAggregator;
            _regionService = regionService;

            Initialize();
            _statisticsController = statisticsController;
        }

        public UserControl GetView()
        {
            return view;
        }

        /// <summary>
        /// The flag turns every call after the first into a no-op.
        /// </summary>
        public virtual void Initialize()
        {
            if (_isInitialized) return;
            _isInitialized = true;

        }

        /// <summary>
        /// Runs on the task started by ShowChart, after both filters; the continuation binds the
        /// ViewModel field, so the chart shows whatever ViewModel holds when the task ends.
        /// </summary>
        protected abstract TViewModel BuildViewModel(ReportFilterViewModel reportFilterVM);

        /// <summary>
        /// Depth-first: adds the category's own Id and then recurses into each child, so the list
        /// ends up holding the whole subtree. categoryIds must already be a list; FilterCategories
        /// creates a fresh one before calling this.
        /// </summary>
        public void AddCategoryChildToList(Category selectedCategory)
        {
            categoryIds.Add(selectedCategory.Id);
            selectedCategory.ChildCategories.Do(cc => { AddCategoryChildToList(cc); });
        }

        public void ShowChart(IVelrevioWorkspaceContext context, Guid currentBoardId, ReportFilterViewModel reportFilterVM, IEnumerable<Guid> rowIds, List<Guid> categoryIds)
        {
            // ShowChart resets the logged activities, so a later export contains only activities
            // added after this call.
            _loggedActivities = new List<LoggedActivity>();
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                loaderView = new ReportsLoader();
                _regionService.ActivateView(loaderView, RegionNames.LOADER_REGION);
            }));

            _context = context;
            _currentBoardId = currentBoardId;
            _currentBoard = context.MemoryContext.GetRepository<Board>().Exact(currentBoardId);
            _reportFilterViewModel = reportFilterVM;
            // Null arguments keep the ids from the previous call; FilterRowsByScope and
            // FilterCategories may still overwrite them below.
            if (rowIds != null)
                this.rowIds = rowIds;
            if (categoryIds != null)
                this.categoryIds = categoryIds;

            // The previous chart is removed from its region before a new view instance replaces
            // it.
            if (view != null)
                CloseChart();
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                InitView();
            }));
            // The work runs on the scheduler exposed as SynchronizationContext.UIScheduler, and
            // the continuation uses the same scheduler.
            var myTask = new TaskFactory();
            myTask.StartNew(delegate
            {
                FilterRowsByScope();
                FilterCategories();
                BuildViewModel(reportFilterVM);
                _milisecondsToBuildVM = _counter.ElapsedMilliseconds;
            }, System.Threading.CancellationToken.None, TaskCreationOptions.None, SynchronizationContext.UIScheduler).ContinueWith(
                o =>
                {
                    // On failure the loader is removed and the base exception's message is shown;
                    // the new view stays unbound and is never placed in the region.
                    if (o.IsFaulted)
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            _regionService.DeactivateView(loaderView, RegionNames.LOADER_REGION);
                            MessageBox.Show(o.Exception.GetBaseException().Message);
                        }));
                        return;
                    }
                    view.DataContext = ViewModel;
                    // Creates the shared scroll viewer on first use so its content can be bound to
                    // the same view model.
                    if (_statisticsController.ReportsScrollViewer == null)
                    {
                        _statisticsController.ReportsScrollViewer = new ReportsScrollViewer();
                    }
                    _statisticsController.ReportsScrollViewer.content.DataContext = ViewModel;
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        Console.WriteLine("Loading chart...");
                        _regionService.ActivateView(view, CHART_REGION);
                        _regionService.DeactivateView(loaderView, RegionNames.LOADER_REGION);
                        _counter.Stop();
                        // Both figures come from the stopwatch started in the constructor. If the
                        // build ended at 400 ms and the stopwatch stops at 650 ms, the text reads
                        // 400 ms / 1050 ms, the second figure being build time plus total elapsed
                        // time.
                        reportFilterVM.PerformanceData = "Reder time: " + _milisecondsToBuildVM + " ms" + " / " + (_milisecondsToBuildVM + _counter.ElapsedMilliseconds) + " ms";
                    }));
                }, SynchronizationContext.UIScheduler);
        }

        public virtual void CloseChart()
        {
            // Send priority runs the deactivation ahead of other queued dispatcher work, and
            // Invoke waits for it to finish.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                _regionService.DeactivateView(view, CHART_REGION);
            }), DispatcherPriority.Send);
        }

        protected void InitView()
        {
            View = new TView();
        }

        protected Velrevio.Model.Task GetTaskById(Guid taskId)
        {
            // SingleOrDefault throws if two tasks share the Id. A missing task yields an empty new
            // Task rather than null and leaves _LastUsedTaskCategoryId unchanged.
            Velrevio.Model.Task task = _context.MemoryContext.GetRepository<Task>().GetAll().SingleOrDefault(t => t.Id.Equals(taskId));
            if (task != null)
            {
                _LastUsedTaskCategoryId = task.CategoryId;
            }
            else
            {
                task = new Model.Task();
            }

            return task;
        }

        /// <summary>
        /// Decides whether a move log's task passes the category filter, using the same three cases
        /// as GetStateForTask.
        /// </summary>
        protected virtual bool GetStateForMoveLog(TaskMoveLog l)
        {
            if (IsTurnOffCategoriesFilter)
            {
                return true;
            }
            else if (_IsUncategorized)
            {
                return GetTaskById(l.TaskId).CategoryId.HasValue == false;
            }
            else
            {
                // When the task has a category, GetTaskById has just copied it into
                // _LastUsedTaskCategoryId, which is read here. Tasks without a category map to
                // Guid.Empty and pass only if that value is in categoryIds.
                return categoryIds.Contains(!GetTaskById(l.TaskId).CategoryId.HasValue ? Guid.Empty : _LastUsedTaskCategoryId.Value);
            }
        }

        protected virtual bool GetStateForTask(Task task)
        {
            if (IsTurnOffCategoriesFilter)
            {
                return true;
            }
            else if (_IsUncategorized)
            {
                return !task.CategoryId.HasValue;
            }
            else
            {
                // Example: with categoryIds holding a parent and its child, a task in the child
                // passes; a task with no category passes only if Guid.Empty is listed.
                return categoryIds.Contains(!task.CategoryId.HasValue ? Guid.Empty : task.CategoryId.Value);
            }
        }

        /// <summary>
        /// Sets rowIds from the filter's report mode. Multi-board scope works over the checked
        /// boards and leaves categoryIds untouched. Single-board scope resets categoryIds to an
        /// empty list in every case except a missing selected row.
        /// </summary>
        protected void FilterRowsByScope()
        {
            if (_reportFilterViewModel.WorkspaceAreaVM.IsMultiBoard)
            {
                // Deferred query: IsChecked is read when the query is enumerated, not here.
                var checkedBoards = _reportFilterViewModel.WorkspaceAreaVM.Items.Where(i => i.IsChecked).Select(i => i.BoardId);
                switch (_reportFilterViewModel.ReportMode)
                {
                    case ReportMode.SelectedRow:
                        // Selected-row mode across boards is refused when more than one board is
                        // checked; otherwise it keeps the previous rowIds when no row is selected.
                        if (checkedBoards.Count() > 1)
                            throw new InvalidOperationException("Single row mode not supported in multiboards");

                        if (_reportFilterViewModel.SelectedRow != null)
                            rowIds = new List<Guid> { _reportFilterViewModel.SelectedRow.ID };

                        break;
                    // SelectedBoard skips hidden rows and All includes them; both stay deferred
                    // queries rather than lists.
                    case ReportMode.SelectedBoard:
                        rowIds = _context.MemoryContext.GetRepository<Board>()
                            .Find(b => checkedBoards.Contains(b.Id))
                            .SelectMany(b => b.Rows.Where(r => !r.IsHidden))
                            .Select(r => r.Id);
                        break;
                    case ReportMode.All:
                        rowIds = _context.MemoryContext.GetRepository<Board>()
                            .Find(b => checkedBoards.Contains(b.Id))
                            .SelectMany(b => b.Rows)
                            .Select(r => r.Id);
                        break;

                    default:
                        throw new InvalidOperationException("Default mode not supported in multiboards");
                }

            }
            else
            {
                switch (_reportFilterViewModel.ReportMode)
                {
                    case ReportMode.SelectedRow:
                        // Without a selected row the method returns early, keeping the ids passed
                        // to ShowChart or left from an earlier call.
                        if (_reportFilterViewModel.SelectedRow == null)
                            return;
                        rowIds = new List<Guid> { _reportFilterViewModel.SelectedRow.ID };
                        categoryIds = new List<Guid>();
                        break;
                    case ReportMode.SelectedBoard:
                        rowIds = _context.MemoryContext.GetRepository<BoardRow>().Find(r => r.BoardId.Equals(_currentBoardId) && !r.IsHidden).Select(r => r.Id).ToList();
                        categoryIds = new List<Guid>();
                        break;
                    case ReportMode.All:
                        rowIds = _context.MemoryContext.GetRepository<BoardRow>().Find(r => r.BoardId.Equals(_currentBoardId)).Select(r => r.Id).ToList();
                        categoryIds = new List<Guid>();
                        break;
                    default:
                        //custom filters
                        rowIds = new List<Guid>();
                        categoryIds = new List<Guid>();
                        break;
                }
            }
        }

        /// <summary>
        /// Must run after FilterRowsByScope, which may have just emptied categoryIds.
        /// SelectedCategory rebuilds the list from the chosen category's subtree, while
        /// Uncategorized and All only set the flags and keep the current list.
        /// </summary>
        protected void FilterCategories()
        {
            switch (_reportFilterViewModel.CategoryMode)
            {
                //single category
                case CategoryMode.SelectedCategory:
                    {
                        // With no selected category, the list and both flags keep their previous
                        // values.
                        if (_reportFilterViewModel.SelectedCategory == null)
                            return;

                        var categoryId = _reportFilterViewModel.SelectedCategory.ID;
                        var category = _context.MemoryContext.GetRepository<Category>().Exact(categoryId);
                        categoryIds = new List<Guid>();
                        AddCategoryChildToList(category);
                        _IsUncategorized = false;
                        IsTurnOffCategoriesFilter = false;
                    }
                    break;
                //not categorized tasks
                case CategoryMode.Uncategorized:
                    _IsUncategorized = true;
                    IsTurnOffCategoriesFilter = false;
                    break;
                //with out category filter
                case CategoryMode.All:
                    IsTurnOffCategoriesFilter = true;
                    _IsUncategorized = false;
                    break;
                //custom filters
                default:
                    categoryIds = new List<Guid>();
                    IsTurnOffCategoriesFilter = true;
                    break;
            }
        }

        /// <summary>
        /// Builds _activities with one exportable row per logged activity, in the same order. User
        /// and task lookups are cached per Id, so each distinct user or task hits the repository
        /// only once. A missing user gives an empty name, and a missing task gives empty names and
        /// zero estimation and story points; both results are cached as well.
        /// </summary>
        protected void TransformActivities()
        {
            var cachedUsernames = new Dictionary<Guid, string>();
            var cachedTaskNames = new Dictionary<Guid, string>();
            var cachedTaskMainCategoryNames = new Dictionary<Guid, string>();
            var cachedTaskParentCategoryNames = new Dictionary<Guid, string>();
            var cachedTaskEstimations = new Dictionary<Guid, double>();
            var cachedTaskComplexities = new Dictionary<Guid, double>();

            _activities = new List<ExportableActivity>();

            if (_loggedActivities != null)
                foreach (var activity in _loggedActivities)
                {
                    var username = string.Empty;
                    var taskMainCategoryName = string.Empty;
                    var taskParentCategoryName = string.Empty;
                    var taskParentTaskName = string.Empty;
                    double taskEstimation = 0;
                    double taskComplexity = 0;

                    if (cachedUsernames.ContainsKey(activity.UserId))
                        username = cachedUsernames[activity.UserId];
                    else
                    {
                        var user = _context.MemoryContext.GetRepository<User>().Find(u => u.Id.Equals(activity.UserId)).FirstOrDefault();
                        if (user != null)
                        {
                            username = user.Firstname + " " + user.Lastname;
                        }

                        cachedUsernames.Add(activity.UserId, username);
                    }

                    // The caches are read crosswise: cachedTaskNames holds the main category name
                    // and cachedTaskMainCategoryNames holds the parent task name, matching how
                    // they are filled below.
                    if (cachedTaskNames.ContainsKey(activity.TaskId))
                    {
                        taskMainCategoryName = cachedTaskNames[activity.TaskId];
                        taskParentCategoryName = cachedTaskParentCategoryNames[activity.TaskId];
                        taskParentTaskName = cachedTaskMainCategoryNames[activity.TaskId];
                        taskComplexity = cachedTaskComplexities[activity.TaskId];
                        taskEstimation = cachedTaskEstimations[activity.TaskId];

                    }
                    else
                    {
                        var task = _context.MemoryContext.GetRepository<Task>().Find(t => t.Id.Equals(activity.TaskId)).FirstOrDefault();
                        if (task != null)
                        {
                            if (task.Category != null)
                            {
                                taskMainCategoryName = task.Category.Name;
                                if (task.Category.ParentCategory != null)
                                    taskParentCategoryName = task.Category.ParentCategory.Name;
                            }

                            if (task.ParentTask != null)
                                taskParentTaskName = task.ParentTask.Name;

                            // Missing story points or estimation count as 0.
                            taskComplexity = task.StoryPoints.HasValue ? task.StoryPoints.Value : 0;
                            taskEstimation = task.Estimation.HasValue ? task.Estimation.Value : 0;

                        }

                        cachedTaskNames.Add(activity.TaskId, taskMainCategoryName);
                        cachedTaskParentCategoryNames.Add(activity.TaskId, taskParentCategoryName);
                        cachedTaskMainCategoryNames.Add(activity.TaskId, taskParentTaskName);
                        cachedTaskComplexities.Add(activity.TaskId, taskComplexity);
                        cachedTaskEstimations.Add(activity.TaskId, taskEstimation);

                    }

                    // RowName is always empty, and Date uses the start time's default string form
                    // under the current culture.
                    _activities.Add(new ExportableActivity
                    {
                        Date = activity.StartTime.ToString(),
                        CategoryName = taskMainCategoryName,
                        RowName = string.Empty,
                        TaskName = activity.TaskName,
                        TrackedSeconds = activity.Duration,
                        Username = username,
                        ParentCategoryName = taskParentCategoryName,
                        ParentTaskName = taskParentTaskName,
                        Estimation = taskEstimation,
                        Complexity = taskComplexity
                    });
                }

        }

        /// <summary>
        /// Rebuilds the exportable list from _loggedActivities on each call and passes it to an
        /// ExportWizzardController resolved from the container.
        /// </summary>
        public virtual void ExportToExcel()
        {
            TransformActivities();
            _unity.Resolve<ExportWizzardController>().ExportTrackedActivities(_activities);
        }
    }
}
