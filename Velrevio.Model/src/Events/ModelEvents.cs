using System;
using Microsoft.Practices.Prism.Events;
using Velrevio.Common;

namespace Velrevio.Model.Events
{
    /// <summary>Payload: the Id of the task taken off the boards.</summary>
    public class TaskDeletedEvent : CompositePresentationEvent<Guid> { }
    /// <summary>Payload: the Id of the row shown or hidden.</summary>
    public class RowVisibilityChangedEvent : CompositePresentationEvent<Guid> { }
    /// <summary>Payload: the Id of the deleted workspace.</summary>
    public class WorkspaceDeletedEvent : CompositePresentationEvent<Guid> { }
    /// <summary>Undo/redo of a move replays the drag and drop of the task (or row) with this Id on the board view.</summary>
    public class SimulateTaskDragEvent : CompositePresentationEvent<Guid> { }
    public class SimulateTaskDropEvent : CompositePresentationEvent<Guid> { }
    public class SimulateRowDragEvent : CompositePresentationEvent<Guid> { }
    public class SimulateRowDropEvent : CompositePresentationEvent<Guid> { }
    /// <summary>Asks the My Tasks list to refresh; the payload is not read.</summary>
    public class InvokeMyTasksRefreshEvent : CompositePresentationEvent<object> { }

    public class UpdateBoardEstimationUnitsEventArgs
    {
        public Guid BoardId { get; set; }
        public EstimateUnitsFlags EstimationUnits { get; set; }
    }
    public class UpdateBoardEstimationUnitsEvent : CompositePresentationEvent<UpdateBoardEstimationUnitsEventArgs> { }

    /// <summary>Opens a board of the workspace in its view.</summary>
    public class OpenBoardArgs
    {
        public Board Board { get; set; }
        public IVelrevioWorkspaceContext Context { get; set; }
    }
    public class OpenBoardEvent : CompositePresentationEvent<OpenBoardArgs> { }

    /// <summary>Asks the open board with BoardId for today's task logs; the board fills Logs.</summary>
    public class GetBoardLogsEventArgs
    {
        public Guid BoardId { get; set; }
        public System.Collections.Generic.List<Entities.BoardLog> Logs { get; set; }
    }
    public class GetBoardLogsEvent : CompositePresentationEvent<GetBoardLogsEventArgs> { }
    /// <summary>Payload: the Id of the board whose row scope is to be chosen.</summary>
    public class SelectScopeEvent : CompositePresentationEvent<Guid> { }
    /// <summary>Payload: the Id of the board whose shared row scope changed.</summary>
    public class ScopeChangedEvent : CompositePresentationEvent<Guid> { }

    /// <summary>Asks the board's integration for the order of the additional fields of the item SyncId.</summary>
    public class SortFieldsEventArgs
    {
        public Guid BoardId { get; set; }
        public string SyncId { get; set; }
        public System.Collections.Generic.IEnumerable<string> OrderedResults { get; set; }
    }
    public class SortFieldsEvent : CompositePresentationEvent<SortFieldsEventArgs> { }
}
