/*
 * Changes the start time and duration of an existing LoggedActivity and recomputes its end time,
 * with an undo that restores the earlier values. EditLoggedActivityCI resolves the command from
 * the workspace's memory dispatcher. It builds the arguments against the memory context, so the
 * current values are captured as the old ones. It then publishes EditingLoggedActivityEvent and
 * calls the base Do. The undo arguments are the command arguments with old and new swapped, so
 * ExecuteUndo runs the same update with the previous values. Both directions end by publishing
 * ActivitiesUpdatedEvent with the task Id.
 */
using Velrevio.Model.Data;
using Velrevio.Model.Events;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;
using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace Velrevio.Model.Commands.StatisticsCommands
{
    public class EditLoggedActivityCI : WorkspaceCommandItem<EditLoggedActivityCommand, EditLoggedActivityCommandArgs, EditLoggedActivityUndoCommandArgs>
    {
        public EditLoggedActivityCI(IVelrevioWorkspaceContext context, IEventAggregator eventAggregator) : base(context, eventAggregator)
        { }
        
        /// <summary>
        /// A null newStartTime keeps the activity's current start; newDuration is in seconds and
        /// always replaces the duration.
        /// </summary>
        public void Do(Guid activityId, DateTime? newStartTime, int newDuration)
        {
            var command = workspaceContext.MemoryCommandDispatcher.ResolveCommand<EditLoggedActivityCommand>();
            var commandArgs = command.BuildCommandArgs(workspaceContext.MemoryContext, activityId, newStartTime, newDuration, workspaceContext.Workspace.Id, workspaceContext.WorkspaceUrl);
            
           
            var editingEventArgs = new EditingLoggedActivityEventArgs { CommandArgs = commandArgs };
            // Published before base.Do is called, carrying the fully built arguments.
            eventAggregator.GetEvent<EditingLoggedActivityEvent>().Publish(editingEventArgs);

            base.Do(commandArgs);
        }

        /// <summary>
        /// Each failure handler shows a localized notification for this command item and ignores
        /// the CommandResult.
        /// </summary>
        public override void OnDoFailure(CommandResult result)
        {
            ShowFailureNotification(CommandFailureLocalizeHelper.LocalizeDoFailure(this));
        }

        public override void OnUndoFailure(CommandResult result)
        {
            ShowFailureNotification(CommandFailureLocalizeHelper.LocalizeUndoFailure(this));
        }

        protected override void OnRedoFailure(CommandResult result)
        {
            ShowFailureNotification(CommandFailureLocalizeHelper.LocalizeRedoFailure(this));
        }
    }

    [DataContract]
    public class EditLoggedActivityCommandArgs : VelrevioCommandArgs
    {
        [DataMember]
        public System.Guid Id { get; set; }
        [DataMember]
        public System.Guid WorkspaceId { get; set; }
        [DataMember]
        public int NewDuration { get; set; }
        /// <summary>
        /// The old values are read from the activity when the arguments are built, which lets undo
        /// arguments be made without reading the store again.
        /// </summary>
        [DataMember]
        public int OldDuration { get; set; }
        [DataMember]
        public DateTime? NewStartTime { get; set; }
        /// <summary>
        /// Not nullable: it is always filled from the stored activity and serves as the fallback
        /// wherever NewStartTime is null.
        /// </summary>
        [DataMember]
        public DateTime OldStartTime { get; set; }
        [DataMember]
        public string WorkspaceUrl { get; set; }
        /// <summary>
        /// Taken from the activity, so the update event can name the task without another lookup.
        /// </summary>
        [DataMember]
        public System.Guid TaskId { get; set; }
    }

    [DataContract]
    public class EditLoggedActivityUndoCommandArgs : VelrevioCommandUndoArgs
    {
        [DataMember]
        public System.Guid Id { get; set; }
        [DataMember]
        public System.Guid WorkspaceId { get; set; }
        [DataMember]
        public int NewDuration { get; set; }
        [DataMember]
        public int OldDuration { get; set; }
        [DataMember]
        public DateTime? NewStartTime { get; set; }
        [DataMember]
        public DateTime OldStartTime { get; set; }
        [DataMember]
        public string WorkspaceUrl { get; set; }
        [DataMember]
        public System.Guid TaskId { get; set; }
    }

    public class EditLoggedActivityCommand : VelrevioCommand<EditLoggedActivityCommandArgs, EditLoggedActivityUndoCommandArgs>
    {
        private readonly IUnityContainer unity;
        private readonly IAuthenticationProvider authProvider;

        /// <summary>
        /// The event aggregator is not injected here; Execute and ExecuteUndo resolve it from the
        /// container on each call.
        /// </summary>
        public EditLoggedActivityCommand(IUnityContainer unity)
        {
            this.unity = unity;
            this.authProvider = this.unity.Resolve<Velrevio.Model.IAuthenticationProvider>();
        }

        #region ICommand Implementation

        public EditLoggedActivityCommandArgs BuildCommandArgs(IObjectContext context, System.Guid activityId, DateTime? newStartTime, int newDuration, System.Guid workspaceId, string workspaceUrl)
        {
            // Reads the activity from whatever context the caller passes. The item passes the
            // memory context, so the old values are those held in memory at edit time.
            var activity = context.GetRepository<LoggedActivity>().Single(a => a.Id.Equals(activityId));

            // Example: a stored start of 09:00 and duration 1800, edited with a null start and
            // 3600, gives NewStartTime 09:00, OldStartTime 09:00, OldDuration 1800 and NewDuration
            // 3600.
            return new EditLoggedActivityCommandArgs
            {
                Id = activityId,
                WorkspaceId = workspaceId,
                NewDuration = newDuration,
                OldDuration = activity.Duration,
                NewStartTime = newStartTime ?? activity.StartTime,
                OldStartTime = activity.StartTime,
                WorkspaceUrl = workspaceUrl,
                TaskId = activity.TaskId
            };
        }

        public override EditLoggedActivityUndoCommandArgs BuildUndoCommandArgs(IObjectContext context, EditLoggedActivityCommandArgs args)
        {
            // Old and new swap. Continuing the example, undo gets NewDuration 1800, OldDuration
            // 3600 and NewStartTime 09:00, which puts the end time back at 09:30.
            return new EditLoggedActivityUndoCommandArgs
            {
                Id = args.Id,
                WorkspaceId = args.WorkspaceId,
                NewDuration = args.OldDuration,
                OldDuration = args.NewDuration,
                NewStartTime = args.OldStartTime,
                OldStartTime = args.NewStartTime ?? args.OldStartTime,
                WorkspaceUrl = args.WorkspaceUrl,
                TaskId = args.TaskId
            };
        }

        public override EditLoggedActivityCommandArgs BuildRedoCommandArgs(IObjectContext context, EditLoggedActivityCommandArgs oldArgs, EditLoggedActivityUndoCommandArgs undoArgs)
        {
            // Redo reuses the first arguments unchanged, so it reapplies the same new values
            // rather than reading the store.
            return oldArgs;
        }

        public override void Execute(IObjectContext context, EditLoggedActivityCommandArgs args)
        {
            // && binds tighter than ||, so this test means EfContext, or ServiceContext with
            // IsNotification false. The second test catches any remaining ServiceContext or any
            // notification, and the third a MemoryContext that is not a notification. All three
            // branches apply the same update. A context of another type with IsNotification false
            // changes nothing, yet the event below is still published.
            if (context is EfContext || context is ServiceContext && !args.IsNotification)
            {
                // Service
                var activity = context.GetRepository<LoggedActivity>().Single(a => a.Id.Equals(args.Id));
                activity.Duration = args.NewDuration;
                activity.StartTime = args.NewStartTime ?? args.OldStartTime;
                // The end time is derived, never taken from the arguments: a start of 09:00 plus
                // 3600 seconds gives 10:00.
                activity.EndTime = activity.StartTime.AddSeconds(args.NewDuration);
            }
            else if (context is EfContext || context is ServiceContext || args.IsNotification)
            {
                // Notification From Service
                var activity = context.GetRepository<LoggedActivity>().Single(a => a.Id.Equals(args.Id));
                activity.Duration = args.NewDuration;
                activity.StartTime = args.NewStartTime ?? args.OldStartTime;
                activity.EndTime = activity.StartTime.AddSeconds(args.NewDuration);
            }
            else if (context is MemoryContext && !args.IsNotification)
            {
                // Dispatch
                // Notification Local
                var activity = context.GetRepository<LoggedActivity>().Single(a => a.Id.Equals(args.Id));
                activity.Duration = args.NewDuration;
                activity.StartTime = args.NewStartTime ?? args.OldStartTime;
                activity.EndTime = activity.StartTime.AddSeconds(args.NewDuration);
            }

            // Resolved from the container on every call; the payload is the task Id captured when
            // the arguments were built.
            var eventAggregator = unity.Resolve<IEventAggregator>();
            eventAggregator.GetEvent<Common.Events.TimeTracker.ActivitiesUpdatedEvent>().Publish(args.TaskId);
        }

        public override void ExecuteUndo(IObjectContext context, EditLoggedActivityUndoCommandArgs undoArgs)
        {
            // Uses the same branch tests as Execute, applied to the undo arguments'
            // IsNotification.
            if (context is EfContext || context is ServiceContext && !undoArgs.IsNotification)
            {
                // Service
                var activity = context.GetRepository<LoggedActivity>().Single(a => a.Id.Equals(undoArgs.Id));
                activity.Duration = undoArgs.NewDuration;
                activity.StartTime = undoArgs.NewStartTime ?? undoArgs.OldStartTime;
                // With the swapped values, the end time is rebuilt from the restored start and
                // duration rather than stored separately.
                activity.EndTime = activity.StartTime.AddSeconds(undoArgs.NewDuration);
            }
            else if (context is EfContext || context is ServiceContext || undoArgs.IsNotification)
            {
                // Notification From Service
                var activity = context.GetRepository<LoggedActivity>().Single(a => a.Id.Equals(undoArgs.Id));
                activity.Duration = undoArgs.NewDuration;
                activity.StartTime = undoArgs.NewStartTime ?? undoArgs.OldStartTime;
                activity.EndTime = activity.StartTime.AddSeconds(undoArgs.NewDuration);
            }
            else if (context is MemoryContext && !undoArgs.IsNotification)
            {
                // Dispatch
                // Notification Local
                var activity = context.GetRepository<LoggedActivity>().Single(a => a.Id.Equals(undoArgs.Id));
                activity.Duration = undoArgs.NewDuration;
                activity.StartTime = undoArgs.NewStartTime ?? undoArgs.OldStartTime;
                activity.EndTime = activity.StartTime.AddSeconds(undoArgs.NewDuration);
            }

            var eventAggregator = unity.Resolve<IEventAggregator>();
            eventAggregator.GetEvent<Common.Events.TimeTracker.ActivitiesUpdatedEvent>().Publish(undoArgs.TaskId);
        }

        #endregion
    }
}
