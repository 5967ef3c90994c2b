/*
 * Extends a LoggedActivity with bindable UI state for one work-log entry. This state covers the
 * commands a view can invoke, elapsed time, a user name, a total duration and an edit-mode flag.
 * Each notifying setter stores the value and calls OnPropertyChanged only when the new value
 * differs, so assigning the same value again raises nothing. Commands are assigned from outside
 * this class. TotalDuration also raises its own event for listeners that do not use
 * property-change notification.
 */
using Velrevio.Common;
using Velrevio.Model;
using System;
using System.Windows.Input;

namespace Velrevio.BoardModule.ViewModels
{
    public class WorkLogItemViewModel : LoggedActivity
    {
        private ICommand _FocusTaskCommand;

        private ICommand _OpenTaskCommand;

        private TimeSpan _TimeElapsed;

        private string _Username;
        /// <summary>
        /// This auto-property raises no change notification, unlike the other commands.
        /// </summary>
        public ICommand EditCommand { get; set; }

        public ICommand FocusTaskCommand
        {
            get { return _FocusTaskCommand; }
            set
            {
                // ICommand values are compared by reference, so only assigning a different command
                // instance notifies.
                if (_FocusTaskCommand != value)
                {
                    _FocusTaskCommand = value;

                    OnPropertyChanged("FocusTaskCommand");
                }
            }
        }

        public ICommand OpenTaskCommand
        {
            get { return _OpenTaskCommand; }
            set
            {
                if (_OpenTaskCommand != value)
                {
                    _OpenTaskCommand = value;

                    OnPropertyChanged("OpenTaskCommand");
                }
            }
        }
       

        /// <summary>
        /// TimeSpan is compared by value, so only a different duration notifies.
        /// </summary>
        public TimeSpan TimeElapsed
        {
            get
            {
                return _TimeElapsed;
            }
            set
            {
                if (_TimeElapsed != value)
                {
                    _TimeElapsed = value;
                    OnPropertyChanged("TimeElapsed");
                }
            }
        }

        public string Username
        {
            get
            {
                return _Username;
            }
            set
            {
                // String comparison is by value, and null and empty count as different.
                if (_Username != value)
                {
                    _Username = value;
                    OnPropertyChanged("Username");
                }
            }
        }

        TimeSpan _TotalDuration;
        public event EventHandler TotalDurationChanged;
        /// <summary>
        /// On a real change, TotalDurationChanged fires before PropertyChanged, with the new
        /// TimeSpan as the sender and an empty EventArgs.
        /// </summary>
        public TimeSpan TotalDuration
        {
            get
            {
                return _TotalDuration;
            }
            set
            {
                if (_TotalDuration != value)
                {
                    _TotalDuration = value;
                    // The null check skips raising the event when nobody has subscribed.
                    if (TotalDurationChanged != null)
                        TotalDurationChanged(value, new EventArgs());
                    OnPropertyChanged("TotalDuration");
                }
            }
        }

        private ICommand _ChangeEditModeCommand;
        public ICommand ChangeEditModeCommand
        {
            get { return _ChangeEditModeCommand; }
            set
            {
                if (_ChangeEditModeCommand != value)
                {
                    _ChangeEditModeCommand = value;

                    OnPropertyChanged("ChangeEditModeCommand");
                }
            }
        }

        bool _IsInEditMode;
        public bool IsInEditMode
        {
            get
            {
                return _IsInEditMode;
            }
            set
            {
                if (_IsInEditMode != value)
                {
                    _IsInEditMode = value;
                    OnPropertyChanged("IsInEditMode");
                }
            }
        }

        private ICommand _RemoveTaskActivityCommand;

        public ICommand RemoveTaskActivityCommand
        {
            get { return _RemoveTaskActivityCommand; }
            set
            {
                // As with the other command properties, only a different instance raises the
                // notification.
                if (_RemoveTaskActivityCommand != value)
                {
                    _RemoveTaskActivityCommand = value;
                    OnPropertyChanged("RemoveTaskActivityCommand");
                }
            }
        }
    }

}
