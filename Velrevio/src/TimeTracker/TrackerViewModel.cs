/*
 * Holds the time tracker's state for binding and for whoever saves it. Changes to ActiveTask,
 * IsTracking and IsMinimized clear IsStateSaved; time and URL changes do not. TrackedTime is
 * computed on every read and has no field, so the CurrentTime and StartTime setters also announce
 * it. StartTracking and Clear set a group of these properties in a fixed order.
 */
using System;
using System.Windows.Input;
using Velrevio.Common;
using Velrevio.Nui.Behaviors;

namespace Velrevio.TimeTracker
{
    /// <summary>
    /// State of the time tracker. TrackedTime is the running segment, CurrentTime minus StartTime;
    /// a change to the task, the tracking flag or the minimized flag marks the state as not saved.
    /// </summary>
    public class TrackerViewModel : ViewModel
    {
        private Model.Task _ActiveTask;
        public Model.Task ActiveTask
        {
            get { return _ActiveTask; }
            // Assigning the same task returns early, so it neither marks the state unsaved nor
            // notifies.
            set { if (_ActiveTask == value) return; _ActiveTask = value; IsStateSaved = false; OnPropertyChanged("ActiveTask"); }
        }

        private bool _IsTracking;
        public bool IsTracking
        {
            get { return _IsTracking; }
            set { if (_IsTracking == value) return; _IsTracking = value; IsStateSaved = false; OnPropertyChanged("IsTracking"); }
        }

        private bool _IsMinimized;
        public bool IsMinimized
        {
            get { return _IsMinimized; }
            set { if (_IsMinimized == value) return; _IsMinimized = value; IsStateSaved = false; OnPropertyChanged("IsMinimized"); }
        }

        /// <summary>
        /// Has no notification. Within this class it is only ever set to false; marking it saved is
        /// up to the caller.
        /// </summary>
        public bool IsStateSaved { get; set; }

        private DateTime _CurrentTime;
        public DateTime CurrentTime
        {
            get { return _CurrentTime; }
            // Also announces TrackedTime, so a display bound to the elapsed time refreshes each
            // time the clock value advances.
            set { if (_CurrentTime == value) return; _CurrentTime = value; OnPropertyChanged("CurrentTime"); OnPropertyChanged("TrackedTime"); }
        }

        private DateTime? _StartTime;
        public DateTime? StartTime
        {
            get { return _StartTime; }
            set { if (_StartTime == value) return; _StartTime = value; OnPropertyChanged("StartTime"); OnPropertyChanged("TrackedTime"); }
        }

        private DateTime? _TimeOffset;
        public DateTime? TimeOffset
        {
            get { return _TimeOffset; }
            // Stored only; TrackedTime does not use it.
            set { if (_TimeOffset == value) return; _TimeOffset = value; OnPropertyChanged("TimeOffset"); }
        }

        public TimeSpan? TrackedTime
        {
            // For a start at 10:00 and a current time of 10:25, this gives 25 minutes; with no
            // start it is null.
            get { return StartTime.HasValue ? CurrentTime - StartTime.Value : (TimeSpan?)null; }
        }

        private string _TaskWorkspaceUrl;
        public string TaskWorkspaceUrl
        {
            get { return _TaskWorkspaceUrl; }
            set { if (_TaskWorkspaceUrl == value) return; _TaskWorkspaceUrl = value; OnPropertyChanged("TaskWorkspaceUrl"); }
        }

        /// <summary>
        /// Plain property without notification, so bindings do not see changes to it.
        /// </summary>
        public string PreviousWorkspaceUrl { get; set; }

        public ICommand DropCommand { get; set; }
        public ICommand FocusTaskCommand { get; set; }
        public ICommand OpenVelrevioCommand { get; set; }
        public ICommand PauseCommand { get; set; }
        public ICommand ResumeCommand { get; set; }
        public ICommand StopCommand { get; set; }

        private readonly InteractionRequest<object> _ClosePickTaskRequest = new InteractionRequest<object>();
        public InteractionRequest<object> ClosePickTaskRequest { get { return _ClosePickTaskRequest; } }

        /// <summary>
        /// Starts a segment for the task at the current time.
        /// </summary>
        public void StartTracking(Model.Task task)
        {
            // CurrentTime is set first and StartTime copies it, so a new segment begins with
            // TrackedTime exactly zero.
            CurrentTime = DateTime.Now;
            TimeOffset = null;
            StartTime = CurrentTime;
            ActiveTask = task;
            IsTracking = true;
        }

        public void Clear()
        {
            // Leaves CurrentTime, TaskWorkspaceUrl and IsMinimized as they are. Clearing StartTime
            // makes TrackedTime null.
            IsTracking = false;
            StartTime = null;
            TimeOffset = null;
            ActiveTask = null;
            PreviousWorkspaceUrl = null;
        }
    }
}
