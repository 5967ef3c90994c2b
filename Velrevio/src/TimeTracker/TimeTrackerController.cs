/*
 * Runs the time tracker: it builds the TrackerViewModel on first use, wires its drop, stop, pause
 * and resume commands, and keeps its clock moving from a half-second timer. State changes go out
 * two ways: inside the app as TrackerStateUpdatedEvent, and to other processes through a sync file
 * that TrackerStateHelper writes and a FileSystemWatcher reads back. The sentSyncEvent flag marks
 * this instance's own writes so that their echo is skipped. Changes read from the file are
 * replayed through the Simulate methods, which change the view model without logging time or
 * writing the file again. Stop and pause log the tracked interval as an activity, and a one-second
 * timer saves the tracker state.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Velrevio.AwayDialog;
using Velrevio.BoardModule.ViewModels;
using Velrevio.Common;
using Velrevio.Common.Events;
using Velrevio.Common.Events.TimeTracker;
using Velrevio.Common.Localization;
using Velrevio.Common.Undo;
using Velrevio.Communications;
using Velrevio.Events;
using Velrevio.Inactivity;
using Velrevio.Model;
using Velrevio.Model.Commands.StatisticsCommands;
using Velrevio.Model.Data;
using Velrevio.Model.Events;
using Velrevio.Utils;
using Velrevio.RemainingWorkDialog;
using Velrevio.Common.Utils;

using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;

namespace Velrevio.TimeTracker
{
    public class TimeTrackerController
    {
        private readonly IUnityContainer unity;
        private readonly IEventAggregator eventAggregator;
        private readonly IRegionManager regionManager;
        private readonly InactivityMonitor inactivityMonitor;
        private readonly IAuthenticationProvider authProvider;

        private IVelrevioWorkspaceContext workspaceContext;
        private IVelrevioClientContext localClientContext;

        private TrackerStateHelper trackerStateHelper;
        private FileSystemWatcher fileMonitor;

        /// <summary>
        /// Emptied when the workspace closes.
        /// </summary>
        private ObservableCollection<Model.Task> myTasks = new ObservableCollection<Model.Task>();
        private DispatcherTimer timer = new DispatcherTimer();
        private DispatcherTimer stateBackupTimer = new DispatcherTimer();

        /// <summary>
        /// Last time pushed to the view model by TimerTick, so that CurrentTime is only set when
        /// the clock has moved.
        /// </summary>
        private DateTime lastTick = DateTime.Now;
        private TrackerViewModel trackerViewModel = null;

        /// <summary>
        /// The first read runs Initialize, which builds the view model and starts the watcher,
        /// timers and event subscriptions.
        /// </summary>
        public TrackerViewModel TrackerVM
        {
            get
            {
                if (this.trackerViewModel == null)
                    return this.Initialize();

                return this.trackerViewModel;
                
            }
        }

        /// <summary>
        /// Scheduler of the UI thread, taken in the constructor; TrackerSyncChanged compares
        /// against it to tell whether it must re-post itself.
        /// </summary>
        private TaskScheduler uiScheduler;
        /// <summary>
        /// Set just before this instance writes the sync file, and cleared by the next Changed
        /// event, so that write is not applied back to this instance.
        /// </summary>
        private bool sentSyncEvent = false;
        private Board activeBoard;

        private string lastWorkspaceUrl = string.Empty;

        public TimeTrackerController(IUnityContainer unity, IEventAggregator eventAggregator, IAuthenticationProvider authProvider,
            IRegionManager regionManager, TrackerStateHelper trackerStateHelper, InactivityMonitor inactivityMonitor)
        {
            this.unity = unity;
            this.eventAggregator = eventAggregator;
            this.regionManager = regionManager;
            this.trackerStateHelper = trackerStateHelper;
            this.inactivityMonitor = inactivityMonitor;
            this.authProvider = authProvider;

            // Must be captured here, on the thread that builds the controller, because the watcher
            // raises its events on other threads.
            uiScheduler = SynchronizationContext.UIScheduler;

            // The final argument keeps the subscription strongly referenced, so the handler stays
            // alive without another owner holding it. Before the view model is built there is no
            // state to publish; building it publishes the state.
            this.eventAggregator.GetEvent<OpenBoardEvent>().Subscribe(o => 
            {
                if (this.trackerViewModel != null)
                    PublishTrackerStateAppScope();              
            }, true);
        }

        private TrackerViewModel Initialize()
        {
            // The connection request passes null as its argument.
            this.localClientContext = authProvider.Connect(null);

            // Watches the helper's state folder, but only for last-write changes to statesync.xml;
            // TrackerSyncChanged then checks the full path again.
            this.fileMonitor = new FileSystemWatcher(this.trackerStateHelper.STATE_URL);
            this.fileMonitor.Changed += TrackerSyncChanged;
            this.fileMonitor.Filter = "statesync.xml";
            this.fileMonitor.NotifyFilter = NotifyFilters.LastWrite;
            this.fileMonitor.EnableRaisingEvents = true;

            this.eventAggregator.GetEvent<AwayWindowClosedEvent>().Subscribe(this.AwayWindowClosedHandler);

            // The view model has to exist before the timers start and before
            // PublishTrackerStateAppScope runs, since both read it.
            var viewModel = this.GenerateViewModel();

            this.timer.Tick += TimerTick;
            // The clock refreshes every half second; the state is saved once per second.
            this.timer.Interval = TimeSpan.FromMilliseconds(500.0);
            this.timer.Start();

            this.stateBackupTimer.Tick += SaveTrackerState;
            this.stateBackupTimer.Interval = TimeSpan.FromSeconds(1.0);
            this.stateBackupTimer.Start();

            this.PublishTrackerStateAppScope();

            this.eventAggregator.GetEvent<WorkspaceOpenedEvent>().Subscribe(WorkspaceLoaded);
            this.eventAggregator.GetEvent<WorkspaceClosedEvent>().Subscribe(o => this.WoskpaceClosed());
            // Strongly referenced subscription; a context that is not a Board leaves activeBoard
            // null.
            this.eventAggregator.GetEvent<CommandStackSetContextEvent>().Subscribe(b => this.BoardActivated(b as Board), true);
            // Deletions are handled on the UI thread, because stopping may show a message box or a
            // dialog.
            this.eventAggregator.GetEvent<TaskDeletedEvent>().Subscribe(this.TaskDeletedEventHandler, ThreadOption.UIThread);

            this.eventAggregator.GetEvent<TaskStartedTrackingEvent>().Subscribe(
                this.StartTrackingByEvent);

            this.eventAggregator.GetEvent<TaskPauseTrackingEvent>().Subscribe(o => this.ExecutePauseCommand());
            this.eventAggregator.GetEvent<TaskResumeTrackingEvent>().Subscribe(o => this.ExecuteResumeCommand());
            this.eventAggregator.GetEvent<TaskStopTrackingEvent>().Subscribe(o => this.ExecuteStopCommand());
            return viewModel;
        }


        public string GetTrackedTaskTitle()
        {
            if (trackerViewModel != null && trackerViewModel.ActiveTask != null)
                return trackerViewModel.ActiveTask.Name;
            else
                return string.Empty;
        }

        private void BoardActivated(Board b)
        {
            this.activeBoard = b;
        }

        /// <summary>
        /// Raised on a file system watcher thread whenever the sync file is written, and handed on
        /// to the UI thread, where the change is applied.
        /// </summary>
        private void TrackerSyncChanged(object sender, FileSystemEventArgs e)
        {
            // Watcher callbacks arrive off the UI thread, so the handler queues itself on the UI
            // scheduler and returns; the second run passes this check.
            if (TaskScheduler.Current != this.uiScheduler)
            {
                System.Threading.Tasks.Task.Factory.StartNew(() => TrackerSyncChanged(sender, e), System.Threading.CancellationToken.None, TaskCreationOptions.None, this.uiScheduler);
                return;
            }

            // Makes WPF ask every command's CanExecute again, so the buttons reflect the changed
            // tracker state.
            CommandManager.InvalidateRequerySuggested();

            if (!e.FullPath.Equals(this.trackerStateHelper.STATE_SYNC_FILE))
                return;

            if (this.trackerViewModel == null)
                return;

            // prevents canceling own sync event.
            if (this.sentSyncEvent)
            {
                this.sentSyncEvent = false;
                return;
            }

            // Reads the state written by another instance; the workspace URL is taken over
            // whatever the status is.
            var stateSync = trackerStateHelper.UpdateFromStateSyncContext();

            this.trackerViewModel.TaskWorkspaceUrl = stateSync.WorkspaceUrl;


            // A status outside these three cases changes nothing except the workspace URL.
            switch (stateSync.Status)
            {
                case TrackerState.Tracking:
                    this.SimulateStartTracking(stateSync.TaskId, stateSync.TaskName);
                    break;
                case TrackerState.Paused:
                    this.SimulatePauseTracker();
                    // A pause or stop elsewhere has logged an activity there, so listeners are
                    // told to reload that task's activities.
                    this.eventAggregator.GetEvent<ActivitiesUpdatedEvent>().Publish(stateSync.TaskId);
                    break;
                case TrackerState.Stopped:
                    this.SimulateStopTracker();
                    this.eventAggregator.GetEvent<ActivitiesUpdatedEvent>().Publish(stateSync.TaskId);
                    break;
            }
            CommandManager.InvalidateRequerySuggested();
        }

        private void TaskDeletedEventHandler(Guid taskId)
        {
            // Only a deletion of the task being tracked stops, and so logs, the tracker.
            if (this.trackerViewModel.ActiveTask != null && this.trackerViewModel.ActiveTask.Id.Equals(taskId))
                this.ExecuteStopCommand();
        }

        private void WorkspaceLoaded(IVelrevioWorkspaceContext context)
        {

            this.workspaceContext = context;

            // While tracking, the task's workspace is kept as the previous one before the new
            // workspace takes over.
            if (this.trackerViewModel.IsTracking)
                this.trackerViewModel.PreviousWorkspaceUrl = this.trackerViewModel.TaskWorkspaceUrl;
        }

        private bool FilterMyTasks(TaskReference taskRef)
        {
            // True only when every link from the reference to its task, lane and row is present,
            // the task is assigned to the current user, the lane is shown in My Tasks and the row
            // is not hidden; workspaceContext must be set when the early checks pass.
            if (taskRef != null && taskRef.TaskId != null && taskRef.Task != null &&
                taskRef.Task.AssignedTo != null
                && workspaceContext.ClientContext.CurrentUser.Id.Equals(taskRef.Task.AssignedTo.UserId)
                && taskRef.Column != null && taskRef.Column.Lane != null
                && taskRef.Column.Lane.ShowInMyTasks && taskRef.SectionRow != null && taskRef.SectionRow.Row != null && !taskRef.SectionRow.Row.IsHidden)
                return true;

            else
                return false;
        }

        private void WoskpaceClosed()
        {
            // After this, stop, pause and resume no longer write the sync file, and logging goes
            // through a temporary context.
            this.myTasks.Clear();
            this.activeBoard = null;
            this.workspaceContext = null;
        }

        private void TimerTick(object sender, EventArgs e)
        {
            var currentTime = DateTime.Now;

            // Skips the view model update when the clock reads the same as on the last tick.
            if (this.trackerViewModel != null && currentTime != this.lastTick)
            {
                this.trackerViewModel.CurrentTime = currentTime;
                this.lastTick = currentTime;
            }
        }

        private void SaveTrackerState(object sender, EventArgs e)
        {
            // While tracking, state is saved on every tick. When not tracking, it is saved once
            // and then IsStateSaved stays true, so the idle tracker stops writing.
            if (!this.trackerViewModel.IsTracking && this.trackerViewModel.IsStateSaved)
                return;

            this.trackerViewModel.IsStateSaved = true;
            // The sync watcher handler is detached for the length of the save call and attached
            // again afterwards.
            this.fileMonitor.Changed -= this.TrackerSyncChanged;
            this.trackerStateHelper.SaveTrackerState(this.trackerViewModel);
            this.fileMonitor.Changed += this.TrackerSyncChanged;
        }

        private void SimulateStopTracker()
        {
            // Unlike ExecuteStopCommand, this logs no activity and writes no sync file, because
            // the other instance already did both.
            this.trackerViewModel.Clear();
            this.PublishTrackerStateAppScope();
            this.inactivityMonitor.StopMonitor();
        }

        private void SimulatePauseTracker()
        {
            this.trackerViewModel.IsTracking = false;
            // Same pause steps as ExecutePauseCommand, but with no activity logged and no sync
            // write.
            this.trackerViewModel.TimeOffset = this.trackerViewModel.CurrentTime;
            this.trackerViewModel.StartTime = null;
            this.PublishTrackerStateAppScope();
            this.inactivityMonitor.StopMonitor();
        }

        private void SimulateStartTracking(Guid taskId, string taskName)
        {
            // A stub task that holds only the id and name carried by the sync file.
            var task = new Velrevio.Model.Task()
            {
                Id = taskId,
                Name = taskName
            };

            this.inactivityMonitor.StartMonitor();
            this.trackerViewModel.StartTracking(task);
            this.PublishTrackerStateAppScope();
            this.trackerViewModel.ClosePickTaskRequest.Raise(null);
        }

        private TrackerViewModel GenerateViewModel()
        {
            this.trackerViewModel = this.unity.Resolve<TrackerViewModel>();
            // Each command's CanExecute is asked again when TrackerSyncChanged invalidates the
            // requery.
            this.trackerViewModel.DropCommand = new Common.Command<object>(o => this.ExecuteDropCommand(o), this.CanExecuteDropCommand);
            this.trackerViewModel.StopCommand = new Common.Command<object>(o => this.ExecuteStopCommand(), this.CanExecuteStopCommand);
            this.trackerViewModel.PauseCommand = new Common.Command<object>(o => this.ExecutePauseCommand(), this.CanExecutePauseCommand);
            this.trackerViewModel.ResumeCommand = new Common.Command<object>(o => this.ExecuteResumeCommand(), this.CanExecuteResumeCommand);
            this.trackerViewModel.FocusTaskCommand = new Command<Guid?>(this.ExecuteFocusTaskCommand);

            this.trackerViewModel.OpenVelrevioCommand = new Common.Command<object>(o =>
            {
                Application.Current.MainWindow.WindowState = WindowState.Normal;
                this.trackerViewModel.ClosePickTaskRequest.Raise(null);
            });

            // The helper may replace the view model with one restored from saved state, so the
            // field is reassigned.
            trackerViewModel = this.trackerStateHelper.RestoreTrackerViewModel(trackerViewModel);

            if (this.trackerViewModel != null && this.trackerViewModel.ActiveTask != null && this.trackerViewModel.IsTracking)
            {
                // A tracker restored as tracking whose TimeOffset is older than InactivityTimeout
                // seconds counts as away. For example, a timeout of 300 and an offset from 10
                // minutes ago give 600 > 300, so the away flow starts from that offset instead of
                // the monitor.
                if (trackerViewModel.TimeOffset.HasValue &&
                    (DateTime.Now - trackerViewModel.TimeOffset.Value).TotalSeconds > UserSettings.InactivityTimeout)
                {
                    eventAggregator.GetEvent<AwayOnFreshStartEvent>().Publish(null);
                    eventAggregator.GetEvent<InactivityEvent>().Publish(trackerViewModel.TimeOffset.Value);
                }
                else
                    this.inactivityMonitor.StartMonitor();
            }

            return this.trackerViewModel;
        }

        #region trackerState publishing

        /// <summary>
        /// Lets in-app listeners know the current tracking flag and task. With no active task,
        /// TaskId stays a default Guid and HasActiveTask is false.
        /// </summary>
        private void PublishTrackerStateAppScope()
        {
            bool activeTask;
            Guid taskId = new Guid();
            if (this.trackerViewModel.ActiveTask != null)
            {
                activeTask = true;
                taskId = this.trackerViewModel.ActiveTask.Id;
            }
            else
                activeTask = false;

            var evData = new TrackerStateUpdatedEventData()
            {
                IsTracking = this.trackerViewModel.IsTracking,
                HasActiveTask = activeTask,
                TaskId = taskId
            };

            this.eventAggregator.GetEvent<TrackerStateUpdatedEvent>().Publish(evData);
        }

        /// <summary>
        /// Every command path writes the sync file through here, so its own write is marked first.
        /// </summary>
        private void MarkAndPublishTrackerStateOSScope(TrackerState state, Guid taskId, string taskName, string workspaceUrl)
        {
            this.sentSyncEvent = true;
            this.PublishTrackerStateOSScope(state, taskId, taskName, workspaceUrl);
        }

        private void PublishTrackerStateOSScope(TrackerState state, Guid taskId, string taskName, string workspaceUrl)
        {
            TrackerSyncStateArgs sync = new TrackerSyncStateArgs()
            {
                Status = state,
                TaskId = taskId,
                TaskName = taskName,
                WorkspaceUrl = workspaceUrl
            };

            // The watcher stays attached, so the echo of this write reaches TrackerSyncChanged and
            // clears the self-sync flag there.
            trackerStateHelper.PublishStateUpdate(sync);
        }


        #endregion

        #region Commands

        /// <summary>
        /// Creates a logged activity for the tracked time of the active task.
        /// </summary>
        private void LogActivity()
        {
            // The time is logged only when the task has a StartTime and TrackedTime. The seconds
            // are truncated by the cast, so 90.7 s logs as 90.
            var task = this.trackerViewModel.ActiveTask;

            if (task == null)
                return;

            if (this.trackerViewModel.StartTime != null && this.trackerViewModel.TrackedTime != null)
                this.ExecuteLogActivityCI(trackerViewModel.ActiveTask.Id, trackerViewModel.ActiveTask.Name,
                    this.trackerViewModel.StartTime.Value,
                    (int)this.trackerViewModel.TrackedTime.Value.TotalSeconds, this.trackerViewModel.CurrentTime);

            // Runs whenever a task is active, whether or not anything was logged.
            this.inactivityMonitor.StopMonitor();
        }

        private void ExecuteLogActivityCI(Guid id, string taskName, DateTime startTime, int totalSeconds, DateTime currentTime)
        {
            // A negative duration is ignored and logs nothing.
            if (totalSeconds < 0)
                return;
            
            // When the task is missing from the open workspace, for example because tracking
            // started in another workspace, a temporary context is connected to the task's
            // workspace. It is kept as the current context only while no workspace is open.
            if (this.workspaceContext == null || this.workspaceContext.MemoryContext
                            .GetRepository<Model.Task>()
                            .Find(m => m.Id.Equals(trackerViewModel.ActiveTask.Id)).Count() < 1)
            {
                //temp context for task from open workspace
                var tempContext = new VelrevioWorkspaceContext(this.unity, this.eventAggregator);
                // Blocks the calling thread until the task's workspace is connected.
                tempContext.Connect(trackerViewModel.TaskWorkspaceUrl, true).Wait();
                if (this.workspaceContext == null)
                    this.workspaceContext = tempContext;

                // If the task is not found there, or the context is not connected, no activity is
                // written and no event is published.
                if (tempContext.MemoryContext
                            .GetRepository<Model.Task>()
                            .Find(m => m.Id.Equals(trackerViewModel.ActiveTask.Id)).Count() >= 1)
                {
                    if (tempContext.ClientContext.IsConnected && tempContext.Connected)
                    {
                        var cmdAddActivity = new AddLoggedActivityCI(tempContext, eventAggregator);

                        cmdAddActivity.Do(
                          id, taskName, startTime, totalSeconds, currentTime, tempContext.ClientContext.ServerUrl);

                        this.eventAggregator.GetEvent<ActivitiesUpdatedEvent>().Publish(trackerViewModel.ActiveTask.Id);
                    }
                }
            }
            else
            {
                var cmdAddActivity = new AddLoggedActivityCI(this.workspaceContext, eventAggregator);

                cmdAddActivity.Do(
                    id, taskName, startTime, totalSeconds, currentTime, this.workspaceContext.ClientContext.ServerUrl);

                this.eventAggregator.GetEvent<ActivitiesUpdatedEvent>().Publish(trackerViewModel.ActiveTask.Id);
            }
        }

        private void ExecuteFocusTaskCommand(Guid? id)
        {
            if (id != null)
                this.eventAggregator.GetEvent<ActivateTaskEvent>().Publish(id.Value);
        }

        private void ExecuteDropCommand(object taskViewModel)
        {
            // Looks the dropped task up by id in the open workspace; workspaceContext must be set.
            // An unknown id leaves the tracker unchanged.
            var task = this.workspaceContext.MemoryContext.GetRepository<Model.Task>().Find(t => t.Id.Equals(((TaskViewModel)taskViewModel).Id)).FirstOrDefault();

            if (task == null)
                return;

            this.StartTrackingTask(task);
            AnalyticsHelper.Current.LogEvent("Workspace", "Workspace/TimeTrack/DropOnClock");
            this.PublishTrackerStateAppScope();

            if (this.workspaceContext != null)
                this.MarkAndPublishTrackerStateOSScope(TrackerState.Tracking, task.Id, task.Name, this.workspaceContext.WorkspaceUrl);
            
            trackerViewModel.TaskWorkspaceUrl = this.workspaceContext.WorkspaceUrl;
        }

        private void StartTrackingTask(Model.Task task)
        {
            // Stopping first logs the time of the previous task, so switching tasks by drop or
            // event never merges two tasks' time.
            if (this.trackerViewModel.ActiveTask != null)
                this.ExecuteStopCommand();

            this.trackerViewModel.TaskWorkspaceUrl = workspaceContext.WorkspaceUrl;
            this.inactivityMonitor.StartMonitor();
            this.trackerViewModel.TaskWorkspaceUrl = workspaceContext.WorkspaceUrl;
            this.trackerViewModel.StartTracking(task);

            this.trackerViewModel.ClosePickTaskRequest.Raise(null);
        }

        private bool CanExecuteDropCommand(object taskViewModel)
        {
            var taskVm = taskViewModel as TaskViewModel;

            // Placeholder tasks, recognised by the new-task name, cannot be dropped onto the
            // clock.
            if (taskVm != null && this.trackerViewModel != null && taskVm.Name != Model.Task.NewTaskName)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Logs the tracked time and clears the tracker.
        /// </summary>
        private void ExecuteStopCommand()
        {
            // A paused tracker already logged its time when it was paused, so only the inactivity
            // monitor is stopped.
            if (this.trackerViewModel.IsTracking)
            {
                try
                {
                    this.LogActivity();
                }
                catch (Exception)
                {
                    // If logging fails, answering No leaves the tracker unchanged; Yes goes on to
                    // clear it without logging.
                    if (MessageBox.Show(ResourceManager.Current.GetString("cannot_connect_server_workspace"), ResourceManager.Current.GetString("attention"),
                                           MessageBoxButton.YesNo) == MessageBoxResult.No)
                        return;
                }
            }
            else
                this.inactivityMonitor.StopMonitor();

            if (this.workspaceContext != null)
                this.MarkAndPublishTrackerStateOSScope(TrackerState.Stopped, this.trackerViewModel.ActiveTask.Id,
                    this.trackerViewModel.ActiveTask.Name, this.workspaceContext.WorkspaceUrl);

            // The dialog is shown before Clear, because it needs the id of the active task.
            if (UserSettings.ShowEstimationDialogAfterTrackingStopped && this.workspaceContext != null)
            {
                var remainingWork = this.unity.Resolve<RemainingWorkDialogController>();
                remainingWork.SetContext(this.workspaceContext, true);
                remainingWork.ShowRemainingWorkDialog(this.trackerViewModel.ActiveTask.Id);
            }

            this.trackerViewModel.Clear();
            this.PublishTrackerStateAppScope();
        }

        private bool CanExecuteStopCommand(object sender)
        {
            if (this.trackerViewModel != null && this.trackerViewModel.ActiveTask != null)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Sets IsTracking to false.
        /// </summary>
        private void ExecutePauseCommand()
        {
            // Logging has to come before StartTime is cleared, since LogActivity only logs while
            // StartTime is set. The frozen CurrentTime becomes TimeOffset.
            this.LogActivity();
            this.trackerViewModel.IsTracking = false;
            this.trackerViewModel.TimeOffset = this.trackerViewModel.CurrentTime;
            this.trackerViewModel.StartTime = null;
            this.PublishTrackerStateAppScope();
            Guid activeTaskId = this.trackerViewModel.ActiveTask != null ? this.trackerViewModel.ActiveTask.Id : Guid.Empty;
            string activeTaskName = this.trackerViewModel.ActiveTask != null ? this.trackerViewModel.ActiveTask.Name : string.Empty;

            if (this.workspaceContext != null)
                this.MarkAndPublishTrackerStateOSScope(TrackerState.Paused, activeTaskId, activeTaskName, this.workspaceContext != null ?
                this.workspaceContext.WorkspaceUrl : trackerViewModel.TaskWorkspaceUrl);

        }

        private bool CanExecutePauseCommand(object sender)
        {
            if (this.trackerViewModel != null && this.trackerViewModel.IsTracking)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Tracking restarts from the current clock value; earlier time was logged at the pause.
        /// </summary>
        private void ExecuteResumeCommand()
        {
            DateTime currentTime = DateTime.Now;
            this.trackerViewModel.IsTracking = true;
            this.trackerViewModel.StartTime = this.trackerViewModel.CurrentTime;
            this.PublishTrackerStateAppScope();
            this.inactivityMonitor.StartMonitor();

            if (this.workspaceContext != null)
                this.MarkAndPublishTrackerStateOSScope(TrackerState.Tracking, this.trackerViewModel.ActiveTask.Id,
                    this.trackerViewModel.ActiveTask.Name, this.workspaceContext.WorkspaceUrl);

        }

        private bool CanExecuteResumeCommand(object sender)
        {
            if (this.trackerViewModel != null && !this.trackerViewModel.IsTracking
                && this.trackerViewModel.ActiveTask != null)
                return true;
            else
                return false;
        }

        #endregion Commands

        #region EventHandlers

        /// <summary>
        /// The payload must be a Model.Task, and a workspace must be open, because its URL is read
        /// unchecked.
        /// </summary>
        private void StartTrackingByEvent(object o)
        {
            AnalyticsHelper.Current.LogEvent("Workspace", "Workspace/TimeTrack/ByEvent");
            var task = (Model.Task)o;
            this.StartTrackingTask(task);
            this.PublishTrackerStateAppScope();
            this.MarkAndPublishTrackerStateOSScope(TrackerState.Tracking, task.Id, task.Name, this.workspaceContext.WorkspaceUrl);
        }

        private void AwayWindowClosedHandler(AwayWindowClosedEventData data)
        {
            // Continuing and counting the away time as part of the task needs no change; the
            // tracker keeps running.
            if (data.ContinueTracking && data.AwayOption == AwayOption.PartOfTask)
            {
                return;
            }

            // Counting the time as part of the task but not continuing stops the tracker and logs
            // the whole interval.
            if (data.AwayOption == AwayOption.PartOfTask)
                this.ExecuteStopCommand();

            // An option that is neither PartOfTask nor Break leaves the tracker as it is.
            if (data.AwayOption == AwayOption.Break)
            {
                //freeze tracker
                timer.Stop();
                // The clock is frozen so that TimerTick cannot overwrite the rewound time. An
                // unset CurrentTime falls back to now. For example, 10:30 minus a 20-minute break
                // gives 10:10, which the pause then stores as TimeOffset.
                this.trackerViewModel.CurrentTime = ((this.trackerViewModel.CurrentTime <= DateTime.MinValue) ? DateTime.Now : this.trackerViewModel.CurrentTime).Subtract(data.TimeOffsetToRemoveFromTracker);
                this.ExecutePauseCommand();
                timer.Start();

                if (data.ContinueTracking)
                {
                    // Tracking resumes from now, so the break stays out of the tracked time.
                    this.trackerViewModel.CurrentTime = DateTime.Now;
                    this.ExecuteResumeCommand();
                }
            }
        }

        #endregion EventHandlers

        /// <summary>
        /// Runs only when the garbage collector finalizes the controller; it stops both timers and
        /// the monitor and releases the watcher.
        /// </summary>
        ~TimeTrackerController()
        {
            timer.Stop();
            stateBackupTimer.Stop();
            inactivityMonitor.StopMonitor();

            if (this.fileMonitor != null)
            {
                this.fileMonitor.Changed -= this.TrackerSyncChanged;
                this.fileMonitor.Dispose();
            }
        }

    }
}
