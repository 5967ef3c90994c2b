/*
 * Drives the ribbon: BuildViewModel creates the RibbonViewModel, wires its commands and subscribes
 * to aggregator events, and the handlers then keep it in step with the open workspace and board.
 * WorkspaceLoaded stores the context and makes per-workspace subscriptions that
 * WorkspaceClosedEventHandler releases. Each OpenBoardEvent moves the change handlers to the new
 * board and rebuilds the My Tasks and followed-task lists. Search runs in three steps: a
 * SearchText observer publishes a filter, TasksFilteredEventHandler stores the matched ids, and
 * the previous and next commands sort them once into board order before stepping through them.
 */
using Velrevio.Common;
using Velrevio.Common.Events;
using Velrevio.Common.Localization;
using Velrevio.Common.Undo;
using Velrevio.Common.Utils;
using Velrevio.Controllers;
using Velrevio.DayLogViewer;
using Velrevio.Dialogs.ArchiveDialog;
using Velrevio.Dialogs.BoardLogsDialog;
using Velrevio.ImportExport;
using Velrevio.Ribbon.Events;
using Velrevio.ViewModels;
using Velrevio.Views.Board.Ribbon.SubViews;
using Velrevio.WorkspaceArea;
using Velrevio.Events;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Velrevio.TimeTracker;
using Velrevio.Model;
using Velrevio.TFS.Events;
using Velrevio.TFS;
using System.ServiceModel;
using System.Security.Permissions;
using Velrevio.Utils;
using Velrevio.Model.Events;
using Velrevio.Model.Commands.TaskCommands;
using Velrevio.Common.Extensions;

namespace Velrevio.Ribbon
{
    /// <summary>
    /// Handlers and commands read the shared fields viewModel, workspaceContext and activeBoard.
    /// BuildViewModel must therefore run before any event arrives, and the board-related commands
    /// assume a board has been opened.
    /// </summary>
    public class RibbonController
    {
        /// <summary>
        /// Injected dependencies, stored by the constructor and used for the controller's whole
        /// lifetime.
        /// </summary>
        private readonly IRegionManager regionManager;
        private readonly IRegionService regionService;
        private readonly IViewFactory viewFactory;
        private readonly IEventAggregator eventAggregator;
        private readonly IUnityContainer unity;

        /// <summary>
        /// Set by WorkspaceLoaded and cleared by WorkspaceClosedEventHandler. While it is null, the
        /// OpenBoardEvent handler stops before binding My Tasks, and FilterMyTasks and
        /// FilterNotifyMaps reject every item.
        /// </summary>
        private IVelrevioWorkspaceContext workspaceContext;        
        private DayLogWithTrackerVM dayLogVM;
        private WorkspaceAreaViewModel workspaceAreaVM;
        /// <summary>
        /// Resolved in WorkspaceLoaded. The categories toggle and ExecuteDeactivateViewsCommand
        /// read its CategoriesView, so they need a workspace to have been loaded first.
        /// </summary>
        private CategoriesController categoriesController;

        /// <summary>
        /// Created by BuildViewModel. Only the two synchronization CanExecute methods check it for
        /// null.
        /// </summary>
        public RibbonViewModel viewModel;

        #region Observers 
        //List of observers of collections that may change
        NotifyCollectionChangedEventHandler lastActiveCollectionObserver = null;
        /// <summary>
        /// Each field holds the handler returned by CollectionObserver.BindCollection for the
        /// source now mirrored: the active board's TaskReferences or the current member's TaskMaps.
        /// It is kept so it can be removed with -= before a new one is bound, which stops the old
        /// source from feeding the lists.
        /// </summary>
        NotifyCollectionChangedEventHandler lastActiveFollowedTasksCollectionObserver = null;
        #endregion

        #region ViewModelProperties
        /// <summary>
        /// The side-panel views are created once with the controller and reused across workspaces;
        /// WorkspaceLoaded only sets their DataContext.
        /// </summary>
        private DayLogWithTrackerView dayLogView = new DayLogWithTrackerView();
        private TeamView teamView = new TeamView();
        private MyTasksView myTasksView = new MyTasksView();
        /// <summary>
        /// Backs the My Tasks panel. BuildViewModel assigns its two collections, and afterwards
        /// they are only cleared and refilled, never replaced.
        /// </summary>
        private MyTasksAggregateVM myTasksAggregate = new MyTasksAggregateVM();
        /// <summary>
        /// Member entry of the signed-in user in the open workspace, found by
        /// RefresFollowedandMyTasks. The unfollow command and the close handler rely on it.
        /// </summary>
        private WorkspaceMember currentMember = null;
        /// <summary>
        /// Held in a field so the SearchText observer stays referenced for as long as the
        /// controller lives.
        /// </summary>
        private PropertyObserver<RibbonViewModel> searchTextInputObserver;
        /// <summary>
        /// Updated by PermissionChangedEvent. It is true only for LiteAdministrator or a higher
        /// level, and it gates only the cancel-synchronization command.
        /// </summary>
        private Boolean _CanEditWorkspace = false;
        #endregion

        #region Model
        /// <summary>
        /// Board last announced by OpenBoardEvent; it is null until then and again after a
        /// workspace closes.
        /// </summary>
        private Board activeBoard;
        #endregion

        #region SearchList  
        /// <summary>
        /// Set to false whenever TasksFilteredEventHandler stores new results. The first previous
        /// or next press then sorts the results and sets it to true, so sorting runs once per
        /// result set.
        /// </summary>
        private bool searchResultsOrdered;
        /// <summary>
        /// Set to true when new results arrive, so the first next press shows index 0 without
        /// advancing the index.
        /// </summary>
        private bool firstTimeSearch;
        #endregion

        #region Subscriptions
        /// <summary>
        /// Tokens from the per-workspace subscriptions made in WorkspaceLoaded, passed to
        /// Unsubscribe when the workspace closes.
        /// </summary>
        private SubscriptionToken invokeRefreshMyTasksToken = null;
        private SubscriptionToken invokeTasksFilteredToken = null;
        #endregion

        /// <summary>
        /// Only stores dependencies; nothing is subscribed or created until BuildViewModel is
        /// called.
        /// </summary>
        public RibbonController(IRegionManager regionManager, IViewFactory viewFactory, IEventAggregator eventAggregator, IUnityContainer unity, IRegionService regionService)
        {
            this.eventAggregator = eventAggregator;
            this.regionManager = regionManager;
            this.viewFactory = viewFactory;
            this.unity = unity;
            this.regionService = regionService;
        }

        /// <summary>
        /// Creates the view model, wires its commands and registers the long-lived subscriptions.
        /// The ribbon stays disabled until WorkspaceLoaded enables it.
        /// </summary>
        public RibbonViewModel BuildViewModel()
        {
            viewModel = new RibbonViewModel();
            // WorkspaceLoaded sets IsEnabled to true and WorkspaceClosedEventHandler sets it back
            // to false.
            viewModel.IsEnabled = false;
            viewModel.CloseWorkspaceCommand = new DelegateCommand(OnCloseWorkspace);
            viewModel.ExitCommand = new DelegateCommand(OnExit);
            // The second lambda supplies CanExecute and delegates to the permission check in
            // CanExecuteSelectScopeCommand.
            viewModel.SelectScopeCommand = new Command<object>(o => ExecuteSelectScopeCommand(), o => CanExecuteSelectScopeCommand());

            viewModel.Initialize(eventAggregator);

            // No thread option is passed, so under Prism's default WorkspaceLoaded runs on the
            // publisher's thread. The close handler below is marshalled to the UI thread instead.
            eventAggregator.GetEvent<WorkspaceOpenedEvent>().Subscribe(WorkspaceLoaded);
            eventAggregator.GetEvent<Velrevio.Common.Events.WorkspaceClosedEvent>().Subscribe(o => WorkspaceClosedEventHandler(), ThreadOption.UIThread);

            // When the signed-in user is added to or removed from the workspace, both task lists
            // are rebuilt from the current member entry.
            eventAggregator.GetEvent<CurrentWorkspaceMemberAddedOrRemovedEvent>().Subscribe(o => RefresFollowedandMyTasks(), ThreadOption.UIThread);
            // Relies on the declaration order of PermissionLevel: any level at or above
            // LiteAdministrator counts as able to edit.
            eventAggregator.GetEvent<PermissionChangedEvent>().Subscribe(p => _CanEditWorkspace = p >= PermissionLevel.LiteAdministrator);

            // Runs for every board opened. It moves the controller's handlers from the previous
            // board to the new one, recreates the board-dependent commands and rebuilds My Tasks.
            eventAggregator.GetEvent<OpenBoardEvent>().Subscribe(o =>
            {
                // The old board is detached first. Otherwise its task changes would keep updating
                // My Tasks and its property changes would keep recomputing the sync buttons.
                if (this.activeBoard != null)
                {
                    this.activeBoard.TaskReferences.CollectionChanged -= lastActiveCollectionObserver;
                    this.activeBoard.PropertyChanged -= BoardUpdated;
                }

                this.activeBoard = o.Board;
            
                // Ties IsBoardWithGoals to the new board's ShowGoals through ExpressionHelper.
                ExpressionHelper.Bind<bool, RibbonViewModel, Board>(() => viewModel.IsBoardWithGoals, () => this.activeBoard.ShowGoals, viewModel, activeBoard);

                // Recreated on every board open. The mode flag lives on the view model, so the
                // current mode carries over from one board to the next.
                viewModel.ToggleBoard = new DelegateCommand(() =>
                {
                    viewModel.IsBoardMode = !viewModel.IsBoardMode;
                    eventAggregator.GetEvent<ToggleBoardModeEvent>().Publish(viewModel.IsBoardMode);
                    GlobalStaticVars.IS_BOARD_MODE = viewModel.IsBoardMode;
                    AnalyticsHelper.Current.LogEvent("Board", "Board/ToggleBoard");
                });

                // The link is built when the command runs, from the context current at that
                // moment, so an open workspace is required.
                viewModel.CopyLinkCommand = new DelegateCommand(() => Clipboard.SetText(LinkHelper.GetWorkspaceLink(workspaceContext.WorkspaceUrl)));

                this.activeBoard.PropertyChanged += BoardUpdated;

                // Sync and cancel commands are created only for boards with an integration URL.
                // For any other board IsBoardIntegrated is false, so commands left over from an
                // earlier integrated board stay assigned but their CanExecute methods return
                // false.
                if (!string.IsNullOrEmpty(this.activeBoard.IntegrationUrl))
                {
                    viewModel.IsBoardIntegrated = true;
                    viewModel.SynchronizeBoardCommand = new Command<object>(p => ExecuteSynchronizeBoardCommand(), p => CanExecuteSynchronizeBoardCommand());
                    viewModel.CancelSynchronizationCommand = new Command<object>(p => ExecuteCancelSynchronization(), p => CanExecuteCancelSynchronizationCommand());
                }
                else
                    viewModel.IsBoardIntegrated = false;

                viewModel.OpenBoardLogCommand = new DelegateCommand<object>(p => ExecuteOpenBoardLog());
                viewModel.OpenArchiveCommand = new DelegateCommand<object>(p => ExecuteOpenArchive());

                // The handler is called directly with an empty property name, so sync and cancel
                // visibility is computed for the new board at once rather than after its first
                // change.
                this.BoardUpdated(null, new PropertyChangedEventArgs(""));

                // The list is emptied even when no workspace is loaded yet. In that case the
                // binding is left to WorkspaceLoaded, which binds the active board itself.
                myTasksAggregate.MyTasks.Clear();
                if (workspaceContext == null) return;
                RefresFollowedandMyTasks();
                // Binds MyTasks to the board's TaskReferences, using FilterMyTasks to filter and
                // BuildMyTaskVM to build items. The returned handler is stored so the next board
                // open can detach it.
                lastActiveCollectionObserver = CollectionObserver.BindCollection(myTasksAggregate.MyTasks, o.Board.TaskReferences, FilterMyTasks, BuildMyTaskVM);
            });

            // Every change of SearchText publishes a filter request with the lowercased text and
            // the active board's id. This includes the clearing done by MakeSearchBoxDisabled and
            // ExecuteResetSearchBoxCommand. Matches are received by TasksFilteredEventHandler.
            searchTextInputObserver = new PropertyObserver<RibbonViewModel>(viewModel).RegisterHandler(vm => vm.SearchText, o => eventAggregator.GetEvent<SearchTextFilterEvent>().Publish(new SearchTextFilterEventArgs() { SearchString = viewModel.SearchText.ToLower(), ActiveBoardId = activeBoard.Id }));

            // Init Variables
            viewModel.SearchResults = new ObservableCollection<Guid>();

            // Both stepping commands can run only while SearchResults holds at least one id.
            viewModel.ShowPreviuosSearchResultCommand = new Command<object>(o => ExecuteShowPreviuosSearchResultCommand(), o => IsSearchResultsExist());
            viewModel.ShowNextSearchResultCommand = new Command<object>(o => ExecuteShowNextSearchResultCommand(), o => IsSearchResultsExist());
            viewModel.ResetSearchBoxCommand = new Command<object>(o => ExecuteResetSearchBoxCommand());
            viewModel.ZoomToNormalSizeCommand = new DelegateCommand<object>(o => ExecuteZoomToNormalSizeCommand());
            viewModel.FitToScreenCommand = new DelegateCommand<object>(o => ExecuteFitToScreenCommand());
            viewModel.FitToWidthCommand = new DelegateCommand<object>(o => ExecuteFitToWidthCommand());

            // The ribbon exposes the shared command stack controller's own undo and redo commands
            // rather than wrapping them.
            var undoController = unity.Resolve<ICommandStackController>();
            viewModel.UndoCommand = undoController.UndoCommand;
            viewModel.RedoCommand = undoController.RedoCommand;

            viewModel.ShowUnassignButton = true;

            viewModel.ToggleDaylogCommand = new DelegateCommand<object>(ExecuteToggleDaylog);
            viewModel.ToggleMyTasksCommand = new DelegateCommand<object>(ExecuteToggleMyTasks);
            viewModel.ToggleTeamCommand = new DelegateCommand<object>(ExecuteToggleTeam);
            viewModel.ToggleCategoriesCommand = new DelegateCommand<object>(ExecuteToggleCategories);
            // CanExecute requires an open board. The board passed is the one active when the
            // command runs, not when it was created.
            viewModel.ExportCommand = new Command<object>(o => ExecuteExportCommand(activeBoard), o => activeBoard != null);
            viewModel.ImportCommand = new Command<object>(o => ExecuteImportCommand(activeBoard), o => activeBoard != null);
            // The view model is passed explicitly; it is the same instance held in the viewModel
            // field.
            viewModel.DeactivateViewsCommand = new DelegateCommand(() => ExecuteDeactivateViewsCommand(viewModel));

            var dayLogController = unity.Resolve<DayLogController>();
            var tttController = unity.Resolve<TimeTrackerController>();

            // The day log panel shows a combined view model built from the day log and time
            // tracker controllers resolved from the container.
            this.dayLogVM = new DayLogWithTrackerVM()
            {
                DayLogVM = dayLogController.DayLogVM,
                TrackerVM = tttController.TrackerVM,
            };

            // The team panel reuses the workspace area controller's view model; the close handler
            // clears its Members and Items lists.
            var workspaceMembersController = unity.Resolve<WorkspaceAreaController>();
            this.workspaceAreaVM = workspaceMembersController.WorkspaceAreaVM;

            //Setup My tasks
            myTasksAggregate.MyTasks = new ObservableCollection<MyTaskVM>();
            // These collections must exist before any OpenBoardEvent or workspace event is
            // handled, because those handlers clear and fill them.
            myTasksAggregate.MyFollowedTasks = new ObservableCollection<MyFollowedTaskVM>();

            // The search box stays disabled from WorkspaceLoaded until a board reports that it has
            // loaded.
            eventAggregator.GetEvent<BoardLoadedEvent>().Subscribe(o => MakeSearchBoxEnabled(), ThreadOption.UIThread);
            return viewModel;
        }

        #region SubscriptionHandlers

        #region MyTasks
        /// <summary>
        /// Rebuilds the followed-task list by rebinding it to the signed-in user's TaskMaps, then
        /// refills My Tasks. It needs workspaceContext, and the final refresh reads activeBoard, so
        /// it needs an open board as well.
        /// </summary>
        private void RefresFollowedandMyTasks()
        {
            myTasksAggregate.MyFollowedTasks.Clear();
            // SingleOrDefault yields null when the user is not a member, and throws if more than
            // one member has the same user id.
            currentMember = workspaceContext.Workspace.Members.SingleOrDefault(m => m.UserId.Equals(workspaceContext.ClientContext.CurrentUser.Id));
            if (currentMember != null)
            {
                // When the member entry is the same as last time, removing the stored handler
                // first keeps two handlers from filling MyFollowedTasks at once.
                currentMember.TaskMaps.CollectionChanged -= lastActiveFollowedTasksCollectionObserver;
                lastActiveFollowedTasksCollectionObserver = CollectionObserver.BindCollection(myTasksAggregate.MyFollowedTasks, currentMember.TaskMaps, FilterNotifyMaps, BuildFollowedTask);
            }
            // With the followed list reset, My Tasks is rebuilt from the active board in one pass.
            OnRefreshMytasksEvent(null);
        }
        #endregion
        #region Board
        /// <summary>
        /// Recomputes both visibilities whatever property changed. For example, a board with an
        /// integration URL that is syncing shows only cancel, and a board without a URL shows
        /// neither. The requery makes WPF ask the commands' CanExecute again.
        /// </summary>
        private void BoardUpdated(object sender, PropertyChangedEventArgs e)
        {
            viewModel.IsSyncVisible = (!string.IsNullOrEmpty(activeBoard.IntegrationUrl) && !activeBoard.IsSyncing);
            viewModel.IsCancelSyncVisible = (!string.IsNullOrEmpty(activeBoard.IntegrationUrl) && activeBoard.IsSyncing);
            CommandManager.InvalidateRequerySuggested();
        }
        /// <summary>
        /// Allows a sync only when the user may change scope (checked only when permissions are
        /// enforced), the board is integrated and the board is not already syncing. With no
        /// workspace loaded the permission step is skipped, but a missing view model or board still
        /// returns false.
        /// </summary>
        private bool CanExecuteSynchronizeBoardCommand()
        {
            var permission = true;

            if (workspaceContext != null && workspaceContext.Workspace != null)
            {
                if (workspaceContext.Workspace.ForcePermissions)
                {
                    // The member is looked up in the in-memory repository on every query, so a
                    // changed CanChangeScope takes effect at the next requery.
                    var currentMember = workspaceContext.MemoryContext.GetRepository<WorkspaceMember>().Find(m => m.UserId.Equals(workspaceContext.ClientContext.CurrentUser.Id)).SingleOrDefault();
                    permission = currentMember != null ? currentMember.CanChangeScope : false;
                }
            }

            if (!permission || viewModel == null || !viewModel.IsBoardIntegrated) return false;

            if (activeBoard != null)
                return !activeBoard.IsSyncing;

            return false;
        }

        /// <summary>
        /// Same permission rule as for syncing, without the board checks. It returns true unless
        /// permissions are enforced and the user either lacks CanChangeScope or is not a member.
        /// </summary>
        private bool CanExecuteSelectScopeCommand()
        {
            if (workspaceContext != null && workspaceContext.Workspace != null)
            {
                if (workspaceContext.Workspace.ForcePermissions)
                {
                    var currentMember = workspaceContext.MemoryContext.GetRepository<WorkspaceMember>().Find(m => m.UserId.Equals(workspaceContext.ClientContext.CurrentUser.Id)).SingleOrDefault();
                    return currentMember != null ? currentMember.CanChangeScope : false;
                }
            }

            return true;
        }

        private void ExecuteCancelSynchronization()
        {
            // Only publishes the board id; subscribers of CancelSynchronizationEvent do the
            // cancelling.
            eventAggregator.GetEvent<CancelSynchronizationEvent>().Publish(activeBoard.Id);
        }

        /// <summary>
        /// Shows the loader, gets the logs off the UI thread, then opens the dialog on the UI
        /// thread and hides the loader there.
        /// </summary>
        private void ExecuteOpenBoardLog()
        {
            eventAggregator.GetEvent<ShowLoaderEvent>().Publish(string.Empty);
            // The background task publishes GetBoardLogsEvent and returns args.Logs as it stands
            // once Publish has returned.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                var args = new GetBoardLogsEventArgs() { BoardId = this.activeBoard.Id };
                this.eventAggregator.GetEvent<GetBoardLogsEvent>().Publish(args);
                return args.Logs;
            }).ContinueWith((task) =>
            {
                // The continuation runs off the UI thread, so it goes through the application
                // dispatcher. The dialog reads activeBoard at that later moment.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    var controller = unity.Resolve<BoardLogsDialogController>();
                    controller.ShowDialog(activeBoard.Id, task.Result, this.workspaceContext);
                    this.eventAggregator.GetEvent<HideLoaderEvent>().Publish(string.Empty);
                }));
            });
            // Published right after the task starts, before the dialog appears.
            eventAggregator.GetEvent<AnalyticsEvent>().Publish(new AnalyticsEventArgs() { Title = "Board", Url = "Board/AddBoardLog" });
        }

        private void ExecuteOpenArchive()
        {
            // Resolved from the container on each call; the dialog receives the current workspace
            // context.
            var archiveDialogController = unity.Resolve<ArchiveDialogController>();
            archiveDialogController.ShowDialog(this.workspaceContext);
            eventAggregator.GetEvent<AnalyticsEvent>().Publish(new AnalyticsEventArgs() { Title = "Board", Url = "Board/OpenArchive" });
        }

        /// <summary>
        /// Uses the flag set by PermissionChangedEvent, not the CanChangeScope check used to start
        /// a sync. It is true only while the active integrated board is syncing.
        /// </summary>
        private bool CanExecuteCancelSynchronizationCommand()
        {
            if (!_CanEditWorkspace || viewModel == null || !viewModel.IsBoardIntegrated) return false;

            if (activeBoard != null)
                return activeBoard.IsSyncing;
            return false;
        }
        #endregion

        #endregion

        /// <summary>
        /// Stores the context, binds My Tasks for a board opened before the context existed,
        /// registers the per-workspace subscriptions and enables the ribbon.
        /// </summary>
        public void WorkspaceLoaded(IVelrevioWorkspaceContext workspaceContext)
        {
            this.workspaceContext = workspaceContext;

            //Find the active Board and listen to Board tasks
            myTasksAggregate.MyTasks.Clear();
            // The OpenBoardEvent handler returns before binding when no context is set, so a board
            // that arrived earlier is bound here instead.
            if (activeBoard != null)
            {
                activeBoard.TaskReferences.CollectionChanged -= lastActiveCollectionObserver;
                lastActiveCollectionObserver = CollectionObserver.BindCollection(myTasksAggregate.MyTasks, activeBoard.TaskReferences, FilterMyTasks, BuildMyTaskVM);
                RefresFollowedandMyTasks();
            }
            // These tokens are released when the workspace closes; each load subscribes again.
            invokeRefreshMyTasksToken = eventAggregator.GetEvent<InvokeMyTasksRefreshEvent>().Subscribe(OnRefreshMytasksEvent, ThreadOption.UIThread);
            invokeTasksFilteredToken = eventAggregator.GetEvent<TasksFilteredEvent>().Subscribe(TasksFilteredEventHandler, ThreadOption.UIThread);

            //Setup Workspace sidebar
            dayLogView.DataContext = dayLogVM;
            // The side-panel views get their data here rather than at construction.
            teamView.DataContext = workspaceAreaVM;
            myTasksView.DataContext = myTasksAggregate;
            viewModel.WorkspaceOpened = true;
            this.workspaceContext = workspaceContext;
            // Clears and disables the search box until BoardLoadedEvent enables it again.
            MakeSearchBoxDisabled();
            // Forces WPF to query CanExecute again now that permission and board checks can use a
            // context.
            CommandManager.InvalidateRequerySuggested();
            viewModel.IsConfigurationAccessable = true;
            viewModel.IsEnabled = true;

            // Resolved on each load; the panel toggles later use this instance's CategoriesView.
            categoriesController = unity.Resolve<CategoriesController>();
        }

        /// <summary>
        /// Unchecks the four panel toggles, clears the team and category filters and removes all
        /// four panels from the right menu region. It needs categoriesController, so a workspace
        /// must have been loaded.
        /// </summary>
        private void ExecuteDeactivateViewsCommand(RibbonViewModel rvb)
        {
            rvb.IsCategoriesChecked = false;
            rvb.IsDaylogChecked = false;
            rvb.IsMyTasksChecked = false;
            rvb.IsTeamChecked = false;

            (teamView.DataContext as WorkspaceAreaViewModel).ClearFilterCommand.Execute(null);
            (categoriesController.CategoriesView.DataContext as CategoriesViewModel).ClearFilterCommand.Execute(null);

            regionService.DeactivateView(categoriesController.CategoriesView, RegionNames.RIGHT_MENU_CONTENT);
            regionService.DeactivateView(dayLogView, RegionNames.RIGHT_MENU_CONTENT);
            regionService.DeactivateView(myTasksView, RegionNames.RIGHT_MENU_CONTENT);
            regionService.DeactivateView(teamView, RegionNames.RIGHT_MENU_CONTENT);
        }

        #region EventHandlers

        /// <summary>
        /// Rebuilds My Tasks from scratch using the criteria FilterMyTasks uses: the task is
        /// assigned to the signed-in user, sits in a column whose lane is shown in My Tasks, and is
        /// in a row that is not hidden. It needs both activeBoard and workspaceContext.
        /// </summary>
        private void OnRefreshMytasksEvent(object o)
        {
            var myTasks = activeBoard.TaskReferences.Where(taskRef =>
                         taskRef.Task != null
                       && taskRef.Task.AssignedTo != null
                       && (workspaceContext.ClientContext.CurrentUser.Id.Equals(taskRef.Task.AssignedTo.UserId))
                       && taskRef.Column != null
                       && taskRef.Column.Lane.ShowInMyTasks
                       && taskRef.SectionRow != null
                       && taskRef.SectionRow.Row != null
                       && !taskRef.SectionRow.Row.IsHidden);

            // The list is cleared after the query is built. Where is deferred, so the query is
            // evaluated only when Do enumerates it.
            myTasksAggregate.MyTasks.Clear();
            myTasks.Do(tr => myTasksAggregate.MyTasks.Add(BuildMyTaskVM(tr)));
        }

        /// <summary>
        /// Requests an asynchronous sync of the active board; subscribers of SynchronizeBoardEvent
        /// do the work.
        /// </summary>
        public void ExecuteSynchronizeBoardCommand()
        {
            AnalyticsHelper.Current.LogEvent("Workspace", "Workspace/Synchronize");

            var args = new SynchronizeBoardEventArgs()
            {
                SynchronizeAsync = true,
                BoardId = activeBoard.Id
            };
            eventAggregator.GetEvent<SynchronizeBoardEvent>().Publish(args);
        }
        #endregion

        /// <summary>
        /// Detaches the followed-tasks observer, releases the per-workspace handlers registered in
        /// WorkspaceLoaded, clears every list and drops the board and context, so a later
        /// WorkspaceLoaded starts from empty. The board's TaskReferences observer is not detached here.
        /// </summary>
        public void WorkspaceClosedEventHandler()
        {
            eventAggregator.GetEvent<InvokeMyTasksRefreshEvent>().Unsubscribe(invokeRefreshMyTasksToken);
            eventAggregator.GetEvent<TasksFilteredEvent>().Unsubscribe(invokeTasksFilteredToken);
            if (currentMember != null && currentMember.TaskMaps != null)
                currentMember.TaskMaps.CollectionChanged -= lastActiveFollowedTasksCollectionObserver;
            viewModel.WorkspaceOpened = false;
            viewModel.IsEnabled = false;
            MakeSearchBoxDisabled();
            viewModel.IsSearchBoxEnabled = false;
            // Detached before the reference is dropped, so the closed board no longer calls
            // BoardUpdated.
            if (activeBoard != null)
                activeBoard.PropertyChanged -= BoardUpdated;
            activeBoard = null;
            workspaceContext = null;
            myTasksAggregate.MyTasks.Clear();
            myTasksAggregate.MyFollowedTasks.Clear();
            workspaceAreaVM.Members.Clear();
            workspaceAreaVM.Items.Clear();
            lastActiveCollectionObserver = null;
            lastActiveFollowedTasksCollectionObserver = null;

        }

        #region ObjectCreation
        /// <summary>
        /// The commands read activeBoard, workspaceContext and currentMember when clicked rather
        /// than when built, so they act on whatever is current at that time.
        /// </summary>
        private MyFollowedTaskVM BuildFollowedTask(NotifyMap map)
        {
            return new MyFollowedTaskVM()
            {
                Task = map.Task,
                FocusTaskCommand = new DelegateCommand(() => eventAggregator.GetEvent<ActivateTaskEvent>().Publish(map.Task.Id)),
                OpenTaskCommand = new DelegateCommand(() => eventAggregator.GetEvent<ShowTaskDetailsEvent>().Publish(new ShowTaskDetailsEventArgs()
                {
                    TaskId = map.Task.Id,
                    BoardId = activeBoard.Id
                })),
                UnfollowTaskCommand = new DelegateCommand(()=>new RemoveMemberFromNotifyListCI(workspaceContext, eventAggregator).Do(currentMember.Id,map.Task.Id))
            };
        }
        /// <summary>
        /// The open and unassign commands read activeBoard and workspaceContext at click time.
        /// Focus publishes only the task id.
        /// </summary>
        private MyTaskVM BuildMyTaskVM(TaskReference taskRef)
        {
            return new MyTaskVM()
            {
                Task = taskRef.Task,
                FocusTaskCommand = new DelegateCommand(() => eventAggregator.GetEvent<ActivateTaskEvent>().Publish(taskRef.Task.Id)),
                OpenTaskCommand = new DelegateCommand(() => eventAggregator.GetEvent<ShowTaskDetailsEvent>().Publish(new ShowTaskDetailsEventArgs()
                {
                    TaskId = taskRef.Task.Id,
                    BoardId = activeBoard.Id
                })),
                UnassignCommand = new DelegateCommand(() => new UnassignTaskCI(workspaceContext, eventAggregator).Do(activeBoard.Id, taskRef.TaskId, workspaceContext.Workspace.Id, true)),
            };
        }
        #endregion


        /// <summary>
        /// Accepts a reference only when a context is loaded and every link in the chain holds: the
        /// task is assigned to the signed-in user, its column's lane has ShowInMyTasks, and its
        /// section row belongs to a row that is not hidden. A null anywhere in that chain rejects
        /// it.
        /// </summary>
        private bool FilterMyTasks(TaskReference taskRef)
        {
            if (workspaceContext != null && taskRef != null)
            {
                if (taskRef.Task != null && taskRef.Task.AssignedTo != null)
                    if (workspaceContext.ClientContext.CurrentUser.Id.Equals(taskRef.Task.AssignedTo.UserId)
                    && taskRef.Column != null && taskRef.Column.Lane != null
                    && taskRef.Column.Lane.ShowInMyTasks
                    && taskRef.SectionRow != null && taskRef.SectionRow.Row != null
                    && !taskRef.SectionRow.Row.IsHidden)
                        return true;

            }
            return false;
        }
        /// <summary>
        /// Keeps a followed task when it is on the active board, archived from it, or its parent
        /// task is on it. With no context, map or board it returns false.
        /// </summary>
        private Boolean FilterNotifyMaps(NotifyMap map)
        {
            if (workspaceContext != null && map != null && activeBoard != null)
            {
                // The archive lookup sits inside the Any over TaskReferences. It is repeated per
                // reference until one matches, and it is never reached on a board with no task
                // references, where every map is rejected.
                if (activeBoard.TaskReferences.Any(tr => tr.TaskId.Equals(map.TaskId) || workspaceContext.MemoryContext.GetRepository<ArchivedTaskReference>().Find(atr => atr.BoardId.Equals(activeBoard.Id) && atr.TaskId.Equals(map.TaskId)).Any()) ||
                    (map.Task.ParentTaskId.HasValue && activeBoard.TaskReferences.Any(tr => tr.TaskId.Equals(map.Task.ParentTaskId.Value))))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Only publishes close requests; this controller's own cleanup happens in
        /// WorkspaceClosedEventHandler.
        /// </summary>
        public void OnCloseWorkspace()
        {
            this.eventAggregator.GetEvent<CloseWorkspaceEvent>().Publish(null);
            this.eventAggregator.GetEvent<CloseBackstageEvent>().Publish(null);
            viewModel.IsConfigurationAccessable = false;
        }

        public void OnExit()
        {
            this.eventAggregator.GetEvent<ExitEvent>().Publish(null);
        }

        public void ExecuteSelectScopeCommand()
        {
            AnalyticsHelper.Current.LogEvent("Board", "Board/SelectScope");
            // Needs an open board; the board id is read when the command runs.
            eventAggregator.GetEvent<SelectScopeEvent>().Publish(activeBoard.Id);
        }

        /// <summary>
        /// Steps back with wraparound: with 3 results, index 0 goes to 2 and index 2 goes to 1.
        /// Sorting happens first, so the index refers to the sorted list.
        /// </summary>
        public void ExecuteShowPreviuosSearchResultCommand()
        {
            if (!this.searchResultsOrdered)
                this.OrderSearchResults();

            // Sorting can drop ids that lie outside a visible row of the active board, so the list
            // may be empty here even though CanExecute allowed the call.
            if (viewModel.SearchResults.Count() == 0)
                return;

            if (viewModel.SelectedSearchResult == 0)
                viewModel.SelectedSearchResult = viewModel.SearchResults.Count() - 1;
            else
                viewModel.SelectedSearchResult--;

            eventAggregator.GetEvent<ActivateTaskEvent>().Publish(viewModel.SearchResults.ElementAt(viewModel.SelectedSearchResult));
        }

        /// <summary>
        /// Steps forward with wraparound. The first press after new results shows index 0 without
        /// moving, so with 3 results successive presses show 0, 1, 2, 0.
        /// </summary>
        public void ExecuteShowNextSearchResultCommand()
        {
            if (!this.searchResultsOrdered)
                this.OrderSearchResults();

            if (viewModel.SearchResults.Count() == 0)
                return;

            if (firstTimeSearch)
            {
                firstTimeSearch = false;

                eventAggregator.GetEvent<ActivateTaskEvent>().Publish(viewModel.SearchResults.ElementAt(0));
                return;
            }

            // At the last index the selection wraps back to 0.
            if (viewModel.SelectedSearchResult == viewModel.SearchResults.Count() - 1)
                viewModel.SelectedSearchResult = 0;
            else
                if (viewModel.SelectedSearchResult + 1 < viewModel.SearchResults.Count)
                    viewModel.SelectedSearchResult++;

            eventAggregator.GetEvent<ActivateTaskEvent>().Publish(viewModel.SearchResults.ElementAt(viewModel.SelectedSearchResult));
        }

        public Boolean IsSearchResultsExist()
        {
            if (viewModel.SearchResults.Count() != 0)
                return true;
            return false;
        }

        /// <summary>
        /// Replaces the result set with the newly matched ids, resets the index and sets the count
        /// text. One match uses the 1_match resource and more than 100 uses the 100_matches
        /// resource. Otherwise the count is prefixed to the matches resource; for example, 7
        /// matches gives "7" followed by that string.
        /// </summary>
        public void TasksFilteredEventHandler(IEnumerable<Guid> matchedTasks)
        {
            viewModel.SearchResults.Clear();
            viewModel.SelectedSearchResult = 0;
            viewModel.SearchResultsText = "";
            if (matchedTasks.Count() != 0)
            {
                if (matchedTasks.Count() == 1)
                {
                    viewModel.SearchResultsText = ResourceManager.Current.GetString("1_match");
                }
                else if (matchedTasks.Count() > 100)
                {
                    viewModel.SearchResultsText = ResourceManager.Current.GetString("100_matches");
                }
                else
                {
                    viewModel.SearchResultsText = matchedTasks.Count() + ResourceManager.Current.GetString("matches");
                }

                // A new collection is assigned rather than filling the cleared one, and sorting is
                // deferred to the first previous or next press.
                viewModel.SearchResults = new ObservableCollection<Guid>(matchedTasks);
                this.searchResultsOrdered = false;
                firstTimeSearch = true;
            }
            else if (matchedTasks.Count() == 0)
                viewModel.SearchResultsText = ResourceManager.Current.GetString("no_matches");
        }

        /// <summary>
        /// Sorts the result ids into board reading order: first by column as laid out through
        /// sections and lanes, then regrouped by section row in row order. Rows therefore dominate,
        /// and columns order the results within a section row. References in hidden rows or outside
        /// the active board's columns are dropped.
        /// </summary>
        public void OrderSearchResults()
        {
            var orderedTasksList = new ObservableCollection<TaskReference>();
            var tempList = new ObservableCollection<TaskReference>();

            var board = this.workspaceContext.MemoryContext.GetRepository<Board>().Exact(this.activeBoard.Id);

            // Ids of the section rows of every hidden row in the repository; references in them
            // are left out of the results.
            var hiddenRowIds = this.workspaceContext.MemoryContext.GetRepository<BoardRow>()
                                    .Find(r => r.IsHidden == true)
                                    .SelectMany(r => r.OrderedSectionRows)
                                    .Select(r => r.Id);

            // References are looked up across the whole repository, so a task may also match on
            // other boards; the column filter below keeps only the active board's.
            var taskReferences = this.workspaceContext.MemoryContext.GetRepository<TaskReference>()
                                                        .Find(t => this.viewModel.SearchResults.Contains(t.TaskId));
            var referenceSectionRowIds = taskReferences.Select(tr => tr.SectionRowId);
            var referenceColumnIds = taskReferences.Select(tr => tr.ColumnId);

            var columnIds = board.OrderedSections.SelectMany(s => s.OrderedLanes)
                                                    .SelectMany(l => l.OrderedColumns)
                                                    .Where(c => referenceColumnIds.Contains(c.Id))
                                                    .Select(c => c.Id);

            // First pass: groups references by column in board column order. With A at (R2,C1), C
            // at (R1,C1) and B at (R1,C2) it gives A, C, B, where A and C keep their repository
            // order.
            columnIds.Do((c) =>
            {
                taskReferences.Where(tr => tr.ColumnId.Equals(c)).Do((tr) =>
                {
                    tempList.Add(tr);
                });
            });

            var sectionRowIds = board.OrderedRows.SelectMany(r => r.OrderedSectionRows)
                                                    .Where(r => !hiddenRowIds.Contains(r.Id) && referenceSectionRowIds.Contains(r.Id))
                                                    .Select(r => r.Id);

            // Second pass: keeps the column order within each section row. From A, C, B with R1
            // before R2 it yields C, B, A.
            sectionRowIds.Do((r) =>
            {
                tempList.Where(tr => tr.SectionRowId.Equals(r)).Do((tr) =>
                {
                    orderedTasksList.Add(tr);
                });
            });

            // Replaces SearchResults without resetting SelectedSearchResult.
            viewModel.SearchResults = new ObservableCollection<Guid>(orderedTasksList.Select(tr => tr.TaskId));
            this.searchResultsOrdered = true;
        }

        /// <summary>
        /// Clearing the text triggers the SearchText observer, which publishes an empty filter.
        /// </summary>
        public void ExecuteResetSearchBoxCommand()
        {
            viewModel.SearchText = "";
        }
        /// <summary>
        /// Also clears the text, which publishes an empty filter through the SearchText observer.
        /// </summary>
        public void MakeSearchBoxDisabled()
        {
            viewModel.IsSearchBoxEnabled = false;
            viewModel.SearchText = "";
        }
        public void MakeSearchBoxEnabled()
        {
            viewModel.IsSearchBoxEnabled = true;
        }

        /// <summary>
        /// Each zoom command only publishes a string naming the action on ControlBoardZoomEvent;
        /// subscribers do the zooming.
        /// </summary>
        public void ExecuteFitToScreenCommand()
        {
            AnalyticsHelper.Current.LogEvent("Board", "Board/FitToScreen");
            eventAggregator.GetEvent<ControlBoardZoomEvent>().Publish("FitToScreen");
        }

        public void ExecuteZoomToNormalSizeCommand()
        {
            AnalyticsHelper.Current.LogEvent("Board", "Board/FitToNormal");
            eventAggregator.GetEvent<ControlBoardZoomEvent>().Publish("ZoomToNormalSize");
        }

        public void ExecuteFitToWidthCommand()
        {
            AnalyticsHelper.Current.LogEvent("Board", "Board/FitToWidth");
            eventAggregator.GetEvent<ControlBoardZoomEvent>().Publish("FitToWidth");
        }

        /// <summary>
        /// Each panel toggle follows one pattern. It clears the other panels' checked flags,
        /// activates or deactivates this panel in the right menu region according to its current
        /// flag, then inverts that flag. Only the flags of the other panels change here.
        /// </summary>
        private void ExecuteToggleDaylog(object sender)
        {
            AnalyticsHelper.Current.LogEvent("Workspace", "Workspace/ToggleDayLog");
            viewModel.IsTeamChecked = false;
            viewModel.IsMyTasksChecked = false;
            viewModel.IsDashboardChecked = false;
            viewModel.IsCategoriesChecked = false;

            if (viewModel.IsDaylogChecked)
                regionService.DeactivateView(dayLogView, RegionNames.RIGHT_MENU_CONTENT);
            else
            {
                regionService.ActivateView(dayLogView, RegionNames.RIGHT_MENU_CONTENT);
            }
            viewModel.IsDaylogChecked = !viewModel.IsDaylogChecked;
        }

        private void ExecuteToggleMyTasks(object sender)
        {
            AnalyticsHelper.Current.LogEvent("Workspace", "Workspace/ToggleMyTasks");
            viewModel.IsTeamChecked = false;
            viewModel.IsDaylogChecked = false;
            viewModel.IsDashboardChecked = false;
            viewModel.IsCategoriesChecked = false;

            if (viewModel.IsMyTasksChecked)
                regionService.DeactivateView(myTasksView, RegionNames.RIGHT_MENU_CONTENT);
            else
            {
                regionService.ActivateView(myTasksView, RegionNames.RIGHT_MENU_CONTENT);
            }
            viewModel.IsMyTasksChecked = !viewModel.IsMyTasksChecked;
        }

        private void ExecuteToggleTeam(object sender)
        {
            AnalyticsHelper.Current.LogEvent("Workspace", "Workspace/ToggleTeam");
            viewModel.IsDaylogChecked = false;
            viewModel.IsMyTasksChecked = false;
            viewModel.IsDashboardChecked = false;
            viewModel.IsCategoriesChecked = false;

            if (viewModel.IsTeamChecked)
            {
                regionService.DeactivateView(teamView, RegionNames.RIGHT_MENU_CONTENT);
            }
            else
            {
                regionService.ActivateView(teamView, RegionNames.RIGHT_MENU_CONTENT);
            }
            viewModel.IsTeamChecked = !viewModel.IsTeamChecked;
        }

        /// <summary>
        /// Needs categoriesController, so it works only after WorkspaceLoaded.
        /// </summary>
        private void ExecuteToggleCategories(object sender)
        {
            AnalyticsHelper.Current.LogEvent("Workspace", "Workspace/ToggleCategories");
            viewModel.IsDaylogChecked = false;
            viewModel.IsMyTasksChecked = false;
            viewModel.IsTeamChecked = false;
            viewModel.IsDashboardChecked = false;

            if (viewModel.IsCategoriesChecked)
            {
                regionService.DeactivateView(categoriesController.CategoriesView, RegionNames.RIGHT_MENU_CONTENT);
            }
            else
            {
                regionService.ActivateView(categoriesController.CategoriesView, RegionNames.RIGHT_MENU_CONTENT);
            }
            viewModel.IsCategoriesChecked = !viewModel.IsCategoriesChecked;
        }

        /// <summary>
        /// The export wizard is resolved on each call and receives the board and the current
        /// context.
        /// </summary>
        private void ExecuteExportCommand(Board board)
        {
            AnalyticsHelper.Current.LogEvent("Workspace", "Workspace/Export");
            var exportWzd = unity.Resolve<ExportWizzardController>();
            exportWzd.ExportBoard(board, this.workspaceContext);
        }

        /// <summary>
        /// The import wizard is resolved on each call and receives the board and the current
        /// context.
        /// </summary>
        private void ExecuteImportCommand(Board board)
        {
            AnalyticsHelper.Current.LogEvent("Workspace", "Workspace/Import");
            var importWzd = unity.Resolve<ImportWizzardController>();
            importWzd.Import(board, this.workspaceContext);
        }
    }
   
}
