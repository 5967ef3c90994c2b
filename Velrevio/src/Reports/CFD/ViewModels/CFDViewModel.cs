using Velrevio.Reports.BurnDownChart.Models;
using System.Collections.Generic;

namespace Velrevio.Reports.CFD.ViewModels
{
    public class CFDViewModel : ChartVMBase
    {
        public List<PathValue> TodoPath
        {
            get { return _TodoPath; }
            set
            {
                // Comparison is by reference, so adding or removing items in the current list
                // raises no notification; only assigning another list does.
                if (_TodoPath != value)
                {
                    _TodoPath = value;
                    OnPropertyChanged("TodoPath");
                }
            }
        }

        public List<PathValue> DoingPath
        {
            get { return _DoingPath; }
            set
            {
                if (_DoingPath != value)
                {
                    _DoingPath = value;
                    OnPropertyChanged("DoingPath");
                }
            }
        }

        private string _TodoPathCoordinates;
        public string TodoPathCoordinates
        {
            get { return _TodoPathCoordinates; }
            set
            {
                // Strings compare by value, so assigning an equal coordinate string raises no
                // notification.
                if (_TodoPathCoordinates != value)
                {
                    _TodoPathCoordinates = value;
                    OnPropertyChanged("TodoPathCoordinates");
                }
            }
        }

        private string _DoingPathCoordinates;
        public string DoingPathCoordinates
        {
            get { return _DoingPathCoordinates; }
            set
            {
                if (_DoingPathCoordinates != value)
                {
                    _DoingPathCoordinates = value;
                    OnPropertyChanged("DoingPathCoordinates");
                }
            }
        }

        private string _DonePathCoordinates;
        public string DonePathCoordinates
        {
            get { return _DonePathCoordinates; }
            set
            {
                if (_DonePathCoordinates != value)
                {
                    _DonePathCoordinates = value;
                    OnPropertyChanged("DonePathCoordinates");
                }
            }
        }

        public List<PathValue> DonePath
        {
            get { return _DonePath; }
            set
            {
                if (_DonePath != value)
                {
                    _DonePath = value;
                    OnPropertyChanged("DonePath");
                }
            }
        }

        /// <summary>
        /// The lists start empty rather than null, so ClearVM can call Clear on them straight after
        /// construction.
        /// </summary>
        private List<PathValue> _TodoPath = new List<PathValue>();
        private List<PathValue> _DoingPath = new List<PathValue>();
        private List<PathValue> _DonePath = new List<PathValue>();

        public CFDViewModel() : base()
        {

        }

        /// <summary>
        /// Empties the collections in place instead of replacing them, so no change notification is
        /// raised for the path lists. The coordinate strings keep their previous values.
        /// </summary>
        public void ClearVM()
        {
            this.YAxisValues.Clear();
            this.XAxisDays.Clear();
            this.XAxisYears.Clear();
            this.XAxisMonths.Clear();
            this.DonePath.Clear();
            this.DoingPath.Clear();
            this.TodoPath.Clear();
            this.EndPoint = 0;
        }
    }
}
