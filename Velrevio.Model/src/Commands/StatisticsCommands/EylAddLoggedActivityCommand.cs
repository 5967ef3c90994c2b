/*
 * Records a block of time spent on a task as a LoggedActivity and tells listeners that the task's
 * activities changed. AddLoggedActivityCI is the entry point. It resolves the command from the
 * workspace's memory dispatcher, fills the arguments from the current user and workspace,
 * publishes AddingLoggedActivityEvent, and then hands the arguments to the base Do. The command
 * creates the new activity Id once, when the arguments are built. Redo reuses those same
 * arguments, so undo can find the activity again by that Id. Undo deletes the activity and
 * publishes the same update event.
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
    public class AddLoggedActivityCI : WorkspaceCommandItem<AddLoggedActivityCommand, AddLoggedActivityCommandArgs, AddLoggedActivityUndoCommandArgs>
    {
        /// <summary>
        /// Returns false for every instance; how the flag is used is up to the base
        /// WorkspaceCommandItem.
        /// </summary>
        public override bool RegisterUndo { get { return false; } }

        public AddLoggedActivityCI(IVelrevioWorkspaceContext context, IEventAggregator eventAggregator) : base(context, eventAggregator)
        {
        }

        /// <summary>
        /// The serverUrl parameter ends up in the arguments' WorkspaceUrl. The user Id comes from
        /// the client context's current user, not from a parameter.
        /// </summary>
        public void Do(Guid taskId, string taskName, DateTime startTime, int durationInSeconds, DateTime endTime, string serverUrl)
        {
            var command = workspaceContext.MemoryCommandDispatcher.ResolveCommand<AddLoggedActivityCommand>();
            var commandArgs = command.BuildCommandArgs(taskId, taskName, workspaceContext.ClientContext.CurrentUser.Id, workspaceContext.Workspace.Id, startTime, durationInSeconds, endTime, serverUrl);
            
            var addingEventArgs = new AddingLoggedActivityEventArgs { CommandArgs = commandArgs };
            // Published before base.Do is called, so subscribers get the filled arguments first.
            eventAggregator.GetEvent<AddingLoggedActivityEvent>().Publish(addingEventArgs);

            base.Do(commandArgs);
        }

        /// <summary>
        /// Each failure handler shows a notification whose text is localized for this command item;
        /// the CommandResult is not read.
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
    public class AddLoggedActivityCommandArgs : VelrevioCommandArgs
    {
        [DataMember]
        public System.Guid Id { get; set; }
        [DataMember]
        public System.Guid TaskId { get; set; }
        [DataMember]
        public string TaskName { get; set; }
        [DataMember]
        public System.Guid WorkspaceId { get; set; }
        [DataMember]
        public System.DateTime StartTime { get; set; }
        /// <summary>
        /// Seconds, copied to LoggedActivity.Duration on execute.
        /// </summary>
        [DataMember]
        public int DurationInSecond { get; set; }
        [DataMember]
        public System.DateTime EndTime { get; set; }
        [DataMember]
        public string WorkspaceUrl { get; set; }
    }

    [DataContract]
    public class AddLoggedActivityUndoCommandArgs : VelrevioCommandUndoArgs
    {
        [DataMember]
        public System.Guid Id { get; set; }
    }

    public class AddLoggedActivityCommand : VelrevioCommand<AddLoggedActivityCommandArgs, AddLoggedActivityUndoCommandArgs>
    {
        private readonly Microsoft.Practices.Unity.IUnityContainer unity;
        private readonly IEventAggregator eventAggregator;
        private readonly IAuthenticationProvider authProvider;

        public AddLoggedActivityCommand(Microsoft.Practices.Unity.IUnityContainer unity, IEventAggregator eventAggregator)
        {
            this.unity = unity;
            this.authProvider = this.unity.Resolve<Velrevio.Model.IAuthenticationProvider>();
            this.eventAggregator = eventAggregator;
        }

        #region ICommand Implementation

        public AddLoggedActivityCommandArgs BuildCommandArgs(System.Guid taskId, string taskName, System.Guid userId, System.Guid workspaceId, DateTime startTime, int durationInSeconds, DateTime endTime, string workspaceUrl)
        {
            // A fresh Guid on every call, so two calls with identical inputs produce two separate
            // activities.
            var id = Guid.NewGuid();
            return new AddLoggedActivityCommandArgs
            {
                Id = id,
                DurationInSecond = durationInSeconds,
                EndTime = endTime,
                StartTime = startTime,
                TaskId = taskId,
                TaskName = taskName,
                UserId = userId,
                WorkspaceId = workspaceId,
                WorkspaceUrl = workspaceUrl
            };
        }

        public override AddLoggedActivityUndoCommandArgs BuildUndoCommandArgs(Velrevio.Model.Data.IObjectContext context, AddLoggedActivityCommandArgs args)
        {
            // Only the Id and the user are kept, because undo needs nothing more than the key to
            // find and delete the activity.
            return new AddLoggedActivityUndoCommandArgs() { Id = args.Id, UserId = args.UserId };
        }

        public override AddLoggedActivityCommandArgs BuildRedoCommandArgs(Velrevio.Model.Data.IObjectContext context, AddLoggedActivityCommandArgs oldArgs, AddLoggedActivityUndoCommandArgs undoArgs)
        {
            // Returning the original arguments keeps the same Id, so redo re-adds an activity with
            // the key that undo removed.
            return oldArgs;
        }

        public override void Execute(IObjectContext context, AddLoggedActivityCommandArgs args)
        {
            var loggedActivity = new LoggedActivity
            {
                Id = args.Id,
                Duration = args.DurationInSecond,
                EndTime = args.EndTime,
                StartTime = args.StartTime,
                TaskId = args.TaskId,
                TaskName = args.TaskName,
                UserId = args.UserId,
                WorkspaceId = args.WorkspaceId
            };

            // Every branch adds the same activity; they differ only in which case applies. A
            // notification always adds. Otherwise an EfContext or ServiceContext adds. Otherwise a
            // MemoryContext adds, and by then IsNotification is already false. Any other context
            // with IsNotification false adds nothing, but the update event below is still
            // published.
            if (args.IsNotification)
            {
                // Realtime Notification
                context.GetRepository<LoggedActivity>().Add(loggedActivity);
            }
            else if (context is EfContext || context is ServiceContext)
            {
                // Remote Notification
                context.GetRepository<LoggedActivity>().Add(loggedActivity);
            }
            else if (context is MemoryContext && !args.IsNotification)
            {
                // Dispatch
                context.GetRepository<LoggedActivity>().Add(loggedActivity);
            }
            
            // The payload is the task Id, not the activity Id.
            eventAggregator.GetEvent<Common.Events.TimeTracker.ActivitiesUpdatedEvent>().Publish(args.TaskId);
        }
        
        public override void ExecuteUndo(IObjectContext context, AddLoggedActivityUndoCommandArgs undoArgs)
        {
            // The loaded entity is kept in a local, so its TaskId is still available for the event
            // after the delete.
            var loggedActivity = context.GetRepository<LoggedActivity>().Single(a =>a.Id.Equals(undoArgs.Id));
            context.GetRepository<LoggedActivity>().Delete(loggedActivity);

            eventAggregator.GetEvent<Common.Events.TimeTracker.ActivitiesUpdatedEvent>().Publish(loggedActivity.TaskId);
        }

        #endregion
    }


}
