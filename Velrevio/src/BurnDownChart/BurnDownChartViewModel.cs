/*
 * Holds the burn-down chart's bindable state: the report filter view model, a time-stamp flag and
 * a date range. Each setter stores the value and raises a change notification only when the new
 * value differs, so bindings refresh once per real change.
 */
using System;
using Velrevio.Common;
using Velrevio.Reports;

namespace Velrevio.BurnDownChart
{

    public class BurnDownChartViewModel : ViewModel
    {
        #region Public properties

        /// <summary>
        /// Compared by reference, so changes inside the same filter instance raise no notification
        /// here; only assigning a different instance does.
        /// </summary>
        private ReportFilterViewModel _ReportModeVM;
        public ReportFilterViewModel ReportModeVM
        {
            get { return _ReportModeVM; }
            set
            {
                if (_ReportModeVM != value)
                {
                    _ReportModeVM = value;
                    OnPropertyChanged("ReportModeVM");
                }
            }
        }
        private bool _IsBurndownChartWithTimeStamp;
        public bool IsBurndownChartWithTimeStamp
        {
            get { return _IsBurndownChartWithTimeStamp; }
            set
            {
                if (_IsBurndownChartWithTimeStamp != value)
                {
                    _IsBurndownChartWithTimeStamp = value;
                    OnPropertyChanged("IsBurndownChartWithTimeStamp");
                }
            }
        }

        /// <summary>
        /// DateTime equality compares ticks only, so a value that differs from the current one only
        /// in Kind raises no notification.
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

        #endregion
    }
}
