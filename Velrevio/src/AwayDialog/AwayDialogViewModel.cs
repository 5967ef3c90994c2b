/*
 * Holds the state for a dialog about time spent away: whether to keep tracking, a task title, a
 * chosen away option, and the two commands the dialog invokes. Each setter ignores a value equal
 * to the current one and otherwise raises a change notification, so bindings refresh only on real
 * changes. Elapsed time is not stored; it is computed from the start and current times.
 */
using Velrevio.Common;
using System;
using System.Windows;
using System.Windows.Input;

namespace Velrevio.AwayDialog
{
    public class AwayDialogViewModel : ViewModel
    {
        private bool _ContinueTracking;
        public bool ContinueTracking
        {
            get { return _ContinueTracking; }
            set
            {
                if (_ContinueTracking == value) return;
                _ContinueTracking = value;
                OnPropertyChanged("ContinueTracking");
            }
        }

        private string _TaskTitle;
        public string TaskTitle
        {
            get
            {
                return _TaskTitle;
            }
            set
            {
                if (_TaskTitle == value) return;
                _TaskTitle = value;
                OnPropertyChanged("TaskTitle");
            }
        }

        private AwayOption _AwayOption;
        public AwayOption AwayOption
        {
            get { return _AwayOption; }
            set
            {
                if (_AwayOption == value) return;
                _AwayOption = value;
                OnPropertyChanged("AwayOption");
            }
        }

        /// <summary>
        /// Computed on each read as CurrentTime minus StartTime. For example, a start of 10:00 and
        /// a current time of 10:25 give 25 minutes, and a current time before the start gives a
        /// negative span.
        /// </summary>
        public TimeSpan TimeElapsed
        {
            get { return CurrentTime - StartTime; }
        }

        private ICommand _CancelAwayCommand;
        public ICommand CancelAwayCommand
        {
            get
            {
                return (_CancelAwayCommand);
            }
            set
            {
                if (_CancelAwayCommand == value) return;
                _CancelAwayCommand = value;
                OnPropertyChanged("CancelAwayCommand");
            }
        }

        private ICommand _AcceptAwayCommand;
        public ICommand AcceptAwayCommand
        {
            get
            {
                return (_AcceptAwayCommand);
            }
            set
            {
                if (_AcceptAwayCommand == value) return;
                _AcceptAwayCommand = value;
                OnPropertyChanged("AcceptAwayCommand");
            }
        }

        /// <summary>
        /// Plain auto-property that raises no notification, so setting it alone does not refresh a
        /// bound TimeElapsed until CurrentTime next changes.
        /// </summary>
        public DateTime StartTime { get; set; }

        private DateTime _CurrentTime;
        public DateTime CurrentTime
        {
            get
            {
                return _CurrentTime;
            }
            set
            {
                if (_CurrentTime == value) return;
                _CurrentTime = value;
                OnPropertyChanged("CurrentTime");
                // TimeElapsed has no setter of its own, so its change is announced here whenever
                // one of its inputs moves.
                OnPropertyChanged("TimeElapsed");
            }
        }
    }
}
