/*
 * Holds the data for the board's side panels. The day log panel pairs a day log view model with a
 * tracker view model. The tasks panel keeps two lists of per-task entries, and each entry wraps a
 * task with commands to focus or open it, plus one to unassign it or stop following it.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Velrevio.Common;
using Velrevio.DayLogViewer;
using Velrevio.TimeTracker;

namespace Velrevio.ViewModels
{
    /// <summary>
    /// The day log side panel: today's log with the time tracker above it.
    /// </summary>
    public class DayLogWithTrackerVM : ViewModel
    {
        public DayLogViewModel DayLogVM { get; set; }
        public TrackerViewModel TrackerVM { get; set; }
    }

    /// <summary>
    /// The "my tasks" side panel: tasks assigned to the user and tasks the user follows.
    /// </summary>
    public class MyTasksAggregateVM : ViewModel
    {
        /// <summary>
        /// Both lists start empty rather than null. Replacing a list notifies, while changes inside
        /// it raise only collection events.
        /// </summary>
        private ObservableCollection<MyTaskVM> _MyTasks = new ObservableCollection<MyTaskVM>();
        public ObservableCollection<MyTaskVM> MyTasks
        {
            get { return _MyTasks; }
            set { if (_MyTasks != value) { _MyTasks = value; OnPropertyChanged("MyTasks"); } }
        }

        private ObservableCollection<MyFollowedTaskVM> _MyFollowedTasks = new ObservableCollection<MyFollowedTaskVM>();
        public ObservableCollection<MyFollowedTaskVM> MyFollowedTasks
        {
            get { return _MyFollowedTasks; }
            set { if (_MyFollowedTasks != value) { _MyFollowedTasks = value; OnPropertyChanged("MyFollowedTasks"); } }
        }
    }

    /// <summary>
    /// An entry in MyTasks. Its plain auto-properties raise no change notifications, so values set
    /// after binding do not refresh the view.
    /// </summary>
    public class MyTaskVM : ViewModel
    {
        public Model.Task Task { get; set; }
        public ICommand FocusTaskCommand { get; set; }
        public ICommand OpenTaskCommand { get; set; }
        public ICommand UnassignCommand { get; set; }
    }

    /// <summary>
    /// An entry in MyFollowedTasks, with the same non-notifying properties as MyTaskVM.
    /// </summary>
    public class MyFollowedTaskVM : ViewModel
    {
        public Model.Task Task { get; set; }
        public ICommand FocusTaskCommand { get; set; }
        public ICommand OpenTaskCommand { get; set; }
        public ICommand UnfollowTaskCommand { get; set; }
    }
}
