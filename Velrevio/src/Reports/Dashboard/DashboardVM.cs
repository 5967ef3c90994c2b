/*
 * Holds the data the dashboard view binds to. DashboardVM carries the board-wide figures. Its
 * scalar properties raise OnPropertyChanged only when the new value differs, so assigning an equal
 * value sends no notification. Its list properties and EstimationPercent raise no notification at
 * all, and the controller replaces those lists wholesale on each rebuild. UserDashboardVM holds
 * one member's figures and TaskDashboardVM one listed task. Both are plain holders filled once
 * when created, with no change notification.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;

namespace Velrevio.Reports.Dashboard
{
    /// <summary>
    /// The controller keeps one instance and refills it on each rebuild, so views bound to it see
    /// changes through these setters.
    /// </summary>
    public class DashboardVM : ReportViewModelBase
    {
        #region Fields and Properties
        private string _Title;
        public string Title
        {
            get { return _Title; }
            set
            {
                // The inequality check keeps repeated rebuilds with the same data from raising
                // change events; every setter below follows the same pattern.
                if (_Title != value)
                {
                    _Title = value;
                    OnPropertyChanged(nameof(Title));
                }
            }
        }

        /// <summary>
        /// Count of tasks after category, row and optional sub-task inclusion; TasksDone is the
        /// part of them in closed lanes.
        /// </summary>
        private int _Tasks;
        public int Tasks
        {
            get { return _Tasks; }
            set
            {
                if (_Tasks != value)
                {
                    _Tasks = value;
                    OnPropertyChanged(nameof(Tasks));
                }
            }
        }

        private int _TasksDone;
        public int TasksDone
        {
            get { return _TasksDone; }
            set
            {
                if (_TasksDone != value)
                {
                    _TasksDone = value;
                    OnPropertyChanged(nameof(TasksDone));
                }
            }
        }

        /// <summary>
        /// Sum of story points, not task count; tasks without story points add nothing.
        /// </summary>
        private double _Complexity;
        public double Complexity
        {
            get { return _Complexity; }
            set
            {
                if (_Complexity != value)
                {
                    _Complexity = value;
                    OnPropertyChanged(nameof(Complexity));
                }
            }
        }


        private double _ComplexityDone;
        public double ComplexityDone
        {
            get { return _ComplexityDone; }
            set
            {
                if (_ComplexityDone != value)
                {
                    _ComplexityDone = value;
                    OnPropertyChanged(nameof(ComplexityDone));
                }
            }
        }

        /// <summary>
        /// Sum of estimations over all counted tasks; EstimationDone is the same sum over done
        /// tasks only.
        /// </summary>
        private double _Estimation;
        public double Estimation
        {
            get { return _Estimation; }
            set
            {
                if (_Estimation != value)
                {
                    _Estimation = value;
                    OnPropertyChanged(nameof(Estimation));
                }
            }
        }
        /// <summary>
        /// A public field, not a property, so assigning it raises no change notification. The
        /// controller sets it to the done share of estimation times 100.
        /// </summary>
        public double EstimationPercent;

        private double _EstimationDone;
        public double EstimationDone
        {
            get { return _EstimationDone; }
            set
            {
                if (_EstimationDone != value)
                {
                    _EstimationDone = value;
                    OnPropertyChanged(nameof(EstimationDone));
                }
            }
        }

        /// <summary>
        /// Auto-properties with no notification; each rebuild assigns freshly built lists.
        /// </summary>
        public List<TaskDashboardVM> TasksLate { get; set; }
        public List<TaskDashboardVM> TasksDueToday { get; set; }
        public List<TaskDashboardVM> TasksWithAlert { get; set; }


        private TimeSpan _TrackedTime;
        public TimeSpan TrackedTime
        {
            get { return _TrackedTime; }
            set
            {
                if (_TrackedTime != value)
                {
                    _TrackedTime = value;
                    OnPropertyChanged(nameof(TrackedTime));
                }
            }
        }

        /// <summary>
        /// Integer 0 to 100, truncated by integer division in the controller, and 0 when there are
        /// no tasks.
        /// </summary>
        private int _TasksProgress;
        public int TasksProgress
        {
            get { return _TasksProgress; }
            set
            {
                if (_TasksProgress != value)
                {
                    _TasksProgress = value;
                    OnPropertyChanged(nameof(TasksProgress));
                }
            }
        }

        /// <summary>
        /// Not a bool: the controller sets 1.0 when the matching total is positive and 0.2
        /// otherwise. The two properties below use the same values.
        /// </summary>
        private double _IsEstimationEnabled;
        public double IsEstimationEnabled
        {
            get { return _IsEstimationEnabled; }
            set
            {
                if (_IsEstimationEnabled != value)
                {
                    _IsEstimationEnabled = value;
                    OnPropertyChanged(nameof(IsEstimationEnabled));
                }
            }
        }

        private double _IsComplexityEnabled;
        public double IsComplexityEnabled
        {
            get { return _IsComplexityEnabled; }
            set
            {
                if (_IsComplexityEnabled != value)
                {
                    _IsComplexityEnabled = value;
                    OnPropertyChanged(nameof(IsComplexityEnabled));
                }
            }
        }

        private double _IsTasksEnabled;
        public double IsTasksEnabled
        {
            get { return _IsTasksEnabled; }
            set
            {
                if (_IsTasksEnabled != value)
                {
                    _IsTasksEnabled = value;
                    OnPropertyChanged(nameof(IsTasksEnabled));
                }
            }
        }

        public List<UserDashboardVM> Members { get; set; }
        #endregion
    }

    /// <summary>
    /// One visible team member's slice of the dashboard totals, limited to tasks assigned to that
    /// member.
    /// </summary>
    public class UserDashboardVM
    {
        public string UserName { get; set; }
        /// <summary>
        /// Null when the member has no photo, in which case IsDefaultUserPhoto is true and
        /// UserInitials is what remains to show.
        /// </summary>
        public BitmapImage UserPhoto { get; set; }
        public bool IsDefaultUserPhoto { get; set; }
        public int UserTasks { get; set; }
        public int UserTasksDone { get; set; }

        /// <summary>
        /// 1.0 or 0.2, set the same way as the dashboard-wide flags.
        /// </summary>
        public double IsTasksVisible { get; set; }
        public double IsEstimationVisible { get; set; }
        public double IsComplexityVisible { get; set; }

        public double Estimation { get; set; }
        public double EstimationDone { get; set; }

        public double Complexity { get; set; }
        public double ComplexityDone { get; set; }

        /// <summary>
        /// Sum of this user's logged durations on the dashboard's tasks; IsTrackedTimeVisible is
        /// true only when it is above zero.
        /// </summary>
        public TimeSpan TrackedTime { get; set; }
        public bool IsTrackedTimeVisible { get; set; }

        public string UserInitials { get; set; }
    }

    //Task item
    public class TaskDashboardVM
    {
        /// <summary>
        /// The task id prefixed with "#", built from SyncId when one is present, otherwise from
        /// ItemId.
        /// </summary>
        public string ID { get; set; }
        public string Name { get; set; }
        public string Info { get; set; }
        /// <summary>
        /// Switches to the board tab and, after a short delay, publishes an event to activate this
        /// row's task.
        /// </summary>
        public System.Windows.Input.ICommand TaskLinkCommand { get; set; }
    }
}
