/*
 * Runs a workspace command against the in-memory model and then the server. Do checks permissions
 * and applies the command in memory. It then runs an integration step on the thread pool, sends
 * the args to the server dispatcher and hands the result back on the UI scheduler. Undo and Redo
 * follow the same shape and reverse the memory step when the server rejects it. A static wait
 * handle and a single static completion action, shared through the base class, make each call wait
 * for the previous server round-trip. Extension methods route typed calls by command type name.
 */
using Velrevio.Common;
using Velrevio.Common.Localization;
using Velrevio.Model.Data;
using Velrevio.Model.Queries;
using Microsoft.Practices.Prism.Events;
using Velrevio.Common.Events;
using Velrevio.Common.Notifications;
using Velrevio.Common.Undo;

using System;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace Velrevio.Model.Commands
{
    /// <summary>
    /// The three type parameters tie the item to one command type and its forward and undo argument
    /// types, so the memory and server dispatchers are always called with the same generic triple.
    /// </summary>
    public abstract class WorkspaceCommandItem<TCommand, TArgs, TUndoArgs> : WorkspaceCommandItem, IWorkspaceCommandItemNotify
        where TCommand : VelrevioCommand<TArgs, TUndoArgs>
        where TArgs : VelrevioCommandArgs
        where TUndoArgs : VelrevioCommandUndoArgs
    {
        // Workspace context.
        protected readonly IVelrevioWorkspaceContext workspaceContext;

        // Event Aggregator
        protected readonly IEventAggregator eventAggregator;

        // Stopwatch.
        protected readonly Stopwatch _stopWatch;

        /// <summary>
        /// Set by Do and rebuilt by each Undo; Redo sends this value to both the memory and the
        /// server dispatcher.
        /// </summary>
        public TArgs CommandArgs { get; set; }
        /// <summary>
        /// Built from the memory context by Do and Redo before the memory command runs; Undo sends
        /// it to both dispatchers.
        /// </summary>
        public TUndoArgs UndoArgs { get; set; }


        // Controls whether the command is executed on local memory.
        public virtual bool ExecuteMemoryCommand { get { return true; } }

        // Controls whether the command registers for undo/redo or not.
        public virtual bool RegisterUndo { get { return true; } }

        // Required permission level.
        protected virtual PermissionLevel RequiredPermission { get { return PermissionLevel.LEVEL_4; } }

        /// <summary>
        /// The stopwatch is created here but only started by Do and never stopped, so elapsed times
        /// in the traces count from the first Do on this item.
        /// </summary>
        public WorkspaceCommandItem(IVelrevioWorkspaceContext workspaceContext, IEventAggregator eventAggregator)
        {
            this.workspaceContext = workspaceContext;
            this.eventAggregator = eventAggregator;
            _stopWatch = new Stopwatch();
        }

        /// <summary>
        /// If the permission check fails, Do returns before touching the wait handle. Later paths
        /// signal the handle in four places: on memory failure, when SQL is turned off, when
        /// integration fails, or once the server replies.
        /// </summary>
        protected virtual void Do(TArgs args)
        {
            _stopWatch.Start();
            // Trace messages carry the concrete subclass name through GetType, not the name of
            // this generic base.
            eventAggregator.GetEvent<Velrevio.Common.Events.TraceEvent>().Publish(string.Format("[M.DO]-{0}", GetType().Name));

            // Any UserId the caller put into args is replaced by the signed-in user's id, which is
            // also the id used for the permission lookup below.
            args.UserId = this.workspaceContext.ClientContext.CurrentUser.Id;

            
            // Permissions are enforced only when the workspace has a URL and ForcePermissions is
            // set; otherwise every caller passes straight through.
            if (!String.IsNullOrEmpty(this.workspaceContext.WorkspaceUrl) && this.workspaceContext.Workspace.ForcePermissions)
            {
                // Check permissions.
                WorkspaceMember member = this.workspaceContext.Workspace.Members.SingleOrDefault(m => m.UserId.Equals(args.UserId));
                // SingleOrDefault above throws if the members list holds two entries with this
                // user id. A user with no membership is refused unless the signed-in user is an
                // administrator, and the return leaves the wait handle and completion action
                // untouched.
                if (member == null && !this.workspaceContext.ClientContext.CurrentUser.IsAdministrator)
                {
                    // Denied access.
                    string msg = String.Format("{0}: {1}", ResourceManager.Current.GetString("insufficient_permissions"), GetType().Name);
                    MessageBox.Show(msg, ResourceManager.Current.GetString("unauthorized"), MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }

                // A member is refused when the stored level, compared as an int, is below the
                // subclass's RequiredPermission and the member's own user is not an administrator;
                // the message adds the level and admin flag.
                if (member  != null && member.PermissionLevel < (int)RequiredPermission && !member.User.IsAdministrator)
                {
                    // Denied access.
                    string msg = String.Format("{0}: {1}, {2}, {3}", ResourceManager.Current.GetString("insufficient_permissions"), GetType().Name, member.PermissionLevel, member.User.IsAdministrator);
                    MessageBox.Show(msg, ResourceManager.Current.GetString("unauthorized"), MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }


            }


            // Blocks until the previous command's server result has signalled the shared handle,
            // or 10000 ms pass; the boolean result is ignored, so after the timeout Do continues
            // anyway.
            WorkspaceCommandItem.lockHandle.WaitOne(10000);
            // Runs the previous command's stored completion here if its UI-scheduler continuation
            // has not taken it yet, so that result is applied before this command changes memory.
            ExecuteCompletedActionIfAny();
            
            // Create local memory command.
            TCommand command = workspaceContext.MemoryCommandDispatcher.ResolveCommand<TCommand>();
            CommandArgs = args;
            // Undo args are built from the memory context before the memory command runs, so they
            // see the state prior to the change.
            UndoArgs = command.BuildUndoCommandArgs(workspaceContext.MemoryContext, CommandArgs);



            // Items that skip undo are never published to the command stack, which also makes
            // RemoveUndo a no-op for them.
            if (RegisterUndo)
                eventAggregator.GetEvent<CommandStackEnqueueEvent>().Publish(this);

            // Execute memory command 
            if (ExecuteMemoryCommand)
            {
                // A memory failure signals the handle before rethrowing so the next command is not
                // held for the timeout; no server call is made, and the item stays on the undo
                // stack if it was enqueued above.
                try
                {
                    workspaceContext.MemoryCommandDispatcher.ExecuteCommand<TCommand, TArgs, TUndoArgs>(CommandArgs);
                }
                catch (Exception e)
                {
                    eventAggregator.GetEvent<Velrevio.Common.Events.TraceEvent>().Publish(string.Format("[M.DO-Failed]-{0} {1}ms", GetType().Name, _stopWatch.ElapsedMilliseconds));
                    lock (completedActionLock)
                    {
                        lockHandle.Set();
                    }
                    throw e;
                }
            }

            // With the TurnOffSql setting on, the command stays memory-only: the handle is
            // signalled and no integration or server step is started.
            if (Properties.Settings.Default.TurnOffSql)
            {
                lock (completedActionLock)
                {
                    lockHandle.Set();
                }

                return;
            }

            // The integration step marks success only when DoIntegration returns true; a thrown
            // exception is caught, traced and stored in the result for the continuation instead of
            // escaping the task.
            Task<CIResult> ciTask = new Task<CIResult>((object o) =>
            {
                try
                {
                    eventAggregator.GetEvent<Velrevio.Common.Events.TraceEvent>().Publish(String.Format("[INTEGRATION.DO]-{0} {1}ms", GetType().Name, _stopWatch.ElapsedMilliseconds));

                    if (DoIntegration())
                    {
                        return new CIResult { IsSuccessful = true };

                    }
                }
                catch (Exception e1)
                {
                    eventAggregator.GetEvent<Velrevio.Common.Events.TraceEvent>().Publish(String.Format("[INTEGRATION.DO.FAIL]-{0}: {1}", GetType().Name, e1.Message + e1.StackTrace));
                    return new CIResult { Exception = e1 };
                }
                return new CIResult { IsSuccessful = false };
            }, TaskScheduler.Default);

            // Runs on the thread pool after the integration step; only a successful step leads to
            // the server call.
            ciTask.ContinueWith((Task<CIResult> res1) =>
            {
                if (res1.Result.IsSuccessful)
                {

                    // The server gets the original args parameter, the same object stored in
                    // CommandArgs; an exception from the dispatcher becomes a failed CommandResult
                    // rather than escaping the task.
                    Task<CommandResult> remoteCommandTask = new Task<CommandResult>(() =>
                    {
                        CommandResult result = null;
                        try
                        {
                            eventAggregator.GetEvent<Velrevio.Common.Events.TraceEvent>().Publish(String.Format("[SERVER.DO]-{0} {1}ms", GetType().Name, _stopWatch.ElapsedMilliseconds));
                            result = workspaceContext.ClientContext.CommandDispatcher.ExecuteCommand<TCommand, TArgs, TUndoArgs>(args);
                        }
                        catch (Exception e)
                        {
                            eventAggregator.GetEvent<Velrevio.Common.Events.TraceEvent>().Publish(String.Format("[SERVER.DO.FAIL]-{0}: {1}", GetType().Name, e.Message + e.StackTrace));
                            result = new CommandResult(e);
                        }
                        return result;
                    });

                    // The result is not applied on this thread. The continuation stores a
                    // completion action and signals the handle under the lock. That action then
                    // runs on the UI scheduler below or at the start of the next Do, Undo or Redo,
                    // whichever takes it first.
                    remoteCommandTask.ContinueWith((Task<CommandResult> tk) =>
                    {
                        lock (completedActionLock)
                        {
                            // PendingCompleted receives false as its last argument here, as in
                            // Redo, and true only from Undo.
                            completedAction = () => workspaceContext.PendingCompleted(this, remoteCommandTask.Result, false);
                            lockHandle.Set();
                        }
                        return tk.Result;
                    }).ContinueWith((Task<CommandResult> tk) =>
                    {
                        ExecuteCompletedActionIfAny();
                    }, Velrevio.Common.SynchronizationContext.UIScheduler);

                    remoteCommandTask.Start();
                }
                else
                {
                    // When integration fails or throws, the server is never contacted; the handle
                    // is released and, on the UI dispatcher, the item is dropped from the undo
                    // stack and its memory change reversed through MemoryUndo.
                    eventAggregator.GetEvent<Velrevio.Common.Events.TraceEvent>().Publish(String.Format("[DO-Result-Unsuccesfull]-{0}: {1}, {2}ms", GetType().Name, res1.Exception != null ? res1.Exception.Message + res1.Exception.StackTrace : string.Empty, _stopWatch.ElapsedMilliseconds));

                    lock (completedActionLock)
                    {
                        lockHandle.Set();
                    }

                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        RemoveUndo();
                        MemoryUndo();
                    }));
                } 

                // Rethrowing the stored exception makes this continuation end in the Faulted
                // state; its task is not kept by this method.
                if (res1.Result.Exception != null)
                    throw res1.Result.Exception;
            }, TaskScheduler.Default);

            ciTask.Start();
            // Registers this item as pending with false for a forward operation; the integration
            // and server steps may still be running at this point.
            workspaceContext.SetPendingCommandItem(this, false);
        }

        /// <summary>
        /// Takes the shared completion action under the lock and clears it before invoking, so a
        /// stored action runs once even when the UI continuation and the next command both call
        /// here; the action itself runs while the lock is held.
        /// </summary>
        private static void ExecuteCompletedActionIfAny()
        {
            lock (completedActionLock)
            {
                if (WorkspaceCommandItem.completedAction != null)
                {
                    Action ca = completedAction;
                    completedAction = null;
                    ca();
                }
            }
        }

        /// <summary>
        /// Hook run on the thread pool before the server call; returning false or throwing skips
        /// the server call and reverts the memory change. The base version returns true.
        /// </summary>
        protected virtual bool DoIntegration()
        {
            return true;
        }

        /// <summary>
        /// Mirrors the RegisterUndo check in Do, so only items that were enqueued are removed.
        /// </summary>
        public override void RemoveUndo()
        {
            if (RegisterUndo)
                eventAggregator.GetEvent<CommandStackRemoveCommandEvent>().Publish(this);
        }

        /// <summary>
        /// Signals the handle first so the WaitOne inside Undo need not wait out its timeout. It
        /// then runs Undo with ForceClientOnlyOperations set, so only the memory side is reversed,
        /// and clears the flag afterwards.
        /// </summary>
        public override void MemoryUndo()
        {
            eventAggregator.GetEvent<Velrevio.Common.Events.TraceEvent>().Publish(string.Format("[M.UNDO]-{0}", GetType().Name));
            lock (completedActionLock)
            {
                lockHandle.Set();
            }

            this.ForceClientOnlyOperations = true;
            Undo();
            this.ForceClientOnlyOperations = false;
        }

        /// <summary>
        /// Same pattern as MemoryUndo for Redo: the change is reapplied in memory only, with the
        /// handle signalled beforehand.
        /// </summary>
        public override void MemoryRedo()
        {
            eventAggregator.GetEvent<Velrevio.Common.Events.TraceEvent>().Publish(string.Format("[M.REDO]-{0}", GetType().Name));
            lock (completedActionLock)
            {
                lockHandle.Set();
            }

            this.ForceClientOnlyOperations = true;
            Redo();
            this.ForceClientOnlyOperations = false;
        }

        /// <summary>
        /// Waits for and applies the previous command's result, then reverses this command in
        /// memory and, unless client-only, on the server through the same completion hand-off as
        /// Do.
        /// </summary>
        public override void Undo()
        {
           eventAggregator.GetEvent<Velrevio.Common.Events.TraceEvent>().Publish(string.Format("[UNDO]-{0}", GetType().Name));

            WorkspaceCommandItem.lockHandle.WaitOne(10000);
            ExecuteCompletedActionIfAny();

            //build undo/redo command args
            TCommand command = workspaceContext.MemoryCommandDispatcher.ResolveCommand<TCommand>();
            command.UpdateUndoArgsBeforeUndo(workspaceContext.MemoryContext, UndoArgs);
            // CommandArgs is rebuilt before the memory undo runs, so BuildRedoCommandArgs sees the
            // state that still includes the change and a later Redo has matching forward args.
            CommandArgs = command.BuildRedoCommandArgs(workspaceContext.MemoryContext, CommandArgs, UndoArgs);

            // Execute local memory command.
            if (ExecuteMemoryCommand)
                workspaceContext.MemoryCommandDispatcher.ExecuteUndoCommand<TCommand, TArgs, TUndoArgs>(UndoArgs);

            if (!ForceClientOnlyOperations)
            {
                // On server failure the item leaves the undo stack, and the forward command runs
                // again in memory to put back what the memory undo removed. OnUndoFailure then
                // reports the failure. Success needs nothing beyond PendingCompleted.
                Action<CommandResult> completionCallback = result =>
                {
                    this.workspaceContext.PendingCompleted(this, result, true);
                    if (result.IsSuccessful)
                    {
                    }
                    else
                    {
                        if (RegisterUndo)
                            eventAggregator.GetEvent<CommandStackRemoveCommandEvent>().Publish(this);
                        if (ExecuteMemoryCommand)
                            workspaceContext.MemoryCommandDispatcher.ExecuteCommand<TCommand, TArgs, TUndoArgs>(CommandArgs);
                        OnUndoFailure(result);
                    }
                };

                // The server undo result is stored as the completion action with the handle
                // signalled, then applied on the UI scheduler or by the next command, as in Do.
                System.Threading.Tasks.Task.Factory.StartNew<CommandResult>(() =>
                {
                    CommandResult result = null;
                    try
                    {
                        result = workspaceContext.ClientContext.CommandDispatcher.ExecuteUndoCommand<TCommand, TArgs, TUndoArgs>(UndoArgs);
                    }
                    catch (Exception e)
                    {
                        result = new CommandResult(e);
                    }
                    return result;
                }).ContinueWith<CommandResult>((Task<CommandResult> t) =>
                {
                    lock (completedActionLock)
                    {
                        completedAction = () => completionCallback(t.Result);
                        lockHandle.Set();
                    }
                    return t.Result;

                }).ContinueWith((Task<CommandResult> t) =>
                {
                    ExecuteCompletedActionIfAny();
                }, Velrevio.Common.SynchronizationContext.UIScheduler);

                // True marks this pending operation as an undo.
                workspaceContext.SetPendingCommandItem(this, true);
            }
            else
            {
                // A client-only undo makes no server call, so the handle is signalled right away.
                lock (completedActionLock)
                {
                    lockHandle.Set();
                }

                
            }
        }

        /// <summary>
        /// Mirror of Undo. If the server redo fails, the undo command is sent via the memory
        /// dispatcher.
        /// </summary>
        public override void Redo()
        {
            eventAggregator.GetEvent<Velrevio.Common.Events.TraceEvent>().Publish(string.Format("[REDO]-{0}", GetType().Name));
            WorkspaceCommandItem.lockHandle.WaitOne(10000);
            ExecuteCompletedActionIfAny();

            TCommand command = workspaceContext.MemoryCommandDispatcher.ResolveCommand<TCommand>();
            // CommandArgs is refreshed first and UndoArgs rebuilt from the memory context before
            // reapplying, the same order as in Do.
            command.UpdateRedoArgsBeforeRedo(workspaceContext.MemoryContext, CommandArgs);
            UndoArgs = command.BuildUndoCommandArgs(workspaceContext.MemoryContext, CommandArgs);

            // Execute memory command 
            if (ExecuteMemoryCommand)
                workspaceContext.MemoryCommandDispatcher.ExecuteCommand<TCommand, TArgs, TUndoArgs>(CommandArgs);
            

            if (!this.ForceClientOnlyOperations)
            {
                // Unlike Undo, success calls OnRedoSuccess before PendingCompleted. On failure the
                // item is dropped, the memory change is reversed with UndoArgs, and
                // PendingCompleted is reported before OnRedoFailure.
                Action<CommandResult> completionCallback = result =>
                {
                    if (result.IsSuccessful)
                    {
                        OnRedoSuccess(result);
                        workspaceContext.PendingCompleted(this, result, false);
                    }
                    else
                    {
                        if (RegisterUndo)
                            eventAggregator.GetEvent<CommandStackRemoveCommandEvent>().Publish(this);
                        if (ExecuteMemoryCommand)
                            workspaceContext.MemoryCommandDispatcher.ExecuteUndoCommand<TCommand, TArgs, TUndoArgs>(UndoArgs);
                        workspaceContext.PendingCompleted(this, result, false);
                        OnRedoFailure(result);
                    }
                };

                System.Threading.Tasks.Task.Factory.StartNew<CommandResult>(() =>
                {
                    CommandResult result = null;
                    try
                    {
                        result = workspaceContext.ClientContext.CommandDispatcher.ExecuteCommand<TCommand, TArgs, TUndoArgs>(CommandArgs);
                    }
                    catch (Exception e)
                    {
                        result = new CommandResult(e);
                    }
                    return result;
                }).ContinueWith<CommandResult>((Task<CommandResult> t) =>
                {
                    lock (completedActionLock)
                    {
                        completedAction = () => completionCallback(t.Result);
                        lockHandle.Set();
                    }

                    return t.Result;
                }).ContinueWith((Task<CommandResult> t) =>
                {
                    ExecuteCompletedActionIfAny();
                }, Velrevio.Common.SynchronizationContext.UIScheduler);

                workspaceContext.SetPendingCommandItem(this, false);
            }
            else
            {
                // A client-only redo makes no server call, so the handle is signalled right away.
                lock (completedActionLock)
                {
                    lockHandle.Set();
                }

                
            }
        }

       
        /// <summary>
        /// Returns false for any item, so no following command is folded into this one.
        /// </summary>
        public override bool Merge(CommandItem newitem)
        {
            return false;
        }

        /// <summary>
        /// The untyped args are cast with as, so args of another type reach the typed overload as
        /// null.
        /// </summary>
        public void NotificationDo(VelrevioCommandArgs args)
        {
            NotificationDo(args as TArgs);
        }

        public void NotificationUndo(VelrevioCommandUndoArgs args)
        {
            NotificationUndo(args as TUndoArgs);
        }

        /// <summary>
        /// Applies a notified change to memory only: no permission check, wait handle, undo
        /// registration or server call. Nothing happens when ExecuteMemoryCommand is false.
        /// </summary>
        protected virtual void NotificationDo(TArgs args)
        {
            if (ExecuteMemoryCommand)
                workspaceContext.MemoryCommandDispatcher.ExecuteCommand<TCommand, TArgs, TUndoArgs>(args);
        }

        protected virtual void NotificationUndo(TUndoArgs args)
        {
            if (ExecuteMemoryCommand)
                workspaceContext.MemoryCommandDispatcher.ExecuteUndoCommand<TCommand, TArgs, TUndoArgs>(args);
        }

        /// <summary>
        /// Evaluate whether to show any notification for a successful redo. Dispatched on UI thread.
        /// </summary>
        protected virtual void OnRedoSuccess(CommandResult result) { }

        protected abstract void OnRedoFailure(CommandResult result);

        /// <summary>
        /// The first line of text becomes the title and the rest the details. For example, "Save
        /// failed\nServer down\nRetry" gives title "Save failed" and details "Server down\nRetry".
        /// Text with no newline gives empty details.
        /// </summary>
        protected virtual void ShowFailureNotification(string text)
        {
            eventAggregator.GetEvent<Velrevio.Common.Events.TraceEvent>().Publish(String.Format("[CMD.FAILED]-{0}-{1}", GetType().Name, text));

            String title, details;
            if(text.Contains('\n'))
            {
                int split = text.IndexOf('\n');
                title = text.Substring(0, split);
                details = text.Substring(split + 1);
            }
            else
            {
                title = text;
                details = "";
            }
            Notification notification = new Notification
            {
                Title = title,
                Details = details,
                AutoHide = true
            };

            eventAggregator.GetEvent<ShowNotificationEvent>().Publish(notification);
        }

        /// <summary>
        /// Runs on the thread pool and looks the task up at most three times, with a 500 ms sleep
        /// before each retry, so about one second at most. If found, its ItemId comes from
        /// GetTaskIdQuery over the client context; otherwise nothing changes. The caller does not
        /// wait for it.
        /// </summary>
        protected void RefreshTaskId(Guid taskId)
        {

            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                // Wait until the task is added to the memory context. Server tasks are added on server response.
                // Sometimes the task item may not be added inside the same persistence context, so we need to wait.
                Task task = workspaceContext.MemoryContext.GetRepository<Task>().Find(t => t.Id.Equals(taskId)).SingleOrDefault();
                if (task == null)
                {
                    Thread.Sleep(500);
                    task = workspaceContext.MemoryContext.GetRepository<Task>().Find(t => t.Id.Equals(taskId)).SingleOrDefault();
                }

                if (task == null)
                {
                    Thread.Sleep(500);
                    task = workspaceContext.MemoryContext.GetRepository<Task>().Find(t => t.Id.Equals(taskId)).SingleOrDefault();
                }

                if (task != null)
                    task.ItemId = new GetTaskIdQuery().GetTaskItemId(workspaceContext.ClientContext, task.Id);
            });

        }
    }

    /// <summary>
    /// Each call passes typeof(TCommand).FullName as the command key, so the service finds the
    /// command by its full type name; the generic constraints only check the args types at compile
    /// time.
    /// </summary>
    public static class ICommandServiceExtensions
    {
        public static void ExecuteCommand<TCommand, TArgs>(this ICommandService service, TArgs args)
            where TCommand : VelrevioCommand<TArgs>
            where TArgs : VelrevioCommandArgs
        {
            service.ExecuteCommand(typeof(TCommand).FullName, args);
        }

        public static void ExecuteCommand<TCommand, TArgs, TUndoArgs>(this ICommandService service, TArgs args)
            where TCommand : VelrevioCommand<TArgs, TUndoArgs>
            where TArgs : VelrevioCommandArgs
            where TUndoArgs : VelrevioCommandUndoArgs
        {
            service.ExecuteCommand(typeof(TCommand).FullName, args);
        }

        /// <summary>
        /// Undo calls pass the undo args to ExecuteUndoCommand under the same full-type-name key.
        /// </summary>
        public static void ExecuteUndoCommand<TCommand, TArgs, TUndoArgs>(this ICommandService service, TUndoArgs args)
            where TCommand : VelrevioCommand<TArgs, TUndoArgs>
            where TArgs : VelrevioCommandArgs
            where TUndoArgs : VelrevioCommandUndoArgs
        {
            service.ExecuteUndoCommand(typeof(TCommand).FullName, args);
        }
    }
}
