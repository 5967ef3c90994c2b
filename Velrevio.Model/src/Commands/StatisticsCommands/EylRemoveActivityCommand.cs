/*
 * Deletes a LoggedActivity and can put it back on undo. RemoveActivityCI resolves the command from
 * the workspace's memory dispatcher, builds arguments against the memory context, publishes
 * RemovingActivityEvent, and calls the base Do. Building the arguments loads the whole activity
 * entity and stores it in them. The undo arguments carry that same object, so ExecuteUndo re-adds
 * it rather than rebuilding it. Both directions publish ActivitiesUpdatedEvent with the activity's
 * task Id.
 */
using Velrevio.Model.Data;
using Velrevio.Model.Events;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace Velrevio.Model.Commands.StatisticsCommands
{
    public class RemoveActivityCI : WorkspaceCommandItem<RemoveActivityCommand, RemoveActivityCommandArgs, RemoveActivityUndoCommandArgs>
    {
        public RemoveActivityCI(IVelrevioWorkspaceContext context, IEventAggregator eventAggregator) : base(context, eventAggregator)
        { }
        
        public void Do(Guid activityId)
        {
            var command = workspaceContext.MemoryCommandDispatcher.ResolveCommand<RemoveActivityCommand>();
            // The server URL comes from the client context, not the workspace, and is stored as
            // ServerUrl.
            var commandArgs = command.BuildCommandArgs(workspaceContext.MemoryContext, activityId, workspaceContext.Workspace.Id, workspaceContext.ClientContext.ServerUrl);
           
            var removingEventArgs = new RemovingActivityEventArgs { CommandArgs = commandArgs };
            // Subscribers get the arguments, including the loaded Activity, before base.Do is
            // called.
            eventAggregator.GetEvent<RemovingActivityEvent>().Publish(removingEventArgs);

            base.Do(commandArgs);
        }

        /// <summary>
        /// Each failure handler shows a localized notification for this command item; the
        /// CommandResult is not read.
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
    public class RemoveActivityCommandArgs : VelrevioCommandArgs
    {
        [DataMember]
        public System.Guid Id { get; set; }
        [DataMember]
        public System.Guid WorkspaceId { get; set; }
        [DataMember]
        public string ServerUrl { get; set; }
        /// <summary>
        /// The full entity is a data member, so it travels with the arguments wherever they are
        /// serialized; undo depends on it.
        /// </summary>
        [DataMember]
        public LoggedActivity Activity { get; set; }
    }

    [DataContract]
    public class RemoveActivityUndoCommandArgs : VelrevioCommandUndoArgs
    {
        [DataMember]
        public System.Guid Id { get; set; }
        [DataMember]
        public System.Guid WorkspaceId { get; set; }
        [DataMember]
        public string ServerUrl { get; set; }
        /// <summary>
        /// This is the entity that ExecuteUndo adds back to the repository; its TaskId also feeds
        /// the update event.
        /// </summary>
        [DataMember]
        public LoggedActivity Activity { get; set; }
    }

    public class RemoveActivityCommand : VelrevioCommand<RemoveActivityCommandArgs, RemoveActivityUndoCommandArgs>
    {
        private readonly IUnityContainer unity;
        private readonly IAuthenticationProvider authProvider;

        public RemoveActivityCommand(IUnityContainer unity)
        {
            this.unity = unity;
            // The event aggregator is not injected; each branch of Execute and ExecuteUndo
            // resolves it from the container.
            this.authProvider = this.unity.Resolve<Velrevio.Model.IAuthenticationProvider>();
        }

        #region ICommand Implementation

        public RemoveActivityCommandArgs BuildCommandArgs(IObjectContext context, System.Guid activityId, System.Guid workspaceId , string serverUrl)
        {
            // The activity is read from the given context before anything is deleted, so the
            // arguments hold the state it had at that moment.
            var activity = context.GetRepository<LoggedActivity>().Single(a => a.Id.Equals(activityId));

            return new RemoveActivityCommandArgs
            {
                Id = activityId,
                WorkspaceId = workspaceId,
                ServerUrl = serverUrl,
                Activity = activity
            };
        }

        public override RemoveActivityUndoCommandArgs BuildUndoCommandArgs(IObjectContext context, RemoveActivityCommandArgs args)
        {
            // Undo needs only the stored Activity, which carries both the entity to re-add and the
            // task Id for the event.
            return new RemoveActivityUndoCommandArgs
            {
                WorkspaceId = args.WorkspaceId,
                ServerUrl = args.ServerUrl,
                Activity = args.Activity
            };
        }

        public override RemoveActivityCommandArgs BuildRedoCommandArgs(IObjectContext context, RemoveActivityCommandArgs oldArgs, RemoveActivityUndoCommandArgs undoArgs)
        {
            // Redo reuses the first arguments, so it deletes by the same Id that the undo
            // restored.
            return oldArgs;
        }

        public override void Execute(IObjectContext context, RemoveActivityCommandArgs args)
        {
            // && binds tighter than ||, so this test means EfContext, or ServiceContext with
            // IsNotification false. The second test catches any other ServiceContext or any
            // notification, and the third a MemoryContext without a notification. All branches do
            // the same lookup, delete and event. A context of another type with IsNotification
            // false does nothing, and then no event is published either.
            if (context is EfContext || context is ServiceContext && !args.IsNotification)
            {
                // Service
                var activity = context.GetRepository<LoggedActivity>().Single(a => a.Id.Equals(args.Id));
                // The entity found by Id in this context is the one deleted; its TaskId is read
                // after the delete from the local reference.
                context.GetRepository<LoggedActivity>().Delete(activity);

                var eventAggregator = unity.Resolve<IEventAggregator>();
                eventAggregator.GetEvent<Common.Events.TimeTracker.ActivitiesUpdatedEvent>().Publish(activity.TaskId);
            }
            else if (context is EfContext || context is ServiceContext || args.IsNotification)
            {
                // Notification From Service
                var activity = context.GetRepository<LoggedActivity>().Single(a => a.Id.Equals(args.Id));
                context.GetRepository<LoggedActivity>().Delete(activity);
                var eventAggregator = unity.Resolve<IEventAggregator>();
                eventAggregator.GetEvent<Common.Events.TimeTracker.ActivitiesUpdatedEvent>().Publish(activity.TaskId);
            }
            else if (context is MemoryContext && !args.IsNotification)
            {
                // Dispatch
                // Notification Local
                var activity = context.GetRepository<LoggedActivity>().Single(a => a.Id.Equals(args.Id));
                context.GetRepository<LoggedActivity>().Delete(activity);
                var eventAggregator = unity.Resolve<IEventAggregator>();
                eventAggregator.GetEvent<Common.Events.TimeTracker.ActivitiesUpdatedEvent>().Publish(activity.TaskId);
            }
        }

        public override void ExecuteUndo(IObjectContext context, RemoveActivityUndoCommandArgs undoArgs)
        {
            // Uses the same branch tests as Execute, with the undo arguments' IsNotification; each
            // branch adds the stored entity and publishes its task Id.
            if (context is EfContext || context is ServiceContext && !undoArgs.IsNotification)
            {
                // Service
                context.GetRepository<LoggedActivity>().Add(undoArgs.Activity);

                var eventAggregator = unity.Resolve<IEventAggregator>();
                eventAggregator.GetEvent<Common.Events.TimeTracker.ActivitiesUpdatedEvent>().Publish(undoArgs.Activity.TaskId);
            }
            else if (context is EfContext || context is ServiceContext || undoArgs.IsNotification)
            {
                // Notification From Service
                context.GetRepository<LoggedActivity>().Add(undoArgs.Activity);
                var eventAggregator = unity.Resolve<IEventAggregator>();
                eventAggregator.GetEvent<Common.Events.TimeTracker.ActivitiesUpdatedEvent>().Publish(undoArgs.Activity.TaskId);
            }
            else if (context is MemoryContext && !undoArgs.IsNotification)
            {
                // Dispatch
                // Notification Local
                context.GetRepository<LoggedActivity>().Add(undoArgs.Activity);
                var eventAggregator = unity.Resolve<IEventAggregator>();
                eventAggregator.GetEvent<Common.Events.TimeTracker.ActivitiesUpdatedEvent>().Publish(undoArgs.Activity.TaskId);
            }
        }

        #endregion
    }
}
