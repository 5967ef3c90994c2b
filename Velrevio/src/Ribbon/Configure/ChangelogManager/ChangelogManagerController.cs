/*
 * Loads a board's remaining-work changes and task move logs into a ChangelogManagerViewModel on a
 * background task, shows it in a region, and deletes entries one at a time or in bulk. Initialize
 * must run first. It stores the context and board id that BuildWorkChanges and the delete handlers
 * read, and only its successful continuation sets the managerViewModel field those handlers
 * change. Each row carries a delete command that captures its id and a code: 1 for work changes
 * and 0 for move logs, the same codes the bulk clears pass. Move logs are listed only when
 * GetMovelogStateAfterMove rates them "+1" or "-1".
 */
using Velrevio.Common;
using Velrevio.Common.Localization;
using Velrevio.Model;
using Velrevio.Model.Commands.BoardCommands;
using Velrevio.Ribbon.Configure.ChangelogManager.ViewModels;
using Velrevio.Ribbon.Events;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace Velrevio.Ribbon.Configure.ChangelogManager
{
    public class ChangelogManagerController
    {
        private IRegionManager regionManager;
        IEventAggregator eventAggregator;
        IRegionService regionService;
        private ChangelogManagerViewModel managerViewModel;
        /// <summary>
        /// Created once with the controller; Initialize, ActivateChangelogMangerView and
        /// ExecuteCloseManager all add or remove this same instance, so it keeps its DataContext
        /// between closing and reopening.
        /// </summary>
        ChangelogManagerView managerView = new ChangelogManagerView();
        private Guid BoardId;
        private IVelrevioWorkspaceContext context;
        private const string AWAY_REGION = "LoaderRegion";
        private const string DEFAULT_ACTION = "Default action";

        public ChangelogManagerController(IRegionManager regionManager, IEventAggregator eventAggregator, IRegionService regionService)
        {
            this.regionManager = regionManager;
            this.eventAggregator = eventAggregator;
            this.regionService = regionService;
        }

        /// <summary>
        /// context and BoardId are assigned before the task starts because BuildWorkChanges reads
        /// both fields. ShowLoaderEvent is published here, and HideLoaderEvent in the continuation
        /// whatever the outcome, so each call pairs one show with one hide.
        /// </summary>
        public void Initialize(IVelrevioWorkspaceContext context, Guid BoardId)
        {
            this.context = context;
            this.BoardId = BoardId;
            eventAggregator.GetEvent<ShowLoaderEvent>().Publish(ResourceManager.Current.GetString("loading_data"));
            // StartNew runs BuildWorkChanges off the calling thread; the continuation, which shows
            // a MessageBox and sets the view's DataContext, is handed to
            // SynchronizationContext.UIScheduler.
            System.Threading.Tasks.Task<ChangelogManagerViewModel>.Factory.StartNew(() =>
            {
                ChangelogManagerViewModel result = BuildWorkChanges();
                return result;
            }).ContinueWith((cmVM) =>
            {
                eventAggregator.GetEvent<HideLoaderEvent>().Publish(null);
                // On failure only the innermost exception's message is shown; managerViewModel,
                // the DataContext and the region stay as they were.
                if (cmVM.IsFaulted)
                {
                    MessageBox.Show(Application.Current.MainWindow, cmVM.Exception.GetBaseException().Message, ResourceManager.Current.GetString("attention"));
                    return;
                }
                // The only place the field is assigned; the delete handlers dereference it, so
                // they rely on a load having succeeded.
                managerViewModel = cmVM.Result;
                this.managerView.DataContext = this.managerViewModel;
                regionService.ActivateView(managerView, AWAY_REGION);
            }, SynchronizationContext.UIScheduler);
        }

        public void ActivateChangelogMangerView()
        {
            regionService.ActivateView(managerView, AWAY_REGION);

        }

        /// <summary>
        /// Wires only the close and three delete-all commands to this controller; WorkChanges and
        /// MoveLogs stay null until BuildWorkChanges fills them.
        /// </summary>
        public ChangelogManagerViewModel BuildChangelogManagerViewModel()
        {
            ChangelogManagerViewModel managerViewModel = new ChangelogManagerViewModel();
            managerViewModel.CloseManagerCommand = new DelegateCommand( () => ExecuteCloseManager());
            managerViewModel.DeleteAllMovelogs = new DelegateCommand(() => ExecuteDeleteAllMovelogs());
            managerViewModel.DeleteAllWorkChangelogs = new DelegateCommand(() => ExecuteDeleteAllWorkChangelogs());
            managerViewModel.DeleteAllChangelogs = new DelegateCommand(() => ExecuteDeleteAllChangelogs());
            return managerViewModel;
        }

        /// <summary>
        /// The local managerViewModel is a new instance, not the field; Initialize's continuation
        /// copies it into the field. Work changes are matched through the board's row ids, while
        /// move logs are matched on their own BoardId; both lists are sorted newest first.
        /// </summary>
        public ChangelogManagerViewModel BuildWorkChanges()
        { 
            
            ChangelogManagerViewModel managerViewModel = BuildChangelogManagerViewModel();
            managerViewModel.WorkChanges = new ObservableCollection<WorkChangesViewModel>();

            var rowIds = context.MemoryContext.GetRepository<Board>().Exact(BoardId).Rows.Select(r => r.Id);
            var changes = context.MemoryContext.GetRepository<RemainingWorkChange>().Find(rwc => rowIds.Contains(rwc.RowId)).OrderByDescending(rwc => rwc.Date);
            changes.Do(rwc => managerViewModel.WorkChanges.Add(BuildRemainingWorkChangesViewModel(context.MemoryContext, rwc)));

            managerViewModel.MoveLogs = new ObservableCollection<MoveLogsViewModel>();
            var moveLogs = context.MemoryContext.GetRepository<TaskMoveLog>().Find(a => a.BoardId.Equals(BoardId)).OrderByDescending(a => a.Date);
            moveLogs.Do(tml =>
            {
                MoveLogsViewModel tmlvm = BuildTaskMoveChangeLogViewModel(context.MemoryContext, tml, this.BoardId);
                // Null means the log was rated "0", and such logs are left out.
                if (tmlvm != null)
                    managerViewModel.MoveLogs.Add(tmlvm);
            });

            return managerViewModel;
        }

        /// <summary>
        /// Deltas become text: null or 0 gives null, 3 gives "+3", and -2 gives " -2" with a
        /// leading space. ActionTemplate is 2 when both deltas are non-zero, 1 when only story
        /// points are, 0 when only estimation is, and -1 when neither is; for example
        /// StoryPointChange 0 and EstimationChange 4 give 0. The action texts are empty for null or
        /// 0.
        /// </summary>
        private WorkChangesViewModel BuildRemainingWorkChangesViewModel(Velrevio.Model.Data.IObjectContext context, RemainingWorkChange rwc)
        {
            var taskFind = context.GetRepository<Task>().Find(t => t.Id.Equals(rwc.TaskId));
            // With no matching task the localized unknown_task text is used; with several matches
            // the first is used.
            var taskName = taskFind.Count() > 0 ? taskFind.ElementAt(0).Name : ResourceManager.Current.GetString("unknown_task");
            var wc = new WorkChangesViewModel()
            {
                Id = rwc.Id,
                TaskName = taskName,
                UserName = GetUserName(context, rwc.UserId),
                Date = rwc.Date,
                StoryPointsChange = rwc.StoryPointChange == null || rwc.StoryPointChange == 0 ? null : rwc.StoryPointChange > 0 ? "+" + rwc.StoryPointChange : " -" + (rwc.StoryPointChange * -1),
                EstimationChange = rwc.EstimationChange == null || rwc.EstimationChange == 0 ? null : rwc.EstimationChange > 0 ? "+" + rwc.EstimationChange : " -" + (rwc.EstimationChange * -1),
                ActionTemplate = rwc.StoryPointChange != null && rwc.EstimationChange != null && rwc.StoryPointChange != 0 && rwc.EstimationChange != 0 ? 2 : rwc.StoryPointChange != null && rwc.StoryPointChange != 0 ? 1 : rwc.EstimationChange != null && rwc.EstimationChange != 0 ? 0 : -1,
                EstimationAction = rwc.EstimationChange == null ? "" : rwc.EstimationChange > 0 ? ResourceManager.Current.GetString("estimation_increased") : rwc.EstimationChange < 0 ? ResourceManager.Current.GetString("estimation_decreased") : "",
                StoryPointsAction = rwc.StoryPointChange == null ? "" : rwc.StoryPointChange > 0 ? ResourceManager.Current.GetString("complexity_increased") : rwc.StoryPointChange < 0 ? ResourceManager.Current.GetString("complexity_decreased") : "",
                DeleteWorkChangelog = new DelegateCommand(() => ExecuteDeleteLog(rwc.Id, 1))
            };
            return wc;
        }

        /// <summary>
        /// Action follows the lane ids: both set is a move, only LaneFromId set is a removal, and
        /// no LaneFromId is an addition. A "0" rating returns null.
        /// </summary>
        private MoveLogsViewModel BuildTaskMoveChangeLogViewModel(Velrevio.Model.Data.IObjectContext context, TaskMoveLog tml, Guid BoardId)
        {
            var taskName = context.GetRepository<Task>().GetAll().SingleOrDefault(t => t.Id.Equals(tml.TaskId)) != null ? context.GetRepository<Task>().Single(t => t.Id.Equals(tml.TaskId)).Name : "Unknown task";
            var currentBoard = context.GetRepository<Board>().Exact(BoardId);
            var afterMove = GetMovelogStateAfterMove(tml, currentBoard);
            if (afterMove == "-1" || afterMove == "+1")
            {
                var tmvm = new MoveLogsViewModel()
                {
                    Id = tml.Id,
                    Action = tml.LaneFromId.HasValue ? tml.LaneToId.HasValue ? ResourceManager.Current.GetString("move_operation") : ResourceManager.Current.GetString("task_removed") : ResourceManager.Current.GetString("task_added"),
                    TaskName = taskName,
                    AfterMoveState = afterMove,
                    UserName = GetUserName(context, tml.UserId),
                    Date = tml.Date,
                    DeleteMovelog = new DelegateCommand(() => ExecuteDeleteLog(tml.Id,0))
                };
                return tmvm;
            }
            else
                return null;                  
        }

        /// <summary>
        /// Returns "Firstname Lastname" for the first user with that id, or an empty string when
        /// there is none.
        /// </summary>
        private string GetUserName(Velrevio.Model.Data.IObjectContext context, Guid userId)
        {
            var user = context.GetRepository<User>().Find(u => u.Id.Equals(userId)).FirstOrDefault();
            return user != null ? user.Firstname + " " + user.Lastname : string.Empty;
        }

        private string GetMovelogStateAfterMove(TaskMoveLog tml, Board currentBoard)
        {

            // Target lanes are those with LaneState Closed. If none exist, every lane of the last
            // ordered section counts, which needs at least one section.
            var desiredLaneIds = currentBoard.Sections.SelectMany(s => s.Lanes).Where(l => l.LaneState == (int)LaneState.Closed).Select(l => l.Id).ToList();
            desiredLaneIds = desiredLaneIds.Count == 0 ? currentBoard.OrderedSections.Last().OrderedLanes.Select(l => l.Id).ToList() : desiredLaneIds;
            bool? isLaneFromDesired = null;
            bool? isLaneToDesired = null;
            if (tml.LaneFromId.HasValue)
                isLaneFromDesired = desiredLaneIds.Contains(tml.LaneFromId.Value);
            if (tml.LaneToId.HasValue)
                isLaneToDesired = desiredLaneIds.Contains(tml.LaneToId.Value);
            // A null LaneFromId (added) counts like a target lane, and a null LaneToId (removed)
            // counts like a target lane on the other side. For example, adding to an open lane
            // gives null and false, so "+1". Moving from an open lane into a Closed one gives
            // false and true, so "-1". A move between two Closed lanes, or a removal from a target
            // lane, gives "0".
            var result = (isLaneFromDesired == null || isLaneFromDesired == true) && isLaneToDesired == false ? "+1" :
                   isLaneFromDesired == false && (isLaneToDesired == true || isLaneToDesired == null) ? "-1" : "0";
            return result;
        }

        /// <summary>
        /// Only deactivates; the view and view model stay on this controller, so
        /// ActivateChangelogMangerView shows the same data again.
        /// </summary>
        public void ExecuteCloseManager()
        {
            regionService.DeactivateView(managerView,AWAY_REGION);
        }

        /// <summary>
        /// Any answer but Yes leaves the data untouched. After a Yes, it clears with code 1, the
        /// work-change code, and then empties WorkChanges only.
        /// </summary>
        private void ExecuteDeleteAllChangelogs()
        {
            if (MessageBox.Show(Application.Current.MainWindow, ResourceManager.Current.GetString("message_remove_changelogs"), ResourceManager.Current.GetString("attention"), MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                return;

            new ClearReportingDataCI(context, eventAggregator).Do(BoardId, 1);       
            managerViewModel.WorkChanges.Clear();
        }

        /// <summary>
        /// After confirmation, it clears with code 0, the move-log code, and then empties MoveLogs
        /// so the list matches.
        /// </summary>
        private void ExecuteDeleteAllMovelogs()
        {
            if (MessageBox.Show(Application.Current.MainWindow, ResourceManager.Current.GetString("message_remove_task_data"), ResourceManager.Current.GetString("attention"), MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                return;

            new ClearReportingDataCI(context, eventAggregator).Do(BoardId, 0);
            managerViewModel.MoveLogs.Clear();
        }

        private void ExecuteDeleteAllWorkChangelogs()
        {
            if (MessageBox.Show(Application.Current.MainWindow, ResourceManager.Current.GetString("message_remove_task_changes"), ResourceManager.Current.GetString("attention"), MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                return;

            new ClearReportingDataCI(context, eventAggregator).Do(BoardId, 1);
            managerViewModel.WorkChanges.Clear();
        }

        /// <summary>
        /// flag 1 targets a work change and 0 a move log; other values do nothing. The row leaves
        /// the shown list before DeleteLogDataCI runs, and an id not in the list issues no delete.
        /// SingleOrDefault throws if two rows share the id.
        /// </summary>
        public void ExecuteDeleteLog(Guid changelogId, int flag)
        { 
            if (flag == 1)
            {
                var workChange = managerViewModel.WorkChanges.SingleOrDefault(wc => wc.Id.Equals(changelogId));
                if (workChange != null)
                {
                    managerViewModel.WorkChanges.Remove(workChange);
                    new DeleteLogDataCI(context, eventAggregator).Do(changelogId, flag);
                }
            }
            else if (flag == 0)
            {
                var moveLog = managerViewModel.MoveLogs.SingleOrDefault(ml => ml.Id.Equals(changelogId));
                if (moveLog != null)
                {
                    managerViewModel.MoveLogs.Remove(moveLog);
                    new DeleteLogDataCI(context, eventAggregator).Do(changelogId, flag);
                }
            }     
        }
        
    }
}
