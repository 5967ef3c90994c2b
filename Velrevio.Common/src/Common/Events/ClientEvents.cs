/*
 * Declares the client's typed Prism events and the small argument classes they carry. Each event
 * derives from CompositePresentationEvent<T>: a publisher fetches it from the shared
 * IEventAggregator and calls Publish with a T, and subscribers to that same type receive that
 * payload. The event types hold no logic, so the payload type is the whole contract. Payloads
 * range from bare Guid ids and flags to mutable argument classes. The argument classes have public
 * setters and no constructors, so any member a publisher leaves unset reaches subscribers as its
 * default value: null, zero, false or Guid.Empty.
 */
using System;
using System.Collections.Generic;
using Microsoft.Practices.Prism.Events;
using Velrevio.Common.Login;

namespace Velrevio.Common.Events
{
    public class WorkspaceClosedEvent : CompositePresentationEvent<object>
    {

    }

    /// <summary>
    /// With an object payload, the event passes no typed data, and subscribers can only rely on the
    /// fact that it was published.
    /// </summary>
    public class PopupOpenEvent : CompositePresentationEvent<object>
    {
    
    }

    public class PopupClosedEvent : CompositePresentationEvent<object>
    {

    }

    public class PrintOpenEvent : CompositePresentationEvent<bool>
    {

    }

    public class AnalyticsEvent : CompositePresentationEvent<AnalyticsEventArgs>
    {

    }
    /// <summary>
    /// Uses plain public fields rather than the auto-properties found in the other argument classes
    /// here.
    /// </summary>
    public class AnalyticsEventArgs
    {
        public string Title;
        public string Url;
    }

    public class SearchTextFilterEvent : CompositePresentationEvent<SearchTextFilterEventArgs>
    {

    }

    /// <summary>
    /// Pairs the search text with a board id, so subscribers can tell which board the text was
    /// typed for. An unset ActiveBoardId arrives as Guid.Empty.
    /// </summary>
    public class SearchTextFilterEventArgs
    {
        public string SearchString { get; set; }
        public Guid ActiveBoardId { get; set; }
    }

    public class NewUpdateAvailableEvent : CompositePresentationEvent<object>
    {
    }

    public class TaskFocusRequestedEvent : CompositePresentationEvent<Guid> { }

    public class ShowHelpEvent : CompositePresentationEvent<ShowHelpEventArgs>
    {
    }

    /// <summary>
    /// Topic lookup uses int ids, unlike the Guid ids in the other argument classes here.
    /// </summary>
    public class ShowHelpEventArgs
    {
        public int CategoryID { get; set; }
        public int TopicID { get; set; }
    }

    public class SynchronizeBoardEvent : CompositePresentationEvent<SynchronizeBoardEventArgs> { }

    public class SynchronizeBoardEventArgs
    {
        public bool SynchronizeAsync { get; set; }
        public Guid BoardId { get; set; }
    }

    public class EnsureTrialAndLicensingEvent : CompositePresentationEvent<object>
    {
    }

    public class CloseWorkspaceEvent : CompositePresentationEvent<object>
    {
    }

    public class UserUpdatedEvent : CompositePresentationEvent<UserUpdatedEventArgs>
    {
    }

    public class UserUpdatedEventArgs
    {
        public byte[] UserPhoto { get; set;}
        public string Firstname { get; set; }
        public string Lastname { get; set; }
        public string Username { get; set; }
    }

    public class CheckBoardReportsEvent : CompositePresentationEvent<Guid> { }

    public class CurrentWorkspaceMemberAddedOrRemovedEvent : CompositePresentationEvent<Guid> { }
    
    public class CloseStatisticsEvent : CompositePresentationEvent<string> { }
    
    public class ShowWellcomeScreenEvent : CompositePresentationEvent<string> { }
    
    public class ShowWellcomeScreenAfterReconnectEvent : CompositePresentationEvent<string> { }

    public class ShowStatisticsEvent : CompositePresentationEvent<string> { }

    public class ShowRowLimitDialogEvent : CompositePresentationEvent<Guid> { }
    
    /// <summary>
    /// The payload is a bare double, and nothing in this code limits its range.
    /// </summary>
    public class DataLoadingEvent : CompositePresentationEvent<double>{}    

    public class ShowReportEvent : CompositePresentationEvent<Guid> { }

    public class ShowTeamConfigTabEvent : CompositePresentationEvent<object> { }

    public class AutoSyncDelayChangedEvent : CompositePresentationEvent<int> { }
    

    public class BoardUpdatedEvent : CompositePresentationEvent<Guid> { }

    public class SelectCurrentBoardEvent : CompositePresentationEvent<Guid> { }

    /// <summary>
    /// Declared with Boolean, which is the same type as bool.
    /// </summary>
    public class SelectLastSelectedBoardEvent : CompositePresentationEvent<Boolean> { }
    

    public class InactivityTimeOutChangedEvent : CompositePresentationEvent<object> { }

    public class PermissionChangedEvent : CompositePresentationEvent<PermissionLevel> { }

    public class UserFilterSelectedEvent : CompositePresentationEvent<Guid?> { }

    public class LoginFailedEvent : CompositePresentationEvent<LoginEventArgs> { }

    public class LockClientEvent : CompositePresentationEvent<String> { }

    public class OpenWorkspaceEvent : CompositePresentationEvent<OpenWorkspaceEventArgs> { }

    public class OpenWorkspaceEventArgs
    {
        public String WorkspaceUrl { get; set; }
        /// <summary>
        /// Nullable, so publishers can open a workspace without selecting any task.
        /// </summary>
        public int? TaskIdToSelect { get; set; }
        public bool NewWorkspaceCreated { get; set; }
        public bool ForceReconnect { get; set; }
    }

    public class ShowBurndownChartEvent : CompositePresentationEvent<ShowBurndownChartEventArgs> { }

    public class ShowBurndownChartEventArgs
    {
        public Guid BoardId { get; set; }
        public ReportMode ReportMode { get; set; }
        /// <summary>
        /// Reference-typed, so it is null unless the publisher assigns a list.
        /// </summary>
        public List<Guid> RowIds { get; set; }
        public bool StoryPointsTabVisible { get; set; }
        public bool EstimationTabVisible { get; set; }
        /// <summary>
        /// StartDate and EndDate default to DateTime.MinValue if unset, and nothing here checks
        /// that StartDate precedes EndDate.
        /// </summary>
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public bool IsBurndownChartWithTimeStamp { get; set; }
    }

    public class ShowFeedbackWindowEvent : CompositePresentationEvent<ShowFeedbackWindowEventArgs> { }

    public class ShowFeedbackWindowEventArgs
    {
        public String UserFeedbackText { get; set; }
        /// <summary>
        /// Can be null, so a subscriber must check it before use.
        /// </summary>
        public Exception Exception { get; set; }
    }

    public class ActivatedByAdminEvent : CompositePresentationEvent<object> { }

    public class DeleteTaskEvent : CompositePresentationEvent<DeleteTaskEventArgs>
    {
    }

    public class DeleteTaskEventArgs
    {
        public Guid TaskId { get; set; }
        public Guid BoardId { get; set; }
    }

    public class ArchiveTaskEvent : CompositePresentationEvent<ArchiveTaskEventArgs>
    {
    }

    /// <summary>
    /// Has the same shape as DeleteTaskEventArgs but is a distinct type, so the two cannot be
    /// swapped in a handler signature.
    /// </summary>
    public class ArchiveTaskEventArgs
    {
        public Guid TaskId { get; set; }
        public Guid BoardId { get; set; }
    }

    /// <summary>
    /// The payload is an int task number rather than the Guid task ids used by the other task
    /// events here.
    /// </summary>
    public class OpenTaskEvent : CompositePresentationEvent<int>
    {
    }
}
