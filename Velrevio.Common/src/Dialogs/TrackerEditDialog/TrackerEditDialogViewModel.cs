/*
 * Edits a start time and a duration, with the duration also exposed as separate hour, minute and
 * second fields. Setting Duration splits it into the three fields, and setting a field clamps it
 * and rebuilds Duration from all three.
 */
using Velrevio.Common;
using System;
using System.Windows.Input;

namespace Velrevio.Dialogs.TrackerEditDialog
{
    public class TrackerEditDialogViewModel : ViewModel
    {
        /// <summary>
        /// Plain auto-properties with no change notification; they are set before the view model
        /// becomes the data context.
        /// </summary>
        public ICommand AcceptCommand { get; set; }

        public ICommand CancelCommand { get; set; }

        public DateTime StartTime { get; set; }

        private TimeSpan _Duration;
        public TimeSpan Duration
        {
            get { return _Duration; }
            set
            {
                if (_Duration != value)
                {
                    _Duration = value;
                    // Hours takes TotalHours truncated, so a duration of 26.5 hours gives 26 hours
                    // and 30 minutes rather than dropping whole days.
                    _Hours = (int)value.TotalHours;
                    _Minutes = value.Minutes;
                    _Seconds = value.Seconds;
                    OnPropertyChanged("Duration");
                    OnPropertyChanged("Hours");
                    OnPropertyChanged("Minutes");
                    OnPropertyChanged("Seconds");
                }
            }
        }

        private int _Hours;
        public int Hours
        {
            get { return _Hours; }
            set
            {
                if (_Hours != value)
                {
                    if (value > 999)
                        value = 999;
                    _Hours = value;
                    // Values above 999 are cut to 999; e.g. 2 h, 30 min, 15 s gives 7200 + 1800 +
                    // 15 = 9015 seconds, and only Hours is announced, not Duration.
                    _Duration = TimeSpan.FromSeconds(3600 * _Hours + 60 * _Minutes + _Seconds);
                    OnPropertyChanged("Hours");
                }
            }
        }

        private int _Minutes;
        public int Minutes
        {
            get { return _Minutes; }
            set
            {
                if (_Minutes != value)
                {
                    // Minutes and seconds are capped at 59, so a large entry such as 75 is stored
                    // as 59.
                    if (value > 59)
                        value = 59;
                    _Minutes = value;
                    _Duration = TimeSpan.FromSeconds(3600 * _Hours + 60 * _Minutes + _Seconds);
                    OnPropertyChanged("Minutes");
                }
            }
        }

        private int _Seconds;
        public int Seconds
        {
            get { return _Seconds; }
            set
            {
                if (_Seconds != value)
                {
                    if (value > 59)
                        value = 59;
                    _Seconds = value;
                    _Duration = TimeSpan.FromSeconds(3600 * _Hours + 60 * _Minutes + _Seconds);
                    OnPropertyChanged("Seconds");
                }
            }
        }
    }
}
