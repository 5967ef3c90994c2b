/*
 * View models for the histogram. The chart holds its mode, time unit title, axis values, filter
 * dates and a list of columns. Each column holds a bar height, task count, duration, an overflow
 * flag and the details of its tasks. Every property of the chart and column view models notifies
 * only when its value actually differs. For list properties that means assigning a different list
 * instance, so changing items inside a list raises nothing.
 */
using Velrevio.Common;
using Velrevio.Common.Localization;
using System;
using System.Collections.Generic;

namespace Velrevio.Reports.LeadCycleReports.ViewModels
{
    public class HistogramViewModel : ReportViewModelBase
    {
        private bool _IsLeadMode;
        public bool IsLeadMode { get { return _IsLeadMode; } set { if (_IsLeadMode != value) { _IsLeadMode = value; OnPropertyChanged("IsLeadMode"); } } }

        /// <summary>
        /// Starts as the localized string for the "minutes" key, read when the view model is
        /// created.
        /// </summary>
        private string _TimeAmountTitle = ResourceManager.Current.GetString("minutes");
        public string TimeAmountTitle { get { return _TimeAmountTitle; } set { if (_TimeAmountTitle != value) { _TimeAmountTitle = value; OnPropertyChanged("TimeAmountTitle"); } } }

        private List<double> _TaskCountStaticValues;
        public List<double> TaskCountStaticValues { get { return _TaskCountStaticValues; } set { if (_TaskCountStaticValues != value) { _TaskCountStaticValues = value; OnPropertyChanged("TaskCountStaticValues"); } } }

        private List<int> _TimeValue;
        public List<int> TimeValue { get { return _TimeValue; } set { if (_TimeValue != value) { _TimeValue = value; OnPropertyChanged("TimeValue"); } } }
        
        private List<HistogramColumnViewModel> _Columns;
        public List<HistogramColumnViewModel> Columns { get { return _Columns; } set { if (_Columns != value) { _Columns = value; OnPropertyChanged("Columns"); } } }

        private DateTime _FilterStartDate;
        public DateTime FilterStartDate { get { return _FilterStartDate; } set { if (_FilterStartDate != value) { _FilterStartDate = value; OnPropertyChanged("FilterStartDate"); } } }

        private DateTime _FilterEndDate;
        public DateTime FilterEndDate { get { return _FilterEndDate; } set { if (_FilterEndDate != value) { _FilterEndDate = value; OnPropertyChanged("FilterEndDate"); } } }

        /// <summary>
        /// Computed on each read and false when Columns is null or empty; setting Columns raises a
        /// notification only for Columns itself.
        /// </summary>
        public bool HasData { get { return Columns != null && Columns.Count > 0; } }
    }

    public class HistogramColumnViewModel : ViewModel
    {
        private int _BarHeight;
        public int BarHeight { get { return _BarHeight; } set { if (_BarHeight != value) { _BarHeight = value; OnPropertyChanged("BarHeight"); } } }

        private int _TaskCount;
        public int TaskCount { get { return _TaskCount; } set { if (_TaskCount != value) { _TaskCount = value; OnPropertyChanged("TaskCount"); } } }

        private List<TaskDetailsViewModel> _TasksDetails;
        public List<TaskDetailsViewModel> TasksDetails { get { return _TasksDetails; } set { if (_TasksDetails != value) { _TasksDetails = value; OnPropertyChanged("TasksDetails"); } } }

        private int _Duration;
        public int Duration { get { return _Duration; } set { if (_Duration != value) { _Duration = value; OnPropertyChanged("Duration"); } } }

        private bool _TasksToMuch;
        public bool TasksToMuch { get { return _TasksToMuch; } set { if (_TasksToMuch != value) { _TasksToMuch = value; OnPropertyChanged("TasksToMuch"); } } }
    }

    /// <summary>
    /// Plain properties with no change notification, also used as the item type of the control
    /// chart's DayDataColumn. Duration here is a double, unlike the int Duration of a histogram
    /// column.
    /// </summary>
    public class TaskDetailsViewModel : ViewModel
    {
        public Guid TaskId { get; set; }
        public string TaskName { get; set; }
        public double Duration { get; set; }
        public double Height { get; set; }
        public DateTime MovedToStarter { get; set; }
        public DateTime MovedToFinal { get; set; }
        public TimeSpan DurationTimeSpan { get; set; }
        public TimeSpan BlockedTimeSpan { get; set; }
    }
}
