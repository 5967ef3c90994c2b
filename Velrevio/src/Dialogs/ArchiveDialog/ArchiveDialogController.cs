/*
 * Drives the archive search dialog. ShowDialog builds an ArchiveDialogVM whose commands call back
 * into this controller and places the view in the dialog layer. SearchCommand runs the archive
 * query on a worker thread and fills the task list on the UI dispatcher. Each row, and each child
 * task, opens a modal details window, whose restore command restores the task to a chosen board
 * and then re-runs the search. The same workspace context, view model and details window fields
 * are shared by all these steps, so ShowDialog must run before any command fires.
 */
using Velrevio.BoardModule.Attachments;
using Velrevio.Common;
using Velrevio.Common.Events;
using Velrevio.Common.Localization;
using Velrevio.Common.Utils;
using Velrevio.Model;
using Velrevio.Model.Commands.TaskCommands;
using Velrevio.Model.DTOs;
using Velrevio.Model.Queries;
using Velrevio.Ribbon.Events;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace Velrevio.Dialogs.ArchiveDialog
{
    public class ArchiveDialogController
    {
        private readonly IRegionService _regionService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IUnityContainer _container;
        /// <summary>
        /// Set by ShowDialog; every query and repository lookup below reads it.
        /// </summary>
        private IVelrevioWorkspaceContext _workspaceContext;
        private ArchiveDialogView _view;
        private ArchiveDialogVM _viewModel;
        /// <summary>
        /// Holds only the most recently opened details window, so ExecuteRestoreTask closes that
        /// one when child task windows are nested.
        /// </summary>
        private ArchivedTaskDetailsView _detailsView;

        public ArchiveDialogController(IRegionService regionService, IEventAggregator eventAggregator, IUnityContainer container)
        {
            _regionService = regionService;
            _eventAggregator = eventAggregator;
            _container = container;
        }

        /// <summary>
        /// A null context leaves the dialog unshown and the previous view model in place. Each call
        /// builds a fresh view model, so filters and results do not carry over.
        /// </summary>
        public void ShowDialog(IVelrevioWorkspaceContext workspaceContext)
        {
            _workspaceContext = workspaceContext;

            if (_workspaceContext == null)
                return;

            BuildViewModel();

            _view = new ArchiveDialogView();
            _view.DataContext = _viewModel;

            _regionService.ActivateView(_view, RegionNames.DIALOG_LAYER);
        }

        private void BuildViewModel()
        {
            _viewModel = new ArchiveDialogVM();
            _viewModel.CloseCommand = new DelegateCommand(() => CloseDialog());
            _viewModel.ClearFilterCommand = new Command<object>((o) => ExecuteClearFilters(), (o) => CanExecuteClearFilters());
            _viewModel.SearchCommand = new Command<object>((o) => SearchArchive(), (o) => CanExecuteSearch());
            _viewModel.Tasks = new ObservableCollection<ArchivedTaskVM>();
            // The default filter covers the last two months up to now. Clearing filters sets both
            // dates to null rather than back to this range.
            _viewModel.StartDate = DateTime.Now.AddMonths(-2);
            _viewModel.EndDate = DateTime.Now;
        }

        /// <summary>
        /// Must be called on the UI thread, because it clears the bound collection directly. The
        /// worker reads the filter properties when it starts, so edits made while it runs are not
        /// used.
        /// </summary>
        private void SearchArchive()
        {
            _eventAggregator.GetEvent<ShowLoaderEvent>().Publish(ResourceManager.Current.GetString("loading"));
            _viewModel.Tasks.Clear();

            System.Threading.Tasks.Task
                .Run(() =>
                {
                    return new GetArchivedTasksQuery()
                        .GetArchivedTasks(
                            _workspaceContext.ClientContext, 
                            _workspaceContext.Workspace.Id,
                            _viewModel.StartDate,
                            _viewModel.EndDate,
                            _viewModel.ItemId,
                            null,
                            _viewModel.SearchName);
                })
                .ContinueWith((Task<IEnumerable<ArchivedTask>> res) => {

                    // On failure the loader is hidden and the error is logged, but the list stays
                    // empty and NoTasks keeps its previous value.
                    if (res.Exception != null)
                    {
                        _eventAggregator.GetEvent<HideLoaderEvent>().Publish(null);
                        ClientExceptionLogger.LogError(res.Exception, "Archive query failed");
                        return;
                    }

                    // The ordering is lazy, so it runs inside the dispatcher call below, giving
                    // the newest archived tasks first.
                    var tasks = res.Result.OrderByDescending(t => t.ArchivedDate);

                    // The ObservableCollection is bound to the view and may only be changed on the
                    // dispatcher thread. Invoke is synchronous, so the loader is hidden only after
                    // the rows are added.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        foreach (var task in tasks)
                        {
                            _viewModel.Tasks.Add(BuildArchivedTaskViewModel(task));
                        }
                        _viewModel.NoTasks = !_viewModel.Tasks.Any();
                    });

                    _eventAggregator.GetEvent<HideLoaderEvent>().Publish(null);
                });
        }

        /// <summary>
        /// A lifted nullable comparison returns false when either date is null, so the null checks
        /// come first and leave an open-ended range searchable. A start date one day after the end
        /// date disables search.
        /// </summary>
        private bool CanExecuteSearch()
        {
            return _viewModel.StartDate == null ||
                _viewModel.EndDate == null ||
                _viewModel.StartDate <= _viewModel.EndDate;
        }

        /// <summary>
        /// Only resets the filters. The current results stay until the next search.
        /// </summary>
        private void ExecuteClearFilters()
        {
            _viewModel.StartDate = null;
            _viewModel.EndDate = null;
            _viewModel.ItemId = null;
            _viewModel.SearchName = null;
        }

        /// <summary>
        /// An empty SearchName counts as cleared, the same as null.
        /// </summary>
        private bool CanExecuteClearFilters()
        {
            return _viewModel.StartDate != null ||
                _viewModel.EndDate != null ||
                _viewModel.ItemId != null ||
                !string.IsNullOrEmpty(_viewModel.SearchName);
        }


        /// <summary>
        /// Shared by archive rows and child task rows, so a details window can open another one on
        /// top of itself.
        /// </summary>
        private void ExecuteShowArchivedTaskDetails(Guid archivedTaskId)
        {
            _eventAggregator.GetEvent<ShowLoaderEvent>().Publish(ResourceManager.Current.GetString("loading"));

            System.Threading.Tasks.Task
                .Run(() =>
                {
                    return new GetArchivedTaskDetailsQuery().GetArchivedTaskDetails(_workspaceContext.ClientContext,
                        archivedTaskId);
                })
                .ContinueWith((Task<ArchivedTaskDetailsDto> r) => {

                    if (r.Exception != null)
                    {
                        _eventAggregator.GetEvent<HideLoaderEvent>().Publish(null);
                        ClientExceptionLogger.LogError(r.Exception, "Archive details query failed");
                        return;
                    }

                    // The view model is built on the worker thread, and the loader is hidden
                    // before the window opens.
                    var vm = BuildArchivedTaskDetailsViewModel(r.Result);

                    _eventAggregator.GetEvent<HideLoaderEvent>().Publish(null);

                    // ShowDialog blocks inside Invoke until the window closes, so this
                    // continuation's thread waits for the whole time the details window is open.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        _detailsView = new ArchivedTaskDetailsView();
                        _detailsView.Owner = Application.Current.MainWindow;
                        _detailsView.DataContext = vm;
                        _detailsView.ShowDialog();
                    });
                });
        }

        /// <summary>
        /// Restores the task to the chosen board, closes the details window, pauses the calling
        /// thread for 500 ms, then repeats the search with the current filters.
        /// </summary>
        private void ExecuteRestoreTask(ArchivedTaskDetailsDto dto, Board selectedBoard)
        {
            var ci = new RestoreTaskFromArchiveCI(_workspaceContext, _eventAggregator);
            ci.Do(dto, selectedBoard.Id, true);
            _detailsView?.Close();
            Thread.Sleep(500);
            SearchArchive();
        }

        private ArchivedTaskVM BuildArchivedTaskViewModel(ArchivedTask task)
        {
            var vm = new ArchivedTaskVM();
            vm.Name = task.Name;
            vm.ItemId = task.ItemId;
            // Matches the archiver by User.Name. If no user matches, the column shows an empty
            // string.
            var user = _workspaceContext.MemoryContext.GetRepository<User>()
                .Find(u => u.Name.Equals(task.ArchivedBy)).SingleOrDefault();
            vm.ArchivedBy = user != null ? $"{user.Firstname} {user.Lastname}" : String.Empty;
            vm.ArchivedDate = task.ArchivedDate;
            vm.OpenArchivedTaskDetailsCommand = new DelegateCommand(() => ExecuteShowArchivedTaskDetails(task.Id));
            return vm;
        }

        private ArchivedTaskDetailsVM BuildArchivedTaskDetailsViewModel(ArchivedTaskDetailsDto dto)
        {
            var vm = new ArchivedTaskDetailsVM();
            vm.Name = dto.ArchivedTask.Name;
            vm.ItemId = dto.ArchivedTask.ItemId;
            // For example, ItemId 42 and name "Fix login" give "#42 - Fix login".
            vm.Title = $"#{dto.ArchivedTask.ItemId} - {dto.ArchivedTask.Name}";
            vm.Description = dto.ArchivedTask.Description;
            vm.DueDate = dto.ArchivedTask.DueDate;
            vm.StartDate = dto.ArchivedTask.StartDate;
            vm.EndDate = dto.ArchivedTask.EndDate;
            vm.Alert = dto.ArchivedTask.Alert;
            vm.Estimation = dto.ArchivedTask.Estimation;
            vm.StoryPoints = dto.ArchivedTask.StoryPoints;
            // The lambda reads vm.SelectedBoard when it runs, so the board picked in the window is
            // used. Without a selected board the command is disabled.
            vm.RestoreTaskCommand = new Command<object>((a) => ExecuteRestoreTask(dto, vm.SelectedBoard), (a) => vm.SelectedBoard != null);
            vm.Boards = _workspaceContext.Workspace.OrderedBoards;
            // Pre-selects the first ordered board, so restore is enabled at once unless the
            // workspace has no boards.
            vm.SelectedBoard = vm.Boards.FirstOrDefault();

            if (dto.ArchivedTask.AssignedTo.HasValue)
            {
                // The assignee is matched on WorkspaceMember.Id. Logged activities, by contrast,
                // match on UserId.
                var assignedUser = _workspaceContext.MemoryContext.GetRepository<WorkspaceMember>()
                    .FirstOrDefault(u => u.Id == dto.ArchivedTask.AssignedTo.Value);
                vm.AssignedUser = assignedUser != null ? $"{assignedUser.User.Firstname} {assignedUser.User.Lastname}" : String.Empty;
            }

            if (dto.ArchivedTask.CategoryId.HasValue)
            {
                var category = _workspaceContext.MemoryContext.GetRepository<Category>()
                    .FirstOrDefault(u => u.Id == dto.ArchivedTask.CategoryId.Value);
                vm.Category = category != null ? category.Name : String.Empty;
            }

            // Comments and activities are listed newest first. Attachments and child tasks keep
            // the DTO order.
            vm.Comments = dto.Comments.OrderByDescending(c => c.Date).Select(c => BuildCommentViewModel(c)).ToList();
            vm.LoggedActivities = dto.LoggedActivities.OrderByDescending(c => c.EndTime).Select(c => BuildLoggedActivityViewModel(c)).ToList();
            vm.Attachments = dto.Attachments.Select(c => BuildAttachmentViewModel(c)).ToList();
            vm.ChildTasks = dto.ArchivedTasks.Select(c => BuildChildTaskViewModel(c)).ToList();

            // Each empty section is passed to the view as null rather than as an empty list.
            if (vm.Comments.Count() == 0) vm.Comments = null;
            if (vm.LoggedActivities.Count() == 0) vm.LoggedActivities = null;
            if (vm.Attachments.Count() == 0) vm.Attachments = null;
            if (vm.ChildTasks.Count() == 0) vm.ChildTasks = null;

            return vm;
        }

        private CommentVM BuildCommentViewModel(ArchivedComment c)
        {
            var vm = new CommentVM();
            vm.Date = c.Date;
            vm.Text = c.Content;
            var user = _workspaceContext.MemoryContext.GetRepository<WorkspaceMember>()
                .FirstOrDefault(u => u.Id == c.CreatedById);
            vm.UserName = user != null ? $"{user.User.Firstname} {user.User.Lastname}" : String.Empty;
            return vm;
        }
        private LoggedActivityVM BuildLoggedActivityViewModel(ArchivedLoggedActivity la)
        {
            var vm = new LoggedActivityVM();
            vm.Date = la.EndTime;
            // Duration is in seconds; for example, 5400 gives 1:30:00.
            vm.TrackedTime = TimeSpan.FromSeconds(la.Duration);
            var user = _workspaceContext.MemoryContext.GetRepository<WorkspaceMember>()
                .FirstOrDefault(u => u.UserId == la.UserId);
            vm.UserName = user != null ? $"{user.User.Firstname} {user.User.Lastname}" : String.Empty;
            return vm;
        }
        private AttachmentVM BuildAttachmentViewModel(ArchivedAttachment aa)
        {
            var vm = new AttachmentVM();
            vm.Size = AttachmentsController.FormatBytes(aa.Length);
            vm.Name = aa.FileName;
            // The attachments controller is resolved from the container on each click, not when
            // the row is built.
            vm.OpenCommand = new DelegateCommand(() => _container.Resolve<AttachmentsController>().LaunchAttachment(_workspaceContext, aa.ContentId, aa.FileName));
            return vm;
        }
        private ChildTaskVM BuildChildTaskViewModel(ArchivedTask at)
        {
            var vm = new ChildTaskVM();
            vm.Name = at.Name;
            vm.ItemId = at.ItemId;
            vm.OpenCommand = new DelegateCommand(() => ExecuteShowArchivedTaskDetails(at.Id));
            return vm;
        }

        private void CloseDialog()
        {
            // PopupClosedEvent carries this controller as its payload.
            _regionService.DeactivateView(_view, RegionNames.DIALOG_LAYER);
            _eventAggregator.GetEvent<PopupClosedEvent>().Publish(this);
        }
    }
}
