/*
 * Sets up the controller for one board. The constructor only stores the injected services and
 * creates the task view-model cache. Initialize loads the board state, builds the view model and
 * shows the view in the main region. It then subscribes to the Prism events the board reacts to
 * and keeps each token in a field so the subscription can be released by token later. Handlers
 * forward to methods of this partial class or to the shared BoardFilter, and several filtered
 * subscriptions react only when the event's board Id matches _board. Initialize also builds the
 * member list, twelve color commands and the context-menu list of other boards, and starts any
 * configured integration.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Linq;
using System.Windows.Threading;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;
using Velrevio.BoardModule.BoardUtils;
using Velrevio.BoardModule.ViewModels;
using Velrevio.BoardModule.Views;
using Velrevio.Common.Events.TimeTracker;
using Velrevio.Common.Integration;
using Velrevio.Model;

namespace Velrevio.BoardModule
{
    public partial class BoardController
    {
        private readonly Common.IRegionService _regionService;
        private readonly Common.IViewFactory _viewFactory;
        private readonly IEventAggregator _eventAggregator;
        private readonly IUnityContainer _unity;
        private readonly Common.ServiceContracts.IPersistenceService _persistenceService;
        /// <summary>
        /// Shared filter whose instance methods are subscribed directly in Initialize, so it must
        /// already be assigned when those subscriptions are made.
        /// </summary>
        private BoardFilter _filter;
        /// <summary>
        /// Created in the constructor, so it exists before Initialize runs.
        /// </summary>
        private TasksVmCache _cache;
        private OverflowValidator _overFlowValidator;
        private BoardViewModel _viewModel;
        private ViewModelService _vmService;
        private BoardView _view;
        private Board _board;
        /// <summary>
        /// Holds the task details view model that was last shown in detail, as its name suggests;
        /// it is not assigned in this file.
        /// </summary>
        private TaskDetailsViewModel previousDetailedVMVisible;
        private TaskDetailsPopupView _detailsPopup;
        /// <summary>
        /// Each SubscriptionToken identifies one Prism subscription made in Initialize, so that
        /// single subscription can be removed without touching other subscribers of the same event.
        /// </summary>
        private SubscriptionToken activateRowToken;
        private SubscriptionToken activateTaskToken;
        private SubscriptionToken simulateRowDragToken;
        private SubscriptionToken simulateRowDropToken;
        private SubscriptionToken simulateTaskDragToken;
        private SubscriptionToken simulateTaskDropToken;
        private SubscriptionToken closeWorkspaceToken;
        private SubscriptionToken closeBoardToken;
        private SubscriptionToken updateTaskViewToken;
        private SubscriptionToken userFilterSelectedToken;
        private SubscriptionToken searchTextFilterToken;
        private SubscriptionToken categorieFilterSelectedToken;
        private SubscriptionToken trackerStateUpdatesToken;
        private SubscriptionToken estimationUnitsChangedToken;
        private SubscriptionToken activitiesUpdatedToken;
        private SubscriptionToken openBoardToken;
        private SubscriptionToken boardLoadedToken;
        private SubscriptionToken selectScopeToken;
        private SubscriptionToken printBoardToken;
        private SubscriptionToken dataLoadingToken;
        private SubscriptionToken taskIdVisibilityChangedToken;
        private SubscriptionToken showTaskDetailsToken;
        private SubscriptionToken showOnlyMyTasksToken;
        private SubscriptionToken hideEmptyRowsToken;
        private SubscriptionToken pinFirstSectionToken;
        private SubscriptionToken showCategoryColorToken;
        private SubscriptionToken fullCategoryPathToken;
        private SubscriptionToken getBoardLogsToken;
        private SubscriptionToken toggleBoardToken;
        private SubscriptionToken rowVisibilityChangedToken;
        private SubscriptionToken boardZoomChangedToken;
        private SubscriptionToken deleteTaskEventToken;
        private SubscriptionToken archiveTaskEventToken;
        private IVelrevioWorkspaceContext _context;
        private TrackerStateUpdatedEventData _timeTrackerState;

        /// <summary>
        /// Region name passed to the region service when the board view is activated.
        /// </summary>
        private const string BOARD_REGION = "MainRegion";
        private const string TOP_LAYER = "TopLayerRegion";

        private IIntegration integration;
        private SubscriptionToken _activitiesUpdatedToken;
        private SubscriptionToken _taskStateChangedToken;
        private NotifyCollectionChangedEventHandler _subtasksHandler;
        private NotifyCollectionChangedEventHandler _attachmentsHandler;
        private NotifyCollectionChangedEventHandler _commentsHandler;
        private System.ComponentModel.PropertyChangedEventHandler _taskPropertyChangedHandler;
        private Guid previousColumnId = Guid.Empty;
        private bool IsDetailsVisible = false;
        /// <summary>
        /// These four lists start empty; they are not filled in this file.
        /// </summary>
        private List<Guid> PendingTaskDrops = new List<Guid>();
        private List<Guid> PendingTaskDrags = new List<Guid>();
        private List<Guid> PendingRowDrops = new List<Guid>();
        private List<Guid> PendingRowDrags = new List<Guid>();
        private ObservableCollection<AssignableMemberViewModel> _workspaceMembers = new ObservableCollection<AssignableMemberViewModel>();
        private List<TaskColorViewModel> _colors = new List<TaskColorViewModel>();
        private ObservableCollection<ContextMenuBoardViewModel> _boardsForContext = new ObservableCollection<ContextMenuBoardViewModel>();
        private Guid lastTrackedTaskId = Guid.Empty;
        private int asyncCount = 0;
        private Stopwatch _sw = new Stopwatch();

        /// <summary>
        /// The constructor stores the injected services; everything that depends on a board is
        /// deferred to Initialize.
        /// </summary>
        public BoardController(Common.IRegionService regionService,
                                Microsoft.Practices.Prism.Regions.IRegionManager regionManager,
                                Common.IViewFactory viewFactory,
                                IEventAggregator eventAggregator, IUnityContainer unity,
                                Common.ServiceContracts.IPersistenceService persistenceService)
        {
            _regionService = regionService;
            _viewFactory = viewFactory;
            _eventAggregator = eventAggregator;
            _unity = unity;
            _cache = new TasksVmCache();
            _persistenceService = persistenceService;
        }

        public void Initialize(IVelrevioWorkspaceContext context, Board board)
        {
            _context = context;
            _board = board;

            // The board state is loaded first, before the view model is built, and both happen
            // before any subscription is made.
            LoadBoardState(_board);

            BuildViewModel();

            // The view factory receives a lambda that reads _viewModel only when it is invoked,
            // after BuildViewModel has run. The cast uses as, so _view is null if the activated
            // object is not a BoardView.
            _view = _regionService.ActivateView(_viewFactory.ResolveView<BoardView, BoardViewModel>(() => _viewModel), BOARD_REGION) as BoardView;

            // ThreadOption.UIThread makes Prism marshal the handler onto the UI dispatcher, so the
            // handler may touch view models even when the event is published from a worker thread.
            activateRowToken = _eventAggregator.GetEvent<Model.Events.ActivateRowEvent>().Subscribe(ActivateRow, ThreadOption.UIThread);

            activateTaskToken = _eventAggregator.GetEvent<Model.Events.ActivateTaskEvent>().Subscribe(ActivateTask, ThreadOption.UIThread);

            // These four simulate events use the default options, so their handlers run
            // synchronously on whatever thread publishes.
            simulateRowDragToken = _eventAggregator.GetEvent<Model.Events.SimulateRowDragEvent>().Subscribe(SimulateRowDrag);

            simulateRowDropToken = _eventAggregator.GetEvent<Model.Events.SimulateRowDropEvent>().Subscribe(SimulateRowDrop);

            simulateTaskDragToken = _eventAggregator.GetEvent<Model.Events.SimulateTaskDragEvent>().Subscribe(SimulateTaskDrag);

            simulateTaskDropToken = _eventAggregator.GetEvent<Model.Events.SimulateTaskDropEvent>().Subscribe(SimulateTaskDrop);

            // Closing the workspace and closing boards both end in the same Cleanup call.
            closeWorkspaceToken = _eventAggregator.GetEvent<Common.Events.WorkspaceClosedEvent>().Subscribe(o => Cleanup());

            closeBoardToken = _eventAggregator.GetEvent<Model.Events.CloseBoardsEvent>().Subscribe(o => Cleanup());

            // The handler assigns to the captured board parameter, not to _board. Only lambdas in
            // this method that read board after the event fires see the new value.
            openBoardToken = _eventAggregator.GetEvent<Model.Events.OpenBoardEvent>().Subscribe(o =>
            {
                board = o.Board;
            });

            // Once a board has loaded, any queued simulate requests are handled first. The
            // ShowOnlyMyTasks setting is then reset by publishing false on an event this
            // controller also subscribes to, which re-runs _filter.FilterTasksByUserAndCategory.
            boardLoadedToken = _eventAggregator.GetEvent<Model.Events.BoardLoadedEvent>().Subscribe(o =>
            {
                CheckForPendingSimulateRequests();

                //Reset The ShowOnlyMyTasks settings
                _eventAggregator.GetEvent<Common.Events.ShowOnlyMyTasksSettingChanged>().Publish(false);
            });

            updateTaskViewToken = _eventAggregator.GetEvent<Events.UpdateTaskViewEvent>().Subscribe(UpdateTaskViewEventHandler);

            dataLoadingToken = _eventAggregator.GetEvent<Common.Events.DataLoadingEvent>().Subscribe(
                DataLoading,
                ThreadOption.UIThread
                );

            activitiesUpdatedToken = _eventAggregator.GetEvent<Common.Events.TimeTracker.ActivitiesUpdatedEvent>().Subscribe(
                ActivitiesUpdated,
                ThreadOption.UIThread
                );

            taskIdVisibilityChangedToken = _eventAggregator.GetEvent<Common.Events.TaskIdVisibilityChangedEvent>().Subscribe(
                TaskIdVisibilityChanged,
                ThreadOption.UIThread
                );

            showTaskDetailsToken = _eventAggregator.GetEvent<Common.Events.ShowTaskDetailsEvent>().Subscribe(
                ShowTaskDetailsRequested,
                ThreadOption.UIThread
                );

            // The method group binds to the _filter instance present at this moment; assigning a
            // new BoardFilter to _filter later would leave these subscriptions pointing at the old
            // one.
            userFilterSelectedToken = _eventAggregator.GetEvent<Common.Events.UserFilterSelectedEvent>().Subscribe(
                                    _filter.UserFilterSelected);

            categorieFilterSelectedToken = _eventAggregator.GetEvent<Common.Events.CategoryFilterSelectedEvent>().Subscribe(
                                    _filter.CategoriesFilterSelected);

            // The boolean payload is ignored; the filter recomputes from its own state.
            showOnlyMyTasksToken = _eventAggregator.GetEvent<Common.Events.ShowOnlyMyTasksSettingChanged>().Subscribe(
                                    (b) => _filter.FilterTasksByUserAndCategory());

            hideEmptyRowsToken = _eventAggregator.GetEvent<Common.Events.HideEmptyRowsSettingChanged>().Subscribe(
                    (b) => HideEmptyRowsOptionChanged());

            // Unlike the neighbouring settings, pin-first-section passes its value straight to the
            // view model.
            pinFirstSectionToken = _eventAggregator.GetEvent<Common.Events.PinFirstSectionSettingChanged>().Subscribe(
                    (b) => _viewModel.PinFirstSection = b);

            showCategoryColorToken = _eventAggregator.GetEvent<Common.Events.ShowCategoryColorsChanged>().Subscribe(
                    (b) => CategoryColorVisibilityChanged());

            fullCategoryPathToken = _eventAggregator.GetEvent<Common.Events.FullCategoryPathSettingChanged>().Subscribe(
                                    (b) => FullCategoryPathOptionChanged());

            searchTextFilterToken = _eventAggregator.GetEvent<Common.Events.SearchTextFilterEvent>().Subscribe(_filter.FilterTasksBySearchText);

            // The filter makes the handler run only for log requests aimed at this board's Id. It
            // checks _board, which the OpenBoardEvent handler does not reassign, rather than the
            // board parameter.
            getBoardLogsToken = _eventAggregator.GetEvent<Model.Events.GetBoardLogsEvent>().Subscribe(a => ChangeLogProvider.OnGetBoardLogs(a, _board, _eventAggregator, context),
                Microsoft.Practices.Prism.Events.ThreadOption.PublisherThread, true, f => f.BoardId.Equals(_board.Id));

            toggleBoardToken = _eventAggregator.GetEvent<Common.Events.ToggleBoardModeEvent>().Subscribe(OnToggleBoard);

            rowVisibilityChangedToken = _eventAggregator.GetEvent<Model.Events.RowVisibilityChangedEvent>().Subscribe(UpdateRowVisibility, ThreadOption.UIThread);

            // Zoom changes run on the publisher's thread.
            boardZoomChangedToken = _eventAggregator.GetEvent<Model.Events.ControlBoardZoomEvent>().Subscribe(ChangeBoardZoom);

            // The last two arguments keep a strong reference to the subscriber and add a filter.
            // With them, Prism invokes the lambda only when the published Guid equals _board.Id,
            // so one board's controller ignores scope requests for other boards.
            selectScopeToken = _eventAggregator.GetEvent<Model.Events.SelectScopeEvent>().Subscribe((o) =>
                ExecuteSelectScopeCommand(), ThreadOption.PublisherThread, true, (o) => _board.Id == o);

            // Print requests use the same Id filter but are marshalled to the UI thread.
            printBoardToken = _eventAggregator.GetEvent<Events.PrintBoardEvent>().Subscribe((o) =>
                ExecutePrintBoardCommand(), ThreadOption.UIThread, true, (o) => _board.Id == o);

            // Delete and archive requests are matched on the event's BoardId, and only the TaskId
            // reaches the command method.
            deleteTaskEventToken = _eventAggregator.GetEvent<Common.Events.DeleteTaskEvent>().Subscribe(o =>
                ExecuteDeleteTask(o.TaskId), ThreadOption.PublisherThread, true, o => _board.Id == o.BoardId);

            archiveTaskEventToken = _eventAggregator.GetEvent<Common.Events.ArchiveTaskEvent>().Subscribe(o =>
                ExecuteArchiveTask(o.TaskId), ThreadOption.PublisherThread, true, (o) => _board.Id == o.BoardId);

            // Published after all subscriptions exist, using the board parameter.
            _eventAggregator.GetEvent<Common.Undo.CommandStackSetContextEvent>().Publish(board);

            //used for the workspace member assign list
            _workspaceMembers = new ObservableCollection<AssignableMemberViewModel>(context.Workspace.Members
                .OrderBy(m => m.User.Firstname).Select(m => TaskDetails.TaskDetailsBuilders.BuildWorkspaceMemberViewModel(m, _unity, board, context)));

            // Later changes to the workspace member collection go to
            // RebuildAssignableWorkspaceMembers instead of this snapshot. The subscription also
            // keeps this controller reachable from that collection until it is removed.
            context.Workspace.Members.CollectionChanged += RebuildAssignableWorkspaceMembers;

            #region Colors
            // Twelve entries, numbered 1 to 12. Each lambda captures its own constant, so the
            // color-3 command calls ExecuteChangeTaskColorCommand(t, 3) and checks
            // CanExecuteChangeTaskColor(t, 3) for the task details view model it is given.
            this._colors.Add(new TaskColorViewModel()
            {
                Color = 1,
                ChangeTaskColorCommand = new Common.Command<TaskDetailsViewModel>(t => ExecuteChangeTaskColorCommand(t, 1), t => CanExecuteChangeTaskColor(t, 1))
            });

            this._colors.Add(new TaskColorViewModel()
            {
                Color = 2,
                ChangeTaskColorCommand = new Common.Command<TaskDetailsViewModel>(t => ExecuteChangeTaskColorCommand(t, 2), t => CanExecuteChangeTaskColor(t, 2))
            });

            this._colors.Add(new TaskColorViewModel()
            {
                Color = 3,
                ChangeTaskColorCommand = new Common.Command<TaskDetailsViewModel>(t => ExecuteChangeTaskColorCommand(t, 3), t => CanExecuteChangeTaskColor(t, 3))
            });

            this._colors.Add(new TaskColorViewModel()
            {
                Color = 4,
                ChangeTaskColorCommand = new Common.Command<TaskDetailsViewModel>(t => ExecuteChangeTaskColorCommand(t, 4), t => CanExecuteChangeTaskColor(t, 4))
            });

            this._colors.Add(new TaskColorViewModel()
            {
                Color = 5,
                ChangeTaskColorCommand = new Common.Command<TaskDetailsViewModel>(t => ExecuteChangeTaskColorCommand(t, 5), t => CanExecuteChangeTaskColor(t, 5))
            });

            this._colors.Add(new TaskColorViewModel()
            {
                Color = 6,
                ChangeTaskColorCommand = new Common.Command<TaskDetailsViewModel>(t => ExecuteChangeTaskColorCommand(t, 6), t => CanExecuteChangeTaskColor(t, 6))
            });

            this._colors.Add(new TaskColorViewModel()
            {
                Color = 7,
                ChangeTaskColorCommand = new Common.Command<TaskDetailsViewModel>(t => ExecuteChangeTaskColorCommand(t, 7), t => CanExecuteChangeTaskColor(t, 7))
            });

            this._colors.Add(new TaskColorViewModel()
            {
                Color = 8,
                ChangeTaskColorCommand = new Common.Command<TaskDetailsViewModel>(t => ExecuteChangeTaskColorCommand(t, 8), t => CanExecuteChangeTaskColor(t, 8))
            });

            this._colors.Add(new TaskColorViewModel()
            {
                Color = 9,
                ChangeTaskColorCommand = new Common.Command<TaskDetailsViewModel>(t => ExecuteChangeTaskColorCommand(t, 9), t => CanExecuteChangeTaskColor(t, 9))
            });

            this._colors.Add(new TaskColorViewModel()
            {
                Color = 10,
                ChangeTaskColorCommand = new Common.Command<TaskDetailsViewModel>(t => ExecuteChangeTaskColorCommand(t, 10), t => CanExecuteChangeTaskColor(t, 10))
            });

            this._colors.Add(new TaskColorViewModel()
            {
                Color = 11,
                ChangeTaskColorCommand = new Common.Command<TaskDetailsViewModel>(t => ExecuteChangeTaskColorCommand(t, 11), t => CanExecuteChangeTaskColor(t, 11))
            });

            this._colors.Add(new TaskColorViewModel()
            {
                Color = 12,
                ChangeTaskColorCommand = new Common.Command<TaskDetailsViewModel>(t => ExecuteChangeTaskColorCommand(t, 12), t => CanExecuteChangeTaskColor(t, 12))
            });
            #endregion

            // Keeps _boardsForContext in step with the workspace's ordered boards. The predicate
            // leaves out the board this controller shows and reads _board each time it is
            // evaluated. The factory lambda builds one context-menu entry per remaining board.
            Common.CollectionObserver.BindCollection(_boardsForContext, context.Workspace.OrderedBoards, (b) => !b.Id.Equals(_board.Id), b => {
                var cmbVM = new ContextMenuBoardViewModel();
                // Id is copied once, while Name is passed to ExpressionHelper.Bind together with
                // both owning objects.
                cmbVM.Id = b.Id;
                Common.Utils.ExpressionHelper.Bind(() => cmbVM.Name, () => b.Name, cmbVM, b);

                return cmbVM;
            });

            // Integration setup runs only when the board names an integration type; a null or
            // empty type skips it entirely.
            if (!string.IsNullOrEmpty(board.IntegrationType))
            {
                // Unity resolves the named registration matching IntegrationType. The overrides
                // supply this board and context to that registration's dependencies. If no
                // registration exists under that name, Unity throws and the rest of Initialize
                // does not run.
                integration = _unity.Resolve<Common.Integration.IIntegration>(board.IntegrationType,
                    new DependencyOverride<Model.Board>(board),
                    new DependencyOverride<Model.IVelrevioWorkspaceContext>(context));

                // The integration is initialized with the board's URL before any synchronization
                // is requested.
                integration.Initialize(board.IntegrationUrl);

                // BeginInvoke queues the check instead of running it now, and Background priority
                // puts it after pending higher-priority dispatcher work. Rows.Count is therefore
                // read only after Initialize has returned.
                System.Windows.Application.Current.Dispatcher.BeginInvoke(
                    new Action(() =>
                    {
                        // A sync is requested only for a board with no rows at that moment. A
                        // board that already has rows publishes nothing here.
                        if (_board.Rows.Count == 0)
                        {
                            // SynchronizeAsync is set to true for this automatic request, and
                            // BoardId identifies which board subscribers should sync.
                            var eventArgs = new Common.Events.SynchronizeBoardEventArgs()
                            {
                                BoardId = _board.Id,
                                SynchronizeAsync = true
                            };

                            _eventAggregator.GetEvent<Common.Events.SynchronizeBoardEvent>().Publish(eventArgs);
                        }
                    }),
                    DispatcherPriority.Background);
            }
        }
    }
}
