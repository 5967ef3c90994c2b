/*
 * Holds one day's logged activities and their total time, with change notices for the date and the
 * total.
 */
using System;
using System.Collections.ObjectModel;
using Velrevio.Common;
using Velrevio.Model;

namespace Velrevio.DayLogViewer
{
    /// <summary>The day log: the current user's logged activities of one day in the open workspace.</summary>
    public class DayLogViewModel : ViewModel
    {
        /// <summary>
        /// Never replaced: the controller clears and refills this same instance.
        /// </summary>
        public ObservableCollection<LoggedActivity> Activities { get; } = new ObservableCollection<LoggedActivity>();

        private DateTime _Date = DateTime.Today;
        public DateTime Date
        {
            get { return _Date; }
            // Notifies only on a real change of value.
            set { if (_Date != value) { _Date = value; OnPropertyChanged("Date"); } }
        }

        private TimeSpan _TotalTime;
        public TimeSpan TotalTime
        {
            get { return _TotalTime; }
            set { if (_TotalTime != value) { _TotalTime = value; OnPropertyChanged("TotalTime"); } }
        }
    }
}
