/*
 * Drives the side panel of one open workspace: it fills a view model with the workspace's boards
 * and members and turns aggregator events (open task, activate or update board, user changes,
 * search) into board selection or member-filter changes. Initialize must run first because it
 * stores the context that most other methods read, and OnWorkspaceClosed removes the subscriptions
 * and clears that context. Every board switch goes through one of the SelectBoard overloads. These
 * mark the item, reset the member filter, save the board id under a per-workspace key and publish
 * events that open the board and clear undo history. The saved id is read back on a later
 * Initialize to choose the starting board.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Data;
using Velrevio.BoardModule.ViewModels;
using Velrevio.Common;
using Velrevio.Common.Events;
using Velrevio.Common.Localization;
using Velrevio.Common.ServiceContracts;
using Velrevio.Common.ServiceContracts.ContractClasses;
using Velrevio.Common.Undo;
using Velrevio.Common.Utils;
using Velrevio.Model;
using Velrevio.Model.Commands.TaskCommands;
using Velrevio.Model.Events;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;

namespace Velrevio.WorkspaceArea {
	public class WorkspaceAreaController {
		private readonly IRegionService _regionService;
		private readonly IViewFactory _viewFactory;
		private readonly IEventAggregator _eventAggregator;
		private readonly IUnityContainer _container;
		private readonly IPersistenceService _persistenceService;
		/// <summary>
		/// Created once per controller; BuildViewModel clears and refills this instance rather than
		/// replacing it, so views bound to it stay attached.
		/// </summary>
		private WorkspaceAreaViewModel viewModel = new WorkspaceAreaViewModel();
		/// <summary>
		/// Each token is kept so OnWorkspaceClosed can unsubscribe exactly the handlers Initialize
		/// added.
		/// </summary>
		private SubscriptionToken _openTaskToken;
		private SubscriptionToken _activateBoardToken;
		private SubscriptionToken _workspaceClosedToken;
		private SubscriptionToken _boardUpdatedToken;
		private SubscriptionToken _userUpdatedToken;
	    private SubscriptionToken _searchTextFilterEventToken;
		private WorkspaceAreaView view;
		private WorkspaceItemView workspaceItemView;
		private IVelrevioWorkspaceContext context;

		private const string WORKSPACE_STATE = "workspace_{0}";

		/// <summary>
		/// Workspace id 42 gives the key "workspace_42". Reads context, so it only works between
		/// Initialize and OnWorkspaceClosed.
		/// </summary>
		private string WorkspaceKey { get => string.Format(WORKSPACE_STATE, context.Workspace.Id.ToString()); }
        /// <summary>
        /// Default view of the current Members collection; the default view belongs to a collection
        /// instance, so it is replaced whenever Members is replaced.
        /// </summary>
        private ICollectionView _membersCollectionView;
        public WorkspaceAreaController(IUnityContainer container, IRegionService regionService, IViewFactory viewFactory,
			IEventAggregator eventAggregator, IPersistenceService persistenceService) {
			_container = container;
			_regionService = regionService;
			_viewFactory = viewFactory;
			_eventAggregator = eventAggregator;
			_persistenceService = persistenceService;
		}
		
		public WorkspaceAreaViewModel WorkspaceAreaVM {
			get { return viewModel; }
		}

		/// <summary>
		/// A null context returns before anything is built or subscribed. The context is stored
		/// first because BuildViewModel and the handlers read it.
		/// </summary>
		public void Initialize(IVelrevioWorkspaceContext context, int? taskIdToSelect) {
			if(context == null) return;
			this.context = context;

			var name = context.Workspace != null ? context.Workspace.Name : ResourceManager.Current.GetString("name_not_found");
			BuildViewModel(name);
			view = new WorkspaceAreaView();

			_workspaceClosedToken = _eventAggregator.GetEvent<WorkspaceClosedEvent>().Subscribe(o => OnWorkspaceClosed());
			// Delivered on the UI thread, so BoardUpdated can change bound view-model state
			// directly.
			_boardUpdatedToken = _eventAggregator.GetEvent<BoardUpdatedEvent>().Subscribe(BoardUpdated, ThreadOption.UIThread);
			_openTaskToken = _eventAggregator.GetEvent<OpenTaskEvent>().Subscribe(OpenTask);
			_activateBoardToken = _eventAggregator.GetEvent<ActivateBoardEvent>().Subscribe(boardId => {
			                                                          	ActivateBoard(boardId);
			                                                          });
			// Members are matched by username. The cached photo is refreshed only for a non-empty
			// stream; an empty or missing stream leaves UserPhoto null and UserHasPhoto false.
			_userUpdatedToken = _eventAggregator.GetEvent<UserUpdatedEvent>().Subscribe(args => {
				if (viewModel != null && viewModel.Members != null) {
					viewModel.Members.Do(m => {
						if (m.Username.Equals(args.Username)) {
							m.PhotoStream = args.UserPhoto;
							m.Firstname = args.Firstname;
							m.Lastname = args.Lastname;
							m.UserPhoto = m.PhotoStream != null && m.PhotoStream.Length != 0
								              ? UserPhotoCache.UpdatePhoto(m.UserId, m.PhotoStream)
								              : null;
							m.UserHasPhoto = m.PhotoStream != null && m.PhotoStream.Length != 0;
						}
					});
				}
			});

		    viewModel.IsMinimized = true;

            // Any search-filter change only clears the member highlights; it does not publish a
            // new user filter.
            _searchTextFilterEventToken = _eventAggregator.GetEvent<SearchTextFilterEvent>().Subscribe((SearchTextFilterEventArgs o) =>
            {
                if (viewModel != null) viewModel.Members.Do(mvm => mvm.IsSelected = false);
            });
            // The item view shares the same view model, so board and member lists shown there
            // track the state changed here.
            workspaceItemView = new WorkspaceItemView();
			workspaceItemView.DataContext = viewModel;
			_regionService.ActivateView(workspaceItemView, "WorkspaceItemsRegion");

			// With no boards, nothing is activated and taskIdToSelect is ignored.
			if(viewModel.Items.Count > 0) {
				var boardId = Guid.Empty;
				if(taskIdToSelect.HasValue) {
					// SingleOrDefault allows at most one board referencing the task; two matches
					// throw.
					Board board = context.Workspace.Boards.SingleOrDefault(b => b.TaskReferences.Any(tr => tr.Task.ItemId == taskIdToSelect.Value));
					if (board == null) {
						string msg = string.Format("Task #{0}, not found in workspace {1}", taskIdToSelect.Value,
						                           context.Workspace.Name);
						// A missing task is logged and traced, and the fallback below still picks
						// a board.
						ClientExceptionLogger.LogError(msg);
						_eventAggregator.GetEvent<TraceEvent>().Publish(msg);
					} else {
						boardId = board.Id;
					}
				}
				// Fallback order: the board holding the task, then the board saved for this
				// workspace while it is still listed, then the first listed board.
				if(boardId==Guid.Empty) {
					var state = _persistenceService.ReadValue<WorkspaceState>(WorkspaceKey);
					if (state != null && viewModel.Items.Any(i => i.BoardId.Equals(state.SelectedBoard))) {
						boardId = state.SelectedBoard;
					} else {
						boardId = viewModel.Items.First().BoardId;
					}
				}
				// Published rather than called, so other subscribers also hear it. With Prism's
				// default publisher-thread delivery, ActivateBoard runs before the task details
				// event below.
				_eventAggregator.GetEvent<ActivateBoardEvent>().Publish(boardId);
				if(taskIdToSelect.HasValue) {
					// Single requires the task to be in the workspace's task list, even when no
					// board was found for it.
					var taskId = context.Workspace.Tasks.Single(t => t.ItemId == taskIdToSelect.Value).Id;
					_eventAggregator.GetEvent<ShowTaskDetailsEvent>().Publish(new ShowTaskDetailsEventArgs() { BoardId = boardId, TaskId = taskId });
				}
			}
		}

		private void ActivateBoard(Guid boardId) {
			var item = viewModel.Items.SingleOrDefault(i => i.BoardId.Equals(boardId));
			// Re-selecting the current board is skipped, so it is not reopened and undo history is
			// not cleared. A board that is not listed is not opened.
			if (item == null || SelectedItem == item) return;
			SelectBoard(item);
		}

		/// <summary>
		/// A task with no live board reference is looked up through its archived reference, which
		/// supplies the board to open.
		/// </summary>
		private void OpenTask(int taskIdToSelect) {
			var boardId = Guid.Empty;
			var board = context.Workspace.Boards.SingleOrDefault(b => b.TaskReferences.Any(tr => tr.Task.ItemId == taskIdToSelect));

			if (board != null) {
				boardId = board.Id;
			} else {
				var task = context.MemoryContext.GetRepository<Task>().Single(t => t.ItemId == taskIdToSelect);
				var archivadTaskRef = context.MemoryContext.GetRepository<ArchivedTaskReference>().FirstOrDefault(tr => tr.TaskId == task.Id);
				boardId = archivadTaskRef.BoardId;
			}
	
			ActivateBoard(boardId);
			// Task details are published even when ActivateBoard skipped the switch because the
			// board was already selected.
			var taskId = context.Workspace.Tasks.Single(t => t.ItemId == taskIdToSelect).Id;
			_eventAggregator.GetEvent<ShowTaskDetailsEvent>().Publish(new ShowTaskDetailsEventArgs() { BoardId = boardId, TaskId = taskId });
		}

		/// <summary>
		/// Removes all six subscriptions made in Initialize, then empties the lists, drops the
		/// selection and removes the item view from its region.
		/// </summary>
		public void OnWorkspaceClosed() {
		    _eventAggregator.GetEvent<SearchTextFilterEvent>().Unsubscribe(_searchTextFilterEventToken);
			_eventAggregator.GetEvent<OpenTaskEvent>().Unsubscribe(_openTaskToken);
			_eventAggregator.GetEvent<ActivateBoardEvent>().Unsubscribe(_activateBoardToken);
			_eventAggregator.GetEvent<UserUpdatedEvent>().Unsubscribe(_userUpdatedToken);
			_eventAggregator.GetEvent<BoardUpdatedEvent>().Unsubscribe(_boardUpdatedToken);
			_eventAggregator.GetEvent<WorkspaceClosedEvent>().Unsubscribe(_workspaceClosedToken);
			_regionService.DeactivateView(view, "MainRegion");
			// After this, methods that read context cannot be used until Initialize runs again.
			context = null;
			viewModel.Items.Clear();
			viewModel.Members.Clear();
			SelectedItem = null;
			HideToolbars();
		}

		/// <summary>
		/// Unlike ActivateBoard, this re-selects even the current board, so it is reopened and undo
		/// history cleared. It is ignored when the board is not listed or not in the repository.
		/// </summary>
		public void BoardUpdated(Guid boardId) {
			var itemVM = viewModel.Items.SingleOrDefault(i => i.BoardId.Equals(boardId));
			var board = context.MemoryContext.GetRepository<Board>().Find(b => b.Id.Equals(boardId)).SingleOrDefault();
			if (itemVM == null || board == null) return;

			SelectBoard(itemVM, board);
		}
		
		public void BuildViewModel(string name) {
			// Members is set to null before the rebuild; the user-updated handler checks for null
			// members.
			viewModel.Members = null;
			viewModel.Items.Clear();

			viewModel.ShowItems = true;
			viewModel.Name = name;

			viewModel.Items.BindCollection(context.Workspace.OrderedBoards, BuildWorkspaceItemViewModel);
			// OrderBy is stable, so members with the same first name keep their OrderedMembers
			// order.
			viewModel.Members = new ObservableCollection<WorkspaceMemberViewModel>(
				context.Workspace.OrderedMembers
					.OrderBy(m=>m.User.Firstname)
					.Select(m => BuildWorkspaceMemberViewModel(m)));

			// Any change to workspace membership rebuilds the member view models and their filter
			// view.
			context.Workspace.Members.CollectionChanged += RebuildAssignableWorkspaceMembers;

			// ExecuteSelectMember(null) deselects every member and publishes a null filter, which
			// removes the user filter.
			viewModel.ClearFilterCommand = new DelegateCommand(() => {
				ExecuteSelectMember(null);
				viewModel.FilterText = string.Empty;
			});

			// Guid.Empty is the value used for the uncategorized filter.
			viewModel.IsUncategroziedChangedCommand = new DelegateCommand(() => {
				if (viewModel.IsUncategorizedMemberSelected) ExecuteSelectMember(Guid.Empty);
				else ExecuteSelectMember(null);
			});

			viewModel.ShowTeamConfigCommand =
                new DelegateCommand(() => _eventAggregator.GetEvent<ShowTeamConfigTabEvent>().Publish(null));
            viewModel.ClearCheckedItems = new DelegateCommand(() => ClearCheckedItems());
			viewModel.FilterText = string.Empty;

		    InitTeamFilter();

        }

        /// <summary>
        /// Must run after every replacement of Members, since the filter is attached to that
        /// instance's default view. FilterCommand reapplies the current FilterText.
        /// </summary>
        private void InitTeamFilter()
        {
            _membersCollectionView = CollectionViewSource.GetDefaultView(viewModel.Members);
            _membersCollectionView.Filter = MembersFilter;
            viewModel.FilterCommand = new DelegateCommand(() => _membersCollectionView.Refresh());
            viewModel.ResetFilterCommand = new DelegateCommand(() => viewModel.FilterText = string.Empty);
        }

        /// <summary>
        /// The handler detaches itself while rebuilding and reattaches afterwards, leaving one
        /// subscription. New member view models start unselected, so the previous highlight is
        /// lost.
        /// </summary>
        private void RebuildAssignableWorkspaceMembers(object sender, NotifyCollectionChangedEventArgs e) {
			context.Workspace.Members.CollectionChanged -= RebuildAssignableWorkspaceMembers;
			viewModel.Members = new ObservableCollection<WorkspaceMemberViewModel>(context.Workspace.OrderedMembers.OrderBy(m=>m.User.Firstname)
				                                                                       .Select(m => BuildWorkspaceMemberViewModel(m)));
			InitTeamFilter();
			context.Workspace.Members.CollectionChanged += RebuildAssignableWorkspaceMembers;
		}

		public WorkspaceItemViewModel BuildWorkspaceItemViewModel(Board board) {
			var boardVM = new WorkspaceItemViewModel();
			// Name and BoardId are bound to the board, and the commands capture this board
			// instance.
			boardVM.Bind(() => boardVM.Name, () => board.Name, boardVM, board);
			boardVM.Bind(() => boardVM.BoardId, () => board.Id, boardVM, board);

			boardVM.SelectCommand = new DelegateCommand<object>((o) => SelectBoard(boardVM, board));
			boardVM.CheckItemCommand = new DelegateCommand<object>(o => CheckItem(boardVM));

			// The drop is accepted only while CanExecuteMoveTaskToBoardCommand returns true for
			// the dragged object.
			boardVM.DropCommand = new DelegateCommand<object>(o => ExecuteMoveTaskToBoardCommand(o, board.Id), o => CanExecuteMoveTaskToBoardCommand(o, board.Id));
			boardVM.IsSelected = false;


			return boardVM;
		}

		private void ExecuteMoveTaskToBoardCommand(object o, Guid boardId) {
			var taskVM = o as TaskViewModel;
			if (taskVM == null) return;

			new MoveTaskToBoardCI(context, _eventAggregator).Do(boardId, taskVM.Id, true);
		}

		/// <summary>
		/// A move needs a task with a live reference, an existing target board whose first section
		/// has a lane, a different source board, and no integration URL on either board.
		/// </summary>
		private bool CanExecuteMoveTaskToBoardCommand(object o, Guid boardId) {
			var taskVM = o as TaskViewModel;
			if (taskVM == null) return false;
			var taskRef = context.MemoryContext.GetRepository<TaskReference>().Find(tr => tr.TaskId.Equals(taskVM.Id)).FirstOrDefault();

			var board = context.MemoryContext.GetRepository<Board>().Find(b => b.Id.Equals(boardId)).SingleOrDefault();
			if (taskRef == null || board == null) return false;

			var section =  context.MemoryContext.GetRepository<Board>().Exact(boardId).OrderedSections.FirstOrDefault();
			if(section == null || section.Lanes.FirstOrDefault() == null) return false;

			//check if we have a newly updated repository
			if (VersionHelper.CompareVersions(UpdateController.SERVER_VERSION, "1.5.52.425") > 0) {
				// Only this branch lets a task with child tasks move; a task with two child tasks
				// fails the older-server check below.
				return taskRef.BoardId != boardId && string.IsNullOrEmpty(taskRef.Board.IntegrationUrl) && string.IsNullOrEmpty(board.IntegrationUrl);
			} else {
				return taskRef.BoardId != boardId && taskRef.Task.ChildTasks.Count == 0 && string.IsNullOrEmpty(taskRef.Board.IntegrationUrl) && string.IsNullOrEmpty(board.IntegrationUrl);
			}
		}

		private WorkspaceMemberViewModel BuildWorkspaceMemberViewModel(WorkspaceMember member) {
			var memberVM = new WorkspaceMemberViewModel();
			memberVM.Bind(() => memberVM.UserId,() => member.UserId, memberVM, member);
			memberVM.Bind(() => memberVM.Username, () => member.User.Name,memberVM, member.User);
			memberVM.Bind(() => memberVM.Firstname, () => member.User.Firstname, memberVM, member.User);
			memberVM.Bind(() => memberVM.Lastname, () => member.User.Lastname, memberVM, member.User);
			memberVM.Bind(() => memberVM.PhotoStream, () => member.User.UserPhoto, memberVM, member.User);
			memberVM.Bind(() => memberVM.IsVisibleInTeam, () => member.IsVisibleInTeam, memberVM, member);


			// The photo is resolved once at build time; later changes arrive through the
			// UserUpdatedEvent handler.
			memberVM.UserPhoto = memberVM.PhotoStream != null && memberVM.PhotoStream.Length != 0 ? UserPhotoCache.RetrievePhoto(member.UserId, member.User.UserPhoto) : null;
			memberVM.UserHasPhoto = memberVM.PhotoStream != null && memberVM.PhotoStream.Length != 0;
			memberVM.IsSelected = false;
			memberVM.DropCommand = new DelegateCommand<object>((o) => ExecuteDropCommand(o, member));
			// Clicking a member toggles it as the user filter.
			memberVM.SelectCommand = new Velrevio.Common.Command<object>(o => ExecuteSelectMember(member.UserId));

			return memberVM;
		}

		public WorkspaceItemViewModel SelectedItem { get; set; }

		/// <summary>
		/// Trace: null matches no member, so all are deselected and null is published. Guid.Empty
		/// sets the uncategorized flag and publishes Guid.Empty. If no member has an empty id, all
		/// members are also deselected. A member id toggles that member and publishes its id even
		/// when toggled off, and it leaves other members' flags as they were.
		/// </summary>
		private void ExecuteSelectMember(Guid? userId) {
			viewModel.IsUncategorizedMemberSelected = userId.HasValue && userId.Value == Guid.Empty;
			var memberVM = viewModel.Members.FirstOrDefault(m => m.UserId.Equals(userId));
			if (memberVM != null) memberVM.IsSelected = !memberVM.IsSelected;

			Guid? uid = null;
			if (userId == Guid.Empty) uid = Guid.Empty;
			if (memberVM != null) uid = memberVM.UserId;

			if(memberVM == null) viewModel.Members.Do(m => m.IsSelected = false);
			_eventAggregator.GetEvent<UserFilterSelectedEvent>().Publish(uid);
		}

		/// <summary>
		/// Skips the current item. Single requires the board to be in the workspace's board list.
		/// </summary>
		private void SelectBoard(WorkspaceItemViewModel itemVM) {
			if (itemVM == SelectedItem) return;
			var board = context.Workspace.Boards.Single(b => b.Id == itemVM.BoardId);
			SelectBoard(itemVM, board);
		}

		/// <summary>
		/// The item is marked and saved before the open, clear-history and current-board events go
		/// out.
		/// </summary>
		private void SelectBoard(WorkspaceItemViewModel itemVM, Board board) {
			SelectItem(itemVM);

			_eventAggregator.GetEvent<OpenBoardEvent>().Publish(new OpenBoardArgs { Board = board, Context = context });
			_eventAggregator.GetEvent<CommandStackClearEvent>().Publish(new CommandStackClearEvent());
			_eventAggregator.GetEvent<SelectCurrentBoardEvent>().Publish(board.Id);
		}

		private void SelectItem(WorkspaceItemViewModel itemVM) {
			// Both flags follow the selection, so checked items are reduced to the selected board
			// alone.
			viewModel.Items.Do(i => {
					i.IsSelected = i.Equals(itemVM);
					i.IsChecked = i.Equals(itemVM);
				});
			// Switching boards resets the member filter and the member search text.
			ExecuteSelectMember(null);
		    viewModel.FilterText = string.Empty;
		    SelectedItem = itemVM;
			// Only a non-null selection is saved, so clearing the selection keeps the last saved
			// board.
			if(SelectedItem != null) _persistenceService.WriteValue(WorkspaceKey, new WorkspaceState() { SelectedBoard = itemVM.BoardId });
		}

		/// <summary>
		/// Only publishes the board id; IsChecked is not changed here.
		/// </summary>
		private void CheckItem(WorkspaceItemViewModel itemVM) {
			_eventAggregator.GetEvent<CheckBoardReportsEvent>().Publish(itemVM.BoardId);
		}


		private void ClearCheckedItems() {
			viewModel.Items.Do(i=>i.IsChecked = false);
		}

		/// <summary>
		/// Assigns the dragged task to the member on the board that holds its reference, then asks
		/// the my-tasks list to refresh.
		/// </summary>
		private void ExecuteDropCommand(object taskViewModel, WorkspaceMember member) {
			var vm = taskViewModel as TaskViewModel;
			if (vm == null) return;
			var taskRef = context.MemoryContext.GetRepository<TaskReference>().Exact(vm.TaskReferenceId);
			new AssignTaskCI(context, _eventAggregator).Do(taskRef.BoardId, vm.Id, member.Id, context.Workspace.Id, true);
			_eventAggregator.GetEvent<InvokeMyTasksRefreshEvent>().Publish(null);
		}

		private void ShowToolbars() {
			_regionService.ActivateView(workspaceItemView, "WorkspaceItemsRegion");
		}

		private void HideToolbars() {
			_regionService.DeactivateView(workspaceItemView, "WorkspaceItemsRegion");
		}

        /// <summary>
        /// Empty text shows every member. Otherwise the match is a case-insensitive substring of
        /// first or last name; "AN" matches "Dana".
        /// </summary>
        private bool MembersFilter(object item)
        {
            if (viewModel != null && !string.IsNullOrEmpty(viewModel.FilterText))
            {
                var itemVM = item as WorkspaceMemberViewModel;
                return itemVM.Firstname.ToLower().Contains(viewModel.FilterText.ToLower()) ||
                       itemVM.Lastname.ToLower().Contains(viewModel.FilterText.ToLower());
            }
            else
            {
                return true;
            }
        }
    }
}
