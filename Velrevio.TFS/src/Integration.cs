/*
 * Keeps one board in step with an external work-item tracker. The abstract members are the remote
 * calls, which a subclass supplies; this base class connects them to the application's Prism
 * events and runs the pull synchronization. Each local-edit handler resolves board objects and
 * calls the matching abstract member. It reports a non-empty returned string or an exception as a
 * cancel with an error message. A sync fetches users, categories, rows and per-row stories and
 * tasks, then changes local items through commands run on the UI dispatcher. The shared
 * isSynchronizing flag gates most subscriptions, and Close must drop the strong subscriptions and
 * the timer.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using Velrevio.Model;
using System.Threading;
using Velrevio.Model.Data;
using System.Xml.Serialization;
using System.Xml.Linq;
using Velrevio.Model.Commands;
using Velrevio.Model.Events;
using System.Windows.Media;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;
using Velrevio.Common.Events;
using Velrevio.Common.Localization;
using System.Collections.Generic;
using Velrevio.Common.Utils;
using Velrevio.Model.Commands.UserCommands;
using System.Threading.Tasks;
using Velrevio.Common;
using Velrevio.Model.Commands.WorkspaceCommands;
using Velrevio.Model.Commands.BoardCommands;
using Velrevio.Model.Commands.CategoryCommands;
using Velrevio.Model.Utils;
using System.Collections;
using Microsoft.Practices.Prism.Commands;
using Velrevio.Common.FileSystem;
using Task = Velrevio.Model.Task;
using Velrevio.Model.Commands.TaskCommands;
using Velrevio.TFS.Config;

namespace Velrevio.TFS
{
    public abstract partial class Integration
    {
        /// <summary>
        /// The board this instance serves; its Id is the filter on most subscriptions, so an
        /// instance reacts only to events for this board.
        /// </summary>
        protected readonly Board board;
        protected readonly IAuthenticationProvider authProvider;
        /// <summary>
        /// Workspace context; its MemoryContext repositories are where every handler and sync step
        /// looks up tasks, rows, columns, references and categories by id.
        /// </summary>
        protected readonly IVelrevioWorkspaceContext context;
        /// <summary>
        /// Prism aggregator used both to receive local edit events and to publish trace, loader,
        /// licensing and refresh events during a sync.
        /// </summary>
        protected readonly IEventAggregator eventAggregator;
        protected readonly IUnityContainer container;
        /// <summary>
        /// Deserialized integration settings (rows, stories, tasks, lane mappings, permission
        /// switches). Replaced from XML in Initialize, ValidateConfiguration, OnIntegrationUpdate
        /// and at the start of every SynchronizeBoard, so a read sees whichever version was parsed
        /// last.
        /// </summary>
        protected IntegrationConfiguration configuration;

        /// <summary>
        /// Auto-sync timer created by OnAutoSyncDelayChanged; disposed on each delay change and in
        /// Close.
        /// </summary>
        private System.Threading.Timer timer;
        private Guid id = Guid.NewGuid();

        /// <summary>
        /// True while SynchronizeBoard runs. It is set at the start of SynchronizeBoard and cleared
        /// by Synchronize or by the async continuation, not by SynchronizeBoard itself.
        /// Subscription filters read it at publish time, so matching events raised during a sync
        /// are skipped, not queued.
        /// </summary>
        protected bool isSynchronizing = false;
        /// <summary>
        /// Set at the end of InitEvents. When Initialize's authentication failed it stays false,
        /// and the async sync continuation runs InitEvents later.
        /// </summary>
        protected bool initialized = false;
        /// <summary>
        /// Server URL, set by Initialize, ValidateConfiguration and OnIntegrationUpdate.
        /// </summary>
        protected string integrationUrl = String.Empty;
        /// <summary>
        /// Cleared on every Synchronize call; attached to the wrapped exception when the user asks
        /// for details of a failed async sync.
        /// </summary>
        protected string latestWiql = string.Empty;
        /// <summary>
        /// Source for the most recent async sync; the cancel handler signals it and the
        /// continuation checks it before showing an error.
        /// </summary>
        protected CancellationTokenSource cancelationToken = null;
        /// <summary>
        /// UTC time of the last sync that got through every stage; a sync that returned early or
        /// failed leaves it unchanged.
        /// </summary>
        protected DateTime? _lastSyncDate = null;

        /// <summary>
        /// Starts false, so the timer callback starts nothing until PermissionChangedEvent reports
        /// Normal or higher.
        /// </summary>
        protected bool _HasPermissionsToSync = false;
        
        /// <summary>
        /// Static, so log appends from every Integration instance in the process are serialized.
        /// </summary>
        private static object logReportLock = new object();
        /// <summary>
        /// Folder for the synchronisation log files, read once in the static initializer.
        /// </summary>
        private static string logPath = VelrevioFileSystem.LogsFolder;

        /// <summary>
        /// The abstract members below are the subclass's remote operations. Handlers treat a null
        /// or empty return as success; any other string cancels the local command and becomes its
        /// error message. Exceptions thrown from them are caught by the handlers and reported the
        /// same way.
        /// </summary>
        public abstract string RenameTask(Task task, TaskRenamingEventArgs args);

        public abstract string MoveTask(Task task, TaskMovingEventArgs args, BoardRow targetRow, BoardSectionRow targetSectionRow, BoardColumn targetColumn);

        public abstract string AssignTask(Task task, WorkspaceMember member, TaskAssigningEventArgs args);

        public abstract string UnassignTask(Task task, TaskUnassigningEventArgs args);

        public abstract string UpdateTask(Task task, TaskUpdatingEventArgs args);

        public abstract string UpdateAdditionalFields(Task task, AdditionalFieldsUpdatingEventArgs args);

        public abstract string AdjustLoggedTime(Task task, float durationInSeconds);

        public abstract string AddTask(TaskAddingToBoardEventArgs args, BoardRow targetRow, BoardSectionRow targetSectionRow, BoardColumn targetColumn, string ItemType);

        public abstract string AddSubtask(SubtaskAddingToBoardEventArgs args, BoardRow targetRow, BoardSectionRow targetSectionRow, BoardColumn targetColumn, string ItemType);

        public abstract string RemoveTask(RemovingTaskEventArgs args);

        public abstract string UpdateRow(string name, DateTime? startDate, DateTime? endDate, BoardRow row);

        public abstract string AssignTaskCategory(Task task, Category category);

        public abstract string CreateCategory(CreatingCategoryEventArgs args, string name, Category parentCategory);

        public abstract string DeleteCategory(DeletingCategoryEventArgs args, Category category);

        public abstract string MoveCategory(Category category, Category newParentCategory);

        public abstract string RenameCategory(Category category, string newName);

        /// <summary>
        /// The returned string is put into ErrorMessage without setting IsCanceled.
        /// </summary>
        public abstract string ShowSelectTypeDialog(ShowSelectTypeDialogEventArgs args);

        /// <summary>
        /// Called on Initialize, on validation, on config updates and before every sync; false
        /// keeps InitEvents from running and makes Synchronize do nothing.
        /// </summary>
        public abstract bool Authenticate();

        public abstract List<SyncUser> GetSyncUsers();

        public abstract List<SyncCategory> GetSyncCategories();

        public abstract List<SyncRow> GetSyncRows();

        /// <summary>
        /// Called once per visible board row with that row's SyncId; the lists in the result drive
        /// the per-row add, move and delete stages.
        /// </summary>
        public abstract RowSyncTasks GetRowSyncTasks(string scopeRowSyncId);

        /// <summary>
        /// May return null; UpdateSyncUser then returns without doing anything.
        /// </summary>
        public abstract SyncUser GetSyncUserByNTName(string ntName);

        /// <summary>
        /// Resolves the event aggregator and auth provider from the container. No subscriptions are
        /// made here, so nothing is received until Initialize runs.
        /// </summary>
        public Integration(Board board, IVelrevioWorkspaceContext context, IUnityContainer container)
        {
            this.board = board;
            this.context = context;
            this.container = container;

            this.eventAggregator = container.Resolve<IEventAggregator>();
            authProvider = container.Resolve<IAuthenticationProvider>();
        }

        /// <summary>
        /// Stores the server URL, parses the board's stored config, and subscribes Synchronize
        /// before authenticating, so a manual sync stays possible even when login fails. Only after
        /// a successful Authenticate are the other handlers wired through InitEvents.
        /// </summary>
        public virtual void Initialize(string uri)
        {
            this.integrationUrl = uri;
            this.configuration = GenericXmlSerializer.Deserialize<Config.IntegrationConfiguration>(this.board.IntegrationConfig);

            // The fourth argument true is Prism's keepSubscriberReferenceAlive, a strong reference
            // that lasts until Close unsubscribes. PublisherThread runs Synchronize inside Publish
            // on the publishing thread.
            eventAggregator.GetEvent<SynchronizeBoardEvent>()
               .Subscribe(
                   Synchronize,
                   ThreadOption.PublisherThread,
                   true,
                   o => o.BoardId == board.Id && !this.isSynchronizing);

            if (!Authenticate())
            {
                // On failure a localized warning is shown and InitEvents is deferred to the first
                // async sync that completes without a reported error.
                MessageBox.Show(ResourceManager.Current.GetString("login_failed_integration_message"), ResourceManager.Current.GetString("login_failed_integration"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            else
                InitEvents();
        }

        /// <summary>
        /// Every subscription here uses PublisherThread, so the handler runs inside Publish and the
        /// publisher can read IsCanceled, ErrorMessage or Result from the args right after. Close
        /// unsubscribes each of them.
        /// </summary>
        private void InitEvents()
        {
            eventAggregator.GetEvent<CanDeepLinkEvent>()
                .Subscribe(
                    CanDeepLink,
                    ThreadOption.PublisherThread,
                    true,
                    o => o.BoardId == board.Id);

            eventAggregator.GetEvent<GetDeepLinkEvent>()
               .Subscribe(
                   GetDeepLink,
                   ThreadOption.PublisherThread,
                   true,
                   o => o.BoardId == board.Id);

            eventAggregator.GetEvent<GetHierarchyEvent>()
               .Subscribe(
                   GetHierarchy,
                   ThreadOption.PublisherThread,
                   true,
                   o => o.BoardId == board.Id);

            // The payload is the board Guid itself. Unlike most filters this one does not check
            // isSynchronizing, so a scope change during a sync still calls SynchronizeBoardAsync.
            eventAggregator.GetEvent<ScopeChangedEvent>()
                .Subscribe(OnScopeChange,
                    ThreadOption.PublisherThread,
                    true,
                    o => board.Id == o);

            // From here on the filters also require !isSynchronizing, so changes published while a
            // sync runs are not forwarded to the subclass.
            eventAggregator.GetEvent<TaskRenamingEvent>()
                .Subscribe(
                    OnRenameTask,
                    ThreadOption.PublisherThread,
                    true,
                    o => !this.isSynchronizing && o.BoardId == board.Id);

            eventAggregator.GetEvent<TaskMovingEvent>()
                .Subscribe(
                    OnMoveTask,
                    ThreadOption.PublisherThread,
                    true,
                    o => !this.isSynchronizing && o.BoardId == board.Id);

            eventAggregator.GetEvent<TaskAssigningEvent>()
                .Subscribe(
                    OnAssignTask,
                    ThreadOption.PublisherThread,
                    true,
                    o => !this.isSynchronizing && o.BoardId == board.Id);

            eventAggregator.GetEvent<TaskUnassigningEvent>()
                .Subscribe(
                    OnUnassignTask,
                    ThreadOption.PublisherThread,
                    true,
                    o => !this.isSynchronizing && o.BoardId == board.Id);

            eventAggregator.GetEvent<TaskUpdatingEvent>()
                .Subscribe(
                    OnTaskUpdate,
                    ThreadOption.PublisherThread,
                    true,
                    o => !this.isSynchronizing && o.BoardId == board.Id);

            eventAggregator.GetEvent<AdditionalFieldsUpdatingEvent>()
                .Subscribe(
                    OnAdditionalFieldsUpdating,
                    ThreadOption.PublisherThread,
                    true,
                    o => !this.isSynchronizing && o.BoardId == board.Id);

            eventAggregator.GetEvent<TaskAddingToBoardEvent>()
                .Subscribe(
                    OnTaskAddToBoard,
                    ThreadOption.PublisherThread,
                    true,
                    o => !this.isSynchronizing && o.BoardId == board.Id);

            eventAggregator.GetEvent<SubtaskAddingToBoardEvent>()
                .Subscribe(
                    OnSubtaskAdd,
                    ThreadOption.PublisherThread,
                    true,
                    o => !this.isSynchronizing && o.BoardId == board.Id);

            eventAggregator.GetEvent<SortFieldsEvent>()
                .Subscribe(
                    OnSortFieldsEvent,
                    ThreadOption.PublisherThread,
                    true,
                    o => !this.isSynchronizing && o.BoardId == board.Id);

            eventAggregator.GetEvent<RemovingTaskEvent>()
                .Subscribe(
                    OnRemoveTask,
                    ThreadOption.PublisherThread,
                    true,
                    o => !this.isSynchronizing && o.BoardId == board.Id);

            eventAggregator.GetEvent<UpdatingRowEvent>()
                .Subscribe(
                    OnUpdateRow,
                    ThreadOption.PublisherThread,
                    true,
                    o => !this.isSynchronizing && o.BoardId == board.Id);
            
            eventAggregator.GetEvent<UpdatingBoardIntegrationEvent>()
                .Subscribe(
                    OnIntegrationUpdate,
                    ThreadOption.PublisherThread,
                    true,
                    o => !this.isSynchronizing && o.BoardId == board.Id);

            // Activity events carry no board id and are filtered by workspace; the handlers then
            // check that the task is on this board or archived from it.
            eventAggregator.GetEvent<AddingLoggedActivityEvent>()
                .Subscribe(
                    OnAddLoggedActivity,
                    ThreadOption.PublisherThread,
                    true,
                    o => !this.isSynchronizing && o.CommandArgs.WorkspaceId.Equals(context.Workspace.Id));

            eventAggregator.GetEvent<EditingLoggedActivityEvent>()
                .Subscribe(
                    OnEditLoggedActivity,
                    ThreadOption.PublisherThread,
                    true,
                    o => !this.isSynchronizing && o.CommandArgs.WorkspaceId.Equals(context.Workspace.Id));

            eventAggregator.GetEvent<RemovingActivityEvent>()
                .Subscribe(
                    OnRemoveActivity,
                    ThreadOption.PublisherThread,
                    true,
                    o => !this.isSynchronizing && o.CommandArgs.WorkspaceId.Equals(context.Workspace.Id));

            // Category events have no board filter, and the category handlers look categories up
            // in the workspace repository with no board check.
            eventAggregator.GetEvent<CreatingCategoryEvent>()
                .Subscribe(
                    OnCreateCategory,
                    ThreadOption.PublisherThread,
                    true,
                    o => !this.isSynchronizing);

            eventAggregator.GetEvent<DeletingCategoryEvent>()
                .Subscribe(
                    OnDeleteCategory,
                    ThreadOption.PublisherThread,
                    true,
                    o => !this.isSynchronizing);

            eventAggregator.GetEvent<MovingCategoryEvent>()
                .Subscribe(
                    OnMoveCategory,
                    ThreadOption.PublisherThread,
                    true,
                    o => !this.isSynchronizing);

            eventAggregator.GetEvent<RenamingCategoryEvent>()
                .Subscribe(
                    OnRenameCategory,
                    ThreadOption.PublisherThread,
                    true,
                    o => !this.isSynchronizing);

            eventAggregator.GetEvent<AssigningTaskCategoryEvent>()
                .Subscribe(
                    OnAssignTaskCategory,
                    ThreadOption.PublisherThread,
                    true,
                    o => !this.isSynchronizing && o.BoardId == board.Id);

            eventAggregator.GetEvent<ShowSelectTypeDialogEvent>()
               .Subscribe(
                   OnShowSelectTypeDialog,
                   ThreadOption.PublisherThread,
                   true,
                   o => !this.isSynchronizing && o.BoardId == board.Id);

            // Cancellation is matched by board id alone, so it is still delivered while a sync is
            // running.
            eventAggregator.GetEvent<Events.CancelSynchronizationEvent>()
                .Subscribe(
                    OnCancelSynchronizationEvent,
                    ThreadOption.PublisherThread,
                    true,
                    o => o == board.Id);

            eventAggregator.GetEvent<CanDropTaskEvent>()
                .Subscribe(
                    CanDropTask,
                    ThreadOption.PublisherThread,
                    true,
                    o => !this.isSynchronizing && o.BoardId == board.Id);

            eventAggregator.GetEvent<CanAddRowEvent>()
                .Subscribe(
                    CanAddRow,
                    ThreadOption.PublisherThread,
                    true,
                    o => !this.isSynchronizing && o.BoardId == board.Id);

            eventAggregator.GetEvent<CanRenameRowEvent>()
                .Subscribe(
                    CanRenameRow,
                    ThreadOption.PublisherThread,
                    true,
                    o => !this.isSynchronizing && o.BoardId == board.Id);

            eventAggregator.GetEvent<CanDeleteRowEvent>()
                .Subscribe(
                    CanDeleteRow,
                    ThreadOption.PublisherThread,
                    true,
                    o => !this.isSynchronizing && o.BoardId == board.Id);

            eventAggregator.GetEvent<CanDeleteTaskEvent>()
                .Subscribe(
                    CanDeleteTask,
                    ThreadOption.PublisherThread,
                    true,
                    o => !this.isSynchronizing && o.BoardId == board.Id);

            eventAggregator.GetEvent<CanUpdateRowEvent>()
                .Subscribe(
                    CanUpdateRow,
                    ThreadOption.PublisherThread,
                    true,
                    o => !isSynchronizing && o.BoardId == board.Id);

            eventAggregator.GetEvent<CanCreateCategoryEvent>()
                .Subscribe(
                    CanCreateCategory,
                    ThreadOption.PublisherThread,
                    true,
                    o => !isSynchronizing);

            eventAggregator.GetEvent<CanDeleteCategoryEvent>()
                .Subscribe(
                    CanDeleteCategory,
                    ThreadOption.PublisherThread,
                    true,
                    o => !isSynchronizing);

            eventAggregator.GetEvent<CanDropCategoryEvent>()
                .Subscribe(
                    CanDropCategory,
                    ThreadOption.PublisherThread,
                    true,
                    o => !isSynchronizing);

            eventAggregator.GetEvent<CanRenameCategoryEvent>()
                .Subscribe(
                    CanRenameCategory,
                    ThreadOption.PublisherThread,
                    true,
                    o => !isSynchronizing);

            eventAggregator.GetEvent<AutoSyncDelayChangedEvent>()
                .Subscribe(
                    OnAutoSyncDelayChanged, 
                    ThreadOption.PublisherThread,
                    true, 
                    o => !isSynchronizing);

            // Subscribed with Prism's default options and no filter, so permission changes arrive
            // during a sync as well.
            eventAggregator.GetEvent<PermissionChangedEvent>()
                .Subscribe(PermissionsChanged);

            // The async sync continuation checks this flag so InitEvents does not run twice.
            this.initialized = true;

            // Applies the stored auto-sync delay for this workspace URL, creating the timer when
            // it is positive.
            this.OnAutoSyncDelayChanged(UserSettings.GetAutoSyncForBoard(this.context.WorkspaceUrl));
        }
        
        /// <summary>
        /// Collects readable problems and does not throw for parse or auth failures. integrationUrl
        /// is overwritten and, when parsing succeeds, so is configuration, and Authenticate runs
        /// against these candidate values. If authentication fails, only the messages so far plus
        /// that failure are returned and the lane checks are skipped.
        /// </summary>
        public virtual List<string> ValidateConfiguration(string url, string config)
        {
            var exceptions = new List<string>();

            this.integrationUrl = url;
            string message;
            try
            {
                configuration = GenericXmlSerializer.Deserialize<Config.IntegrationConfiguration>(config);
            }
            catch (Exception e)
            {
                // Outer message and, when present, the first inner message, joined by " : ".
                message = e.Message + (e.InnerException != null ? " : " + e.InnerException.Message : string.Empty);
                exceptions.Add(message);
            }

            if (!Authenticate())
            {
                exceptions.Add(string.Format("Authentication to '{0}' failed.", url));
                return exceptions;
            }

            // Story lanes are those with no detail column, task lanes those with at least one, the
            // same split FindMatchingLane uses during sync.
            var storyLanes = board.Sections
                                    .SelectMany(s => s.Lanes)
                                    .Where(l => !l.Columns.Any(c => c.IsDetail));

            var taskLanes = board.Sections
                                    .SelectMany(s => s.Lanes)
                                    .Where(l => l.Columns.Any(c => c.IsDetail));

            // With no configuration available, only the parse and authentication messages are
            // returned.
            if (configuration != null)
            {
                foreach (var row in configuration.Rows)
                {
                    // Subclass hooks add their own checks for each row, story and task; lane names
                    // from the state mappings are then checked against the board.
                    exceptions.AddRange(ValidateRow(row));

                    foreach (var story in row.Stories)
                    {
                        exceptions.AddRange(ValidateStory(story));

                        foreach (var mapping in story.StateToLaneMappings)
                            if (!storyLanes.Any(o => o.Name == mapping.LaneName))
                                exceptions.Add(String.Format("Story lane with name '{0}' doesn't exist in the board.", mapping.LaneName));

                        foreach (var task in story.Tasks)
                        {
                            exceptions.AddRange(ValidateTask(task));

                            foreach (var mapping in task.StateToLaneMappings)
                                if (!taskLanes.Any(o => o.Name == mapping.LaneName))
                                    exceptions.Add(String.Format("Tasks lane with name '{0}' doesn't exist in the board.", mapping.LaneName));
                        }
                    }
                }
            }
            
            // Distinct collapses repeats: two stories mapped to the same missing lane give one
            // message.
            return exceptions.Distinct().ToList();
        }


        /// <summary>
        /// Extension points for subclass validation; the base versions report nothing.
        /// </summary>
        protected virtual List<string> ValidateRow(ConfigRow configRow)
        {
            return new List<string>();
        }

        protected virtual List<string> ValidateStory(ConfigStory cfgStory)
        {
            return new List<string>();
        }

        protected virtual List<string> ValidateTask(ConfigTask cfgTask)
        {
            return new List<string>();
        }

        /// <summary>
        /// Any scope change on this board starts a background sync.
        /// </summary>
        private void OnScopeChange(Guid boardId)
        {
            SynchronizeBoardAsync();
        }

        /// <summary>
        /// The task lookup sits outside the try block, so an exception from it reaches the
        /// publisher instead of being reported through the args.
        /// </summary>
        private void OnRenameTask(TaskRenamingEventArgs args)
        {
            var task = context.MemoryContext.GetRepository<Task>().Exact(args.CommandArgs.Id);

            try
            {
                var errorMessage = RenameTask(task, args);

                if (!string.IsNullOrEmpty(errorMessage))
                {
                    args.IsCanceled = true;
                    args.ErrorMessage = errorMessage;
                }
            }
            catch (Exception e)
            {
                args.IsCanceled = true;
                args.ErrorMessage = e.Message;
            }
        }

        /// <summary>
        /// Resolves the target section row, row and column from the command's target info and
        /// passes them with the task to MoveTask. A returned error still lets the post-processing
        /// run; only an exception returns early.
        /// </summary>
        private void OnMoveTask(TaskMovingEventArgs args)
        {
            var task = context.MemoryContext.GetRepository<Task>().Exact(args.CommandArgs.Data.SourceInfo.Task.Id);

            BoardSectionRow targetSectionRow = null;
            // When a new section row is requested there is none to look up, so targetSectionRow
            // stays null and the row must come from RowId.
            if (!args.CommandArgs.Data.TargetInfo.CreateNewSectionRow)
                targetSectionRow = context.MemoryContext.GetRepository<BoardSectionRow>().Exact(args.CommandArgs.Data.TargetInfo.SectionRowId);

            // An empty RowId with a known section row takes the row from that section row;
            // otherwise RowId is looked up directly.
            BoardRow targetRow = (args.CommandArgs.Data.TargetInfo.RowId == Guid.Empty && targetSectionRow != null) ? targetSectionRow.Row : context.MemoryContext.GetRepository<BoardRow>().Exact(args.CommandArgs.Data.TargetInfo.RowId);
            BoardColumn targetColumn = context.MemoryContext.GetRepository<BoardColumn>().Exact(args.CommandArgs.Data.TargetInfo.ColumnId);

            try
            {
                var errorMessage = MoveTask(task, args, targetRow, targetSectionRow, targetColumn);

                if (!string.IsNullOrEmpty(errorMessage))
                {
                    args.IsCanceled = true;
                    args.ErrorMessage = errorMessage;
                }
            }
            catch (Exception e)
            {
                args.IsCanceled = true;
                args.ErrorMessage = e.Message;
                return;
            }

            // MoveTask may set CategoryId or SyncId on the event args; copying them into
            // CommandArgs passes them on to the command that performs the move.
            if (args.CategoryId.HasValue)
            {
                args.CommandArgs.CategoryId = args.CategoryId;
            }
            if (!string.IsNullOrEmpty(args.SyncId))
            {
                args.CommandArgs.SyncId = args.SyncId;
            }

            // Queued with BeginInvoke, so SyncId and Category change on the task after this
            // handler and the publisher have returned. A Guid.Empty category counts as none and
            // leaves Category unchanged.
            BeginExecuteActionOnUIThread(() => {
                if (!string.IsNullOrEmpty(args.SyncId))
                    task.SyncId = args.SyncId;
                if (args.CategoryId.HasValue && args.CategoryId != Guid.Empty)
                    task.Category = context.MemoryContext.GetRepository<Category>().Exact(args.CategoryId.Value);
            });
        }

        /// <summary>
        /// Single requires exactly one workspace member with the assigned id; it runs outside the
        /// try block, so a missing or duplicated member throws to the publisher.
        /// </summary>
        private void OnAssignTask(TaskAssigningEventArgs args)
        {
            var task = context.MemoryContext.GetRepository<Task>().Exact(args.CommandArgs.TaskId);
            var member = context.Workspace.Members.Single(t => t.Id.Equals(args.CommandArgs.AssignedMemberId));
            
            try
            {
                var errorMessage = AssignTask(task, member, args);

                if (!string.IsNullOrEmpty(errorMessage))
                {
                    args.IsCanceled = true;
                    args.ErrorMessage = errorMessage;
                }
            }
            catch (Exception e)
            {
                args.IsCanceled = true;
                args.ErrorMessage = e.Message;
            }
        }

        /// <summary>
        /// No member is resolved for unassigning; the subclass receives only the task and the args.
        /// </summary>
        private void OnUnassignTask(TaskUnassigningEventArgs args)
        {
            var task = context.MemoryContext.GetRepository<Task>().Exact(args.CommandArgs.TaskId);

            try
            {
                var errorMessage = UnassignTask(task, args);

                if (!string.IsNullOrEmpty(errorMessage))
                {
                    args.IsCanceled = true;
                    args.ErrorMessage = errorMessage;
                }
            }
            catch (Exception e)
            {
                args.IsCanceled = true;
                args.ErrorMessage = e.Message;
            }
        }

        private void OnTaskUpdate(TaskUpdatingEventArgs args)
        {
            var task = context.MemoryContext.GetRepository<Task>().Exact(args.CommandArgs.TaskId);

            try
            {
                var errorMessage = UpdateTask(task, args);

                if (!string.IsNullOrEmpty(errorMessage))
                {
                    args.IsCanceled = true;
                    args.ErrorMessage = errorMessage;
                }
            }
            catch (Exception e)
            {
                args.IsCanceled = true;
                args.ErrorMessage = e.Message;
            }
        }

        private void OnAdditionalFieldsUpdating(AdditionalFieldsUpdatingEventArgs args)
        {
            var task = context.MemoryContext.GetRepository<Task>().Exact(args.CommandArgs.TaskId);

            try
            {
                var errorMessage = UpdateAdditionalFields(task, args);

                if (!string.IsNullOrEmpty(errorMessage))
                {
                    args.IsCanceled = true;
                    args.ErrorMessage = errorMessage;
                }
            }
            catch (Exception e)
            {
                args.IsCanceled = true;
                args.ErrorMessage = e.Message;
            }
        }

        /// <summary>
        /// Resolves the target like OnMoveTask and calls AddTask. The subclass reports extra data
        /// (SyncId, Color, Description, CategoryId) through the event args, which are copied into
        /// CommandArgs even when the add was canceled.
        /// </summary>
        private void OnTaskAddToBoard(TaskAddingToBoardEventArgs args)
        {
            BoardSectionRow targetSectionRow = null;

            if (!args.CommandArgs.TargetInfo.CreateNewSectionRow)
                targetSectionRow = context.MemoryContext.GetRepository<BoardSectionRow>().Exact(args.CommandArgs.TargetInfo.SectionRowId);

            var targetRow = (args.CommandArgs.TargetInfo.RowId == Guid.Empty && targetSectionRow != null) ? targetSectionRow.Row : context.MemoryContext.GetRepository<BoardRow>().Exact(args.CommandArgs.TargetInfo.RowId);
            var targetColumn = context.MemoryContext.GetRepository<BoardColumn>().Exact(args.CommandArgs.TargetInfo.ColumnId);

            try
            {
                var errorMessage = AddTask(args, targetRow, targetSectionRow, targetColumn, args.ItemType);

                if (!string.IsNullOrEmpty(errorMessage))
                {
                    // This exact sentinel string from AddTask cancels the add with an empty error
                    // message, so there is no error text to show.
                    if (errorMessage == "If you are reading this, you are probably thinking 'F**K IS THIS SH**T'? Explanation in the comment on the left.")
                    {
                        args.IsCanceled = true;
                        args.ErrorMessage = String.Empty;
                    }
                    else
                    {
                        args.IsCanceled = true;
                        args.ErrorMessage = errorMessage;
                    }
                }
            }
            catch (Exception e)
            {
                args.IsCanceled = true;
                args.ErrorMessage = e.Message;
            }

            if (!string.IsNullOrEmpty(args.SyncId))
            {
                args.CommandArgs.SyncId = args.SyncId;
            }

            if (args.Color != null)
            {
                args.CommandArgs.Color = args.Color;
            }

            if (!string.IsNullOrEmpty(args.Description))
            {
                args.CommandArgs.Description = args.Description;
            }

            if (args.CategoryId.HasValue)
            {
                args.CommandArgs.CategoryId = args.CategoryId;
            }

            // Only a successful add schedules the local task update.
            if (args.IsCanceled) return;

            // The deferred action looks the task up by CommandArgs.TaskId when it runs on the UI
            // thread, then applies SyncId, a non-empty category, color, description and fields.
            BeginExecuteActionOnUIThread(() => {
                var task = context.MemoryContext.GetRepository<Task>().Exact(args.CommandArgs.TaskId);

                if (!string.IsNullOrEmpty(args.SyncId))
                    task.SyncId = args.SyncId;

                if (args.CategoryId.HasValue && args.CategoryId != Guid.Empty)
                    task.Category = context.MemoryContext.GetRepository<Category>().Exact(args.CategoryId.Value);

                if (args.Color != null)
                {
                    task.Color = args.Color;
                }

                if (!string.IsNullOrEmpty(args.Description))
                {
                    task.Description = args.Description;
                }

                // Each incoming field is copied into a new TaskField bound to this task id and
                // registered both in the task's Fields and in the TaskField repository.
                if (args.CommandArgs.Fields != null)
                    args.CommandArgs.Fields.Do(f =>
                    {
                        var newField = new TaskField();
                        newField.Id = f.Id;
                        newField.Name = f.Name;
                        newField.TaskId = args.CommandArgs.TaskId;
                        newField.Type = f.Type;
                        newField.Value = f.Value;
                        newField.AllowHtml = f.AllowHtml;
                        newField.ShowOnCard = f.ShowOnCard;
                        task.Fields.Add(newField);
                        context.MemoryContext.GetRepository<TaskField>().Add(newField);
                    });
            });
        }

        /// <summary>
        /// Mirrors OnTaskAddToBoard for subtasks, except that the section row is always looked up
        /// from SectionRowId and the row and column ids come straight from CommandArgs.
        /// </summary>
        private void OnSubtaskAdd(SubtaskAddingToBoardEventArgs args)
        {
            BoardSectionRow targetSectionRow = null;

            targetSectionRow = context.MemoryContext.GetRepository<BoardSectionRow>().Exact(args.CommandArgs.SectionRowId);

            var targetRow = (args.CommandArgs.RowId == Guid.Empty && targetSectionRow != null) ? targetSectionRow.Row : context.MemoryContext.GetRepository<BoardRow>().Exact(args.CommandArgs.RowId);
            var targetColumn = context.MemoryContext.GetRepository<BoardColumn>().Exact(args.CommandArgs.ColumnId);

            try
            {
                var errorMessage = AddSubtask(args, targetRow, targetSectionRow, targetColumn, args.ItemType);

                if (!string.IsNullOrEmpty(errorMessage))
                {
                    // Same sentinel as in OnTaskAddToBoard: cancel with an empty error message.
                    if (errorMessage == "If you are reading this, you are probably thinking 'F**K IS THIS SH**T'? Explanation in the comment on the left.")
                    {
                        args.IsCanceled = true;
                        args.ErrorMessage = String.Empty;
                    }
                    else
                    {
                        args.IsCanceled = true;
                        args.ErrorMessage = errorMessage;
                    }
                }
            }
            catch (Exception e)
            {
                args.IsCanceled = true;
                args.ErrorMessage = e.Message;
            }

            if (!string.IsNullOrEmpty(args.SyncId))
            {
                args.CommandArgs.SyncId = args.SyncId;
            }

            if (args.Color != null)
            {
                args.CommandArgs.Color = args.Color;
            }

            if (!string.IsNullOrEmpty(args.Description))
            {
                args.CommandArgs.Description = args.Description;
            }

            if (args.CategoryId.HasValue)
            {
                args.CommandArgs.CategoryId = args.CategoryId;
            }

            if (args.IsCanceled) return;

            BeginExecuteActionOnUIThread(() => {
                var task = context.MemoryContext.GetRepository<Task>().Exact(args.CommandArgs.TaskId);

                if (!string.IsNullOrEmpty(args.SyncId))
                    task.SyncId = args.SyncId;
                if (args.CategoryId.HasValue && args.CategoryId != Guid.Empty)
                    task.Category = context.MemoryContext.GetRepository<Category>().Exact(args.CategoryId.Value);

                if (args.Color != null)
                {
                    task.Color = args.Color;
                }

                if (!string.IsNullOrEmpty(args.Description))
                {
                    task.Description = args.Description;
                }

                if (args.CommandArgs.Fields != null)
                    args.CommandArgs.Fields.Do(f =>
                    {
                        var newField = new TaskField();
                        newField.Id = f.Id;
                        newField.Name = f.Name;
                        newField.TaskId = args.CommandArgs.TaskId;
                        newField.Type = f.Type;
                        newField.Value = f.Value;
                        newField.AllowHtml = f.AllowHtml;
                        newField.ShowOnCard = f.ShowOnCard;
                        task.Fields.Add(newField);
                        context.MemoryContext.GetRepository<TaskField>().Add(newField);
                    });
            });
        }

        /// <summary>
        /// Passes the args through unchanged; RemoveTask reads whatever it needs from them.
        /// </summary>
        private void OnRemoveTask(RemovingTaskEventArgs args)
        {
            try
            {
                var errorMessage = RemoveTask(args);

                if (!string.IsNullOrEmpty(errorMessage))
                {
                    args.IsCanceled = true;
                    args.ErrorMessage = errorMessage;
                }
            }
            catch (Exception e)
            {
                args.IsCanceled = true;
                args.ErrorMessage = e.Message;
            }
        }

        private void OnUpdateRow(UpdatingRowEventArgs args)
        {
            var boardRow = context.MemoryContext.GetRepository<BoardRow>().Exact(args.CommandArgs.Id);

            try
            {
                var errorMessage = UpdateRow(args.CommandArgs.Name, args.CommandArgs.StartDate, args.CommandArgs.EndDate, boardRow);

                if (!string.IsNullOrEmpty(errorMessage))
                {
                    args.IsCanceled = true;
                    args.ErrorMessage = errorMessage;
                }
            }
            catch (Exception e)
            {
                args.IsCanceled = true;
                args.ErrorMessage = e.Message;
            }
        }        

        /// <summary>
        /// Whatever the dialog returns becomes ErrorMessage; the publisher decides what a non-empty
        /// value means.
        /// </summary>
        private void OnShowSelectTypeDialog(ShowSelectTypeDialogEventArgs args)
        {
            args.ErrorMessage = ShowSelectTypeDialog(args);
        }

        /// <summary>
        /// Skips tasks that have neither a live reference on this board nor an archived reference
        /// belonging to it, since the filter matched only the workspace. The new activity's
        /// duration is passed as a positive delta.
        /// </summary>
        private void OnAddLoggedActivity(AddingLoggedActivityEventArgs args)
        {
            if (!board.TaskReferences.Any(o => o.TaskId == args.CommandArgs.TaskId)
                && !context.MemoryContext.GetRepository<ArchivedTaskReference>().Find(o => o.BoardId == board.Id && o.TaskId == args.CommandArgs.TaskId).Any())
                return;

            var task = context.MemoryContext.GetRepository<Task>().Exact(args.CommandArgs.TaskId);

            try
            {
                var errorMessage = AdjustLoggedTime(task, args.CommandArgs.DurationInSecond);

                if (!string.IsNullOrEmpty(errorMessage))
                {
                    args.IsCanceled = true;
                    args.ErrorMessage = errorMessage;
                }
            }
            catch (Exception e)
            {
                args.IsCanceled = true;
                args.ErrorMessage = e.Message;
            }
        }

        /// <summary>
        /// Only the change in duration is sent: old 3600 and new 5400 seconds give +1800, while new
        /// 1800 gives -1800.
        /// </summary>
        private void OnEditLoggedActivity(EditingLoggedActivityEventArgs args)
        {
            if (!board.TaskReferences.Any(o => o.TaskId == args.CommandArgs.TaskId)
                && !context.MemoryContext.GetRepository<ArchivedTaskReference>().Find(o => o.BoardId == board.Id && o.TaskId == args.CommandArgs.TaskId).Any())
                return;

            var task = context.MemoryContext.GetRepository<Task>().Exact(args.CommandArgs.TaskId);
            var durationInSeconds = args.CommandArgs.NewDuration - args.CommandArgs.OldDuration;

            try
            {
                var errorMessage = AdjustLoggedTime(task, durationInSeconds);

                if (!string.IsNullOrEmpty(errorMessage))
                {
                    args.IsCanceled = true;
                    args.ErrorMessage = errorMessage;
                }
            }
            catch (Exception e)
            {
                args.IsCanceled = true;
                args.ErrorMessage = e.Message;
            }
        }

        /// <summary>
        /// Removing subtracts the whole duration: a 900-second activity is sent as -900.
        /// </summary>
        private void OnRemoveActivity(RemovingActivityEventArgs args)
        {
            if (!board.TaskReferences.Any(o => o.TaskId == args.CommandArgs.Activity.TaskId)
                && !context.MemoryContext.GetRepository<ArchivedTaskReference>().Find(o => o.BoardId == board.Id && o.TaskId == args.CommandArgs.Activity.TaskId).Any())
                return;

            var task = context.MemoryContext.GetRepository<Task>().Exact(args.CommandArgs.Activity.TaskId);

            try
            {
                var errorMessage = AdjustLoggedTime(task, -args.CommandArgs.Activity.Duration);

                if (!string.IsNullOrEmpty(errorMessage))
                {
                    args.IsCanceled = true;
                    args.ErrorMessage = errorMessage;
                }
            }
            catch (Exception e)
            {
                args.IsCanceled = true;
                args.ErrorMessage = e.Message;
            }
        }

        /// <summary>
        /// A null ParentCategoryId creates a root category; otherwise the parent is resolved before
        /// CreateCategory is called.
        /// </summary>
        protected virtual void OnCreateCategory(CreatingCategoryEventArgs args)
        {
            Category parentCategory = null;

            if (args.CommandArgs.ParentCategoryId != null)
                parentCategory = context.MemoryContext.GetRepository<Category>().Exact(args.CommandArgs.ParentCategoryId.Value);

            try
            {
                var errorMessage = CreateCategory(args, args.CommandArgs.Name, parentCategory);

                if (!string.IsNullOrEmpty(errorMessage))
                {
                    args.IsCanceled = true;
                    args.ErrorMessage = errorMessage;
                }
            }
            catch (Exception e)
            {
                args.IsCanceled = true;
                args.ErrorMessage = e.Message;
            }
        }

        protected virtual void OnDeleteCategory(DeletingCategoryEventArgs args)
        {
            var category = context.MemoryContext.GetRepository<Category>().Exact(args.CommandArgs.CategoryId);

            try
            {
                var errorMessage = DeleteCategory(args, category);

                if (!string.IsNullOrEmpty(errorMessage))
                {
                    args.IsCanceled = true;
                    args.ErrorMessage = errorMessage;
                }
            }
            catch (Exception e)
            {
                args.IsCanceled = true;
                args.ErrorMessage = e.Message;
            }
        }

        /// <summary>
        /// NewParentCategoryId must have a value: .Value runs before the try block, so a null id
        /// throws to the publisher instead of canceling.
        /// </summary>
        protected virtual void OnMoveCategory(MovingCategoryEventArgs args)
        {
            var category = context.MemoryContext.GetRepository<Category>().Exact(args.CommandArgs.CategoryId);
            var newParentCategory = context.MemoryContext.GetRepository<Category>().Exact(args.CommandArgs.NewParentCategoryId.Value);

            try
            {
                var errorMessage = MoveCategory(category, newParentCategory);

                if (!string.IsNullOrEmpty(errorMessage))
                {
                    args.IsCanceled = true;
                    args.ErrorMessage = errorMessage;
                }
            }
            catch (Exception e)
            {
                args.IsCanceled = true;
                args.ErrorMessage = e.Message;
            }
        }

        protected virtual void OnRenameCategory(RenamingCategoryEventArgs args)
        {
            var category = context.MemoryContext.GetRepository<Category>().Exact(args.CommandArgs.CategoryId);

            try
            {
                var errorMessage = RenameCategory(category, args.CommandArgs.NewName);

                if (!string.IsNullOrEmpty(errorMessage))
                {
                    args.IsCanceled = true;
                    args.ErrorMessage = errorMessage;
                }
            }
            catch (Exception e)
            {
                args.IsCanceled = true;
                args.ErrorMessage = e.Message;
            }
        }

        /// <summary>
        /// With no CategoryId, a null category is passed to AssignTaskCategory.
        /// </summary>
        protected virtual void OnAssignTaskCategory(AssigningTaskCategoryEventArgs args)
        {
            var task = context.MemoryContext.GetRepository<Task>().Exact(args.CommandArgs.TaskId);
            Category category = null;

            if (args.CommandArgs.CategoryId.HasValue) category = context.MemoryContext.GetRepository<Category>().Exact(args.CommandArgs.CategoryId.Value);

            try
            {
                var errorMessage = AssignTaskCategory(task, category);

                if (!string.IsNullOrEmpty(errorMessage))
                {
                    args.IsCanceled = true;
                    args.ErrorMessage = errorMessage;
                }
            }
            catch (Exception e)
            {
                args.IsCanceled = true;
                args.ErrorMessage = e.Message;
            }
        }
        
        /// <summary>
        /// Adopts the new URL and config from the board-integration command and authenticates
        /// again; the result is ignored, so no subscriptions change here.
        /// </summary>
        protected virtual void OnIntegrationUpdate(UpdatingBoardIntegrationEventArgs args)
        {
            integrationUrl = args.CommandArgs.IntegrationUrl;
            configuration = GenericXmlSerializer.Deserialize<Config.IntegrationConfiguration>(args.CommandArgs.IntegrationConfig);

            Authenticate();
        }

        /// <summary>
        /// A task's config item must require a detail column in a section row that has a master
        /// task. A story's config item must require a non-detail column. When a workflow is
        /// configured, the move must follow one of its listed transitions.
        /// </summary>
        protected virtual void CanDropTask(CanDropTaskEventArgs args)
        {
            // The config key is read from the ConfigKey parameter of the task's SyncId; an unknown
            // key refuses the drop.
            var configItem = configuration.FindConfiguration(args.Task.SyncId.GetSyncParameter("ConfigKey"));

            // Task type is not configured
            if (configItem == null)
            {
                args.Result = false;
                return;
            }

            // Task can only be dropped into a detail column of a section row with a master task
            if (configItem is ConfigTask)
            {
                if (!args.TargetColumn.IsDetail || args.TargetSectionRow == null || args.TargetSectionRow.MasterTaskReference == null)
                {
                    args.Result = false;
                    return;
                }
            } 
            // Story cannot be dropped into a detail column
            else if (args.TargetColumn.IsDetail)
            {
                args.Result = false;
                return;
            }

            // Example: the current lane maps to "Active" and the target lane to "Resolved"; the
            // drop passes only if some workflow entry has StateFrom "Active" and StateTo
            // "Resolved". Staying in the same lane, or moving between lanes mapped to the same
            // state, always passes.
            if (configItem.Workflow != null && configItem.Workflow.Count > 0)
            {
                var taskReference = context.MemoryContext.GetRepository<TaskReference>().Exact(args.TaskReferenceId);
                var possibleWorkflows = configItem.Workflow.Where(o => o.StateFrom == configItem.GetStateByLane(taskReference.Column.Lane.Name));

                var currentState = configItem.GetStateByLane(taskReference.Column.Lane.Name);
                var newState = configItem.GetStateByLane(args.TargetColumn.Lane.Name);

                if (currentState != newState
                    && taskReference.Column.Lane.Name != args.TargetColumn.Lane.Name
                    && !possibleWorkflows.Any(o => o.StateTo == configItem.GetStateByLane(args.TargetColumn.Lane.Name)))
                {
                    args.Result = false;
                    return;
                }
            }

            args.Result = true;
        }
        
        /// <summary>
        /// True whenever a TaskReference with the given id exists anywhere in the repository,
        /// regardless of board.
        /// </summary>
        protected virtual void CanDeleteTask(CanDeleteTaskEventArgs args)
        {
            var taskReference = context.MemoryContext.GetRepository<TaskReference>().
                    Find(t => t.Id.Equals(args.TaskReferenceId)).FirstOrDefault();

            if (taskReference == null)
            {
                args.Result = false;
            }
            else
                args.Result = true;
            
        }
             
        /// <summary>
        /// Row permissions come straight from the configuration switches.
        /// </summary>
        protected virtual void CanAddRow(CanAddRowEventArgs args)
        {
            args.Result = configuration.CanAddRows;
        }

        protected virtual void CanRenameRow(CanRenameRowEventArgs args)
        {
            args.Result = configuration.CanRenameRows;
        }

        protected virtual void CanDeleteRow(CanDeleteRowEventArgs args)
        {
            args.Result = configuration.CanDeleteRows;
        }

        /// <summary>
        /// True when date edits are allowed, or when the first configured row has neither StartDate
        /// nor EndDate: the concatenation is empty only if both are null or empty, so null plus "x"
        /// gives false.
        /// </summary>
        protected virtual void CanUpdateRow(CanUpdateRowEventArgs args)
        {
            args.Result = configuration.CanUpdateRowDates || String.IsNullOrEmpty(configuration.Rows.FirstOrDefault().EndDate + configuration.Rows.FirstOrDefault().StartDate);
        }

        /// <summary>
        /// Base defaults: no deep links, no hierarchy data, and no category create, delete, drop or
        /// rename; overrides can enable them.
        /// </summary>
        protected virtual void CanDeepLink(CanDeepLinkEventArgs args)
        {
            args.Result = false;
        }

        protected virtual void GetDeepLink(GetDeepLinkArgs args)
        {
        }

        protected virtual void GetHierarchy(GetHierarchyEventArgs args)
        {
        }

        protected virtual void CanCreateCategory(CanCreateCategoryEventArgs args)
        {
            args.Result = false;
        }

        protected virtual void CanDeleteCategory(CanDeleteCategoryEventArgs args)
        {
            args.Result = false;
        }

        protected virtual void OnSortFieldsEvent(SortFieldsEventArgs args)
        {
            //Do nothing in standard mode
        }

        protected virtual void CanDropCategory(CanDropCategoryEventArgs args)
        {
            args.Result = false;
        }

        protected virtual void CanRenameCategory(CanRenameCategoryEventArgs args)
        {
            args.Result = false;
        }

        /// <summary>
        /// Normal or any higher level lets timer ticks start a sync; a lower level stops them from
        /// the next tick on.
        /// </summary>
        protected void PermissionsChanged(PermissionLevel permissionLevel)
        {
            this._HasPermissionsToSync = permissionLevel >= PermissionLevel.Normal;
        }


        #region Synchronizing
        /// <summary>
        /// Clears the last query and publishes the licensing check before the isSynchronizing
        /// guard, so both happen even for a direct call that then finds a sync running.
        /// </summary>
        public virtual void Synchronize(SynchronizeBoardEventArgs args)
        {
            latestWiql = String.Empty;
            eventAggregator.GetEvent<EnsureTrialAndLicensingEvent>().Publish(null);

            if (isSynchronizing) return;

            // A failed authentication ends the call with no message and no sync.
            if (Authenticate())
            {
                if (args.SynchronizeAsync)
                    SynchronizeBoardAsync();
                else
                {
                    var exception = SynchronizeBoard();
                    // SynchronizeBoard sets the flag but never clears it, so the synchronous path
                    // clears it here before rethrowing any returned exception.
                    isSynchronizing = false;
                    if (exception != null)
                        throw exception;
                }
            }
        }

        /// <summary>
        /// Runs one full pull sync, on the publisher's thread via Synchronize or on a pool task via
        /// SynchronizeBoardAsync, with model changes marshalled to the UI thread. Exceptions are
        /// caught and returned, not thrown, so each caller chooses how to report them.
        /// </summary>
        protected virtual Exception SynchronizeBoard()
        {
            isSynchronizing = true;
            List<SyncUser> syncUsers = null;
            List<SyncCategory> syncCategories = null;
            List<SyncRow> syncRows = null;

            // Re-reads the board's stored config, so a sync uses the saved settings even if
            // ValidateConfiguration left a candidate in the field.
            configuration = GenericXmlSerializer.Deserialize<Config.IntegrationConfiguration>(this.board.IntegrationConfig);
            try
            {
                if (HasSyncAccess(context.CurrentWorkspaceMember, context.Workspace.ForcePermissions, PermissionLevel.Normal))
                {
                    // Re-saves the board with its current settings and the ninth argument true.
                    // The finally block and the cancel handler send the same values with false,
                    // the cancel handler only while board.IsSyncing.
                    var updateCmd = new UpdateBoardCI(context, eventAggregator);

                    // Make sure board process is updated before any of the syncs so that the entire process functions as intended
                    ExecuteActionOnUIThread(() => updateCmd.Do(
                            board.Id,
                            board.Name,
                            board.ShowGoals,
                            board.AllowOverFlow,
                            board.AreRowsTimebound,
                            board.EstimateUnits,
                            board.CountSubTasks,
                            board.ShowWeekendsInBurndowns,
                            true,
                            board.DisableHtmlInDescription,
                            board.AutoClearEstimations,
                            board.IsSharedScope,
                            board.AllowChangeParent,
                            board.AutoCollapseTasks
                    ));
                }

                // Rows configured with Areas stop the sync before any data is fetched; returning
                // null still runs the finally block, so the board update with false is sent.
                if (configuration.Rows.Any(o => o.StructType == StructureType.Areas))
                {
                    ExecuteActionOnUIThread(() => MessageBox.Show("Synchronization process has been canceled!\n\nYour board configuration has areas configured as StructType for rows.\nThis is a deprecated setting and rows can now only be synchronized with Iterations.\n\nIt is advised to create a new board with updated configuration or update your current boards configuration to match the changes.\nNote that this may break your board and it is recommended to create a new one!", 
                        "Synchronization canceled", MessageBoxButton.OK, MessageBoxImage.Asterisk));
                    return null;
                }

                eventAggregator.GetEvent<TraceEvent>().Publish("===TFS Sync===");

                // One stopwatch serves every stage; LogTraceEvent restarts it after each report,
                // so each trace line shows that stage alone.
                var sw = System.Diagnostics.Stopwatch.StartNew();

                // Users need Project level; categories and rows need Normal. Both come before
                // UpdateAndChangeBoardTasks, which walks the board's rows and looks up categories
                // by AreaPath.
                if (HasSyncAccess(context.CurrentWorkspaceMember, context.Workspace.ForcePermissions, PermissionLevel.Project))
                {
                    syncUsers = GetSyncUsers();
                    LogTraceEvent("GetSyncUsers:", sw);
                    UpdateNewAndChangedUsers(syncUsers);
                    LogTraceEvent("UpdateNewAndChangedUsers:", sw);
                }
                else
                {
                    eventAggregator.GetEvent<TraceEvent>().Publish(string.Format("[Not enough permissions] Skipping users update"));
                }

                if (HasSyncAccess(context.CurrentWorkspaceMember, context.Workspace.ForcePermissions, PermissionLevel.Normal))
                {
                    syncCategories = GetSyncCategories();
                    LogTraceEvent("GetSyncCategories:", sw);
                    UpdateNewAndChangedCategories(syncCategories);
                    LogTraceEvent("UpdateNewAndChangedCategories:", sw);
                    // Must follow UpdateNewAndChangedCategories, because deletion keeps only
                    // categories whose ids were stored in VelrevioId during that pass.
                    UpdateDeletedCategories(syncCategories);
                    LogTraceEvent("UpdateDeletedCategories:", sw);
                    syncRows = GetSyncRows();
                    LogTraceEvent("GetSyncRows:", sw);
                    UpdateNewAndChangedRows(syncRows);
                    LogTraceEvent("UpdateNewAndChangedRows:", sw);
                }
                else
                {
                    eventAggregator.GetEvent<TraceEvent>().Publish(string.Format("[Not enough permissions] Skipping categories update"));
                }

                // Runs for every member regardless of permission level.
                UpdateAndChangeBoardTasks();
                LogTraceEvent("UpdateAndChangeBoardTasks:", sw);

                if (HasSyncAccess(context.CurrentWorkspaceMember, context.Workspace.ForcePermissions, PermissionLevel.Normal))
                {
                    // Row removal waits until the tasks are processed; syncRows is the list
                    // fetched above under the same permission check.
                    UpdateDeletedRows(syncRows);
                    LogTraceEvent("UpdateDeletedRows:", sw);
                }
                else
                {
                    eventAggregator.GetEvent<TraceEvent>().Publish(string.Format("[Not enough permissions] Skipping rows update"));
                }

                // Reached only when every stage finished without an exception.
                _lastSyncDate = DateTime.UtcNow;

                eventAggregator.GetEvent<TraceEvent>().Publish("===DONE===");
                sw.Stop();
            }
            catch (Exception e)
            {
                return e;
            }
            finally
            {
                // Sent at the end whenever the member has Normal access, whether the sync
                // finished, returned early or failed.
                if (HasSyncAccess(context.CurrentWorkspaceMember, context.Workspace.ForcePermissions, PermissionLevel.Normal))
                {
                    var updateCmd = new UpdateBoardCI(context, eventAggregator);

                    ExecuteActionOnUIThread(() => updateCmd.Do(
                        board.Id,
                        board.Name,
                        board.ShowGoals,
                        board.AllowOverFlow,
                        board.AreRowsTimebound,
                        board.EstimateUnits,
                        board.CountSubTasks,
                        board.ShowWeekendsInBurndowns,
                        false,
                        board.DisableHtmlInDescription,
                        board.AutoClearEstimations,
                        board.IsSharedScope,
                        board.AllowChangeParent,
                        board.AutoCollapseTasks
                    ));
                }
            }

            return null;
        }

        /// <summary>
        /// Without forced permissions every member passes, even a null one. With them, the member's
        /// stored integer level must be at least the enum value of the requested level.
        /// </summary>
        protected bool HasSyncAccess(WorkspaceMember member, bool forcePermissions, PermissionLevel level)
        {
            if (!forcePermissions)
                return true;

            return member != null && (member.PermissionLevel >= (int)level);
        }

        /// <summary>
        /// Signals the last async sync's token and, if the board still shows as syncing, sends the
        /// board update with false at once. SynchronizeBoard never checks the token, so running
        /// stages continue; the token only affects whether the task starts and whether the
        /// continuation reports an error.
        /// </summary>
        protected void OnCancelSynchronizationEvent(Guid boardId)
        {
            if (cancelationToken != null)
                cancelationToken.Cancel();

            if (board.IsSyncing)
            {
                var updateCmd = new UpdateBoardCI(context, eventAggregator);

                ExecuteActionOnUIThread(() => updateCmd.Do(
                    board.Id,
                    board.Name,
                    board.ShowGoals,
                    board.AllowOverFlow,
                    board.AreRowsTimebound,
                    board.EstimateUnits,
                    board.CountSubTasks,
                    board.ShowWeekendsInBurndowns,
                    false,
                    board.DisableHtmlInDescription,
                    board.AutoClearEstimations,
                    board.IsSharedScope,
                    board.AllowChangeParent,
                    board.AutoCollapseTasks
                ));
            }
        }

        /// <summary>
        /// Shows the loader, runs SynchronizeBoard on a pool task with a fresh cancellation token,
        /// and continues on the UI scheduler. Each call replaces the token field, so a cancel
        /// reaches only the latest run.
        /// </summary>
        protected virtual void SynchronizeBoardAsync()
        {
            eventAggregator.GetEvent<Ribbon.Events.ShowLoaderEvent>().Publish(null);

            cancelationToken = new CancellationTokenSource();

            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                return SynchronizeBoard();
            }, cancelationToken.Token)
            .ContinueWith(t =>
            {
                // The flag is cleared here, so it stays set for the whole background run,
                // including SynchronizeBoard's finally block.
                eventAggregator.GetEvent<Ribbon.Events.HideLoaderEvent>().Publish(null);
                isSynchronizing = false;

                // Errors are shown only when not canceled; Yes throws a wrapped exception carrying
                // latestWiql and the original on the UI thread, leaving it to the application's
                // unhandled-exception handling. With nothing reported, an instance whose login
                // failed in Initialize gets its subscriptions now.
                if (!cancelationToken.Token.IsCancellationRequested && t.Result != null)
                {
                    var answer = MessageBox.Show(string.Format(ResourceManager.Current.GetString("message_synchronization_failed"), t.Result.Message), ResourceManager.Current.GetString("attention"), MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
                    if (answer == MessageBoxResult.Yes)
                    {
                        ExecuteActionOnUIThread(() => { throw new Exception("Synchronization exception", new Exception("Last query used: " + latestWiql, t.Result)); });
                    }
                }
                else if (!initialized)
                    InitEvents();

                // UpdateAndChangeBoardTasks processes only visible rows, so when every row is
                // hidden nothing was synced; SelectScopeEvent is then published for this board.
                if (board.Rows.Count > 0 && !board.Rows.Any(o => !o.IsHidden))
                {
                    eventAggregator.GetEvent<SelectScopeEvent>().Publish(board.Id);
                }
            }, Velrevio.Common.SynchronizationContext.UIScheduler);
        }

        /// <summary>
        /// delayAmount is in minutes: 5 gives a first tick after 300000 ms and one every 300000 ms
        /// after that. Zero or negative leaves no timer. The callback runs on a thread-pool thread
        /// and starts an async sync only when none is running and permissions allow.
        /// </summary>
        private void OnAutoSyncDelayChanged(int delayAmount)
        {
            if (this.timer != null)
            {
                this.timer.Dispose();
            }

            if (delayAmount > 0)
            {
                this.timer = new Timer((o) =>
                {
                    if (!this.isSynchronizing && this._HasPermissionsToSync)
                    {
                        this.SynchronizeBoardAsync();
                    }
                }, null, delayAmount * 60000, delayAmount * 60000);
            }
        }

        /// <summary>
        /// With AddOnlyAssignedUsers set, users are created here but not made workspace members;
        /// GetOrAddMemberByNTName adds membership later for assignees.
        /// </summary>
        private void UpdateNewAndChangedUsers(List<SyncUser> syncUsers)
        {
            foreach (var su in syncUsers)
                UpdateSyncUser(su, !configuration.AddOnlyAssignedUsers);
        }

        /// <summary>
        /// Matches users by name case-insensitively, so "JDoe" and "jdoe" are one user. A new user
        /// gets a Guid generated here and passed to AddUserCI, so its id is known without reading
        /// it back.
        /// </summary>
        private void UpdateSyncUser(SyncUser syncUser, bool addUserToMembers)
        {
            if (syncUser == null) return;

            Guid userId;

            var user = context.MemoryContext.GetRepository<User>().Find(u => u.Name.ToLower().Equals(syncUser.Name.ToLower())).FirstOrDefault();

            if (user == null)
            {
                userId = Guid.NewGuid();
                var cmd = new AddUserCI(context, eventAggregator);
                ExecuteActionOnUIThread(() => cmd.Do(userId, syncUser.Name, syncUser.FirstName, syncUser.LastName, syncUser.Email));
            }
            else
                userId = user.Id;

            // SingleOrDefault expects at most one membership per user id; several throw.
            var member = context.MemoryContext.GetRepository<WorkspaceMember>().Find(o => o.UserId.Equals(userId)).SingleOrDefault();

            // Membership is added only when requested and missing, so repeated syncs do not
            // duplicate members.
            if (addUserToMembers && member == null)
            {
                var cmd = new AddWorkspaceUserCI(context, eventAggregator);
                ExecuteActionOnUIThread(() => cmd.Do(context.Workspace.Id, userId));
            }
        }

        /// <summary>
        /// Walks the synced category tree depth-first, matching local categories by the SourceId
        /// parameter of their SyncId. Each node's VelrevioId is set to the local id, new or
        /// existing, and passed as parentId to its children, so new children are created under the
        /// right parent.
        /// </summary>
        protected void UpdateNewAndChangedCategories(List<SyncCategory> syncCategories, Guid? parentId = null)
        {
            foreach (var syncCategory in syncCategories)
            {
                var velrevioCategory = context.MemoryContext.GetRepository<Category>()
                                            .Find(o => o.SyncId.GetSyncParameter("SourceId") == syncCategory.SourceId).FirstOrDefault();

                if (velrevioCategory == null)
                {
                    var cmd = new CreateCategoryCI(context, eventAggregator);
                    // The color is chosen from the workspace's current category count at the
                    // moment of the call.
                    ExecuteActionOnUIThread(() => cmd.Do(
                        board.WorkspaceId,
                        syncCategory.Name,
                        syncCategory.SyncId,
                        parentId,
                        UniqueColorProvider.GetUniqueColor(board.Workspace.GetCategoryCount())));

                    // Readable here because ExecuteActionOnUIThread waits for the command to
                    // finish.
                    syncCategory.VelrevioId = cmd.CommandArgs.CategoryId;
                }
                else
                {
                    syncCategory.VelrevioId = velrevioCategory.Id;

                    // A name or SyncId difference triggers an update, which also sends a color
                    // based on the current category count.
                    if (velrevioCategory.SyncId != syncCategory.SyncId || velrevioCategory.Name != syncCategory.Name)
                    {
                        var cmd = new UpdateCategoryCI(context, eventAggregator);
                        ExecuteActionOnUIThread(() => cmd.Do(
                            velrevioCategory.Id, 
                            syncCategory.Name, 
                            syncCategory.SyncId, 
                            UniqueColorProvider.GetUniqueColor(board.Workspace.GetCategoryCount())));
                    }

                    // Only categories that already have a parent are moved; Single requires
                    // exactly one local category whose SourceId equals ParentAssociationValue and
                    // throws otherwise.
                    if (velrevioCategory.ParentCategory != null && velrevioCategory.ParentCategory.SyncId.GetSyncParameter("SourceId") != syncCategory.ParentAssociationValue)
                    {
                        var newParent = context.MemoryContext.GetRepository<Category>().Single(o => o.SyncId.GetSyncParameter("SourceId") == syncCategory.ParentAssociationValue);

                        var cmd = new MoveCategoryCI(context, eventAggregator);
                        ExecuteActionOnUIThread(() => cmd.Do(velrevioCategory.Id, newParent.Id));
                    }
                }

                UpdateNewAndChangedCategories(syncCategory.ChildCategories, syncCategory.VelrevioId);
            }
        }

        /// <summary>
        /// Flattens the synced tree so matching works at any depth, then checks each root category,
        /// and through DeleteCategory its whole subtree, against it, walking the list backwards.
        /// </summary>
        protected void UpdateDeletedCategories(List<SyncCategory> syncCategories)
        {
            var flatList = GetFlatList(syncCategories);
            var allCategories = context.MemoryContext.GetRepository<Category>().
                Find(o => !o.ParentCategoryId.HasValue).ToList();

            for (int i = allCategories.Count - 1; i >= 0; i--)
            {
                DeleteCategory(allCategories[i], flatList);
            }
        }

        /// <summary>
        /// Children are handled before their parent, so a subtree is removed bottom-up. A category
        /// stays if its id matches the VelrevioId of any synced category at any depth.
        /// </summary>
        protected void DeleteCategory(Category category, List<SyncCategory> syncCategories)
        {
            for (int i = category.ChildCategories.Count - 1; i >= 0; i--)
            {
                DeleteCategory(category.ChildCategories[i], syncCategories);
            }

            // VelrevioId values are those assigned by UpdateNewAndChangedCategories earlier in the
            // same sync; a local category not matched there is deleted.
            if (!syncCategories.Any(o => o.VelrevioId == category.Id))
            {
                var cmd = new DeleteCategoryCI(context, eventAggregator);
                ExecuteActionOnUIThread(() => cmd.Do(category.Id, false));
            }
        }

        /// <summary>
        /// Pre-order flattening: A with children B and C, where B has child D, gives A, B, D, C.
        /// </summary>
        private List<SyncCategory> GetFlatList(List<SyncCategory> syncCategories)
        {
            var result = new List<SyncCategory>();

            foreach (var sc in syncCategories)
            {
                result.Add(sc);
                result.AddRange(GetFlatList(sc.ChildCategories));
            }

            return result;
        }

        /// <summary>
        /// default(DateTime) from the server means no date and is stored as null, so an iteration
        /// without dates compares equal to a local row whose dates are null.
        /// </summary>
        private void UpdateNewAndChangedRows(List<SyncRow> syncRows)
        {
            foreach (var syncRow in syncRows)
            {
                var startDate = syncRow.StartDate == default(DateTime) ? default(DateTime?) : syncRow.StartDate;
                var endDate = syncRow.EndDate == default(DateTime) ? default(DateTime?) : syncRow.EndDate;

                // Rows are matched by the SourceId parameter of their SyncId; FirstOrDefault takes
                // the first of several, and UpdateDeletedRows later removes the extra ones.
                var velrevioRow = board.Rows.Where(r => syncRow.SourceId.Equals(r.SyncId.GetSyncParameter("SourceId"))).FirstOrDefault();

                if (velrevioRow == null)
                {
                    LogSynchronisationMessage(String.Format("\tAdding sync row '{0}' to board", syncRow.Name));
                    var cmd = new AddRowCI(context, eventAggregator);
                    ExecuteActionOnUIThread(() => cmd.Do(board.Id, syncRow.Name, syncRow.SyncId, startDate, endDate, true, -1));
                    // Readable because the add has already run synchronously on the UI thread.
                    syncRow.VelrevioId = cmd.CommandArgs.Id;
                }
                else
                {
                    syncRow.VelrevioId = velrevioRow.Id;

                    if (!velrevioRow.Name.Equals(syncRow.Name)
                        || startDate != velrevioRow.StartDate
                        || endDate != velrevioRow.EndDate
                        || syncRow.SyncId != velrevioRow.SyncId)
                    {
                        LogSynchronisationMessage(String.Format("\tUpdating sync row '{0}'", syncRow.Name));
                        var cmd = new UpdateRowCI(context, eventAggregator);
                        // The row's current Limit is passed back unchanged.
                        ExecuteActionOnUIThread(() => cmd.Do(board.Id, velrevioRow.Id, syncRow.Name, startDate, endDate, velrevioRow.Limit, syncRow.SyncId));
                    }
                }
            }
        }

        /// <summary>
        /// Works on a snapshot of the rows. In every group of rows sharing a SourceId all but the
        /// first are removed: three such rows lose the second and third. Then each row whose
        /// SourceId is absent from syncRows is removed.
        /// </summary>
        private void UpdateDeletedRows(List<SyncRow> syncRows)
        {
            foreach (var velrevioRow in board.Rows.ToList())
            {
                var dupedRows = board.Rows.Where(r => r.SyncId.GetSyncParameter("SourceId").Equals(velrevioRow.SyncId.GetSyncParameter("SourceId"))).ToList();
                if (dupedRows.Count() > 1)
                {
                    for (var i = 1; i < dupedRows.Count(); i++)
                    {
                        var cmd = new BoardModule.Commands.RemoveRowCI(context, eventAggregator);
                        // Invoke is synchronous, so the closure reads dupedRows[i] before the loop
                        // advances i.
                        ExecuteActionOnUIThread(() => cmd.Do(board.Id, dupedRows[i].Id, false));
                    }
                }

                if (!syncRows.Any(r => r.SourceId.Equals(velrevioRow.SyncId.GetSyncParameter("SourceId"))))
                {
                    var cmd = new BoardModule.Commands.RemoveRowCI(context, eventAggregator);
                    ExecuteActionOnUIThread(() => cmd.Do(board.Id, velrevioRow.Id, false));
                }
            }
        }

        /// <summary>
        /// For each visible row of this board, fetches its sync data and applies it in a fixed
        /// order: stories, out-of-scope stories, tasks, out-of-scope tasks, then deletions. Stories
        /// come first because UpdateSyncTasks finds each parent through ParentStory.VelrevioId,
        /// which UpdateSyncStory sets. The loader text gains dots as stages pass.
        /// </summary>
        private void UpdateAndChangeBoardTasks()
        {
            var rows = context.MemoryContext.GetRepository<BoardRow>().Find(o => o.BoardId == board.Id && !o.IsHidden).ToList();

            foreach (var velrevioRow in rows)
            {
                var sw = System.Diagnostics.Stopwatch.StartNew();
                
                eventAggregator.GetEvent<Ribbon.Events.ShowLoaderEvent>().Publish(String.Format(ResourceManager.Current.GetString("sync_getting_items"), velrevioRow.Name));
                // The row's SyncId is what the subclass receives as the scope for this row's
                // query.
                var sync = GetRowSyncTasks(velrevioRow.SyncId);
                LogTraceEvent(String.Format("GetRowSyncTasks {0}", velrevioRow.Name), sw);
                eventAggregator.GetEvent<Ribbon.Events.ShowLoaderEvent>().Publish(String.Format(ResourceManager.Current.GetString("sync_updating_items"), velrevioRow.Name));
                UpdateSyncStories(velrevioRow, sync.SyncStories);
                LogTraceEvent(String.Format("UpdateSyncStories {0}", velrevioRow.Name), sw);
                eventAggregator.GetEvent<Ribbon.Events.ShowLoaderEvent>().Publish(String.Format(ResourceManager.Current.GetString("sync_updating_items"), velrevioRow.Name) + ".");
                UpdatepOutscopedStories(sync.OutscopedStories);
                LogTraceEvent(String.Format("UpdatepOutscopedStories {0}", velrevioRow.Name), sw);
                eventAggregator.GetEvent<Ribbon.Events.ShowLoaderEvent>().Publish(String.Format(ResourceManager.Current.GetString("sync_updating_items"), velrevioRow.Name) + "..");
                UpdateSyncTasks(sync.SyncTasks);
                LogTraceEvent(String.Format("UpdateSyncTasks {0}", velrevioRow.Name), sw);
                eventAggregator.GetEvent<Ribbon.Events.ShowLoaderEvent>().Publish(String.Format(ResourceManager.Current.GetString("sync_updating_items"), velrevioRow.Name) + "...");
                UpdateOutscopedTasks(sync.OutscopedTasks);
                LogTraceEvent(String.Format("UpdateOutscopedTasks {0}", velrevioRow.Name), sw);
                eventAggregator.GetEvent<Ribbon.Events.ShowLoaderEvent>().Publish(String.Format(ResourceManager.Current.GetString("sync_removing_items"), velrevioRow.Name));
                DeleteTasks(sync.TasksToDelete);
                LogTraceEvent(String.Format("DeleteStories {0}", velrevioRow.Name), sw);
                eventAggregator.GetEvent<Ribbon.Events.ShowLoaderEvent>().Publish(String.Format(ResourceManager.Current.GetString("sync_removing_items"), velrevioRow.Name) + "...");
                DeleteTasks(sync.StoriesToDelete);
                LogTraceEvent(String.Format("DeleteTasks {0}", velrevioRow.Name), sw);
                // Published once per row, after that row's deletions.
                eventAggregator.GetEvent<InvokeMyTasksRefreshEvent>().Publish(null);

                sw.Stop();
            }
        }

        /// <summary>
        /// Each story gets its own synchronous UI-thread call, so the dispatcher can process other
        /// work between stories while the worker waits.
        /// </summary>
        private void UpdateSyncStories(BoardRow scopeRow, List<SyncStory> syncStories)
        {
            foreach (var syncStory in syncStories)
            {
                ExecuteActionOnUIThread(() =>
                {
                    UpdateSyncStory(scopeRow, syncStory);
                });
            }
        }

        private void UpdatepOutscopedStories(List<SyncStory> outscopedStories)
        {
            // The list is walked backwards, and j holds a per-iteration copy for the closure. If
            // the story's parent row is not on the board, its existing board card is removed
            // instead of running UpdateSyncStory.
            for (int i = outscopedStories.Count - 1; i >= 0; i--)
            {
                var j = i;
                // The parent row is the board row whose SyncId ChildAssociationValue equals the
                // story's ParentAssociationValue; it is resolved on the worker thread before the
                // UI call.
                var parentRow = board.Rows.FirstOrDefault(o => o.SyncId.GetSyncParameter("ChildAssociationValue") == outscopedStories[i].ParentAssociationValue);

                ExecuteActionOnUIThread(() =>
                {
                    // Delete outscoped tasks not on a board - received from rows not on board
                    if (parentRow == null)
                    {
                        // The story's VelrevioId is compared against the task ids of this board's
                        // references.
                        var taskReferenceToRemove = board.TaskReferences.FirstOrDefault(o => o.TaskId == outscopedStories[j].VelrevioId);
                        
                        if (taskReferenceToRemove != null)
                            DeleteTask(taskReferenceToRemove.Id);
                    }
                    else
                        UpdateSyncStory(parentRow, outscopedStories[j]);
                });
            }
        }

        /// <summary>
        /// Places or updates one story in parentRow. A story whose state maps to no lane is skipped
        /// entirely, not even refreshed. The assignee is resolved, and created if needed, by NT
        /// name. The category is the local one whose SyncId AreaPath parameter equals
        /// CategoryAssociationValue.
        /// </summary>
        private void UpdateSyncStory(BoardRow parentRow, SyncStory syncStory)
        {
            var storyConfig = configuration.FindConfiguration<ConfigStory>(syncStory.ConfigKey);
            bool? requireQueueColumn = null;
            var lanes = FindMatchingLane(storyConfig, syncStory, out requireQueueColumn);

            if (!lanes.Any()) return;

            Guid? assignedMemberId = null;
            if (!string.IsNullOrEmpty(syncStory.AssignedTo))
                assignedMemberId = GetOrAddMemberByNTName(syncStory.AssignedTo);

            var story = GetTask(syncStory.SourceId, false);
            var category = context.MemoryContext.GetRepository<Category>().FirstOrDefault(o => o.SyncId.GetSyncParameter("AreaPath") == syncStory.CategoryAssociationValue);
            Guid? categoryId = category == null ? default(Guid?) : category.Id;

            Guid newTaskId;
            if (story == null)
            {
                // no story found in Velrevio yet, create it
                newTaskId = Guid.NewGuid();
                AddNewStory(syncStory, lanes, requireQueueColumn, newTaskId, assignedMemberId, categoryId, parentRow);
            }
            else // a story with the same syncId exists
            {
                newTaskId = story.Id;
                syncStory.VelrevioId = newTaskId;
                // stories already exists in Velrevio, check for differences with the actual story in TFS (diff column, different lane, ...)
                MoveStory(syncStory, lanes, requireQueueColumn, newTaskId, assignedMemberId, categoryId, parentRow, story);
            }
            
            // synchronize additional fields
            var task = context.MemoryContext.GetRepository<Task>().Exact(newTaskId);
            // Out-of-iteration stories keep their local additional fields.
            if (!syncStory.IsOutOfIteration) 
                UpdateAdditionalFieldsIfNeeded(task, syncStory.AdditionalFields);
        }

        /// <summary>
        /// Uses the first matching lane, which FindMatchingLane sorts by lane Order, and the last
        /// section row in repository order for that lane's section and the parent row; with none it
        /// throws naming section, row and item.
        /// </summary>
        private void AddNewStory(SyncStory syncStory, IEnumerable<BoardLane> lanes, bool? requireQueueColumn, Guid taskId,
            Guid? assignedMemberId, Guid? categoryId, BoardRow parentRow)
        {
            var lane = lanes.FirstOrDefault();
            var boardSectionRow = context.MemoryContext.GetRepository<BoardSectionRow>().AsQueryable().
                LastOrDefault(sr => sr.SectionId.Equals(lane.SectionId) && sr.RowId.Equals(parentRow.Id));
            if (boardSectionRow == null)
                throw new InvalidOperationException(String.Format("SectionRow for Section '{0}' and row '{1}' not found! Item: {2}-{3}-{4}", lane.Section.Name, parentRow.Name, syncStory.SourceId, syncStory.ConfigKey, syncStory.Name));

            // The least crowded column of that lane within the chosen section row.
            var column = FindLeastCrowdedColumn(boardSectionRow.Id, lane.Columns, requireQueueColumn);

            LogSynchronisationMessage(String.Format("\tAdding story to board '{0}'", syncStory.Name));
            var cmd = new BoardModule.Commands.AddTaskToBoardCI(context, eventAggregator);
            // Both callers of UpdateSyncStory run it inside ExecuteActionOnUIThread, so the
            // command executes directly here.
            cmd.Do(taskId, board.Id, syncStory.Name, context.Workspace.Id, column.Id, boardSectionRow.Id, assignedMemberId, categoryId, syncStory.SyncId, syncStory.Description, syncStory.StoryPoints, syncStory.EstimateInHours, syncStory.Color, -1, syncStory.DueDate, String.Empty, false, syncStory.StartDate, syncStory.EndDate, false);
            syncStory.VelrevioId = cmd.CommandArgs.TaskId;
        }

        /// <summary>
        /// Keeps the story's column if it lies in a matching lane and its queue status agrees with
        /// requireQueueColumn. Otherwise it picks the least crowded column of the first matching
        /// lane. The step string records how far it got; any exception is rethrown wrapped with
        /// SourceId, step, section row and task reference.
        /// </summary>
        private void MoveStory(SyncStory syncStory, IEnumerable<BoardLane> lanes, bool? requireQueueColumn, Guid taskId,
            Guid? assignedMemberId, Guid? categoryId, BoardRow parentRow, Task velrevioStory)
        {
            // handle story
            var step = "step 1";
            // Null when the story has no reference on this board; taskReference.Column then throws
            // and the wrapped message shows "step 1.2".
            var taskReference = board.TaskReferences.FirstOrDefault(tr => tr.TaskId.Equals(velrevioStory.Id));
            BoardSectionRow sectionRow = null;
            try
            {
                step += ".2";
                var taskRefColumn = taskReference.Column;
                var taskRefLane = taskRefColumn.Lane;
                step += ".3";
                // Section row for the current lane's section in the target row; it is the move
                // target when the column is kept.
                sectionRow = context.MemoryContext.GetRepository<BoardSectionRow>().AsQueryable()
                .LastOrDefault(sr => sr.SectionId.Equals(taskRefLane.SectionId) && sr.RowId.Equals(parentRow.Id));

                // when the story is already in a valid lane, use it, if not place the story in the first valid lane
                if (!lanes.Any(o => o.Columns.Contains(taskRefColumn)) || requireQueueColumn.HasValue && requireQueueColumn.Value != taskRefColumn.IsQueue)
                {
                    taskRefLane = lanes.FirstOrDefault();
                    step += ".4";
                    sectionRow = context.MemoryContext.GetRepository<BoardSectionRow>().AsQueryable()
                    .LastOrDefault(sr => sr.SectionId.Equals(taskRefLane.SectionId) && sr.RowId.Equals(parentRow.Id));
                    step += ".5";
                    taskRefColumn = FindLeastCrowdedColumn(sectionRow.Id, taskRefLane.Columns, requireQueueColumn);
                }

                // A move is issued when the row, the lane or the column differs, so a story in the
                // right lane and row but another column of that lane still moves.
                step += ".6";
                // if the parent row, lane or column of the story has changed, move it
                if ((taskReference.SectionRow != null && taskReference.SectionRow.RowId != parentRow.Id) || taskReference.Column.LaneId != taskRefLane.Id || taskRefColumn.Id != taskReference.ColumnId)
                {
                    step += ".7";
                    LogSynchronisationMessage(String.Format("\tMoving story '{0}'", syncStory.Name));
                    var cmd = new BoardModule.Commands.MoveTaskCI(context, eventAggregator);
                    cmd.Do(board.Id, velrevioStory.Id, taskReference.Id, taskRefColumn.Id, sectionRow.Id, -1, false);
                }

                step += ".8";
                // Field changes are applied after any move, with the same comparison used for
                // tasks.
                var storyConfig = configuration.FindConfiguration(syncStory.ConfigKey);
                UpdateTaskIfNeeded(velrevioStory, storyConfig, syncStory, assignedMemberId, categoryId);
            }
            catch (Exception e)
            {
                var exception = new Exception(String.Format("Item id: {0}, step: {1}, sectionRow: {2}, taskRef {3}",
                    syncStory.SourceId, step, sectionRow, taskReference), e);
                throw exception;
            }
            
        }

        /// <summary>
        /// Stories are matched against lanes with no detail column, tasks against lanes with one;
        /// lanes named in a mapping for the item's SourceState are returned in Order sequence. The
        /// base version leaves requireQueueColumn null, though callers handle a non-null value. The
        /// result is a lazy query, re-evaluated on each enumeration.
        /// </summary>
        protected virtual IEnumerable<BoardLane> FindMatchingLane(Config.ConfigItem configItem,
            SyncItem syncItem, out bool? requireQueueColumn)
        {
            requireQueueColumn = null;
            var isStory = false;
            if (syncItem is SyncStory)
                isStory = true;

            // Find configured matching story lanes
            var lanes = board.Sections.SelectMany(s => s.Lanes)
                                      .Where(l => l.Columns.Any(c => c.IsDetail) != isStory);

            var possibleLanes = configItem.StateToLaneMappings.Where(o => o.State == syncItem.SourceState);

            var stateMappedLanes = lanes.Where(l => possibleLanes.Any(o => o.LaneName.Equals(l.Name)))
                                        .OrderBy(o => o.Order);

            return stateMappedLanes;
        }

        /// <summary>
        /// The parent is looked for on the board by ParentStory.VelrevioId, then through
        /// ArchiveHelper's temporary restore; when both fail the sync stops with an exception that
        /// SynchronizeBoard returns to its caller.
        /// </summary>
        private void UpdateSyncTasks(List<SyncTask>syncTasks)
        {
            foreach (var syncTask in syncTasks)
            {
                var parentTaskRef = board.TaskReferences.FirstOrDefault(o => o.TaskId == syncTask.ParentStory.VelrevioId);
                if (parentTaskRef == null)
                    parentTaskRef = ArchiveHelper.RestoreTaskReferenceTemporaryByTaskId(context.MemoryContext, syncTask.ParentStory.VelrevioId);
                
                if (parentTaskRef == null)
                    throw new InvalidOperationException(string.Format("Parent story '{0}' for task '{1}' not found", syncTask.ParentStory.Name, syncTask.Name));

                ExecuteActionOnUIThread(() => UpdateSyncTask(parentTaskRef, syncTask));
            }
        }

        private void UpdateOutscopedTasks(List<SyncTask> outscopedTask)
        {
            foreach (var syncTask in outscopedTask)
            {
                // Out-of-scope tasks find their parent through the ChildAssociationValue parameter
                // of the parent task's SyncId instead of through ParentStory.
                var parentTaskRef = board.TaskReferences.FirstOrDefault(o => o.Task.SyncId.GetSyncParameter("ChildAssociationValue") == syncTask.ParentAssociationValue);

                // Delete outscoped tasks not on a board - received from rows not on board
                if (parentTaskRef == null)
                {
                    // With no parent on the board, the task's own board reference, if any, is
                    // removed.
                    var outscopedTaskItem = GetTask(syncTask.SourceId, true);
                    var taskReferenceToRemove = board.TaskReferences.FirstOrDefault(o => o.TaskId == outscopedTaskItem.Id);

                    if (taskReferenceToRemove != null)
                        ExecuteActionOnUIThread(() => DeleteTask(taskReferenceToRemove.Id));
                }
                else
                    ExecuteActionOnUIThread(() => UpdateSyncTask(parentTaskRef, syncTask));
            }
        }

        /// <summary>
        /// Internal callers run this inside ExecuteActionOnUIThread, and it executes commands
        /// directly. Null input throws; out-of-iteration tasks and tasks in unmapped states are
        /// skipped. New tasks go to the least crowded column of the first matching lane in the
        /// parent's section row; existing ones go through UpdateOrMoveTask. Fields sync and
        /// VelrevioId is recorded last.
        /// </summary>
        public void UpdateSyncTask(TaskReference parentTaskRef, SyncTask syncTask)
        {
            if (syncTask == null) throw new InvalidOperationException("Sync task cannot be null");

            if (syncTask.IsOutOfIteration) return;

            var taskConfig = configuration.FindConfiguration<ConfigTask>(syncTask.ConfigKey);

            bool? requireQueueColumn = null;
            var possibleLanes = FindMatchingLane(taskConfig, syncTask, out requireQueueColumn);
            if (!possibleLanes.Any()) return;

            Guid? assignedMemberId = null;
            if (!string.IsNullOrEmpty(syncTask.AssignedTo))
                assignedMemberId = GetOrAddMemberByNTName(syncTask.AssignedTo);

            var task = GetTask(syncTask.SourceId, true);

            var category = context.MemoryContext.GetRepository<Category>().
                FirstOrDefault(o => o.SyncId.GetSyncParameter("AreaPath") == syncTask.CategoryAssociationValue);
            Guid? categoryId = category == null ? default(Guid?) : category.Id;

            // ensure a task reference would be created in the flow later on
            EnsureTaskReferenceExists(syncTask.SourceId);

            Guid consistentTaskId;
            if (task == null)
            {
                var column = FindLeastCrowdedColumn(parentTaskRef.SectionRowId, possibleLanes.FirstOrDefault().Columns, requireQueueColumn);
                consistentTaskId = AddNewTask(parentTaskRef, syncTask, column, assignedMemberId, categoryId);
            }
            else
            {
                consistentTaskId = UpdateOrMoveTask(taskConfig, syncTask, task, parentTaskRef, requireQueueColumn, assignedMemberId, categoryId, possibleLanes);
            }

            var consistentTask = context.MemoryContext.GetRepository<Task>().Exact(consistentTaskId);
            UpdateAdditionalFieldsIfNeeded(consistentTask, syncTask.AdditionalFields);

            syncTask.VelrevioId = consistentTaskId;
        }        

        /// <summary>
        /// Looks an item up through GetTask(sourceId, false). If it has no reference on the board
        /// but an archived one, a reference is added back at the archived column and section row,
        /// or at the fallback position when either is gone. Whenever a live or archived reference
        /// was found, DeleteTask then removes it from the board.
        /// </summary>
        private void EnsureTaskReferenceExists(string sourceId)
        {
            var story = GetTask(sourceId, false);

            if (story != null)
            {
                var newStoryTaskRef = Guid.Empty;
                var taskRef = board.TaskReferences.FirstOrDefault(tr => tr.TaskId.Equals(story.Id));
                if (taskRef == null)
                {
                    var archivedTaskRef = context.MemoryContext.GetRepository<ArchivedTaskReference>().Find(atr => atr.TaskId.Equals(story.Id)).FirstOrDefault();
                    if (archivedTaskRef != null)
                    {
                        // default to first column and firstr row if missing
                        var columnId = Guid.Empty;
                        var sectionRowId = Guid.Empty;
                        if (context.MemoryContext.GetRepository<BoardColumn>().Find(c => c.Id.Equals(archivedTaskRef.ColumnId)).Count() > 0
                            && context.MemoryContext.GetRepository<BoardSectionRow>().Find(sr => sr.Id.Equals(archivedTaskRef.SectionRowId)).Count() > 0)
                        {
                            columnId = archivedTaskRef.ColumnId;
                            sectionRowId = archivedTaskRef.SectionRowId;
                        }
                        else
                        {
                            // Fallback: the first column of the first lane of the first section,
                            // and the first section row of the first row; First throws if the
                            // board has none.
                            columnId = board.Sections.First().Lanes.First().Columns.First().Id;
                            sectionRowId = board.Rows.First().SectionRows.First().Id;
                        }
                        newStoryTaskRef = archivedTaskRef.Id;
                        var cmd = new AddTaskReferenceCI(context, eventAggregator);
                        cmd.Do(board.WorkspaceId, columnId, sectionRowId, story.Id, null, 0, false);
                    }
                }
                else
                {
                    newStoryTaskRef = taskRef.Id;
                }
                if (newStoryTaskRef != Guid.Empty)
                    DeleteTask(story.Id);
            }
        }

        /// <summary>
        /// When the parent is the master task of its section row, the task becomes its own board
        /// card via AddTaskToBoardCI. Otherwise AddTaskCI adds it under the parent, passing the
        /// parent's current child count. The id generated here is returned so the caller can read
        /// the task back.
        /// </summary>
        private Guid AddNewTask(TaskReference parentTaskRef, SyncItem syncTask, BoardColumn column,
            Guid? assignedMemberId, Guid? categoryId)
        {
            if (column == null) throw new InvalidOperationException("Column cannot be null");
            if (parentTaskRef == null) throw new InvalidOperationException("TaskReference cannot be null");
            var newTaskId = Guid.NewGuid();
            var rowId = parentTaskRef.SectionRow.RowId;

            if (parentTaskRef.SectionRow != null && parentTaskRef.SectionRow.MasterTaskReference == parentTaskRef)
            {
                // Entire SectionRow belongs one master, add to board
                LogSynchronisationMessage(String.Format("\tAdding task to board '{0}'", syncTask.Name));
                var cmd = new BoardModule.Commands.AddTaskToBoardCI(context, eventAggregator);
                cmd.Do(newTaskId, board.Id, syncTask.Name, context.Workspace.Id, column.Id, parentTaskRef.SectionRowId, assignedMemberId, categoryId, syncTask.SyncId, syncTask.Description, syncTask.StoryPoints, syncTask.EstimateInHours, syncTask.Color, -1, syncTask.DueDate, String.Empty, false, syncTask.StartDate, syncTask.EndDate, false);
            }
            else
            {
                LogSynchronisationMessage(String.Format("\tAdding task to memory '{0}'", syncTask.Name));
                var cmd = new AddTaskCI(context, eventAggregator);
                cmd.Do(newTaskId, syncTask.Name, board.Id, context.Workspace.Id, parentTaskRef.TaskId, rowId, column.Id, parentTaskRef.SectionRowId, assignedMemberId, categoryId, syncTask.SyncId, syncTask.Description, syncTask.StoryPoints, syncTask.EstimateInHours, syncTask.Color, false, syncTask.DueDate, null, false, parentTaskRef.Task.ChildTasks.Count, syncTask.StartDate, syncTask.EndDate, false);
            }
            return newTaskId;
        }

        /// <summary>
        /// For a task that exists locally without a reference, reuses the archived column when it
        /// lies in a matching lane, else the least crowded column of the first lane. A changed
        /// column is recorded through UpdateSynchronizedTaskPositionCI. A board reference is added
        /// only when the parent is the master of its section row.
        /// </summary>
        private void AddTaskReference(TaskReference parentTaskRef, SyncItem syncTask, Task velrevioTask,
            IEnumerable<BoardLane> lanes, bool? requireQueueColumn)
        {
            var cmdUpdateStoryColumn = new UpdateSynchronizedTaskPositionCI(context, eventAggregator);
            if (parentTaskRef == null) throw new InvalidOperationException("TaskReference cannot be null");
            var archivedTaskRef = context.MemoryContext.GetRepository<ArchivedTaskReference>().FirstOrDefault(o => o.TaskId.Equals(velrevioTask.Id));
            var column = archivedTaskRef == null ? null : context.MemoryContext.GetRepository<BoardColumn>().FirstOrDefault(o => o.Id.Equals(archivedTaskRef.ColumnId));

            // With no archived reference the column is null and matches no lane, so it is
            // recomputed.
            if (!lanes.Any(o => o.Columns.Contains(column)))
            {
                column = FindLeastCrowdedColumn(parentTaskRef.SectionRowId, lanes.FirstOrDefault().Columns, requireQueueColumn);
            }

            if (archivedTaskRef != null && !archivedTaskRef.ColumnId.Equals(column.Id))
                cmdUpdateStoryColumn.Do(board.Id, velrevioTask.Id, column.Id, parentTaskRef.TaskId);
            
            if (parentTaskRef.SectionRow != null && parentTaskRef.SectionRow.MasterTaskReference == parentTaskRef)
            {
                LogSynchronisationMessage(String.Format("\tAdding task reference to board '{0}'", syncTask.Name));
                var cmd = new AddTaskReferenceCI(context, eventAggregator);
                cmd.Do(context.Workspace.Id, column.Id, parentTaskRef.SectionRowId, velrevioTask.Id, parentTaskRef.TaskId, -1, false);
            }
        }

        /// <summary>
        /// Searches TaskReferences across the whole repository, not only this board. Without one a
        /// reference is added; with one the position is checked. Field changes are applied in both
        /// cases and the existing task id is returned.
        /// </summary>
        private Guid UpdateOrMoveTask(Config.ConfigTask configTask, SyncItem syncTask, Task velrevioTask,
            TaskReference parentTaskRef, bool? requireQueueColumn, Guid? assignedMemberId, Guid? categoryId, IEnumerable<BoardLane> lanes)
        {
            var taskId = velrevioTask.Id;
            var taskReference = context.MemoryContext.GetRepository<TaskReference>().
                    Find(tr => tr.TaskId.Equals(velrevioTask.Id)).FirstOrDefault();
            // task exists in Velrevio, but has no reference to the board
            if (taskReference == null)
            {
                AddTaskReference(parentTaskRef, syncTask, velrevioTask, lanes, requireQueueColumn);
            }
            else
            {
                // task is correct or in incorrect lane
                UpdateAndMoveTask(syncTask, taskId, taskReference, velrevioTask, parentTaskRef, requireQueueColumn,
                    lanes);
            }

            UpdateTaskIfNeeded(velrevioTask, configTask, syncTask, assignedMemberId, categoryId);

            return taskId;
        }

        /// <summary>
        /// Applies the same column rule as MoveStory. A move command is sent only when the parent
        /// is the master of its section row and the parent, lane or column differs. A changed
        /// column is also recorded with UpdateSynchronizedTaskPositionCI whether or not a move was
        /// sent.
        /// </summary>
        private void UpdateAndMoveTask(SyncItem syncTask, Guid taskId, TaskReference taskReference, Task velrevioTask,
            TaskReference parentTaskRef, bool? requireQueueColumn, IEnumerable<BoardLane> lanes)
        {
            if (parentTaskRef == null) throw new InvalidOperationException("Parent taskReference cannot be null");
            if (taskReference == null) throw new InvalidOperationException("TaskReference cannot be null");

            var column = taskReference.Column;

            // Task can be only in one of the lane columns that was configured for current item type
            if (!lanes.Any(o => o.Columns.Contains(column))
                || requireQueueColumn.HasValue && column.IsQueue != requireQueueColumn.Value)
            {
                column = FindLeastCrowdedColumn(parentTaskRef.SectionRowId, lanes.FirstOrDefault().Columns, requireQueueColumn);
            }

            // when dragging an outbound task to a different parent task, board reference is removed, 
            // therefore, no need to move it
            if (parentTaskRef.SectionRow != null && parentTaskRef.SectionRow.MasterTaskReference == parentTaskRef)
            {
                if (velrevioTask.ParentTaskId != parentTaskRef.TaskId || column.LaneId != taskReference.Column.LaneId || column.Id != taskReference.ColumnId)
                {
                    LogSynchronisationMessage(String.Format("\tMoving task '{0}'", syncTask.Name));
                    var cmd = new BoardModule.Commands.MoveTaskCI(context, eventAggregator);
                    cmd.Do(board.Id, taskId, taskReference.Id, column.Id, parentTaskRef.SectionRowId, -1, false);
                }
            }

            var cmdUpdatetaskColumn = new UpdateSynchronizedTaskPositionCI(context, eventAggregator);
            if (!column.Id.Equals(taskReference.ColumnId))
                cmdUpdatetaskColumn.Do(board.Id, velrevioTask.Id, column.Id, parentTaskRef.TaskId);
        }

        /// <summary>
        /// Sends the whole incoming list in one command if any field is missing locally (looked up
        /// by name) or differs in value, type, AllowHtml or ShowOnCard, or if the counts differ.
        /// Types that are both null or empty count as equal. Local A, B, C against matching
        /// incoming A, B still updates, because 3 and 2 differ.
        /// </summary>
        protected void UpdateAdditionalFieldsIfNeeded(Task task, List<TaskField> fields)
        {
            var updateFields = false;

            fields.Do(af =>
            {
                var field = task.Field(af.Name);

                if (field == null
                    || field.Value != af.Value
                    || string.IsNullOrEmpty(field.Type) != string.IsNullOrEmpty(af.Type)
                    || !string.IsNullOrEmpty(field.Type) && !field.Type.Equals(af.Type)
                    || field.AllowHtml != af.AllowHtml
                    || field.ShowOnCard != af.ShowOnCard)
                    updateFields = true;
            });

            if (fields.Count != task.Fields.Count)
                updateFields = true;

            if (updateFields)
            {
                var cmd = new UpdateTaskAdditionalFieldsCI(context, eventAggregator);
                cmd.Do(board.Id, task.Id, fields, true, false);
            }
        }

        /// <summary>
        /// Name, assignee and category are always compared. Description, story points, remaining
        /// estimate and the three dates are compared only when the config names a field for them.
        /// An update sends name and description from syncItem, unconfigured numbers and dates from
        /// the task itself, and keeps color, alert and completion.
        /// </summary>
        protected void UpdateTaskIfNeeded(Task task, Config.ConfigItem config, SyncItem syncItem, Guid? assignedMemberId, Guid? categoryId)
        {
            
            if (task.Name != syncItem.Name
                || (!string.IsNullOrEmpty(config.Description) && task.Description != syncItem.Description)
                || (!string.IsNullOrEmpty(config.StoryPoints) && task.StoryPoints != syncItem.StoryPoints)
                || (!string.IsNullOrEmpty(config.Remaining) && task.Estimation != syncItem.EstimateInHours)
                || task.AssignedToId != assignedMemberId
                || (!string.IsNullOrEmpty(config.DueDate) && task.DueDate != syncItem.DueDate)
                || (!string.IsNullOrEmpty(config.StartDate) && task.StartDate != syncItem.StartDate)
                || (!string.IsNullOrEmpty(config.EndDate) && task.EndDate != syncItem.EndDate)
                || task.CategoryId != categoryId)
            {
                LogSynchronisationMessage(String.Format("\tUpdating task item '{0}' of type '{1}'", syncItem.Name, syncItem.ConfigKey));
                var updateCmd = new BoardModule.Commands.UpdateTaskCI(context, eventAggregator);

                ExecuteActionOnUIThread(() => updateCmd.Do(
                    board.Id,
                    task.Id,
                    syncItem.Name,
                    syncItem.Description,
                    !string.IsNullOrEmpty(config.StoryPoints) ? syncItem.StoryPoints : task.StoryPoints,
                    !string.IsNullOrEmpty(config.Remaining) ? syncItem.EstimateInHours : task.Estimation,
                    task.Color,
                    task.Alert,
                    assignedMemberId,
                    categoryId,
                    task.IsComplete,
                    !string.IsNullOrEmpty(config.DueDate) ? syncItem.DueDate : task.DueDate,
                    !string.IsNullOrEmpty(config.StartDate) ? syncItem.StartDate : task.StartDate,
                    !string.IsNullOrEmpty(config.EndDate) ? syncItem.EndDate : task.EndDate,
                    false));
            }        
        }

        /// <summary>
        /// Walks the list backwards; each deletion is a synchronous UI call, so the closure reads
        /// tasksToDelete[i] before i changes.
        /// </summary>
        private void DeleteTasks(List<Guid> tasksToDelete)
        {
            for (int i = tasksToDelete.Count() - 1; i >= 0; i--)
                ExecuteActionOnUIThread(() => DeleteTask(tasksToDelete[i]));
        }

        /// <summary>
        /// With several references to the task on the board, the one with the latest CreatedDate is
        /// removed. With none, an archived reference is temporarily restored and added back at its
        /// position or the fallback, so it can be removed. Without an archived one, nothing
        /// happens. Dispatcher.Invoke from the UI thread runs inline, so calls from there do not
        /// block.
        /// </summary>
        private void DeleteTask(Guid taskId)
        {
            var duplTaskRefs = board.TaskReferences.Where(tr => tr.TaskId == taskId);
            TaskReference taskRef = null;
            if (duplTaskRefs.Count() > 1)
                // Guid may have same-type duplicates (Secondary -> Primary)
                // When finding TaskRef to delete, we must select the most
                // recently added one
                taskRef = duplTaskRefs.OrderBy(t => t.CreatedDate).Last();
            else
                taskRef = duplTaskRefs.SingleOrDefault();

            if (taskRef == null)
            {
                // if there's no archived reference, skip
                taskRef = ArchiveHelper.RestoreTaskReferenceTemporaryByTaskId(context.MemoryContext, taskId);
                if (taskRef == null) return;


                // default to first column and firstr row if missing
                var columnId = taskRef.ColumnId;
                var sectionRowId = taskRef.SectionRowId;
                if (!context.MemoryContext.GetRepository<BoardColumn>().Find(c => c.Id.Equals(columnId)).Any() 
                    || !context.MemoryContext.GetRepository<BoardSectionRow>().Find(sr => sr.Id.Equals(sectionRowId)).Any())
                {
                    columnId = board.Sections.First().Lanes.First().Columns.First().Id;
                    sectionRowId = board.Rows.First().SectionRows.First().Id;
                }
                var addCmd = new AddTaskReferenceCI(context, eventAggregator);
                ExecuteActionOnUIThread(() => addCmd.Do(board.WorkspaceId, columnId, sectionRowId, taskId, null, 0, false));
            }

            var cmd = new BoardModule.Commands.RemoveTaskFromBoardCI(context, eventAggregator);
            ExecuteActionOnUIThread(() => cmd.Do(board.Id, taskRef.Id, false));
        }

        /// <summary>
        /// Ensures the user and its membership exist (UpdateSyncUser with true), then finds the
        /// user by case-insensitive name and returns the workspace member id, not the user id.
        /// Returns null when no such user exists; Single throws when the user has no membership or
        /// several.
        /// </summary>
        protected Guid? GetOrAddMemberByNTName(string ntName)
        {
            var syncUser = GetSyncUserByNTName(ntName);
            UpdateSyncUser(syncUser, true);

            // Get created user to create member for workspace
            var users = context.MemoryContext.GetRepository<User>().Find(u => u.Name.ToLower() == ntName.ToLower()).ToList();

            User user = users.FirstOrDefault();

            if (user == null)
                return null;

            var member = context.MemoryContext.GetRepository<WorkspaceMember>().Single(m => m.User.Id == user.Id);

            return member.Id;
        }

        /// <summary>
        /// Counts task references per column in the given section row and keeps the column with the
        /// fewest. Because the test is &gt;=, ties go to the later column: counts 2, 1, 1 pick the
        /// third. Only true narrows the set to queue columns; false and null do not filter. An
        /// empty candidate set returns null.
        /// </summary>
        private BoardColumn FindLeastCrowdedColumn(Guid sectionRowId, IEnumerable<BoardColumn> columns,
            bool? requireQueue)
        {
            BoardColumn leastCrowdedColumn = null;
            var leastCrowdedAmount = Int32.MaxValue;

            if (requireQueue.HasValue && requireQueue.Value)
                columns = columns.Where(c => c.IsQueue);

            foreach (BoardColumn column in columns)
            {
                int numTasks = context.MemoryContext.GetRepository<TaskReference>().Find(tr =>
                                         tr.SectionRowId.Equals(sectionRowId) && tr.ColumnId.Equals(column.Id)).Count();
                if (leastCrowdedAmount >= numTasks)
                {
                    leastCrowdedAmount = numTasks;
                    leastCrowdedColumn = column;
                }
            }

            if (leastCrowdedColumn == null && columns.Count() > 0 && requireQueue.HasValue && requireQueue.Value)
                leastCrowdedColumn = columns.Last();

            return leastCrowdedColumn;
        }
        #endregion
        #region Destructing

        /// <summary>
        /// Unsubscribes each handler and disposes the timer; the strong subscriptions would
        /// otherwise keep this instance receiving events.
        /// </summary>
        public virtual void Close()
        {
            eventAggregator.GetEvent<ScopeChangedEvent>().Unsubscribe(OnScopeChange);
            eventAggregator.GetEvent<SynchronizeBoardEvent>().Unsubscribe(Synchronize);
            eventAggregator.GetEvent<TaskRenamingEvent>().Unsubscribe(OnRenameTask);
            eventAggregator.GetEvent<TaskMovingEvent>().Unsubscribe(OnMoveTask);
            eventAggregator.GetEvent<TaskAssigningEvent>().Unsubscribe(OnAssignTask);
            eventAggregator.GetEvent<TaskUnassigningEvent>().Unsubscribe(OnUnassignTask);
            eventAggregator.GetEvent<TaskUpdatingEvent>().Unsubscribe(OnTaskUpdate);
            eventAggregator.GetEvent<AdditionalFieldsUpdatingEvent>().Unsubscribe(OnAdditionalFieldsUpdating);
            eventAggregator.GetEvent<TaskAddingToBoardEvent>().Unsubscribe(OnTaskAddToBoard);
            eventAggregator.GetEvent<SubtaskAddingToBoardEvent>().Unsubscribe(OnSubtaskAdd);
            eventAggregator.GetEvent<RemovingTaskEvent>().Unsubscribe(OnRemoveTask);
            eventAggregator.GetEvent<UpdatingRowEvent>().Unsubscribe(OnUpdateRow);
            eventAggregator.GetEvent<UpdatingBoardIntegrationEvent>().Unsubscribe(OnIntegrationUpdate);
            eventAggregator.GetEvent<AddingLoggedActivityEvent>().Unsubscribe(OnAddLoggedActivity);
            eventAggregator.GetEvent<EditingLoggedActivityEvent>().Unsubscribe(OnEditLoggedActivity);
            eventAggregator.GetEvent<RemovingActivityEvent>().Unsubscribe(OnRemoveActivity);
            eventAggregator.GetEvent<AssigningTaskCategoryEvent>().Unsubscribe(OnAssignTaskCategory);
            eventAggregator.GetEvent<CreatingCategoryEvent>().Unsubscribe(OnCreateCategory);
            eventAggregator.GetEvent<DeletingCategoryEvent>().Unsubscribe(OnDeleteCategory);
            eventAggregator.GetEvent<MovingCategoryEvent>().Unsubscribe(OnMoveCategory);
            eventAggregator.GetEvent<RenamingCategoryEvent>().Unsubscribe(OnRenameCategory);
            eventAggregator.GetEvent<ShowSelectTypeDialogEvent>().Unsubscribe(OnShowSelectTypeDialog);
            eventAggregator.GetEvent<Events.CancelSynchronizationEvent>().Unsubscribe(OnCancelSynchronizationEvent);
            eventAggregator.GetEvent<CanDropTaskEvent>().Unsubscribe(CanDropTask);
            eventAggregator.GetEvent<CanAddRowEvent>().Unsubscribe(CanAddRow);
            eventAggregator.GetEvent<CanRenameRowEvent>().Unsubscribe(CanRenameRow);
            eventAggregator.GetEvent<CanDeleteRowEvent>().Unsubscribe(CanDeleteRow);
            eventAggregator.GetEvent<CanDeleteTaskEvent>().Unsubscribe(CanDeleteTask);
            eventAggregator.GetEvent<CanUpdateRowEvent>().Unsubscribe(CanUpdateRow);
            eventAggregator.GetEvent<CanDeepLinkEvent>().Unsubscribe(CanDeepLink);
            eventAggregator.GetEvent<GetDeepLinkEvent>().Unsubscribe(GetDeepLink);
            eventAggregator.GetEvent<CanCreateCategoryEvent>().Unsubscribe(CanCreateCategory);
            eventAggregator.GetEvent<CanDeleteCategoryEvent>().Unsubscribe(CanDeleteCategory);
            eventAggregator.GetEvent<CanDropCategoryEvent>().Unsubscribe(CanDropCategory);
            eventAggregator.GetEvent<CanRenameCategoryEvent>().Unsubscribe(CanRenameCategory);
            eventAggregator.GetEvent<AutoSyncDelayChangedEvent>().Unsubscribe(OnAutoSyncDelayChanged);
            eventAggregator.GetEvent<SortFieldsEvent>().Unsubscribe(OnSortFieldsEvent);
            eventAggregator.GetEvent<GetHierarchyEvent>().Unsubscribe(GetHierarchy);
            eventAggregator.GetEvent<PermissionChangedEvent>().Unsubscribe(PermissionsChanged);

            if (this.timer != null)
                this.timer.Dispose();
        }

        #endregion

        /// <summary>
        /// Blocks the calling thread until the action has run on the WPF dispatcher; exceptions
        /// thrown by the action come back to the caller, which is how command failures during a
        /// sync reach SynchronizeBoard's catch.
        /// </summary>
        protected void ExecuteActionOnUIThread(Action action)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                action.Invoke();
            });
        }

        /// <summary>
        /// Queues the action and returns at once; exceptions from it surface on the dispatcher, not
        /// in the caller.
        /// </summary>
        protected void BeginExecuteActionOnUIThread(Action action)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                action.Invoke();
            }), null);
        }
        
        /// <summary>
        /// Appends a line stamped with local time when the setting is on. If the shared log file
        /// cannot be written, the message goes to a new file named by a fresh Guid in the same
        /// folder; a second failure is ignored.
        /// </summary>
        protected void LogSynchronisationMessage(string message)
        {
            if (Properties.Settings.Default.SynchronisationLoggingEnabled)
            {
                lock (logReportLock)
                {
                    try
                    {
                        StreamWriter sw = File.AppendText(Path.Combine(logPath, "SynchronisationLog.log"));
                        sw.WriteLine(String.Format("{0} - {1}", DateTime.Now, message));
                        sw.Close();
                    }
                    catch
                    {
                        try
                        {
                            StreamWriter sw = File.AppendText(Path.Combine(logPath, Guid.NewGuid() + ".log"));
                            sw.WriteLine(String.Format("{0} - {1}", DateTime.Now, message));
                            sw.Close();
                        }
                        catch
                        {

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Publishes the milliseconds since the previous checkpoint, then resets and restarts, so
        /// stages of 120 ms and 80 ms report 120 and 80, not 120 and 200.
        /// </summary>
        protected void LogTraceEvent(string msg, System.Diagnostics.Stopwatch sw)
        {
            sw.Stop();
            eventAggregator.GetEvent<TraceEvent>().Publish(msg + ": [" + sw.ElapsedMilliseconds + "ms]");
            sw.Reset();
            sw.Start(); // start it again so we can continue adding milliseconds count
        }
    }
}
