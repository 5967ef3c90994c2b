/*
 * Base view model for report charts, holding the axis data, display flags, a date range, a title
 * and an end value that bindings read. Every setter writes its backing field and raises a change
 * notification only when the value differs. The notification uses the property's name as a string,
 * so renaming a property means changing that string too. Defaults are empty axis lists, content
 * aligned right, all modes off and default dates.
 */
using System;
using System.Collections.Generic;
using Velrevio.Reports.BurnDownChart.Models;
using Velrevio.Reports;

namespace Velrevio.Reports
{
    public class ChartVMBase : ReportViewModelBase
    {
        #region Public properties

        /// <summary>
        /// Starts true, so charts align right unless something sets it to false.
        /// </summary>
        private bool _AlignContentRight = true;
        public bool AlignContentRight
        {
            get { return _AlignContentRight; }
            set
            {
                if (_AlignContentRight != value)
                {
                    _AlignContentRight = value;
                    OnPropertyChanged("AlignContentRight");
                }
            }
        }

        /// <summary>
        /// Lists compare by reference: adding or removing items in the existing list raises no
        /// notification, so bound axes refresh only when a new list is assigned. The day, month and
        /// year lists are kept separately.
        /// </summary>
        private List<XAxisElement> _XAxisDays = new List<XAxisElement>();
        public List<XAxisElement> XAxisDays
        {
            get { return _XAxisDays; }
            set
            {
                if (_XAxisDays != value)
                {
                    _XAxisDays = value;
                    OnPropertyChanged("XAxisDays");
                }
            }
        }

        private List<XAxisElement> _XAxisMonths = new List<XAxisElement>();
        public List<XAxisElement> XAxisMonths
        {
            get { return _XAxisMonths; }
            set
            {
                if (_XAxisMonths != value)
                {
                    _XAxisMonths = value;
                    OnPropertyChanged("XAxisMonths");
                }
            }
        }

        private List<XAxisElement> _XAxisYears = new List<XAxisElement>();
        public List<XAxisElement> XAxisYears
        {
            get { return _XAxisYears; }
            set
            {
                if (_XAxisYears != value)
                {
                    _XAxisYears = value;
                    OnPropertyChanged("XAxisYears");
                }
            }
        }

        /// <summary>
        /// Like the x-axis lists, this must be replaced rather than edited in place to notify
        /// bindings.
        /// </summary>
        private List<double> _YAxisValues = new List<double>();
        public List<double> YAxisValues
        {
            get { return _YAxisValues; }
            set
            {
                if (_YAxisValues != value)
                {
                    _YAxisValues = value;
                    OnPropertyChanged("YAxisValues");
                }
            }
        }
        /// <summary>
        /// Strings compare by value, so assigning an equal string raises nothing; null and empty
        /// count as different.
        /// </summary>
        private string _YAxisTitle;
        public string YAxisTitle
        {
            get { return _YAxisTitle; }
            set
            {
                if (_YAxisTitle != value)
                {
                    _YAxisTitle = value;
                    OnPropertyChanged("YAxisTitle");
                }
            }
        }

        /// <summary>
        /// StoryPointMode, EstimationMode and TaskMode are independent flags; no setter here clears
        /// the others, so keeping only one set is up to the code that assigns them.
        /// </summary>
        private bool _StoryPointMode;
        public bool StoryPointMode
        {
            get { return _StoryPointMode; }
            set
            {
                if (_StoryPointMode != value)
                {
                    _StoryPointMode = value;
                    OnPropertyChanged("StoryPointMode");
                }
            }
        }

        private bool _EstimationMode;
        public bool EstimationMode
        {
            get { return _EstimationMode; }
            set
            {
                if (_EstimationMode != value)
                {
                    _EstimationMode = value;
                    OnPropertyChanged("EstimationMode");
                }
            }
        }

        private bool _TaskMode;
        public bool TaskMode
        {
            get { return _TaskMode; }
            set
            {
                if (_TaskMode != value)
                {
                    _TaskMode = value;
                    OnPropertyChanged("TaskMode");
                }
            }
        }

        private bool _HideChart;
        public bool HideChart
        {
            get { return _HideChart; }
            set { if (_HideChart != value) { _HideChart = value; OnPropertyChanged("HideChart"); } }
        }

        private string _ChartTitle;
        public string ChartTitle
        {
            get { return _ChartTitle; }
            set { if (_ChartTitle != value) { _ChartTitle = value; OnPropertyChanged("ChartTitle"); } }
        }

        /// <summary>
        /// DateTime equality compares ticks only, so a date that differs only in Kind raises no
        /// notification; nothing here checks that StartDate comes before EndDate.
        /// </summary>
        private DateTime _StartDate;
        public DateTime StartDate
        {
            get { return _StartDate; }
            set
            {
                if (_StartDate != value)
                {
                    _StartDate = value;
                    OnPropertyChanged("StartDate");
                }
            }
        }

        private DateTime _EndDate;
        public DateTime EndDate
        {
            get { return _EndDate; }
            set
            {
                if (_EndDate != value)
                {
                    _EndDate = value;
                    OnPropertyChanged("EndDate");
                }
            }
        }

        /// <summary>
        /// Compared with !=, so any numeric change, however small, raises a notification.
        /// </summary>
        private double _EndPoint;
        public double EndPoint
        {
            get { return _EndPoint; }
            set
            {
                if (_EndPoint != value)
                {
                    _EndPoint = value;
                    OnPropertyChanged("EndPoint");
                }
            }
        }
        #endregion
    }
}
