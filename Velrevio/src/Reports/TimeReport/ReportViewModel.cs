/*
 * Holds the state a time report view binds to: the filter view model, the total tracked time, the
 * per-week task and user report lists, the start and end dates as display text, and the layout
 * orientation. Each setter stores the value and calls OnPropertyChanged only when the new value
 * differs from the current one. List properties are compared by reference, so the setters raise a
 * notification only when a different list instance is assigned. Editing the current list in place
 * raises nothing from these setters.
 */
using Velrevio.Reports.TimeReport.Models;
using System;
using System.Collections.Generic;

namespace Velrevio.Reports.TimeReport
{
    public class ReportViewModel : ReportViewModelBase
    {
        public ReportViewModel()
        {
        }

        /// <summary>
        /// Filter view model for the report; it is replaced only through the setter, which raises a
        /// notification.
        /// </summary>
        private ReportFilterViewModel _ReportModeVM;
        public ReportFilterViewModel ReportModeVM
        {
            get
            {
                return _ReportModeVM;
            }
            set
            {
                if (_ReportModeVM != value)
                {
                    this._ReportModeVM = value;
                    OnPropertyChanged("ReportModeVM");
                }
            }
        }

        private TimeSpan _TotalTrackedTime;
        public TimeSpan TotalTrackedTime
        {
            get
            {
                return _TotalTrackedTime;
            }
            set
            {
                if (_TotalTrackedTime != value)
                {
                    this._TotalTrackedTime = value;
                    OnPropertyChanged("TotalTrackedTime");
                }
            }
        }

        /// <summary>
        /// Starts as an empty list, so code that reads it before a report is built gets no null.
        /// </summary>
        private List<TaskReportWeek> _TaskReportWeeks = new List<TaskReportWeek>();
        public List<TaskReportWeek> TaskReportWeeks
        {
            get
            {
                return _TaskReportWeeks;
            }
            set
            {
                // This is a reference comparison, so assigning a new list with the same contents
                // still raises the notification.
                if (_TaskReportWeeks != value)
                {
                    this._TaskReportWeeks = value;
                    OnPropertyChanged("TaskReportWeeks");
                }
            }
        }

        private List<UserReportWeek> _UserReportWeeks = new List<UserReportWeek>();
        public List<UserReportWeek> UserReportWeeks
        {
            get
            {
                return _UserReportWeeks;
            }
            set
            {
                if (_UserReportWeeks != value)
                {
                    this._UserReportWeeks = value;
                    OnPropertyChanged("UserReportWeeks");
                }
            }
        }

        /// <summary>
        /// Kept as preformatted text; the task controller fills it with ToShortDateString of the
        /// filter start date.
        /// </summary>
        private string _StartDate;
        public string StartDate
        {
            get
            {
                return _StartDate;
            }
            set
            {
                if (_StartDate != value)
                {
                    this._StartDate = value;
                    OnPropertyChanged("StartDate");
                }
            }
        }

        private string _EndDate;
        public string EndDate
        {
            get
            {
                return _EndDate;
            }
            set
            {
                if (_EndDate != value)
                {
                    this._EndDate = value;
                    OnPropertyChanged("EndDate");
                }
            }
        }

        /// <summary>
        /// Layout flag; the task controller copies it from the user's report layout setting on
        /// every build.
        /// </summary>
        private bool _IsHorizontal;
        public bool IsHorizontal
        {
            get { return this._IsHorizontal; }
            set
            {
                if (this._IsHorizontal != value)
                {
                    this._IsHorizontal = value;
                    OnPropertyChanged("IsHorizontal");
                }
            }
        }

    }
}
