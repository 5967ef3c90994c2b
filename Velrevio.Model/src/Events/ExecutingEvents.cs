using Microsoft.Practices.Prism.Events;
using Velrevio.Model.Commands;
using Velrevio.Model.Commands.BoardCommands;
using Velrevio.Model.Commands.CategoryCommands;
using Velrevio.Model.Commands.StatisticsCommands;
using Velrevio.Model.Commands.TaskCommands;

namespace Velrevio.Model.Events
{
    /// <summary>An integration sets CategoryId and SyncId for the command and the moved task to take.</summary>
    public class TaskMovingEventArgs : ExecutingEventArgs<MoveTaskCommandArgs>
    {
        public System.Guid? CategoryId { get; set; }
        public string SyncId { get; set; }
    }
    public class TaskMovingEvent : CompositePresentationEvent<TaskMovingEventArgs> { }

    /// <summary>
    /// SyncId is the removed task's; IsUserInvoked tells a user's delete from a synchronization.
    /// </summary>
    public class RemovingTaskEventArgs : ExecutingEventArgs<RemoveTaskCommandArgs>
    {
        public string SyncId { get; set; }
        public bool IsUserInvoked { get; set; }
    }
    public class RemovingTaskEvent : CompositePresentationEvent<RemovingTaskEventArgs> { }

    /// <summary>
    /// ItemType is the ConfigKey the user chose in the select type dialog.
    /// </summary>
    public class TaskAddingToBoardEventArgs : ExecutingEventArgs<AddTaskToBoardCommandArgs>
    {
        public string ItemType { get; set; }
        // Set by an integration for the command and the new task to take.
        public string SyncId { get; set; }
        public int? Color { get; set; }
        public string Description { get; set; }
        public System.Guid? CategoryId { get; set; }
    }
    public class TaskAddingToBoardEvent : CompositePresentationEvent<TaskAddingToBoardEventArgs> { }

    public class SubtaskAddingToBoardEventArgs : ExecutingEventArgs<AddTaskCommandArgs>
    {
        public string ItemType { get; set; }
        // Set by an integration for the command and the new task to take.
        public string SyncId { get; set; }
        public int? Color { get; set; }
        public string Description { get; set; }
        public System.Guid? CategoryId { get; set; }
    }
    public class SubtaskAddingToBoardEvent : CompositePresentationEvent<SubtaskAddingToBoardEventArgs> { }

    public class TaskUpdatingEventArgs : ExecutingEventArgs<UpdateTaskCommandArgs> { }
    public class TaskUpdatingEvent : CompositePresentationEvent<TaskUpdatingEventArgs> { }

    public class TaskRenamingEventArgs : ExecutingEventArgs<RenameTaskCommandArgs> { }
    public class TaskRenamingEvent : CompositePresentationEvent<TaskRenamingEventArgs> { }

    public class TaskAssigningEventArgs : ExecutingEventArgs<AssignTaskCommandArgs> { }
    public class TaskAssigningEvent : CompositePresentationEvent<TaskAssigningEventArgs> { }

    public class TaskUnassigningEventArgs : ExecutingEventArgs<UnassignTaskCommandArgs> { }
    public class TaskUnassigningEvent : CompositePresentationEvent<TaskUnassigningEventArgs> { }

    public class UpdatingRowEventArgs : ExecutingEventArgs<UpdateRowCommandArgs> { }
    public class UpdatingRowEvent : CompositePresentationEvent<UpdatingRowEventArgs> { }

    public class UpdatingBoardIntegrationEventArgs : ExecutingEventArgs<UpdateBoardIntegrationCommandArgs> { }
    public class UpdatingBoardIntegrationEvent : CompositePresentationEvent<UpdatingBoardIntegrationEventArgs> { }

    public class RenamingCategoryEventArgs : ExecutingEventArgs<RenameCategoryCommandArgs> { }
    public class RenamingCategoryEvent : CompositePresentationEvent<RenamingCategoryEventArgs> { }

    public class MovingCategoryEventArgs : ExecutingEventArgs<MoveCategoryCommandArgs> { }
    public class MovingCategoryEvent : CompositePresentationEvent<MovingCategoryEventArgs> { }

    public class EditingLoggedActivityEventArgs : ExecutingEventArgs<EditLoggedActivityCommandArgs> { }
    public class EditingLoggedActivityEvent : CompositePresentationEvent<EditingLoggedActivityEventArgs> { }

    public class RemovingActivityEventArgs : ExecutingEventArgs<RemoveActivityCommandArgs> { }
    public class RemovingActivityEvent : CompositePresentationEvent<RemovingActivityEventArgs> { }

    /// <summary>
    /// Asks the integration which item type a new card gets: it sets ConfigKey, or cancels.
    /// TypeByColor is the card's color index.
    /// </summary>
    public class ShowSelectTypeDialogEventArgs
    {
        public System.Guid BoardId { get; set; }
        public int TypeByColor { get; set; }
        public BoardColumn TargetColumn { get; set; }
        public BoardRow TargetRow { get; set; }
        public BoardSectionRow TargetSectionRow { get; set; }
        public string ParentSyncId { get; set; }
        public string ConfigKey { get; set; }
        public bool IsCanceled { get; set; }
        public string ErrorMessage { get; set; }
    }
    public class ShowSelectTypeDialogEvent : CompositePresentationEvent<ShowSelectTypeDialogEventArgs> { }
}
