/*
 * Drives the ribbon's workspace configuration tab. When a workspace opens, it builds a tree of
 * board, section, lane and member-limit view models tied to the model objects; when the workspace
 * closes, it detaches handlers and empties that tree. Edits in the tree come back as commands and
 * UpdateRequested events, which are turned into command objects built from the current context and
 * the event aggregator, usually followed by an analytics event. Two flags gate writes: isLoading
 * blocks the apply handlers while the tree is built, and allowUpdates blocks lane updates while a
 * board, section or lane is removed. Subtask sections keep a master flag on their first lane, and
 * several handlers set it again after adds, moves or removals.
 */
using Velrevio.BoardModule.Commands;
using Velrevio.Common;
using Velrevio.Common.Events;
using Velrevio.Common.FileSystem;
using Velrevio.Common.Localization;
using Velrevio.Common.Utils;
using Velrevio.Dialogs.TemplateNameDialog;
using Velrevio.Events;
using Velrevio.Model;
using Velrevio.Model.Commands.BoardCommands;
using Velrevio.Model.Commands.WorkspaceCommands;
using Velrevio.Model.Events;
using Velrevio.Nui.Behaviors;
using Velrevio.Ribbon.Configure.ChangelogManager;
using Velrevio.Ribbon.Events;
using Velrevio.TFS;
using Velrevio.TFS.Events;
using Velrevio.TFS.IntegrationCompatibilityDialog;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;

namespace Velrevio.Ribbon.Configure
{
    /// <summary>
    /// Keeps one view model and one tab view for its whole life and rebinds them to each workspace
    /// that opens. The context field is set only between an open and the next close, so every
    /// handler that reads context needs an open workspace.
    /// </summary>
    public class ConfigureWorkspaceController
    {
        private readonly IRegionManager _regionManager;
        private readonly IViewFactory _viewFactory;
        private readonly IUnityContainer _container;
        private readonly IEventAggregator _eventAggregator;
        private readonly IBoardTemplateSerializer _templateSerializer;
        private readonly IRegionService _regionService;

        /// <summary>
        /// Name of the region where the tab view is activated each time a workspace opens.
        /// </summary>
        private const string CONFIGURE_REGION = "RibbonConfigureRegion";

        private ConfigureWorkspaceViewModel viewModel;
        private IVelrevioWorkspaceContext context;
        private ConfigureWorkspaceTab view = null;

        /// <summary>
        /// Holds the Id of the board last chosen through SelectCurrentBoard. While it is
        /// Guid.Empty, or names a board that no longer exists, the last-board event falls back to
        /// the first board.
        /// </summary>
        private Guid LastSelectedBoard = Guid.Empty;

        private bool isLoading = false;

        /// <summary>
        /// Only ExecuteApplyLaneChanges reads this flag. The board and section apply handlers
        /// ignore it.
        /// </summary>
        private bool allowUpdates = true;

        private EventHandler workspaceUpdateHandler;
        /// <summary>
        /// These tokens are replaced on every BuildViewModel that finds a workspace.
        /// OnWorkspaceClosed uses them to unsubscribe, so each open is paired with one close.
        /// </summary>
        private SubscriptionToken selectCurrentBoardToken, selectLastBoardToken;

        /// <summary>
        /// Only stores the dependencies. The view model, the view and all event subscriptions are
        /// created later, in Initialize.
        /// </summary>
        public ConfigureWorkspaceController(IRegionManager regionManager, IViewFactory viewFactory, IRegionService regionService, IUnityContainer container, IEventAggregator eventAggregator, IBoardTemplateSerializer templateSerializer)
        {
            _container = container;
            _regionManager = regionManager;
            _viewFactory = viewFactory;
            _eventAggregator = eventAggregator;
            _templateSerializer = templateSerializer;
            _regionService = regionService;
        }

        /// <summary>
        /// Creates the view model and tab view that every later workspace reuses, then subscribes
        /// to the open, close and lane-delete events. Nothing in this class reacts to a workspace
        /// before this method runs.
        /// </summary>
        public void Initialize()
        {
            viewModel = new ConfigureWorkspaceViewModel();
            view = new ConfigureWorkspaceTab();
            // The true argument asks Prism to keep a strong reference to the handler, so this
            // subscription does not depend on anything else holding the controller alive.
            _eventAggregator.GetEvent<WorkspaceOpenedEvent>().Subscribe(OnWorkspaceOpened, true);
            _eventAggregator.GetEvent<WorkspaceClosedEvent>().Subscribe(o => OnWorkspaceClosed());
            // Lane deletions carry the lane Guid, and UnhookLaneUpdate uses it to detach the
            // lane's update handler.
            _eventAggregator.GetEvent<LaneDeleteEvent>().Subscribe(UnhookLaneUpdate);
        }

        public void OnWorkspaceOpened(IVelrevioWorkspaceContext workspaceContext)
        {
            // context must be assigned before BuildViewModel, because building reads
            // context.Workspace, the workspace URL and the memory context.
            context = workspaceContext;

            BuildViewModel();
            // DataContext is set only after the view model is filled, so the view binds to a
            // complete tree. The view is activated in the ribbon region last.
            view.DataContext = viewModel;

            _regionService.ActivateView(view, CONFIGURE_REGION);
        }

        public void OnWorkspaceClosed()
        {
            // The view is detached from the view model before the boards are cleared, so the view
            // does not follow the teardown below.
            view.DataContext = null;
            // The view model and view outlive a workspace, so handlers and board view models are
            // cleared here to drop references to the closed workspace.
            viewModel.UpdateRequested -= workspaceUpdateHandler;
            _eventAggregator.GetEvent<SelectCurrentBoardEvent>().Unsubscribe(selectCurrentBoardToken);
            _eventAggregator.GetEvent<SelectLastSelectedBoardEvent>().Unsubscribe(selectLastBoardToken);
            context = null;
            // When Boards is null, the handlers and boards are simply skipped; the selection is
            // still cleared on the next step.
            if (viewModel.Boards != null)
            {
                // Each board view model clears its handlers before it is dropped from the
                // collection.
                viewModel.Boards.Do(b => b.ClearHandlers());
                viewModel.Boards.Clear();
            }
            // Clearing SelectedOption leaves no board selected until the next workspace builds its
            // view model.
            viewModel.SelectedOption = null;
        }

        /// <summary>
        /// When there is no context or workspace, only the timing trace is published. Otherwise the
        /// workspace's Id and Name are bound, the board tree is built, commands are attached, the
        /// first board is selected, and the board-selection events are subscribed, all while
        /// isLoading is true.
        /// </summary>
        public void BuildViewModel()
        {
            // The stopwatch times the whole build. The trace below reports it in seconds, for
            // example "Board ViewModels built in 0.42 s".
            Stopwatch time = new Stopwatch();
            time.Start();
            // isLoading blocks the board, section and lane apply handlers while bindings push
            // initial values into the view models.
            isLoading = true;
            if (context != null && context.Workspace != null)
            {
                ExpressionHelper.Bind(() => viewModel.Id, () => context.Workspace.Id, viewModel, context.Workspace);
                ExpressionHelper.Bind(() => viewModel.Name, () => context.Workspace.Name, viewModel, context.Workspace);
                // Each board in OrderedBoards gets a view model from BuildBoardViewModel, which in
                // turn builds its sections and lanes. The whole nested tree is therefore created
                // while isLoading is true.
                CollectionObserver.BindCollection(viewModel.Boards, context.Workspace.OrderedBoards, board => BuildBoardViewModel(board));
                viewModel.AddBoard = new DelegateCommand(() => ExecuteAddBoard(viewModel));
                // Board drops reorder boards through MoveBoardCI. The can-execute check accepts
                // only BoardViewModel objects.
                viewModel.DropBoardCommand = new ListDropCommand(ExecuteDropBoardCommand, CanExecuteDropBoardCommand);
                // Workspace names must be 1 to 127 characters long.
                viewModel.RenameWorkspaceCommand = new DelegateCommand<string>(ExecuteRenameCommand, name => !string.IsNullOrEmpty(name) && name.Length < 128);
                // Selects the first board. When the workspace has no boards, FirstOrDefault gives
                // null, which leaves SelectedOption null and every board unselected.
                ExecuteSelectOption(viewModel.Boards.FirstOrDefault());
                // The event carries a board Id. The lambda passes false as the second argument of
                // SelectCurrentBoard.
                selectCurrentBoardToken = _eventAggregator.GetEvent<SelectCurrentBoardEvent>().Subscribe(bid => SelectCurrentBoard(bid, false));
                // Reselects the board stored in LastSelectedBoard. SelectCurrentBoard falls back
                // to the first board when that Id is empty or gone.
                selectLastBoardToken = _eventAggregator.GetEvent<SelectLastSelectedBoardEvent>().Subscribe(isLastBoard => SelectCurrentBoard(LastSelectedBoard, isLastBoard));

                // The handler is kept in a field so OnWorkspaceClosed can detach it from the
                // long-lived view model.
                workspaceUpdateHandler = (o, e) => ExecuteApplyWorkspaceChanges(viewModel, context.Workspace, viewModel.Name);
                viewModel.UpdateRequested += workspaceUpdateHandler;
            }
            // Reset after all binding and subscribing, so later edits reach the apply handlers.
            isLoading = false;
            time.Stop();
            _eventAggregator.GetEvent<TraceEvent>().Publish(string.Format("Board ViewModels built in {0} s", time.Elapsed.TotalSeconds));
        }

        /// <summary>
        /// First checks every workspace in the object context for the same name and warns if one
        /// exists. Otherwise it asks for confirmation and stops on No. On Yes it applies the name
        /// and then announces the rename.
        /// </summary>
        private void ExecuteRenameCommand(string name)
        {
            // Names are compared with an exact, case-sensitive Equals, so a name that differs only
            // in case is not treated as taken.
            if (context.ClientContext.GetObjectContext().GetRepository<Workspace>().Find(w => w.Name.Equals(name)).Count() > 0)
            {
                MessageBox.Show(Application.Current.MainWindow, ResourceManager.Current.GetString("workspace_exists"),
                    ResourceManager.Current.GetString("choose_title"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            else if (MessageBox.Show(ResourceManager.Current.GetString("message_rename_workspace"), ResourceManager.Current.GetString("warning"), MessageBoxButton.YesNo) == MessageBoxResult.No) return;
            else
            {
                // The old name is read before ExecuteApplyWorkspaceChanges runs, so the rename
                // event can carry both the old and the new name.
                var oldName = context.Workspace.Name;
                // A successful rename publishes two analytics events: this RenameWorkspace one and
                // the UpdateName one inside ExecuteApplyWorkspaceChanges.
                _eventAggregator.GetEvent<AnalyticsEvent>().Publish(new AnalyticsEventArgs() { Title = "Configure", Url = "Configure/Workspace/RenameWorkspace" });
                ExecuteApplyWorkspaceChanges(viewModel, context.Workspace, name);
                // The rename event is published only when the name really changed, so confirming
                // the same name triggers no downstream rename handling.
                if (!oldName.Equals(name)) _eventAggregator.GetEvent<WorkspaceRenamedEvent>().Publish(new WorkspaceRenamedArgs() { OldName = oldName, NewName = name });
            }
        }
        /// <summary>
        /// Sends the workspace Id, its current ForcePermissions value and the given name to
        /// UpdateWorkspaceCI. It is called both by the rename command and by the view model's
        /// UpdateRequested, which passes viewModel.Name.
        /// </summary>
        private void ExecuteApplyWorkspaceChanges(ConfigureWorkspaceViewModel viewModel, Workspace workspace, string name)
        {
            var command = new UpdateWorkspaceCI(context, _eventAggregator);
            command.Do(workspace.Id, workspace.ForcePermissions, name);
            _eventAggregator.GetEvent<AnalyticsEvent>().Publish(new AnalyticsEventArgs() { Title = "Configure", Url = "Configure/Workspace/UpdateName" });
        }

        /// <summary>
        /// Binds the board's settings into a new view model, builds its sections, derives the
        /// estimation checkboxes, and attaches commands and the update handler. HasChanges is
        /// cleared last, so that setup does not count as a user edit.
        /// </summary>
        private BoardViewModel BuildBoardViewModel(Board board)
        {
            var boardVM = new BoardViewModel(_eventAggregator, context.WorkspaceUrl);

            ExpressionHelper.Bind(() => boardVM.Id, () => board.Id, boardVM, board);
            ExpressionHelper.Bind(() => boardVM.NameModel, () => board.Name, boardVM, board);
            ExpressionHelper.Bind(() => boardVM.ShowGoalsModel, () => board.ShowGoals, boardVM, board);
            ExpressionHelper.Bind(() => boardVM.AlowOverFlowModel, () => board.AllowOverFlow, boardVM, board);
            ExpressionHelper.Bind(() => boardVM.AreRowsTimeBoundModel, () => board.AreRowsTimebound, boardVM, board);
            // The explicit type arguments bind the EstimateUnitsFlags value. The checkbox states
            // below read it, so this bind must come before them.
            ExpressionHelper.Bind<EstimateUnitsFlags, BoardViewModel, Board>(() => boardVM.EstimationUnitsModel, () => board.EstimateUnits, boardVM, board);

            ExpressionHelper.Bind(() => boardVM.CountSubTasksModel, () => board.CountSubTasks, boardVM, board);
            ExpressionHelper.Bind(() => boardVM.ShowWeekendsInBurndownsSetter, () => board.ShowWeekendsInBurndowns, boardVM, board);
            ExpressionHelper.Bind(() => boardVM.DisableHtmlInDescriptionSetter, () => board.DisableHtmlInDescription, boardVM, board);
            ExpressionHelper.Bind(() => boardVM.AutoClearEstimationsSetter, () => board.AutoClearEstimations, boardVM, board);
            ExpressionHelper.Bind(() => boardVM.IsSharedScopeSetter, () => board.IsSharedScope, boardVM, board);
            ExpressionHelper.Bind(() => boardVM.AllowChangeParentSetter, () => board.AllowChangeParent, boardVM, board);
            ExpressionHelper.Bind(() => boardVM.AutoCollapseTasksSetter, () => board.AutoCollapseTasks, boardVM, board);
            // Sections are built through BuildSectionViewModel, which receives this board view
            // model so that sections and lanes can reach the board for moves and removals.
            CollectionObserver.BindCollection(boardVM.Sections, board.OrderedSections, (BoardSection o) => BuildSectionViewModel(boardVM, o));

            // Each checkbox is true when its bit is set in EstimationUnits. For example,
            // StoryHours | TaskHours checks only the story hours and task hours boxes; None leaves
            // all four unchecked.
            boardVM.StoryComplexityCheckboxStatus = (boardVM.EstimationUnits & EstimateUnitsFlags.StoryComplexity) == EstimateUnitsFlags.StoryComplexity;
            boardVM.StoryHoursCheckboxStatus = (boardVM.EstimationUnits & EstimateUnitsFlags.StoryHours) == EstimateUnitsFlags.StoryHours;
            boardVM.TaskComplexityCheckboxStatus = (boardVM.EstimationUnits & EstimateUnitsFlags.TaskComplexity) == EstimateUnitsFlags.TaskComplexity;
            boardVM.TaskHoursCheckboxStatus = (boardVM.EstimationUnits & EstimateUnitsFlags.TaskHours) == EstimateUnitsFlags.TaskHours;
            // The auto-sync interval comes from user settings keyed by the workspace URL, so every
            // board of one workspace starts with the same value.
            boardVM.AutoSyncMinutes = UserSettings.GetAutoSyncForBoard(context.WorkspaceUrl);
            boardVM.SelectThis = new Command<object>(ExecuteSelectOption);
            boardVM.AddSectionCommand = new Command<object>(o => ExecuteAddSection(boardVM));
            boardVM.SaveAsTemplateCommand = new Command<object>((o) => ExecuteSaveBoardAsTemplate(board));
            // The command argument is the board at whose position the new board is inserted.
            boardVM.InsertBoardCommand = new Command<BoardViewModel>((BoardViewModel o) => ExecuteInsertBoard(viewModel, o));
            boardVM.DropSectionCommand = new ListDropCommand(ExecuteDropSectionCommand, CanExecuteDropSectionCommand);
            // Only assigns the view model's Name; this method issues no command for it.
            boardVM.RenameCommand = new Command<string>(s => boardVM.Name = s);
            // The can-execute check asks CanExecuteRemoveBoard, which requires more than one board
            // in the workspace.
            boardVM.RemoveBoard = new Command<object>(o => ExecuteRemoveBoard(viewModel, boardVM), o => CanExecuteRemoveBoard(boardVM));
            // The board Id is read when the command runs, so it follows the bound Id.
            boardVM.OpenBurndownDataManager = new DelegateCommand(() => ExecuteOpenBurndownDataManager(boardVM.Id));
            boardVM.ChangeEstimationUnitsFlagCommand = new Command<object>(o => ExecuteChangeEstimationUnitsFlagCommand(boardVM, board));
            boardVM.EditIntegrationCommand = new Command<object>(o => ExecuteEditIntegrationCommand(board));
            // ExecuteAddBoard and ExecuteInsertBoard read this flag to allow only one integrated
            // board per workspace.
            boardVM.IsIntegration = !string.IsNullOrEmpty(board.IntegrationType);
            boardVM.HasChanges = false;

            // This lambda is not stored in a field, so this class cannot detach it with -= the way
            // it detaches the section and lane handlers.
            boardVM.UpdateRequested += (o, e) => ExecuteApplyBoardChanges(boardVM, board);
            return boardVM;
        }

        /// <summary>
        /// Publishes the board together with the current context, so the subscriber that edits
        /// integration settings knows which workspace the board belongs to.
        /// </summary>
        private void ExecuteEditIntegrationCommand(Board board)
        {
            _eventAggregator.GetEvent<EditConfigEvent>().Publish(new EditConfigEventArgs(){ Board = board, Context = context});
            _eventAggregator.GetEvent<AnalyticsEvent>().Publish(new AnalyticsEventArgs() { Title = "Configure", Url = "Configure/Workspace/EditIntegration" });
        }

        /// <summary>
        /// Mirrors the section's name, limit, subtask flag and order into a new view model, builds
        /// its lanes, and wires the section commands. The update handler is attached as a method
        /// group, so ExecuteApplySectionChanges, ExecuteDropSectionCommand and ExecuteRemoveSection
        /// can detach and reattach the same delegate.
        /// </summary>
        private SectionViewModel BuildSectionViewModel(BoardViewModel boardVM, BoardSection section)
        {
            var sectionVM = new SectionViewModel();
            ExpressionHelper.Bind(() => sectionVM.Id, () => section.Id, sectionVM, section);
            ExpressionHelper.Bind(() => sectionVM.NameModel, () => section.Name, sectionVM, section);
            ExpressionHelper.Bind(() => sectionVM.LimitModel, () => section.Limit, sectionVM, section);
            ExpressionHelper.Bind(() => sectionVM.AllowSubTasksModel, () => section.AllowSubtasks, sectionVM, section);
            ExpressionHelper.Bind(() => sectionVM.Order, () => section.Order, sectionVM, section);
            ExpressionHelper.Bind(() => sectionVM.LimitModel, () => section.Limit, sectionVM, section);

            // Lanes are built after AllowSubTasksModel is bound on the lines above, because
            // BuildLaneViewModel reads sectionVM.AllowSubTasks to decide whether a lane is the
            // master.
            CollectionObserver.BindCollection(sectionVM.Lanes, section.OrderedLanes, (BoardLane o) => BuildLaneViewModel(sectionVM, o, boardVM));

            sectionVM.AddLaneCommand = new DelegateCommand<object>(o => ExecuteAddLane(sectionVM));
            // Insert and delete receive the section view model as their command argument and act
            // within this board.
            sectionVM.InsertSectionCommand = new DelegateCommand<SectionViewModel>((SectionViewModel o) => ExecuteInsertSection(boardVM, o));
            sectionVM.DeleteSectionCommand = new DelegateCommand<SectionViewModel>((SectionViewModel o) => ExecuteRemoveSection(boardVM, o));
            // Lane drops also pass this section as the target and this board for fixing master
            // flags after the move.
            sectionVM.DropLaneCommand = new ListDropCommand((o, i) => ExecuteDropLaneCommand(o, i, sectionVM, boardVM), CanExecuteDropLaneCommand);
            sectionVM.RenameCommand = new Command<string>(s => sectionVM.Name = s);
            sectionVM.HasChanges = false;


            sectionVM.UpdateRequested += ExecuteApplySectionChanges;

            // Board is assigned after the lanes are built. Section drops and lane drops read
            // Section.Board.Id later, when they run.
            sectionVM.Board = boardVM;
            return sectionVM;
        }

        /// <summary>
        /// Builds a lane view model: it binds the lane's fields, fills per-member limits, keeps the
        /// column and queue counts current, wires commands, and marks the master lane of a subtask
        /// section. The section and board view models are captured so that lane commands act on the
        /// right section.
        /// </summary>
        private LaneViewModel BuildLaneViewModel(SectionViewModel sectionVM, BoardLane lane, BoardViewModel boardVM)
        {
            var laneVM = new LaneViewModel();

            // The member limit collection is created before it is filled below and before the
            // member tracking replaces its contents.
            laneVM.MemberLimits = new System.Collections.ObjectModel.ObservableCollection<MemberLimitVM>();
            // A new lane starts expanded when any sibling lane is already expanded, matching how
            // the section is shown.
            if (sectionVM.Lanes.Any(l => l.IsExpanded)) laneVM.IsExpanded = true;
            ExpressionHelper.Bind(() => laneVM.Id, () => lane.Id, laneVM, lane);
            ExpressionHelper.Bind(() => laneVM.NameModel, () => lane.Name, laneVM, lane);
            ExpressionHelper.Bind(() => laneVM.DefinitionOfDoneModel, () => lane.DefinitionOfDone, laneVM, lane);
            ExpressionHelper.Bind(() => laneVM.LimitModel, () => lane.Limit, laneVM, lane);
            ExpressionHelper.Bind(() => laneVM.Order, () => lane.Order, laneVM, lane);
            ExpressionHelper.Bind(() => laneVM.ShowInMyTasksModel, () => lane.ShowInMyTasks, laneVM, lane);
            ExpressionHelper.Bind(() => laneVM.LaneStateModel, () => lane.LaneState, laneVM, lane);
            ExpressionHelper.Bind(() => laneVM.ColorModel, () => lane.Color, laneVM, lane);
            // NewColor is bound to the same model color as ColorModel. It holds the pending choice
            // that SaveColor copies into Color.
            ExpressionHelper.Bind(() => laneVM.NewColor, () => lane.Color, laneVM, lane);

            // The initial fill uses the same rule as the rebuild below: members sorted by first
            // name, and only those visible in the team.
            foreach (var member in context.Workspace.OrderedMembers.OrderBy(m => m.User.Firstname))
            {
                if (member.IsVisibleInTeam) laneVM.MemberLimits.Add(BuildMemberLimitVM(member, lane));
            }
            // The member limit list is rebuilt whenever the workspace member set changes, keeping
            // it sorted by first name and restricted to members visible in the team.
            CollectionObserver.Track(context.Workspace.OrderedMembers, () =>
            {
                laneVM.MemberLimits.Clear();
                foreach (var member in context.Workspace.OrderedMembers.OrderBy(m => m.User.Firstname))
                {
                    if (member.IsVisibleInTeam) laneVM.MemberLimits.Add(BuildMemberLimitVM(member, lane));
                }
            });
            // When the lane's own limits change, each member row is rebound so a newly added limit
            // shows its value.
            CollectionObserver.Track(lane.MemberLimits, () =>
            {
                laneVM.MemberLimits.Do(ml => SetMemberLimitForLane(ml, lane));
            });
            // Counts split the lane's columns by IsQueue. For example, three normal columns and
            // one queue column give ColumnsModel 3 and QueueModel 1.
            laneVM.ColumnsModel = lane.OrderedColumns.Where(c => !c.IsQueue).Count();
            laneVM.QueueModel = lane.OrderedColumns.Where(c => c.IsQueue).Count();
            // The counts are recomputed whenever the lane's column collection changes, so edits
            // made elsewhere show up here.
            CollectionObserver.Track(lane.OrderedColumns, new Action(() =>
            {
                laneVM.ColumnsModel = lane.OrderedColumns.Where(c => !c.IsQueue).Count();
                laneVM.QueueModel = lane.OrderedColumns.Where(c => c.IsQueue).Count();
            }));
            // The command argument is the lane to delete. The section and board come from the
            // captured view models.
            laneVM.DeleteLaneCommand = new DelegateCommand<LaneViewModel>(o => ExecuteRemoveLane(sectionVM, o, boardVM));
            laneVM.InsertLaneCommand = new DelegateCommand<LaneViewModel>(o => ExecuteInsertLane(sectionVM, o));

            laneVM.RenameCommand = new Command<string>(s => laneVM.Name = s);
            // The ShowInMyTasks change is saved at once through its own command, not through the
            // general lane update.
            laneVM.ChangeShowInMyTasksPropertyCommand = new DelegateCommand<object>(o => ExecuteChangeShowInMyTasksPropertyCommand(laneVM, lane));
            laneVM.HasChanges = false;

            // In a subtask section the first lane in stored order is the master lane.
            if (sectionVM.AllowSubTasks && context.MemoryContext.GetRepository<BoardSection>().Exact(sectionVM.Id).OrderedLanes.First().Equals(lane))
            {
                laneVM.IsMaster = true;
            }
            // Section is read by drop, remove and subtask checks to find the lane's current
            // section.
            laneVM.Section = sectionVM;

            // Attached as a method group so ExecuteApplyLaneChanges, UnhookLaneUpdate and the
            // section handlers can detach it by the same delegate.
            laneVM.UpdateRequested += ExecuteApplyLaneChanges;

            // Closes the color picker first, then commits the pending color into Color.
            laneVM.SaveColor = new DelegateCommand(() => {
                laneVM.IsOpen = false;
                laneVM.Color = laneVM.NewColor;
            });

            return laneVM;
        }

        /// <summary>
        /// Copies the member's names, Id and photo into a new row, sets its current limit for this
        /// lane, and routes later edits to ChangeMemberLimit. The callback uses the captured lane
        /// and takes only memberId and value from its arguments.
        /// </summary>
        private MemberLimitVM BuildMemberLimitVM(WorkspaceMember member, BoardLane lane)
        {
            var limitVM = new MemberLimitVM();
            limitVM.FirstName = member.User.Firstname;
            limitVM.LastName = member.User.Lastname;
            limitVM.LaneId = member.User.Id;
            // MemberId is the workspace member Id, which is what lane member limits store as
            // WorkspaceMemberId.
            limitVM.MemberId = member.Id;
            limitVM.PhotoStream = member.User.UserPhoto;
            SetMemberLimitForLane(limitVM, lane);
            limitVM.LimitChanged = (laneId, memberId, value) =>
            {
                ChangeMemberLimit(lane, memberId, value);
            };
            return limitVM;
        }

        private void ChangeMemberLimit(BoardLane lane, Guid memberId, int value)
        {
            // A limit of zero or less removes an existing member limit; a positive value updates
            // an existing limit or adds a new one. Zero or less with no existing limit does
            // nothing.
            if (value <= 0 && lane.MemberLimits.Any(ml => ml.WorkspaceMemberId.Equals(memberId)))
            {
                var command = new RemoveMemberLaneLimitCI(context, _eventAggregator);
                // Single expects exactly one limit for this member on the lane and throws if there
                // are two or more.
                command.Do(lane.MemberLimits.Single(ml => ml.WorkspaceMemberId.Equals(memberId)).Id);
            }
            else if (value > 0 && lane.MemberLimits.Any(ml => ml.WorkspaceMemberId.Equals(memberId)))
            {
                // Example: an existing limit of 2 edited to 5 is updated in place to 5 instead of
                // being removed and added again.
                var command = new UpdateLaneMemberLimitCI(context, _eventAggregator);
                command.Do(lane.MemberLimits.Single(ml => ml.WorkspaceMemberId.Equals(memberId)).Id, value);
            }
            else if (value > 0)
            {
                var command = new AddLaneMemberLimitCI(context, _eventAggregator);
                // The arguments go in the order member Id, lane Id, value, for example a first
                // limit of 3 for a member who had none.
                command.Do(memberId, lane.Id, value);
            }
        }

        private void SetMemberLimitForLane(MemberLimitVM limitVM, BoardLane lane)
        {
            // Members without a limit for this lane show 0, which ChangeMemberLimit treats as no
            // limit.
            var limit = lane.MemberLimits.FirstOrDefault(l => l.WorkspaceMemberId.Equals(limitVM.MemberId));
            if (limit != null)
            {
                // When a stored limit exists, the row stays bound to it, so later changes to that
                // limit show up in the row.
                ExpressionHelper.Bind(() => limitVM.LimitSetter, () => limit.Limit, limitVM, limit);
            }
            else limitVM.Limit = 0;
        }
        /// <summary>
        /// Sets SelectedOption and marks IsSelected only on the board whose view model is the same
        /// object. Any other object, or null, leaves every board unselected.
        /// </summary>
        public void ExecuteSelectOption(object optionVM)
        {
            viewModel.SelectedOption = optionVM;
            foreach (var b in viewModel.Boards) b.IsSelected = (optionVM == b);
        }

        public void SelectCurrentBoard(Object optionVM, bool isLastBoard)
        {
            // optionVM is compared to board Ids, so callers pass a board Guid; an unknown or empty
            // Guid falls back to the first board and leaves LastSelectedBoard unchanged.
            var boardVM = viewModel.Boards.SingleOrDefault(b => b.Id.Equals(optionVM));
            if (boardVM != null)
            {                
                viewModel.SelectedOption = boardVM;
                foreach (var b in viewModel.Boards) b.IsSelected = (boardVM == b);
                // LastSelectedBoard changes only on this path, when an existing board was found by
                // Id.
                LastSelectedBoard = boardVM.Id;
            }
            else
            {
                boardVM = viewModel.Boards.FirstOrDefault();
                if (boardVM != null)
                {
                    ExecuteSelectOption(boardVM);
                }
            }
        }

        /// <summary>
        /// Does nothing unless the current selection is a board. The chosen item is then stored on
        /// that board view model.
        /// </summary>
        public void ExecuteSelectStructureItem(object itemVM)
        {
            var boardVM = viewModel.SelectedOption as BoardViewModel;
            if (boardVM == null) return;
            boardVM.SelectedStructureItem = itemVM;
        }

        /// <summary>
        /// Moves the dropped board to insertIndex with MoveBoardCI and then selects it again.
        /// Anything that is not a board view model is ignored. Every path returns a DropResult
        /// built with null.
        /// </summary>
        public DropResult ExecuteDropBoardCommand(object dropedObject, int insertIndex)
        {
            var boardVM = dropedObject as BoardViewModel;
            if (boardVM == null) return new DropResult(null);
            var command = new MoveBoardCI(context, _eventAggregator);
            command.Do(boardVM.Id, insertIndex);
            // The board is looked up again by Id in the current collection. Single throws unless
            // exactly one board carries that Id.
            var boardVMToSelect = viewModel.Boards.Single(b => b.Id.Equals(boardVM.Id));
            ExecuteSelectOption(boardVMToSelect);
            return new DropResult(null);
        }

        /// <summary>
        /// Only the type of the dragged object is checked; insertIndex is not consulted.
        /// </summary>
        public bool CanExecuteDropBoardCommand(object dropedObject, int insertIndex)
        {
            var boardVM = dropedObject as BoardViewModel;
            return boardVM != null;
        }
        /// <summary>
        /// Opens a dialog for a template name and returns at once. Saving happens later in
        /// AcceptCommand, which writes the serialized board to a .lean file in the custom templates
        /// folder, closes the dialog and announces the new template.
        /// </summary>
        public void ExecuteSaveBoardAsTemplate(Board board)
        {
            string templatesPath = VelrevioFileSystem.CustomTemplatesFolder;
            
            // The dialog starts with a localized default name. OverwriteTemplates starts false, so
            // an existing file is protected unless the user opts in.
            string templateName = ResourceManager.Current.GetString("custom_template");
            var dialogView = new TemplateNameDialog();
            var templateDialogVM = new TemplateNameDialogViewModel();
            templateDialogVM.OverwriteTemplates = false;
            templateDialogVM.TemplateName = templateName;
            templateDialogVM.AcceptCommand = new Command<object>(o =>
                {
                    // The name is used as the file name. For example, "Team A" becomes "Team
                    // A.lean" inside the custom templates folder.
                    var fileName = Path.Combine(templatesPath, templateDialogVM.TemplateName + ".lean");
                    // An existing template file is overwritten only when the user asked for it;
                    // otherwise the dialog stays open and flags the name as taken.
                    if (templateDialogVM.OverwriteTemplates || !File.Exists(fileName))
                    {
                        templateName = templateDialogVM.TemplateName;
                        // The last argument is true only when the board has no integration type.
                        var template = _templateSerializer.SerializeBoard(board, false, string.IsNullOrEmpty(board.IntegrationType));
                        template.Save(fileName);
                        _regionService.DeactivateView(dialogView, RegionNames.DIALOG_LAYER);
                        MessageBox.Show(ResourceManager.Current.GetString("template_saved"));
                        _eventAggregator.GetEvent<AnalyticsEvent>().Publish(new AnalyticsEventArgs() { Title = "Configure", Url = "Configure/Workspace/SaveAsTemplate" });

                        // Publishing TemplatesUpdateEvent after the file is written lets template
                        // lists pick up the new file.
                        _eventAggregator.GetEvent<TemplatesUpdateEvent>().Publish(null);
                    }
                    else templateDialogVM.TemplateNameAlreadyExists = true;
                }, _ =>
                {
                    // Example: "Release 2, Team A" enables Accept, while "notes.v2", "a/b" or an
                    // empty name keep it disabled.
                    var tnvm = templateDialogVM;
                    // Template names are limited to letters, digits, whitespace and commas, which
                    // also keeps path separators out of the combined file name.
                    return !string.IsNullOrEmpty(tnvm.TemplateName) && Regex.IsMatch(tnvm.TemplateName, "^[a-zA-Z0-9\\s,]*$");
                });
            // Cancel only removes the dialog; no file is written.
            templateDialogVM.CancelCommand = new Command<object>(o =>
                {
                    _regionService.DeactivateView(dialogView, RegionNames.DIALOG_LAYER);
                });
            dialogView.DataContext = templateDialogVM;
            // The dialog is shown on the dialog layer, which both the accept and cancel paths
            // deactivate.
            _regionService.ActivateView(dialogView, RegionNames.DIALOG_LAYER);
        }

        /// <summary>
        /// Asks for a template through SelectTemplateEvent and stops if the choice is canceled or
        /// has no template. Integration templates are limited to one per workspace and must pass a
        /// compatibility check. The board is then added at the end of the list.
        /// </summary>
        public void ExecuteAddBoard(ConfigureWorkspaceViewModel workspaceVM)
        {
            var templateArgs = new SelectTemplateEventArgs();
            _eventAggregator.GetEvent<SelectTemplateEvent>().Publish(templateArgs);
            // The args object is read right after Publish, so the subscriber has to fill it during
            // that call.
            if (templateArgs.IsCanceled || templateArgs.BoardTemplate == null) return;
            if (!string.IsNullOrEmpty(templateArgs.IntegrationUrl))
            {
                // Only one integrated board per workspace is allowed, so a second integration
                // template is rejected before any compatibility check.
                var boardvm = workspaceVM.Boards.FirstOrDefault(b => b.IsIntegration);
                if (boardvm != null)
                {
                    MessageBox.Show(string.Format(ResourceManager.Current.GetString("message_one_board"),
                        boardvm.Name));
                    return;
                }
                // The compatibility controller is resolved from the container on every add. A
                // false result aborts without adding anything.
                var controller = _container.Resolve<IntegrationCompatibilityController>();
                if (!controller.CheckCompatibility(templateArgs.IntegrationUrl, templateArgs.BoardTemplate)) return;
            }
            // The add is queued on the dispatcher, so it runs after this method returns and after
            // the analytics event below is published.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                var command = new AddBoardCI(context, _eventAggregator);
                // The index is workspaceVM.Boards.Count, read when the queued action runs, so the
                // new board goes last. For example, with three boards it gets position 3.
                command.Do(workspaceVM.Id, templateArgs.BoardName, templateArgs.IntegrationUrl, templateArgs.BoardTemplate,
                    workspaceVM.Boards.Count);
            }));
            // Makes WPF re-query CanExecute, so commands such as RemoveBoard, which needs more
            // than one board, can update their state.
            CommandManager.InvalidateRequerySuggested();
            _eventAggregator.GetEvent<AnalyticsEvent>().Publish(new AnalyticsEventArgs() { Title = "Configure", Url = "Configure/Workspace/AddBoard" });
        }

        /// <summary>
        /// Like ExecuteAddBoard, but the board is placed at the selected board's index and added at
        /// once instead of being queued. This path does no compatibility check and uses its own
        /// message for a second integrated board.
        /// </summary>
        public void ExecuteInsertBoard(ConfigureWorkspaceViewModel workspaceVM, BoardViewModel selectedBoardVM)
        {
            var templateArgs = new SelectTemplateEventArgs();
            _eventAggregator.GetEvent<SelectTemplateEvent>().Publish(templateArgs);
            if (templateArgs.IsCanceled || templateArgs.BoardTemplate == null) return;
            if (!string.IsNullOrEmpty(templateArgs.IntegrationUrl))
            {
                var boardvm = workspaceVM.Boards.FirstOrDefault(b => b.IsIntegration);
                if (boardvm != null)
                {
                    MessageBox.Show(string.Format(ResourceManager.Current.GetString("message_integrated_board_exists"),
                        boardvm.Name));
                    return;
                }
            }
            var command = new AddBoardCI(context, _eventAggregator);
            // The index is the selected board's position. For example, with the selection at index
            // 1 the new board takes index 1 and the selected board moves to 2.
            command.Do(workspaceVM.Id, templateArgs.BoardName, templateArgs.IntegrationUrl, templateArgs.BoardTemplate,
                workspaceVM.Boards.IndexOf(selectedBoardVM));

            _eventAggregator.GetEvent<AnalyticsEvent>().Publish(new AnalyticsEventArgs() { Title = "Configure", Url = "Configure/Workspace/AddBoard" });
        }

        /// <summary>
        /// Asks for confirmation and then removes the board. It then selects the neighbouring board
        /// and announces the new selection with BoardUpdatedEvent.
        /// </summary>
        public void ExecuteRemoveBoard(ConfigureWorkspaceViewModel workspaceVM, BoardViewModel boardVM)
        {
            if (MessageBox.Show(string.Format(ResourceManager.Current.GetString("message_sure_delete_board"), boardVM.Name), ResourceManager.Current.GetString("attention"), MessageBoxButton.YesNo) == MessageBoxResult.No) return;
            // The index is captured before removal, because RemoveBoardCI changes the Boards
            // collection that the fallback below indexes.
            var boardIndex = workspaceVM.Boards.IndexOf(boardVM);
            // allowUpdates is turned off around the removal so that lane updates raised while the
            // board is torn down are ignored by ExecuteApplyLaneChanges.
            allowUpdates = false;
            var command = new RemoveBoardCI(context, _eventAggregator);
            command.Do(workspaceVM.Id, boardVM.Id);
            allowUpdates = true;
            // The board just before the removed one is selected; removing the first board (index
            // 0) falls back to the new first board. Example: removing index 2 of 4 selects the
            // board then at index 1.
            var boardVMFallback = boardIndex > 0 ? workspaceVM.Boards.ElementAt(boardIndex - 1) : workspaceVM.Boards.FirstOrDefault();
            ExecuteSelectOption(boardVMFallback);

            // Guid.Empty here means nothing is selected, for example when no board remains, and
            // then BoardUpdatedEvent is not published.
            var boardId = viewModel.SelectedOption is BoardViewModel ? (viewModel.SelectedOption as BoardViewModel).Id : Guid.Empty;
            if (!boardId.Equals(Guid.Empty))
            {
                _eventAggregator.GetEvent<BoardUpdatedEvent>().Publish(boardId);
            }
            _eventAggregator.GetEvent<AnalyticsEvent>().Publish(new AnalyticsEventArgs() { Title = "Configure", Url = "Configure/Workspace/RemoveBoard" });
        }

        public bool CanExecuteRemoveBoard(BoardViewModel boardVM)
        {
            // At least one board must remain, so removal is disabled when only one board exists.
            if (boardVM == null || !(viewModel.Boards.Count > 1)) return false;
            return true;
        }

        /// <summary>
        /// Sends every board setting from the view model to UpdateBoardCI; only IsSyncing is taken
        /// from the model.
        /// </summary>
        public void ExecuteApplyBoardChanges(BoardViewModel boardVM, Board board)
        {
            // Updates raised during BuildViewModel are ignored so binding the initial values does
            // not write them back.
            if (isLoading) return;
            {
                var command = new UpdateBoardCI(context, _eventAggregator);
                command.Do(boardVM.Id, boardVM.Name, boardVM.ShowGoals, boardVM.AlowOverFlow, boardVM.AreRowsTimebound, boardVM.EstimationUnits,
                 boardVM.CountSubTasks, boardVM.ShowWeekendsInBurndowns, board.IsSyncing, boardVM.DisableHtmlInDescription,
                 boardVM.AutoClearEstimations, boardVM.IsSharedScope, boardVM.AllowChangeParent, boardVM.AutoCollapseTasks);

            }
            // Analytics is published only after an update, because the loading check returns
            // earlier.
            _eventAggregator.GetEvent<AnalyticsEvent>().Publish(new AnalyticsEventArgs() { Title = "Configure", Url = "Configure/Workspace/UpdateBoard" });
        }

        /// <summary>
        /// False for a null board; otherwise follows the board's HasChanges flag.
        /// </summary>
        public bool CanExecuteApplyBoardChanges(BoardViewModel boardVM)
        {
            if (boardVM == null) return false;
            return boardVM.HasChanges;
        }

        // Drag & Drop ============================================================
        public DropResult ExecuteDropSectionCommand(object dropedObject, int insertIndex)
        {
            // Drops that are not section view models are ignored. Otherwise the section moves
            // within its board to insertIndex.
            var sectionVM = dropedObject as SectionViewModel;
            if (sectionVM == null) return new DropResult(null);
            var command = new MoveSectionCI(context, _eventAggregator);
            // sectionVM.Board was assigned in BuildSectionViewModel, so the move uses the
            // section's own board Id.
            command.Do(sectionVM.Board.Id, sectionVM.Id, insertIndex);

            // After a section move, the section and its lanes get the update handler attached once
            // more.
            sectionVM.UpdateRequested += ExecuteApplySectionChanges;
            foreach (var l in sectionVM.Lanes) l.UpdateRequested += ExecuteApplyLaneChanges;

            return new DropResult(null);
        }
        /// <summary>
        /// Only the type of the dragged object is checked; insertIndex is not consulted.
        /// </summary>
        public bool CanExecuteDropSectionCommand(object o, int insertIndex)
        {
            return o is SectionViewModel;
        }

        /// <summary>
        /// Sends the same board fields as ExecuteApplyBoardChanges, but without the loading check
        /// and without an analytics event.
        /// </summary>
        public void UpdateBoardCommand(BoardViewModel boardVM, Board board)
        {
            var command = new UpdateBoardCI(context, _eventAggregator);
            command.Do(boardVM.Id, boardVM.Name, boardVM.ShowGoals, boardVM.AlowOverFlow, boardVM.AreRowsTimebound, boardVM.EstimationUnits,
                boardVM.CountSubTasks, boardVM.ShowWeekendsInBurndowns, board.IsSyncing, boardVM.DisableHtmlInDescription,
                boardVM.AutoClearEstimations, boardVM.IsSharedScope, boardVM.AllowChangeParent, boardVM.AutoCollapseTasks);
        }

        public void ExecuteChangeEstimationUnitsFlagCommand(BoardViewModel boardVM, Board board)
        {
            // Starts from None and ORs in one flag for each checked box, so unchecking all four
            // boxes saves None.
            EstimateUnitsFlags flag = EstimateUnitsFlags.None;
            if (boardVM.StoryComplexityCheckboxStatus)
            {
                flag = flag | EstimateUnitsFlags.StoryComplexity;
            }
            if (boardVM.StoryHoursCheckboxStatus)
            {
                flag = flag | EstimateUnitsFlags.StoryHours;
            }
            if (boardVM.TaskComplexityCheckboxStatus)
            {
                flag = flag | EstimateUnitsFlags.TaskComplexity;
            }
            if (boardVM.TaskHoursCheckboxStatus)
            {
                flag = flag | EstimateUnitsFlags.TaskHours;
            }

            var command = new UpdateBoardCI(context, _eventAggregator);
            // The flag set is rebuilt from the four checkboxes rather than read from
            // EstimationUnits; for example, story hours plus task hours checked gives StoryHours |
            // TaskHours.
            command.Do(boardVM.Id, boardVM.Name, boardVM.ShowGoals, boardVM.AlowOverFlow, boardVM.AreRowsTimebound, flag,
                boardVM.CountSubTasksModel, boardVM.ShowWeekendsInBurndowns, board.IsSyncing, boardVM.DisableHtmlInDescription,
                boardVM.AutoClearEstimations, boardVM.IsSharedScope, boardVM.AllowChangeParent, boardVM.AutoCollapseTasks);
            _eventAggregator.GetEvent<AnalyticsEvent>().Publish(new AnalyticsEventArgs() { Title = "Configure", Url = "Configure/Workspace/UpdateBoard/EstimationUnits" });
        }

        /// <summary>
        /// Appends a section with the localized default name at index Sections.Count, for example
        /// index 2 on a board with two sections. The third argument is null.
        /// </summary>
        public void ExecuteAddSection(BoardViewModel boardVM)
        {
            var command = new AddSectionCI(context, _eventAggregator);
            command.Do(boardVM.Id, ResourceManager.Current.GetString("new_section"), null, boardVM.Sections.Count);
            _eventAggregator.GetEvent<AnalyticsEvent>().Publish(new AnalyticsEventArgs() { Title = "Configure", Url = "Configure/Workspace/AddSection" });
        }

        /// <summary>
        /// Inserts at the selected section's index, so the new section takes that position and the
        /// selected one moves down.
        /// </summary>
        public void ExecuteInsertSection(BoardViewModel boardVM, SectionViewModel selectedSectionVM)
        {
            var command = new AddSectionCI(context, _eventAggregator);
            command.Do(boardVM.Id, ResourceManager.Current.GetString("new_section"), null, boardVM.Sections.IndexOf(selectedSectionVM));
            _eventAggregator.GetEvent<AnalyticsEvent>().Publish(new AnalyticsEventArgs() { Title = "Configure", Url = "Configure/Workspace/AddSection" });
        }

        /// <summary>
        /// Refuses to remove a section whose columns hold any tasks, then asks for confirmation.
        /// Handlers are detached and allowUpdates is cleared before RemoveSectionCI, so the removal
        /// does not write back through the apply handlers.
        /// </summary>
        public void ExecuteRemoveSection(BoardViewModel boardVM, SectionViewModel sectionVM)
        {
            // columnIds is a deferred LINQ query over every column of every lane in the section,
            // evaluated when the Find predicate uses it.
            var columnIds = context.MemoryContext.GetRepository<BoardSection>().Exact(sectionVM.Id).Lanes.SelectMany(l => l.Columns).Select(c => c.Id);
            if (context.MemoryContext.GetRepository<TaskReference>().Find(tr => columnIds.Contains(tr.ColumnId)).Count() > 0)
            {
                MessageBox.Show(ResourceManager.Current.GetString("message_cannot_delete_section"));
                return;
            }
            if (MessageBox.Show(Application.Current.MainWindow, ResourceManager.Current.GetString("message_columns_be_removed"), ResourceManager.Current.GetString("attention"), MessageBoxButton.YesNo) == MessageBoxResult.No) return;
            // The section and lane handlers are not reattached after this point, because these
            // view models are about to leave the tree.
            sectionVM.UpdateRequested -= ExecuteApplySectionChanges;
            foreach (var l in sectionVM.Lanes) l.UpdateRequested -= ExecuteApplyLaneChanges;
            allowUpdates = false;
            var command = new RemoveSectionCI(context, _eventAggregator);
            command.Do(boardVM.Id, sectionVM.Id);
            allowUpdates = true;
            _eventAggregator.GetEvent<AnalyticsEvent>().Publish(new AnalyticsEventArgs() { Title = "Configure", Url = "Configure/Workspace/RemoveSection" });
        }

        /// <summary>
        /// Detects a subtask toggle by comparing the view model's AllowSubTasks with the stored
        /// section. Toggles that would affect a lane holding tasks are refused and reverted.
        /// Otherwise UpdateSectionCI saves name, limit, subtask flag and master column, and the
        /// master lane flag is set again.
        /// </summary>
        public void ExecuteApplySectionChanges(object sender, EventArgs e)
        {
            var sectionVM = sender as SectionViewModel;
            if (isLoading) return;
            // The handlers are detached first so that model updates raised by the checks and
            // UpdateSectionCI below do not re-enter this method; every return path after this
            // reattaches them.
            sectionVM.UpdateRequested -= ExecuteApplySectionChanges;
            foreach (var l in sectionVM.Lanes) l.UpdateRequested -= ExecuteApplyLaneChanges;
            // The stored section gives the state before this edit, which the toggle checks compare
            // against.
            var section = context.MemoryContext.GetRepository<BoardSection>().Exact(sectionVM.Id);
            // master starts as a fresh Guid that matches no column; it is replaced by the first
            // column of the first lane only when subtasks are being switched on and that lane has
            // columns.
            var master = Guid.NewGuid();
            if (sectionVM.AllowSubTasks && !section.AllowSubtasks)
            {
                // Switching subtasks on is refused when the first lane's columns already hold
                // tasks, because that lane becomes the master lane.
                if (section.Lanes.Count > 0 && section.Board.TaskReferences.Where(tr => section.OrderedLanes.First().OrderedColumns.Select(c => c.Id).Contains(tr.ColumnId)).Count() > 0)
                {
                    MessageBox.Show(Application.Current.MainWindow, string.Format(ResourceManager.Current.GetString("message_lane_contains_tasks"), section.Lanes.First().Name), ResourceManager.Current.GetString("attention"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    // The view model is reverted before the handlers are reattached, so the revert
                    // itself does not trigger another update.
                    sectionVM.AllowSubTasks = false;
                    sectionVM.UpdateRequested += ExecuteApplySectionChanges;
                    foreach (var l in sectionVM.Lanes) l.UpdateRequested += ExecuteApplyLaneChanges;
                    return;
                }
                // The first lane in stored order supplies the master column, taken as its first
                // column.
                var firstLane = section.OrderedLanes.FirstOrDefault();
                if (firstLane != null && firstLane.OrderedColumns.Count() > 0)
                {
                    master = firstLane.OrderedColumns.First().Id;
                    var laneVM = sectionVM.Lanes.First(lvm => lvm.Id.Equals(firstLane.Id));
                    laneVM.IsMaster = true;
                    laneVM.HasChanges = false;
                }
            }
            else if (!sectionVM.AllowSubTasks && section.AllowSubtasks)
            {
                // Switching subtasks off is refused under the same rule: the current master lane
                // must hold no tasks.
                if (section.Lanes.Count > 0 && section.Board.TaskReferences.Where(tr => section.OrderedLanes.First().OrderedColumns.Select(c => c.Id).Contains(tr.ColumnId)).Count() > 0)
                {
                    MessageBox.Show(Application.Current.MainWindow, string.Format(ResourceManager.Current.GetString("message_lane_contains_tasks_disable"), section.Lanes.First().Name), ResourceManager.Current.GetString("attention"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    sectionVM.AllowSubTasks = true;
                    sectionVM.UpdateRequested += ExecuteApplySectionChanges;
                    foreach (var l in sectionVM.Lanes) l.UpdateRequested += ExecuteApplyLaneChanges;
                    return;
                }
                else if (!sectionVM.AllowSubTasks && sectionVM.Lanes.Count > 0)
                {
                    // When subtasks are switched off and the lane holds no tasks, the first lane
                    // view model loses its master flag.
                    var laneVM = sectionVM.Lanes.First();
                    laneVM.IsMaster = false;
                }
            }

            // master is the first column's Id when subtasks were just switched on; in every other
            // case it is the fresh Guid created above.
            var command = new UpdateSectionCI(context, _eventAggregator);
            command.Do(sectionVM.Id, sectionVM.Name, sectionVM.Limit, sectionVM.AllowSubTasks, master);
            // After the update, exactly one lane, the first in stored order, is marked as master;
            // any other lane still marked is cleared.
            if (sectionVM.AllowSubTasks)
            {
                var sectionx = context.MemoryContext.GetRepository<BoardSection>().Exact(sectionVM.Id);
                var firstLane = sectionx.OrderedLanes.FirstOrDefault();
                if (firstLane != null)
                {
                    var laneVM = sectionVM.Lanes.First(lvm => lvm.Id.Equals(firstLane.Id));
                    sectionVM.Lanes.Do(l =>
                    {
                        if (!l.Id.Equals(firstLane.Id) && l.IsMaster)
                        {
                            l.IsMaster = false;
                        }
                    });
                    laneVM.IsMaster = true;
                }
            }

            sectionVM.UpdateRequested += ExecuteApplySectionChanges;
            foreach (var l in sectionVM.Lanes) l.UpdateRequested += ExecuteApplyLaneChanges;
            _eventAggregator.GetEvent<AnalyticsEvent>().Publish(new AnalyticsEventArgs() { Title = "Configure", Url = "Configure/Workspace/UpdateSection" });
        }

        public bool CanExecuteApplySectionChanges(SectionViewModel sectionVM)
        {
            if (sectionVM == null) return false;
            return sectionVM.HasChanges;
        }

        /// <summary>
        /// Copies the stored name, limit and subtask flag back into the view model and clears
        /// HasChanges.
        /// </summary>
        public void ExecuteCancelSectionChanges(SectionViewModel sectionVM)
        {
            var section = context.MemoryContext.GetRepository<BoardSection>().Exact(sectionVM.Id);
            sectionVM.Name = section.Name;
            sectionVM.Limit = section.Limit;
            sectionVM.AllowSubTasks = section.AllowSubtasks;
            sectionVM.HasChanges = false;
        }

        public bool CanExecuteCancelSectionChanges(SectionViewModel sectionVM)
        {
            if (sectionVM == null) return false;
            return sectionVM.HasChanges;
        }

        /// <summary>
        /// True when any task reference points at a column in any lane of the section.
        /// </summary>
        public bool SectionHasTasks(Guid sectionId)
        {
            var columnIds = context.MemoryContext.GetRepository<BoardSection>().Exact(sectionId).Lanes.SelectMany(l => l.Columns).Select(c => c.Id);
            return context.MemoryContext.GetRepository<TaskReference>().Find(tr => columnIds.Contains(tr.ColumnId)).Count() > 0;
        }
        /// <summary>
        /// True when any task reference points at one of this lane's columns.
        /// </summary>
        public bool LaneHasTasks(Guid laneId)
        {
            var columnIds = context.MemoryContext.GetRepository<BoardLane>().Exact(laneId).Columns.Select(c => c.Id);
            return context.MemoryContext.GetRepository<TaskReference>().Find(tr => columnIds.Contains(tr.ColumnId)).Count() > 0;
        }
        /// <summary>
        /// Same check as LaneHasTasks, but against archived task references.
        /// </summary>
        public bool LaneHasArchivedTasks(Guid laneId)
        {
            var columnIds = context.MemoryContext.GetRepository<BoardLane>().Exact(laneId).Columns.Select(c => c.Id);            
            return context.MemoryContext.GetRepository<ArchivedTaskReference>().Find(tr => columnIds.Contains(tr.ColumnId)).Count() > 0;
        }

        public bool CheckIfLaneBeforeHasTasks(Guid laneId, Guid laneSectionId)
        {
            var section = context.MemoryContext.GetRepository<BoardSection>().Exact(laneSectionId);

            // Despite the name, this takes the first lane in order other than the given one, not
            // the lane directly before it; it is Guid.Empty when the section has no other lane.
            var previousLaneId = (section.OrderedLanes != null) ? (section.OrderedLanes.FirstOrDefault(l => !l.Id.Equals(laneId)) != null) ? section.OrderedLanes.FirstOrDefault(l => !l.Id.Equals(laneId)).Id : Guid.Empty : Guid.Empty;
            if (previousLaneId.Equals(Guid.Empty))
            {
                return false;
            }

            // Example: in a section with lanes A and B in order, asking for A checks B's columns
            // and asking for B checks A's.
            var columnIds = context.MemoryContext.GetRepository<BoardLane>().Exact(previousLaneId).Columns.Select(c => c.Id);
            return context.MemoryContext.GetRepository<TaskReference>().Find(tr => columnIds.Contains(tr.ColumnId)).Count() > 0;
        }

        /// <summary>
        /// Applies one lane's edits through UpdateLaneCI. A lane whose only normal column, or only
        /// queue column, holds tasks cannot lose that column; such edits are refused with a message
        /// and the view model count is reset. A sender that is not a lane view model throws.
        /// </summary>
        public void ExecuteApplyLaneChanges(object sender, EventArgs e)
        {
            var laneVM = sender as LaneViewModel;
            if (laneVM == null) throw new InvalidOperationException("LaneVM is missing");
            if (isLoading) return;
            // allowUpdates is false only while RemoveBoardCI, RemoveSectionCI or RemoveLaneCI
            // runs, so lane updates raised by a removal are not written back through UpdateLaneCI.
            if (!allowUpdates) return;
            // The handler is detached after those checks, so that the updates raised below do not
            // re-enter this method; every return path after this reattaches it.
            laneVM.UpdateRequested -= ExecuteApplyLaneChanges;
            // The lane is read from the memory context, and the counts below come from that stored
            // lane, not from the view model.
            var lane = context.MemoryContext.GetRepository<BoardLane>().FirstOrDefault(l => l.Id.Equals(laneVM.Id));
            var initialColumns = lane.Columns.Where(c => !c.IsQueue).Count();
            var initialQueue = lane.Columns.Where(c => c.IsQueue).Count();
            var columnIds = lane.Columns.Where(o => !o.IsQueue).Select(c => c.Id);
            var queueColumnIds = lane.Columns.Where(o => o.IsQueue).Select(c => c.Id);
            // A column count may not shrink only when the lane has exactly one non-queue column
            // and a task refers to it; with two or more columns a reduction is allowed here.
            laneVM.CantChangeColumnCount = context.MemoryContext.GetRepository<TaskReference>().Find(tr => columnIds.Contains(tr.ColumnId)).Count() != 0 && columnIds.Count() == 1;
            laneVM.CantChangeQueueColumnCount = context.MemoryContext.GetRepository<TaskReference>().Find(tr => queueColumnIds.Contains(tr.ColumnId)).Count() != 0 && queueColumnIds.Count() == 1;
            // Example: one normal column holding a task and Columns lowered from 1 to 0 shows the
            // message and resets ColumnsModel to 1. With two columns, lowering from 2 to 1 is
            // passed on to UpdateLaneCI.
            if (laneVM.CantChangeColumnCount && laneVM.Columns < initialColumns)
            {
                MessageBox.Show(ResourceManager.Current.GetString("message_column_contains_tasks"), ResourceManager.Current.GetString("attention"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                // The view model is reset to the stored count and the handler reattached, so the
                // rejected edit does not reach UpdateLaneCI.
                laneVM.ColumnsModel = initialColumns;
                laneVM.UpdateRequested += ExecuteApplyLaneChanges;
                return;
            }
            else if (laneVM.CantChangeQueueColumnCount && laneVM.Queue < initialQueue)
            {
                MessageBox.Show(ResourceManager.Current.GetString("message_queue_contains_tasks"), ResourceManager.Current.GetString("attention"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                laneVM.QueueModel = initialQueue;
                laneVM.UpdateRequested += ExecuteApplyLaneChanges;
                return;
            }
            else
            {
                var command = new UpdateLaneCI(context, _eventAggregator);
                // The stored lane object is passed together with every edited field from the view
                // model.
                command.Do(lane, laneVM.Name, laneVM.Limit, laneVM.Columns, laneVM.Queue, laneVM.ShowInMyTasks, laneVM.LaneState, laneVM.DefinitionOfDone, laneVM.Color);
                laneVM.UpdateRequested += ExecuteApplyLaneChanges;
                _eventAggregator.GetEvent<AnalyticsEvent>().Publish(new AnalyticsEventArgs() { Title = "Configure", Url = "Configure/Workspace/UpdateLane" });
            }
        }

        /// <summary>
        /// Searches every lane of every section of every board for the deleted lane's view model
        /// and detaches its update handler. The null check covers a lane deletion that arrives
        /// before Initialize.
        /// </summary>
        private void UnhookLaneUpdate(Guid laneId)
        {

            if (viewModel == null) return;
            var lane = viewModel.Boards.SelectMany(b => b.Sections).SelectMany(s => s.Lanes).FirstOrDefault(l => l.Id.Equals(laneId));
            if (lane != null) lane.UpdateRequested -= ExecuteApplyLaneChanges;
        }

        /// <summary>
        /// False for a null lane; otherwise follows the lane's HasChanges flag.
        /// </summary>
        public bool CanExecuteApplyLaneChanges(LaneViewModel laneVM)
        {
            if (laneVM == null) return false;
            return laneVM.HasChanges;
        }

        /// <summary>
        /// Appends a lane with the localized default name at index Lanes.Count. The third argument
        /// is null.
        /// </summary>
        public void ExecuteAddLane(SectionViewModel sectionVM)
        {
            var command = new AddLaneCI(context, _eventAggregator);
            command.Do(sectionVM.Id, ResourceManager.Current.GetString("new_lane"), null, sectionVM.Lanes.Count);
            _eventAggregator.GetEvent<AnalyticsEvent>().Publish(new AnalyticsEventArgs() { Title = "Configure", Url = "Configure/Workspace/AddLane" });
        }
        /// <summary>
        /// Inserts at the selected lane's index, so the new lane takes that position and the
        /// selected lane moves down.
        /// </summary>
        public void ExecuteInsertLane(SectionViewModel sectionVM, LaneViewModel selectedLaneVM)
        {
            var command = new AddLaneCI(context, _eventAggregator);
            command.Do(sectionVM.Id, ResourceManager.Current.GetString("new_lane"), null, sectionVM.Lanes.IndexOf(selectedLaneVM));
            _eventAggregator.GetEvent<AnalyticsEvent>().Publish(new AnalyticsEventArgs() { Title = "Configure", Url = "Configure/Workspace/AddLane" });
        }
        /// <summary>
        /// Only requires a selected lane.
        /// </summary>
        public bool CanExecuteInsertLane(LaneViewModel selectedLaneVM)
        {
            return (selectedLaneVM != null);
        }
        /// <summary>
        /// Refuses to remove a lane whose columns hold tasks, and refuses to remove a subtask
        /// section's first lane while the lane that would replace it holds tasks. After
        /// confirmation, it removes the lane with allowUpdates off and marks the section's new
        /// first lane as master.
        /// </summary>
        public void ExecuteRemoveLane(SectionViewModel sectionVM, LaneViewModel selectedLaneVM, BoardViewModel boardVM)
        {
            // Any task in any of the lane's columns blocks the removal, before the user is asked.
            var columnIds = context.MemoryContext.GetRepository<BoardLane>().Exact(selectedLaneVM.Id).Columns.Select(c => c.Id);
            if (context.MemoryContext.GetRepository<TaskReference>().Find(tr => columnIds.Contains(tr.ColumnId)).Count() > 0)
            {
                MessageBox.Show(ResourceManager.Current.GetString("message_cannot_delete_column"));
                return;
            }
            // Removing the master lane (order 0) of a subtask section is refused while the lane
            // that would take its place holds tasks.
            if (sectionVM.AllowSubTasks && selectedLaneVM.Order == 0 && CheckIfLaneBeforeHasTasks(selectedLaneVM.Id, sectionVM.Id))
            {
                var section = context.MemoryContext.GetRepository<BoardSection>().Exact(selectedLaneVM.Section.Id);
                // The named lane is the same one CheckIfLaneBeforeHasTasks examined: the first
                // other lane in stored order.
                var laneName = section.OrderedLanes.FirstOrDefault(l => !l.Id.Equals(selectedLaneVM.Id)).Name;
                MessageBox.Show(string.Format(ResourceManager.Current.GetString("message_delete_column_tasks_first"), laneName));
                return;
            }
            if (MessageBox.Show(Application.Current.MainWindow, ResourceManager.Current.GetString("message_delete_column"), ResourceManager.Current.GetString("attention"), MessageBoxButton.YesNo) == MessageBoxResult.No) return;
            allowUpdates = false;
            // The section is fetched before RemoveLaneCI runs so its OrderedLanes can be read
            // afterwards to pick the new master.
            var section2 = context.MemoryContext.GetRepository<BoardSection>().Exact(sectionVM.Id);
            var command = new RemoveLaneCI(context, _eventAggregator);
            command.Do(sectionVM.Id, selectedLaneVM.Id);
            // After removal, the first lane in stored order becomes master and every other lane
            // view model loses the flag.
            if (sectionVM.AllowSubTasks)
            {
                var firstLane = section2.OrderedLanes.FirstOrDefault();
                if (firstLane != null)
                {
                    var laneVM = sectionVM.Lanes.First(lvm => lvm.Id.Equals(firstLane.Id));
                    sectionVM.Lanes.Do(l =>
                    {
                        if (!l.Id.Equals(firstLane.Id))
                            if (l.IsMaster) l.IsMaster = false;
                    });
                    laneVM.IsMaster = true;
                }
            }
            // allowUpdates is restored only after the master flags are set, so those changes are
            // not written through ExecuteApplyLaneChanges.
            allowUpdates = true;
            _eventAggregator.GetEvent<AnalyticsEvent>().Publish(new AnalyticsEventArgs() { Title = "Configure", Url = "Configure/Workspace/RemoveLane" });
        }

        /// <summary>
        /// A changelog manager is resolved from the container on each call and initialized with the
        /// current context and this board's Id.
        /// </summary>
        public void ExecuteOpenBurndownDataManager(Guid boardId)
        {
            var changelogManager = _container.Resolve<ChangelogManagerController>();
            changelogManager.Initialize(context, boardId);
            _eventAggregator.GetEvent<AnalyticsEvent>().Publish(new AnalyticsEventArgs() { Title = "Configure", Url = "Configure/Workspace/BurndownDataManagerOpened" });
        }

        public DropResult ExecuteDropLaneCommand(object dropedObject, int insertIndex, SectionViewModel sectionVM, BoardViewModel boardVM)
        {

            // Drops that are not lane view models are ignored without any message.
            var laneViewModel = dropedObject as LaneViewModel;
            if (laneViewModel == null) return new DropResult(null);
            // Only moves between sections, moves of a master lane (index 0 in a subtask section),
            // or drops at index 0 of a subtask section need the task checks below; plain reorders
            // skip them.
            if (!sectionVM.Equals(laneViewModel.Section) || (laneViewModel.Section.AllowSubTasks && laneViewModel.Section.Lanes.IndexOf(laneViewModel) == 0) || (sectionVM.AllowSubTasks && insertIndex == 0))
            {
                // This branch covers a move between sections where the source or the target allows
                // subtasks.
                if (!sectionVM.Equals(laneViewModel.Section) && (sectionVM.AllowSubTasks || laneViewModel.Section.AllowSubTasks))
                {
                    // Across sections where either side allows subtasks, the move is refused when
                    // exactly one of target section and moved lane holds tasks.
                    if ((SectionHasTasks(sectionVM.Id) && !LaneHasTasks(laneViewModel.Id)) || (!SectionHasTasks(sectionVM.Id) && LaneHasTasks(laneViewModel.Id)))
                    {
                        MessageBox.Show(ResourceManager.Current.GetString("message_cannot_move_column_1"));
                        return new DropResult(null);
                    }
                    if (LaneHasTasks(laneViewModel.Id) && laneViewModel.Section.AllowSubTasks)
                    {
                        MessageBox.Show(ResourceManager.Current.GetString("message_cannot_move_column_2"));
                        return new DropResult(null);
                    }
                }
                else
                {
                    // Within one subtask section, a reorder that reaches these checks is refused
                    // whenever the section holds any tasks.
                    if (sectionVM.Equals(laneViewModel.Section) && sectionVM.AllowSubTasks && SectionHasTasks(sectionVM.Id))
                    {
                        MessageBox.Show(ResourceManager.Current.GetString("message_cannot_move_column_2"));
                        return new DropResult(null);
                    }
                    else if (CheckIfLaneBeforeHasTasks(laneViewModel.Id, laneViewModel.Section.Id) && laneViewModel.Section.AllowSubTasks && laneViewModel.Order == 0)
                    {
                        var section = context.MemoryContext.GetRepository<BoardSection>().Exact(laneViewModel.Section.Id);
                        var laneName = section.OrderedLanes.FirstOrDefault(l => !l.Id.Equals(laneViewModel.Id)).Name;
                        MessageBox.Show(string.Format(ResourceManager.Current.GetString("message_cannot_move_column_3"), laneName));
                        return new DropResult(null);
                    }
                }
            }
            // Both sections are read before MoveLaneCI, and their OrderedLanes are consulted after
            // the move to reset master flags.
            var oldSection = context.MemoryContext.GetRepository<BoardSection>().Exact(laneViewModel.Section.Id);
            var newSection = context.MemoryContext.GetRepository<BoardSection>().Exact(sectionVM.Id);
            var command = new MoveLaneCI(context, _eventAggregator);
            // The arguments are the board Id, the target section Id, the source section Id, the
            // lane Id and the target index.
            command.Do(laneViewModel.Section.Board.Id, sectionVM.Id, laneViewModel.Section.Id, laneViewModel.Id, insertIndex);

            // After a lane leaves a subtask section, that section's new first lane becomes master
            // and every other lane's master flag is cleared.
            if (oldSection.AllowSubtasks && !oldSection.Id.Equals(newSection.Id) && oldSection.OrderedLanes != null)
            {
                // The source section is looked up in the target board's view model. Single throws
                // unless exactly one section there has that Id.
                var oldSectionVM = boardVM.Sections.Single(s => s.Id.Equals(laneViewModel.Section.Id));
                if (oldSection.OrderedLanes.Count() > 0)
                {
                    var firstLane = oldSection.OrderedLanes.First();
                    var laneVM = oldSectionVM.Lanes.First(lvm => lvm.Id.Equals(firstLane.Id));

                    oldSectionVM.Lanes.Do(l =>
                    {
                        if (!l.Id.Equals(firstLane.Id) && l.IsMaster)
                        {
                            l.IsMaster = false;
                        }
                    });
                    laneVM.IsMaster = true;
                }
            }

            // The target section is normalised the same way, since the moved lane may now be
            // first.
            if (newSection.AllowSubtasks && newSection.OrderedLanes != null)
            {
                if (newSection.OrderedLanes.Count() > 0)
                {
                    var firstLane = newSection.OrderedLanes.First();
                    var laneVM = sectionVM.Lanes.First(lvm => lvm.Id.Equals(firstLane.Id));
                    sectionVM.Lanes.Do(l =>
                    {
                        if (!l.Id.Equals(firstLane.Id) && l.IsMaster)
                        {
                            l.IsMaster = false;
                        }
                    });
                    laneVM.IsMaster = true;
                }
            }
            
            return new DropResult(null);
        }

        /// <summary>
        /// Saves the lane straight through UpdateLaneCI, without the loading, allowUpdates and
        /// column-count checks of ExecuteApplyLaneChanges.
        /// </summary>
        public void ExecuteChangeShowInMyTasksPropertyCommand(LaneViewModel laneVM, BoardLane lane)
        {
            var command = new UpdateLaneCI(context, _eventAggregator);
            command.Do(lane, laneVM.Name, laneVM.Limit, laneVM.Columns, laneVM.Queue, laneVM.ShowInMyTasks, laneVM.LaneState, laneVM.DefinitionOfDone, laneVM.Color);
            // The My Tasks view is refreshed because this flag controls whether the lane's tasks
            // appear there.
            _eventAggregator.GetEvent<InvokeMyTasksRefreshEvent>().Publish(null);
            _eventAggregator.GetEvent<AnalyticsEvent>().Publish(new AnalyticsEventArgs() { Title = "Configure", Url = "Configure/Workspace/UpdateLane/ShowInMyTasksChanged" });
        }

        /// <summary>
        /// Only the type of the dragged object is checked; the index is not consulted.
        /// </summary>
        public bool CanExecuteDropLaneCommand(object o, int insertIndex)
        {
            return o is LaneViewModel;
        }
    }
}
