/*
 * Holds the burndown chart's bindable data: point lists for the plain and cumulative paths, the
 * path coordinate strings, the velocity and a time-stamp flag. Each setter raises PropertyChanged
 * only when the new value differs. ClearVM empties the lists in place and resets some of the chart
 * values, including some defined in ChartVMBase.
 */
using System.Collections.Generic;
using Velrevio.Reports.BurnDownChart.Models;

namespace Velrevio.Reports.Burndowns.ViewModels
{
    /// <summary>
    /// View Model for data being passed to the view
    /// </summary>
    public class ChartViewModel : ChartVMBase
    {
        #region Private Fields

        /// <summary>
        /// Both lists start empty rather than null, so ClearVM can call Clear on them unless a
        /// setter has since assigned null.
        /// </summary>
        private List<PathValue> _PathValues = new List<PathValue>();
        private List<PathValue> _CumulativePathValues = new List<PathValue>();
        private bool _IsBurndownChartWithTimeStamp;
        private string _EstimatePathCoordinates;
        private string _CumulativeBurndownCoordinates;
        private string _PathCoordinates;
        private double _Velocity;
        #endregion
        #region Public Properties

        public List<PathValue> PathValues
        {
            get
            {
                return _PathValues;
            }
            set
            {
                // Lists are compared by reference: adding items to the same list raises nothing,
                // and only assigning a different list notifies.
                if (_PathValues != value)
                {
                    _PathValues = value;
                    OnPropertyChanged("PathValues");
                }
            }
        }

        public List<PathValue> CumulativePathValues
        {
            get
            {
                return _CumulativePathValues;
            }
            set
            {
                if (_CumulativePathValues != value)
                {
                    _CumulativePathValues = value;
                    OnPropertyChanged("CumulativePathValues");
                }
            }
        }

        public bool IsBurndownChartWithTimeStamp
        {
            get
            {
                return _IsBurndownChartWithTimeStamp;
            }
            set
            {
                if (_IsBurndownChartWithTimeStamp != value)
                {
                    _IsBurndownChartWithTimeStamp = value;
                    OnPropertyChanged("IsBurndownChartWithTimeStamp");
                }
            }
        }

        public string EstimatePathCoordinates
        {
            get
            {
                return _EstimatePathCoordinates;
            }
            set
            {
                // String != compares text, so setting "1,2" while "1,2" is held raises no
                // notification.
                if (_EstimatePathCoordinates != value)
                {
                    _EstimatePathCoordinates = value;
                    OnPropertyChanged("EstimatePathCoordinates");
                }
            }
        }

        public string CumulativeBurndownCoordinates
        {
            get
            {
                return _CumulativeBurndownCoordinates;
            }
            set
            {
                if (_CumulativeBurndownCoordinates != value)
                {
                    _CumulativeBurndownCoordinates = value;
                    OnPropertyChanged("CumulativeBurndownCoordinates");
                }
            }
        }

        public string PathCoordinates
        {
            get
            {
                return _PathCoordinates;
            }
            set
            {
                if (_PathCoordinates != value)
                {
                    _PathCoordinates = value;
                    OnPropertyChanged("PathCoordinates");
                }
            }
        }

        public double Velocity
        {
            get
            {
                return _Velocity;
            }
            set
            {
                // Exact double comparison: 2.0 then 2.0 notifies once, but NaN never equals
                // itself, so each NaN assignment notifies again.
                if (_Velocity != value)
                {
                    _Velocity = value;
                    OnPropertyChanged("Velocity");
                }
            }
        }

        /// <summary>
        /// List&lt;T&gt;.Clear raises no change notice, so the four setters called below are the
        /// only notifications sent for this reset. CumulativeBurndownCoordinates, Velocity and
        /// IsBurndownChartWithTimeStamp keep their values.
        /// </summary>
        public void ClearVM()
        {
            YAxisValues.Clear();
            PathValues.Clear();
            CumulativePathValues.Clear();
            XAxisDays.Clear();
            XAxisYears.Clear();
            XAxisMonths.Clear();
            // On a fresh instance these fields are null, and string.Empty differs from null, so
            // the first clear still notifies.
            PathCoordinates = string.Empty;
            EstimatePathCoordinates = string.Empty;
            EndPoint = 0;
        }

        #endregion
    }
}
