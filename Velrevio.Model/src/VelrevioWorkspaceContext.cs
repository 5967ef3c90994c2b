/*
 * Connects the client to one workspace and keeps an in-memory copy of it in step with the server.
 * Connect authenticates through the authentication provider, checks the user's permission level
 * and builds the memory context and dispatchers. It then runs LoadWorkspaceAsync on a pool thread,
 * which opens the session, downloads the workspace and copies it into memory, leaving archived
 * references and timeline data to a background task. Commands this client sends wait in
 * pendingCommands until both the server result (PendingCompleted) and the bounce-back notification
 * carrying this session's id have arrived; notifications from other sessions are replayed through
 * the command dispatchers on the UI scheduler. A lost connection is retried in up to four attempts
 * before WorkspaceConnectionLostEvent is published, and a system suspend ends the session without
 * retrying.
 */
using Velrevio.Common;
using Velrevio.Common.Events;
using Velrevio.Common.Localization;
using Velrevio.Common.Utils;
using Velrevio.Communications.Client;
using System.Collections.Generic;
using Velrevio.Model.Commands;
using Velrevio.Model.Data;
using Velrevio.Model.Exceptions;
using Velrevio.Model.Queries;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;
using Microsoft.Win32;
using System;
using System.Data.Services.Client;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using System.Windows;

namespace Velrevio.Model
{
    /// <summary>
    /// The guarded properties below throw InvalidOperationException until connected is true.
    /// Connect sets it before the load starts, and a failed load clears it again.
    /// </summary>
    public class VelrevioWorkspaceContext : IVelrevioWorkspaceContext
    {
        private readonly IUnityContainer _container;
        private readonly IEventAggregator _eventAggregator;
        private readonly IAuthenticationProvider _authProvider;
        /// <summary>
        /// Captured at construction. The notification handlers post their work to this scheduler,
        /// so pendingCommands and the memory model are touched from the UI context.
        /// </summary>
        private readonly TaskScheduler _uiScheduler;

        /// <summary>
        /// Tokens from the notification subscriptions made in LoadWorkspaceAsync, which Disconnect
        /// uses to unsubscribe. They stay unset when the server URL is empty.
        /// </summary>
        private SubscriptionToken CommandNotificationToken;
        private SubscriptionToken CommandUndoNotificationToken;

        private string workspaceUrl;
        private IVelrevioClientContext clientContext;
        private Workspace workspace;

        /// <summary>
        /// Signalled once the core model is in memory. The notification handlers wait up to 10
        /// seconds on it, so notifications that arrive during the load are held back; if it is
        /// never signalled, each notification is still processed after its 10-second wait.
        /// </summary>
        private ManualResetEvent _loadHandle = new ManualResetEvent(false);
        /// <summary>
        /// Set when Reconnect has used up all its attempts, so sessionClient_ConnectionLost
        /// terminates instead of retrying again. A successful reconnect and each new load clear it.
        /// </summary>
        private Boolean _connectionRetried;
        /// <summary>
        /// Set by OnPowerChange on suspend, so connection-loss handling skips reconnecting.
        /// TerminateConnectionUI clears it.
        /// </summary>
        private Boolean _isSuspending;

        /// <summary>
        /// Server session for the workspace; stays null when the server URL is empty. Reconnect
        /// replaces it with a new instance on each attempt.
        /// </summary>
        private ISessionClient sessionClient = null;
        private bool connected = false;
        private IObjectContext memoryContext = null;
        private ICommandDispatcher memoryCommandDispatcher = null;
        private ICommandItemDispatcher commandItemDispatcher = null;

        /// <summary>
        /// The authentication provider is resolved here, so it must be registered in the container
        /// before this context is created.
        /// </summary>
        public VelrevioWorkspaceContext(IUnityContainer container, IEventAggregator eventAggregator)
        {
            _container = container;
            _eventAggregator = eventAggregator;
            _authProvider = _container.Resolve<IAuthenticationProvider>();
            _uiScheduler = Velrevio.Common.SynchronizationContext.UIScheduler;
        }

        public bool Connected
        {
            get { return connected; }
        }

        public bool IsLocalWorkspace
        {
            get
            {
                if (!connected)
                    throw new InvalidOperationException("IsLocalWorkspace called before VelrevioWorkspaceContext.Connect.");
                return workspaceUrl.Contains("local://");
            }
        }

        /// <summary>
        /// Not guarded by connected. Picks the member whose UserId equals the authenticated user's
        /// Id and yields null when none matches.
        /// </summary>
        public WorkspaceMember CurrentWorkspaceMember
        {
            get
            {
                return memoryContext.GetRepository<WorkspaceMember>().
                                        FirstOrDefault(m => m.UserId == clientContext.CurrentUser.Id);
            }
        }

        /// <summary>
        /// Connects without demanding a valid user.
        /// </summary>
        public Task<Exception> Connect(String workspaceUrl)
        {
            return Connect(workspaceUrl, requireValidUser:false);
        }

        /// <summary>
        /// Returns null when authentication yields no client context or permissions refuse access.
        /// Otherwise it returns whatever LoadWorkspaceAsync returns, which is null on success.
        /// </summary>
        public async Task<Exception> Connect(String workspaceUrl, bool requireValidUser)
        {
            // Both parts come from the same URL. An empty server part makes LoadWorkspaceAsync
            // skip the session and notification setup.
            var serverUrl = WorkspaceUrlHelper.GetServerUrl(workspaceUrl);
            var workspaceName = WorkspaceUrlHelper.GetWorkspaceName(workspaceUrl);

            this.workspaceUrl = workspaceUrl;
            //authenticate the user on the server. 
            clientContext = _authProvider.Connect(serverUrl,requireValidUser);
            // A null client context stops the connect before anything is loaded, and connected is
            // not touched.
            if (clientContext == null)
                return null;
            //we are authenticated. Let's check if the user has access to the workspace
            var permissionLevel = PermissionLevel.None;
            // This object context serves only the permission check and is disposed afterwards; the
            // load opens its own.
            using (var context = clientContext.GetObjectContext())
            {
                // The numeric result is cast to PermissionLevel and then compared by its ordering
                // below.
                permissionLevel = (PermissionLevel)new GetWorkspacePermissionLevelQuery().GetWorkspacePermissionLevel(context, workspaceName, clientContext.CurrentUser.Id, clientContext.DefaultAdmin);
                this._eventAggregator.GetEvent<TraceEvent>().Publish(String.Format("User permission level on workspace: {0}", permissionLevel));
                // Levels from Observer up to just below Member are refused with a message box.
                // Levels at Owner or above continue and also raise ActivatedByAdminEvent, and all
                // other levels continue without it.
                if (permissionLevel >= PermissionLevel.Observer && permissionLevel < PermissionLevel.Member)
                {
                    MessageBox.Show(ResourceManager.Current.GetString("no_permissions_workspace"), ResourceManager.Current.GetString("unauthorized"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return null;
                }
                else if (permissionLevel >= PermissionLevel.Owner)
                {
                    this._eventAggregator.GetEvent<ActivatedByAdminEvent>().Publish(null);
                }
            }
            //we are connected to a workspace, it's time for us to create the memory repo.
            this._eventAggregator.GetEvent<TraceEvent>().Publish(String.Format("Successfully connected to: {0}...", workspaceUrl));
            // Memory context keyed by the workspace URL; everything downloaded later is copied
            // into it.
            memoryContext = new WorkspaceMemoryContext(workspaceUrl);
            //we need the memory command dispatcher to process the commands that we recieve
            memoryCommandDispatcher = new LocalCommandDispatcher(_container, () => memoryContext);
            // Receives this context, so it can reach the guarded properties and the
            // pending-command methods.
            commandItemDispatcher = new CommandItemDispatcher(_container, this);
            //now we are connected and we can load the workspace
            connected = true;
            // LoadWorkspaceAsync is synchronous and blocks on downloads, so it runs on a pool
            // thread. ConfigureAwait(false) keeps the rest of Connect off the caller's context.
            var exception =  await System.Threading.Tasks.Task.Run(() => LoadWorkspaceAsync(serverUrl, workspaceName)).ConfigureAwait(false);
            return exception;
        }

        public void Disconnect()
        {
            // Tears down the permission state that PermissionsSingleton.Init set up at the end of
            // a successful load.
            PermissionsSingleton.Disconnect(_eventAggregator);
            // LoadWorkspaceAsync subscribed on the container-resolved aggregator, so the tokens
            // are removed from that same instance.
            var eventAggregator = _container.Resolve<IEventAggregator>();
            eventAggregator.GetEvent<CommandNotificationEvent>().Unsubscribe(CommandNotificationToken);
            eventAggregator.GetEvent<CommandUndoNotificationEvent>().Unsubscribe(CommandUndoNotificationToken);
            // The session is only closed while still connected. After a terminated connection,
            // TerminateConnectionUI has already removed the ConnectionLost handler.
            if (sessionClient != null && sessionClient.IsConnected)
            {
                sessionClient.Disconnect();
                sessionClient.ConnectionLost -= sessionClient_ConnectionLost;
            }
            SystemEvents.PowerModeChanged -= OnPowerChange;
        }

        public IObjectContext MemoryContext
        {
            get
            {
                if (!connected)
                    throw new InvalidOperationException("MemoryContext called before VelrevioWorkspaceContext.Connect.");
                return memoryContext;
            }
        }

        public ICommandDispatcher MemoryCommandDispatcher
        {
            get
            {
                if (!connected)
                    throw new InvalidOperationException("MemoryCommandDispatcher called before VelrevioWorkspaceContext.Connect.");
                return memoryCommandDispatcher;
            }
        }

        public ICommandItemDispatcher CommandItemDispatcher
        {
            get
            {
                if (!connected)
                    throw new InvalidOperationException("CommandItemDispatcher called before VelrevioWorkspaceContext.Connect.");
                return commandItemDispatcher;
            }
        }

        public String WorkspaceUrl
        {
            get
            {
                if (!connected)
                    throw new InvalidOperationException("WorkspaceUrl called before VelrevioWorkspaceContext.Connect.");
                return workspaceUrl;
            }
        }

        public IVelrevioClientContext ClientContext
        {
            get
            {
                if (!connected)
                    throw new InvalidOperationException("ClientContext called before VelrevioWorkspaceContext.Connect.");
                return clientContext;
            }
        }

        public Workspace Workspace
        {
            get
            {
                if (!connected)
                    throw new InvalidOperationException("Workspace called before VelrevioWorkspaceContext.Connect.");
                return workspace;
            }
        }

        /// <summary>
        /// Runs on a pool thread from Connect and returns its failure rather than throwing it. It
        /// opens the session and subscriptions when a server URL is present, downloads the
        /// workspace and copies it with its tasks, activities and groups into memory. It then
        /// resolves late bindings, initialises permissions, starts a background task for archived
        /// references and timeline data, and signals _loadHandle.
        /// </summary>
        private Exception LoadWorkspaceAsync(string serverUrl, string workspaceName)
        {
            var eventAggregator = _container.Resolve<IEventAggregator>();
            // Each load starts with a fresh retry allowance for connection loss.
            this._connectionRetried = false;

            if (!String.IsNullOrEmpty(serverUrl))
            {
                // The false argument is Prism's keepSubscriberReferenceAlive, so the aggregator
                // holds only a weak reference to the handler. The handlers run on the publishing
                // thread, which is why they can block on _loadHandle before passing work to the UI
                // scheduler.
                CommandNotificationToken = eventAggregator.GetEvent<CommandNotificationEvent>()
                  .Subscribe(CommandNotificationReceivedInSync, false);
                CommandUndoNotificationToken = eventAggregator.GetEvent<CommandUndoNotificationEvent>()
                  .Subscribe(CommandUndoNotificationReceivedInSync, false);

                var s_factory = _container.Resolve<IServiceAgentFactory>();
                sessionClient = s_factory.GetService<ISessionClient>(clientContext.ServerUrl, this._authProvider.GetNetworkCredential());
                var args = new Dictionary<String, Object>();
                args["workspaceName"] = workspaceName;
                // Opens the session for the named workspace. Its Id becomes the client context's
                // SessionId below, and notifications carrying that Id are treated as bounce-backs
                // of this client's own commands.
                sessionClient.Connect("user", args);

                // Attached after Connect returns, so a loss during the connect call itself does
                // not reach the handler.
                sessionClient.ConnectionLost += sessionClient_ConnectionLost;

                clientContext.SessionId = sessionClient.Id;
                // OnPowerChange turns a suspend into a connection loss; Disconnect detaches this
                // handler again.
                SystemEvents.PowerModeChanged += OnPowerChange;
            }

            // Used only for elapsed seconds in trace messages, rounded to one decimal, so 3.46 s
            // shows as 3.5.
            var sw = new Stopwatch();
            sw.Start();
            // The download queries below share this one object context.
            using (var context = clientContext.GetObjectContext())
            {
                try
                {
                    Workspace workspace = null;
                    // The same ModelCopy and binding context serve every copy step here and in the
                    // background task.
                    var lateBindingContext = new LateBindingContext();
                    var copy = new ModelCopy(memoryContext, lateBindingContext);
                    // The flag picks the workspace query here. Together with a non-empty server
                    // URL, it also decides whether tasks and activities are downloaded in parallel
                    // below.
                    if (this.clientContext.SupportsNewTasksQuery)
                    {
                        workspace = new GetOnlyWorkspaceJsonQuery().GetOnlyWorkspace(context, clientContext, workspaceName);
                    }
                    else
                    {
                        workspace = new GetWorkspaceJsonQuery().GetWorkspace(context, clientContext, workspaceName);
                    }
                    if (workspace == null)
                    {
                        // A missing workspace is returned, not thrown, so the catch below does not
                        // wrap it.
                        return new WorkspaceNotFoundException(String.Format("Workspace {0} not found at server {1}", workspaceName, serverUrl));
                    }

                    eventAggregator.GetEvent<TraceEvent>().Publish(String.Format("Workspace downloaded, {0} s", Math.Round(sw.Elapsed.TotalSeconds, 1)));

                    // query tasks that we need to copy for the archived-task workbench
                    var boardIds = workspace.Boards.Select(b => b.Id).ToList();
                    // Started now but read only in the background task. With a server URL it runs
                    // on a pool thread; otherwise it completes synchronously here.
                    var taskReferencesTask = LoadArchivedReferencesAsync(context, boardIds, !String.IsNullOrEmpty(serverUrl));

                    if (this.clientContext.SupportsNewTasksQuery && !String.IsNullOrEmpty(serverUrl))
                    {
                        // Tasks and activities download concurrently on pool threads while this
                        // thread fetches groups and copies the workspace.
                        var tasks = LoadTasksAsync(context, workspace.Id);
                        var activities = LoadLoggedActivitiesAsync(context, workspace.Id);
                        var groups = new GetGroupsQuery().GetGroups(context);

                        //setup the member variables so that a few other processes can get data.. 
                        this.workspace = copy.CopyWorkspace(workspace);
                        eventAggregator.GetEvent<TraceEvent>().Publish(String.Format("Workspace copied, {0} s", Math.Round(sw.Elapsed.TotalSeconds, 1)));

                        // Blocks until both downloads finish. A failure in either reaches the
                        // catch below, and the load is reported as failed.
                        System.Threading.Tasks.Task.WaitAll(new System.Threading.Tasks.Task[] { tasks, activities });
                        if (tasks.Exception != null) throw tasks.Exception;
                        if (activities.Exception != null) throw activities.Exception;

                        var newTasks = tasks.Result;
                        var newLoggedActivities = activities.Result;
                        eventAggregator.GetEvent<TraceEvent>().Publish(String.Format("Tasks and activities downloaded, {0} s", Math.Round(sw.Elapsed.TotalSeconds, 1)));

                        // Each downloaded task is copied and attached to the copied workspace.
                        foreach (var newTask in newTasks)
                        {
                            this.workspace.Tasks.Add(copy.CopyTask(newTask));
                        }

                        foreach (var newLoggedActivity in newLoggedActivities)
                        {
                            copy.CopyLoggedActivity(newLoggedActivity);
                        }

                        // Groups are fetched separately from the workspace, and each copy is added
                        // to the memory context's Group repository.
                        groups.Do(g => memoryContext.GetRepository<Group>().Add(copy.CopyGroup(g)));
                        eventAggregator.GetEvent<TraceEvent>().Publish(String.Format("Tasks and activities copied, {0} s", Math.Round(sw.Elapsed.TotalSeconds, 1)));
                    }
                    else
                    {
                        var groups = new GetGroupsQuery().GetGroups(context);

                        this.workspace = copy.CopyWorkspace(workspace);
                        eventAggregator.GetEvent<TraceEvent>().Publish(String.Format("Workspace copied, {0} s", Math.Round(sw.Elapsed.TotalSeconds, 1)));

                        // Outside the parallel path, activities are fetched synchronously after
                        // the workspace copy.
                        var activities = new GetWorkspaceActivitiesQuery().GetWorkspaceActivities(context, this.clientContext, workspace.Id);
                        activities.Do(a => copy.CopyLoggedActivity(a));
                        eventAggregator.GetEvent<TraceEvent>().Publish(String.Format("Workspace activities loaded, {0} s", Math.Round(sw.Elapsed.TotalSeconds, 1)));
                        groups.Do(g => memoryContext.GetRepository<Group>().Add(copy.CopyGroup(g)));
                    }

                    // we resolve bindings here so that further code can access bound objects
                    var resolvedBindings = lateBindingContext.ResolveBindings();
                    // Item2 of the result is reported as the number of loops taken.
                    eventAggregator.GetEvent<TraceEvent>().Publish(String.Format("Workspace bindings resolved, {0}s, loops: {1}", Math.Round(sw.Elapsed.TotalSeconds, 1), resolvedBindings.Item2));

                    connected = true;
                    // The authorization level is computed against this context and handed to
                    // PermissionsSingleton, which Disconnect tears down.
                    var level = Velrevio.Model.Utils.WorkspacePermissionValidator.GetUserAuthorizationLevel(this);
                    PermissionsSingleton.Init(level, this._eventAggregator);

                    //load the data related to the timeline in a separate thread
                    System.Threading.Tasks.Task.Factory.StartNew(() =>
                    {
                        var taskIds = this.workspace.Tasks.Select(t => t.Id).ToArray();

                        // Blocks until the archived-reference task started earlier has completed.
                        var taskReferences = taskReferencesTask.Result;
                        // Keeps only references to tasks in the loaded workspace. With reference
                        // task ids A, B and C and workspace tasks A and C, only A and C are
                        // copied.
                        taskReferences = taskReferences.Where(tr => taskIds.Contains(tr.TaskId));
                        if (taskReferences != null)
                        {
                            taskReferences.Do(tr => copy.CopyArchivedTaskReference(tr));
                        }
                        eventAggregator.GetEvent<TraceEvent>().Publish(String.Format("Workspace task references copied, {0} s", Math.Round(sw.Elapsed.TotalSeconds, 1)));

                        // Progress for this step is reported through DataLoadingEvent, from 0.0 to
                        // 1.0.
                        LoadDataAsync(context, copy, workspace.Id, eventAggregator);

                    }, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default)
                    .ContinueWith(task =>
                    {
                        // A failure is logged and rethrown inside the continuation, which faults
                        // only the continuation's own task; it does not reach Connect's caller.
                        if (task.Exception != null)
                        {
                            ClientExceptionLogger.LogError(task.Exception);
                            throw task.Exception;
                        }
                        sw.Stop();
                        eventAggregator.GetEvent<TraceEvent>().Publish(String.Format("Workspace loading done, {0} s", Math.Round(sw.Elapsed.TotalSeconds, 1)) );
                    });
                    // Signalled before the background copy finishes, which releases notification
                    // handlers as soon as the core model is in memory.
                    this._loadHandle.Set();
                }
                catch (Exception ex)
                {
                    sw.Stop();
                    ClientExceptionLogger.LogError(ex);
                    //we could not load the workspace
                    connected = false;
                    // DataServiceQueryException comes from the WCF Data Services client and gets
                    // its own message. In both branches the original exception is kept as the
                    // inner exception.
                    if (ex is DataServiceQueryException)
                    {
                        return new Exception("Application experienced data query issues, this may be caused by version mismatch between server and client", ex);
                    }
                    else
                    {
                        return new Exception("Workspace is missing or contains errors and cannot be opened", ex);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Runs the tasks query on a pool thread with the shared object context and client context.
        /// </summary>
        private Task<IEnumerable<Task>> LoadTasksAsync(IObjectContext context, Guid workspaceId)
        {
            return System.Threading.Tasks.Task<IEnumerable<Task>>.Factory.StartNew(() => new GetWorkspaceTasksJsonQuery().GetWorkspaceTasks(context, this.clientContext, workspaceId), CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default);
        }

        private Task<Workspace> LoadWorkspaceAsync(IObjectContext context, string workspaceName)
        {
            return System.Threading.Tasks.Task<Workspace>.Factory.StartNew(() => new GetWorkspaceJsonQuery().GetWorkspace(context, this.clientContext, workspaceName), CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default);
        }

        private Task<IEnumerable<LoggedActivity>> LoadLoggedActivitiesAsync(IObjectContext context, Guid workspaceId)
        {
            return System.Threading.Tasks.Task<IEnumerable<LoggedActivity>>.Factory.StartNew(() => new GetWorkspaceActivitiesQuery().GetWorkspaceActivities(context, this.clientContext, workspaceId), CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default);
        }


        /// <summary>
        /// isServerWorkspace reflects whether a server URL is present; only then is the work moved
        /// to a pool thread.
        /// </summary>
        private Task<IEnumerable<ArchivedTaskReference>> LoadArchivedReferencesAsync(IObjectContext context, IEnumerable<Guid> boardIds, Boolean isServerWorkspace)
        {
            // tasks will only be archived if they have an end date, and they need to be on boards in the current workspace
            if (isServerWorkspace)
            {
                return Task<IEnumerable<ArchivedTaskReference>>.Factory.StartNew(() => LoadArchivedReferences(context, boardIds), CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default); 
            }
            else
            {
                // Runs the query now on the calling thread and wraps the list in a completed task,
                // so the caller reads Result the same way in both cases.
                return System.Threading.Tasks.Task.FromResult<IEnumerable<ArchivedTaskReference>>(LoadArchivedReferences(context, boardIds));
            }
        }

        private IEnumerable<ArchivedTaskReference> LoadArchivedReferences(IObjectContext context, IEnumerable<Guid> boardIds)
        {
            // Keeps references created within five years of the current local time. A reference
            // created exactly five years ago is excluded because the comparison is strict.
            var dateFilter = DateTime.Now.AddYears(-5);
            var taskRefs = new List<ArchivedTaskReference>();
            // Runs one repository Find per board and appends the matches. Two boards giving 3 and
            // 2 matches leave 5 references; no boards leave the list empty.
            boardIds.Do(id => taskRefs = taskRefs.Concat(context.GetRepository<ArchivedTaskReference>().Find(atr => atr.BoardId.Equals(id) && atr.CreatedDate > dateFilter)).ToList());
            return taskRefs;
        }

        /// <summary>
        /// Synchronous despite its name: it fetches remaining-work changes, change logs and move
        /// logs for the loaded workspace one after another, then copies them, publishing progress
        /// fractions along the way.
        /// </summary>
        private void LoadDataAsync(IObjectContext context, ModelCopy copy, Guid workspaceId, IEventAggregator eventAggregator)
        {
            // Progress reads 0.1 before the first fetch, then 0.2, 0.4 and 0.7 after each fetch.
            // It reaches 0.8 and 0.9 after the first two copy steps and 1.0 at the end.
            eventAggregator.GetEvent<DataLoadingEvent>().Publish(0.0);

            // get remaining work changes, change logs and move logs
            eventAggregator.GetEvent<DataLoadingEvent>().Publish(0.1);
            var remainingWorkChanges = new GetRemainingWorkChangesQuery().GetRemainingWorkChanges(this.clientContext, this.workspace.Id);
            eventAggregator.GetEvent<DataLoadingEvent>().Publish(0.2);
            var changeLogs = new GetTaskChangeLogsQuery().GetChangeLogs(this.clientContext, eventAggregator, this.workspace.Id);
            eventAggregator.GetEvent<DataLoadingEvent>().Publish(0.4);
            var moveLogs = new GetMoveLogsQuery().GetMoveLogs(this.clientContext, eventAggregator, this.workspace.Id);
            eventAggregator.GetEvent<DataLoadingEvent>().Publish(0.7);

            // copy move logs first
            moveLogs.Do(c => copy.CopyTaskMoveLog(c));
            eventAggregator.GetEvent<DataLoadingEvent>().Publish(0.8);

            // copy remaining work changes
            remainingWorkChanges.Do(w => copy.CopyRemainingWorkChange(w));
            eventAggregator.GetEvent<DataLoadingEvent>().Publish(0.9);

            // copy non-move change logs
            changeLogs.Do(c => copy.CopyTaskChangeLog(c));

            // notify listeners that the remaining work changes and change logs have been loaded
            eventAggregator.GetEvent<DataLoadingEvent>().Publish(1.0);
        }

        /// <summary>
        /// When a workspace is loaded, no retry has failed and no suspend is under way, it tries to
        /// reconnect. If Reconnect uses up its attempts, or a suspend is in progress, the
        /// connection is terminated. For a first loss with a loaded workspace, four reconnects are
        /// tried; if all fail, _connectionRetried becomes true and the second check terminates at
        /// once. A loss before this.workspace is set does neither.
        /// </summary>
        private void sessionClient_ConnectionLost(object sender, System.EventArgs e)
        {
            _eventAggregator.GetEvent<TraceEvent>().Publish(String.Format("Connection lost - initial"));
            if (this.workspace != null && !this._connectionRetried && !this._isSuspending)
                Reconnect();
            if (this._connectionRetried || this._isSuspending)
                TerminateConnectionUI();
        }

        /// <summary>
        /// Clears the suspend flag, closes the session and announces the loss with the workspace
        /// URL. It then detaches the handler, so a later loss on this client does not reach here.
        /// </summary>
        private void TerminateConnectionUI()
        {
            _isSuspending = false;
            sessionClient.Disconnect();

            var eventAggregator = _container.Resolve<EventAggregator>();
            eventAggregator.GetEvent<WorkspaceConnectionLostEvent>().Publish(new WorkspaceConnectionLostEventData() { WorkspaceUrl = this.workspaceUrl });
            sessionClient.ConnectionLost -= sessionClient_ConnectionLost;
        }

        /// <summary>
        /// Detaches the handler first, so the old client no longer reports here while the attempts
        /// run.
        /// </summary>
        private void Reconnect()
        {
            sessionClient.ConnectionLost -= sessionClient_ConnectionLost;
            _eventAggregator.GetEvent<TraceEvent>().Publish(String.Format("Connection lost - reconnecting... id:" + sessionClient.Id));
            // Four attempts, sleeping 1, 2, 3 and 4 seconds before each. A full failure therefore
            // blocks the calling thread for about 10 seconds plus connect time.
            for (int i = 0; i < 4; i++)
            {
                _eventAggregator.GetEvent<TraceEvent>().Publish(String.Format("Connection lost - reconnect try no." + i));
                Thread.Sleep((i + 1) * 1000);
                var s_factory = _container.Resolve<IServiceAgentFactory>();
                // Each attempt builds a new session client; only one that connects gets the
                // handler back and becomes the client context's session.
                sessionClient = s_factory.GetService<ISessionClient>(this.clientContext.ServerUrl, this._authProvider.GetNetworkCredential());
                var args = new Dictionary<String, Object>();
                // Needs the loaded workspace's Name; sessionClient_ConnectionLost calls Reconnect
                // only when this.workspace is set.
                args["workspaceName"] = workspace.Name;
                sessionClient.Connect("user", args);

                // IsConnected decides success; a client that did not connect is replaced on the
                // next attempt.
                if (sessionClient.IsConnected)
                {
                    _eventAggregator.GetEvent<TraceEvent>().Publish(String.Format("Connection restored, id: " + sessionClient.Id));
                    sessionClient.ConnectionLost += sessionClient_ConnectionLost;
                    _connectionRetried = false;
                    clientContext.SessionId = sessionClient.Id;
                    return;
                }
            }
            // Reached only when every attempt has failed. The caller checks this flag and
            // terminates.
            _connectionRetried = true;
        }

        /// <summary>
        /// Only Suspend is handled. It marks the suspend and runs the connection-loss handler,
        /// which skips reconnecting and terminates the session; other power modes are ignored.
        /// </summary>
        private void OnPowerChange(object s, PowerModeChangedEventArgs e)
        {
            switch (e.Mode)
            {
                case PowerModes.Suspend:
                    _eventAggregator.GetEvent<TraceEvent>().Publish(String.Format("Power mode changing to suspend"));
                    _isSuspending = true;
                    sessionClient_ConnectionLost(this, EventArgs.Empty); break;
            }
        }

        /// <summary>
        /// Tracks a command this client sent until both its server result and its own bounce-back
        /// have arrived, in either order. IsConfirmed means the bounce-back came first, and
        /// IsCompletedInCI with CommandResult means the result came first. IsRolledback means the
        /// change was reverted in memory when another session's undo arrived.
        /// </summary>
        private sealed class PendingCommandItem
        {
            public WorkspaceCommandItem CommandItem { get; set; }
            public Boolean IsUndo { get; set; }
            public Boolean IsRolledback { get; set; }
            public Boolean IsConfirmed { get; set; }
            public Boolean IsCompletedInCI { get; set; }

            public CommandResult CommandResult { get; set; }
        }
        /// <summary>
        /// Kept in send order. Bounce-backs are matched to the first entry, so matching relies on
        /// them arriving in queue order.
        /// </summary>
        private List<PendingCommandItem> pendingCommands = new List<PendingCommandItem>();

        /// <summary>
        /// Called when a command is sent. The new entry is unconfirmed, not rolled back and has no
        /// result.
        /// </summary>
        public void SetPendingCommandItem(WorkspaceCommandItem item, Boolean isUndo)
        {
            pendingCommands.Add(new PendingCommandItem() { CommandItem = item, IsUndo = isUndo, IsRolledback = false });
        }

        /// <summary>
        /// Records the server result for the first pending entry that equals item and has the same
        /// undo flag; First throws when no such entry exists. On success it completes the command
        /// if the bounce-back already came, or stores the result for it. On failure it reverts the
        /// memory change unless a rollback already did, reports the failure and drops the entry.
        /// </summary>
        public void PendingCompleted(WorkspaceCommandItem item, CommandResult result, Boolean isUndo)
        {
            var pcItem = pendingCommands.Where(pc => pc.CommandItem.Equals(item) && pc.IsUndo == isUndo).First();

            if (result.IsSuccessful)
            {
                _eventAggregator.GetEvent<TraceEvent>().Publish(string.Format("[Command.Pending-{0}].Result.Success", item.GetType().Name));
                if (pcItem.IsConfirmed)
                {
                    if (pcItem.IsUndo) pcItem.CommandItem.OnUndoSuccess(result);
                    else pcItem.CommandItem.OnDoSuccess(result);
                    pendingCommands.Remove(pcItem);
                }
                else
                {
                    // When the object context is not a ServiceContext, the command completes here
                    // without waiting for a bounce-back. The flags below are then set on an entry
                    // already removed from the list.
                    if (!(ClientContext.GetObjectContext() is ServiceContext))
                    {
                        if (pcItem.IsUndo) pcItem.CommandItem.OnUndoSuccess(result);
                        else pcItem.CommandItem.OnDoSuccess(result);
                        pendingCommands.Remove(pcItem);
                    }
                    // Both values are set together, so the bounce-back handler finds the result
                    // and completes the command.
                    pcItem.IsCompletedInCI = true;
                    pcItem.CommandResult = result;
                }
            }
            else
            {
                _eventAggregator.GetEvent<TraceEvent>().Publish(string.Format("[Command.Pending-{0}].Result.Failure", item.GetType().Name));
                // The failed command's undo entry is removed in every failure case.
                pcItem.CommandItem.RemoveUndo();
                // An entry already rolled back for another session's undo is in its reverted
                // state, so it is only removed.
                if (!pcItem.IsRolledback)
                {
                    if (pcItem.IsUndo)
                    {
                        _eventAggregator.GetEvent<TraceEvent>().Publish(string.Format("[Command.Pending-{0}].Result.Redoing with reason: {1}", item.GetType().Name, result.Exception.Message));
                        // A failed undo is reversed by redoing it in memory and a failed do by
                        // undoing it; the failure callback and the log follow.
                        pcItem.CommandItem.MemoryRedo();
                        pcItem.CommandItem.OnUndoFailure(result);
                        ClientExceptionLogger.LogError(result.Exception);
                    }
                    else
                    {
                        _eventAggregator.GetEvent<TraceEvent>().Publish(string.Format("[Command.Pending-{0}].Result.Undoing with reason: {1}", item.GetType().Name, result.Exception.Message));
                        pcItem.CommandItem.MemoryUndo();
                        pcItem.CommandItem.OnDoFailure(result);
                        ClientExceptionLogger.LogError(result.Exception);
                    }
                }
                pendingCommands.Remove(pcItem);
            }
        }

        /// <summary>
        /// Both overloads ignore their argument and return the oldest pending entry, or null when
        /// the list is empty.
        /// </summary>
        private PendingCommandItem GetPendingFromCommandArgs(VelrevioCommandArgs args)
        {
            if (pendingCommands.Count > 0)
                return pendingCommands[0];
            return null;
        }

        private PendingCommandItem GetPendingFromCommandArgs(VelrevioCommandUndoArgs args)
        {
            if (pendingCommands.Count > 0)
                return pendingCommands[0];
            return null;
        }

        /// <summary>
        /// Waits on the publishing thread for up to 10 seconds for the load signal, then hands the
        /// notification on.
        /// </summary>
        private void CommandNotificationReceivedInSync(CommandNotificationEventArgs args)
        {
            this._loadHandle.WaitOne(10000);
            this.CommandNotificationReceived(args);
        }

        /// <summary>
        /// The body runs on the UI scheduler. A notification carrying this session's id while
        /// commands are pending counts as a bounce-back: it completes or confirms the oldest
        /// pending entry and is not dispatched again. Any other notification goes to the command
        /// item dispatcher first, and reaches the memory dispatcher only when ExecuteNotify returns
        /// false.
        /// </summary>
        public void CommandNotificationReceived(CommandNotificationEventArgs args)
        {
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                if (pendingCommands.Count > 0)
                {
                    // A notification from another session falls through to dispatch even while
                    // commands are pending.
                    if (args.CommandArgs.SessionId.Equals(this.sessionClient.Id))
                    {
                        _eventAggregator.GetEvent<TraceEvent>().Publish(String.Format("[Command.DO-{0}].BounceBack - SessionID: {1}", args.CommandArgs.GetType().Name, sessionClient.Id));
                        var pcItem = GetPendingFromCommandArgs(args.CommandArgs);
                        var result = "Success";
                        if (pcItem.CommandResult != null && pcItem.CommandResult.Exception != null)
                            result = pcItem.CommandResult.Exception.ToString();

                        _eventAggregator.GetEvent<TraceEvent>().Publish(String.Format("[Command.DO].Result: {0}", result));
                        // A rolled-back entry is reapplied first: a do is redone and an undo
                        // undone, reversing what the rollback did.
                        if (pcItem.IsRolledback)
                        {
                            _eventAggregator.GetEvent<TraceEvent>().Publish(String.Format("[Command.DO-{0}].RollingBack", pcItem.CommandItem.GetType().Name));
                            if (pcItem.IsUndo) pcItem.CommandItem.MemoryUndo();
                            else pcItem.CommandItem.MemoryRedo();
                            pcItem.IsRolledback = false;
                        }
                        // If PendingCompleted already delivered the result, success is reported
                        // with it. Otherwise IsConfirmed lets PendingCompleted finish the command
                        // later.
                        if (pcItem.CommandResult != null || pcItem.IsCompletedInCI)
                        {
                            _eventAggregator.GetEvent<TraceEvent>().Publish(String.Format("[Command.DO-{0}].BounceBack.Success", pcItem.CommandItem.GetType().Name));
                            if (pcItem.IsUndo) pcItem.CommandItem.OnUndoSuccess(pcItem.CommandResult);
                            else pcItem.CommandItem.OnDoSuccess(pcItem.CommandResult);

                            pendingCommands.Remove(pcItem);
                        }
                        else
                        {
                            pcItem.IsConfirmed = true;
                        }
                        return;
                    }
                }
                else
                {
                    //if there are no pending commands and we are stillin temp workspace there is nothing to execute
                    if (this.sessionClient.Id.Equals(Guid.Empty) && args.CommandArgs.SessionId.Equals(Guid.Empty))
                    {
                        return;
                    }
                }

                // Reached for other sessions' commands and, when nothing is pending, for any
                // command except the empty-id case above.
                if (!this.CommandItemDispatcher.ExecuteNotify(args.TypeName, args.CommandArgs))
                {
                    this.MemoryCommandDispatcher.ExecuteCommand(args.TypeName, args.CommandArgs);
                }
            }, CancellationToken.None, TaskCreationOptions.None, this._uiScheduler);
        }


        /// <summary>
        /// Undo counterpart of CommandNotificationReceivedInSync, with the same 10-second wait.
        /// </summary>
        private void CommandUndoNotificationReceivedInSync(CommandUndoNotificationEventArgs args)
        {
            this._loadHandle.WaitOne(10000);
            this.CommandUndoNotificationReceived(args);
        }

        /// <summary>
        /// Handles bounce-backs the same way as CommandNotificationReceived. In addition, an undo
        /// from another session while commands are pending first reverts every unconfirmed pending
        /// change in memory and is then dispatched.
        /// </summary>
        public void CommandUndoNotificationReceived(CommandUndoNotificationEventArgs args)
        {
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                if (pendingCommands.Count > 0)
                {
                    if (args.CommandUndoArgs.SessionId.Equals(this.sessionClient.Id))
                    {
                        _eventAggregator.GetEvent<TraceEvent>().Publish(String.Format("[Command.UNDO-{0}].BounceBack - SessionID: {1}", args.CommandUndoArgs.GetType().Name, sessionClient.Id));
                        var pcItem = GetPendingFromCommandArgs(args.CommandUndoArgs);
                        var result = "Success";
                        if (pcItem.CommandResult != null && pcItem.CommandResult.Exception != null)
                            result = pcItem.CommandResult.Exception.ToString();

                        _eventAggregator.GetEvent<TraceEvent>().Publish(String.Format("[Command.UNDO].Result: {0}", result));
                        if (pcItem.IsRolledback)
                        {
                            _eventAggregator.GetEvent<TraceEvent>().Publish(String.Format("[Command.UNDO-{0}].RollingBack", pcItem.CommandItem.GetType().Name));
                            if (pcItem.IsUndo) pcItem.CommandItem.MemoryUndo();
                            else pcItem.CommandItem.MemoryRedo();
                            pcItem.IsRolledback = false;
                        }
                        if (pcItem.CommandResult != null || pcItem.IsCompletedInCI)
                        {
                            _eventAggregator.GetEvent<TraceEvent>().Publish(String.Format("[Command.UNDO-{0}].BounceBack.Success", pcItem.CommandItem.GetType().Name));

                            if (pcItem.IsUndo) pcItem.CommandItem.OnUndoSuccess(pcItem.CommandResult);
                            else pcItem.CommandItem.OnDoSuccess(pcItem.CommandResult);

                            pendingCommands.Remove(pcItem);
                        }
                        else
                            pcItem.IsConfirmed = true;
                        return;
                    }
                    else
                    {
                        _eventAggregator.GetEvent<TraceEvent>().Publish(String.Format("[UNDO.Session id mismatch:{0}]", args.CommandUndoArgs.SessionId));
                        // Walks from newest to oldest, so later changes are reverted before
                        // earlier ones. With pending [A confirmed, B unconfirmed do], only B is
                        // undone and marked IsRolledback. Entries already rolled back are left as
                        // they are.
                        for (var i = pendingCommands.Count - 1; i >= 0; i--)
                        {
                            var pcItem = pendingCommands[i];

                            _eventAggregator.GetEvent<TraceEvent>().Publish(String.Format("[UNDO.CheckIfIsConfirmed - {0}]", pcItem.CommandItem.GetType().Name));

                            if (pcItem.IsConfirmed)
                            {
                                continue;
                            }

                            var result = "Success";
                            if (pcItem.CommandResult != null && pcItem.CommandResult.Exception != null)
                                result = pcItem.CommandResult.Exception.ToString();
                            _eventAggregator.GetEvent<TraceEvent>().Publish(String.Format("[Command.UNDO].RollbackResult: {0}", result));

                            if (!pcItem.IsRolledback)
                            {
                                _eventAggregator.GetEvent<TraceEvent>().Publish(String.Format("[Command.UNDO-RollingBack {0}]", pcItem.CommandItem.GetType().Name));
                                // Reverting redoes a pending undo and undoes a pending do. The
                                // later bounce-back or failure result reads IsRolledback to decide
                                // what to do next.
                                if (pcItem.IsUndo) pcItem.CommandItem.MemoryRedo();
                                else pcItem.CommandItem.MemoryUndo();
                                pcItem.IsRolledback = true;
                            }
                        }
                    }
                }

                // The command item dispatcher gets the undo first; the memory dispatcher runs it
                // only when ExecuteNotifyUndo returns false.
                if (!this.CommandItemDispatcher.ExecuteNotifyUndo(args.TypeName, args.CommandUndoArgs))
                {
                    this.MemoryCommandDispatcher.ExecuteUndoCommand(args.TypeName, args.CommandUndoArgs);
                }

            }, CancellationToken.None, TaskCreationOptions.None, this._uiScheduler);
        }
    }
}
