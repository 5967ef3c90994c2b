/*
 * Opens an away dialog when an InactivityEvent arrives and reports what the user chose. Initialize
 * subscribes the handler. The handler pauses the inactivity monitor, keeps the last activity time,
 * flashes the main window, starts a 200 ms timer that refreshes the dialog's current time, and
 * shows the dialog. Accepting closes the dialog and publishes AwayWindowClosedEvent with the
 * option, tracking flag and elapsed time; cancelling only closes it. Closing restarts the monitor,
 * clears the away flag, stops the timer and publishes ShowWellcomeScreenEvent, so a later
 * inactivity event can open the dialog again.
 */
using System;
using System.Windows;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;
using Velrevio.Events;
using Velrevio.TimeTracker;
using Velrevio.Common;
using Velrevio.Inactivity;
using Velrevio.Common.ModularDialog;
using Velrevio.Common.Events;
using System.Windows.Threading;

namespace Velrevio.AwayDialog
{
    public class AwayDialogController : ModularDialogController<AwayDialogView, AwayDialogViewModel>
    {
        private readonly InactivityMonitor inactivityMonitor;
        private readonly TimeTrackerController timeTracker;
        private DateTime lastActivity;
        /// <summary>
        /// Created on the first away episode and reused afterwards, so only one Tick handler is
        /// ever attached.
        /// </summary>
        DispatcherTimer timer = null;

        /// <summary>
        /// True while the dialog is open; inactivity events that arrive then are ignored.
        /// </summary>
        bool isAwayOn = false;
        DateTime lastTick = DateTime.Now;
#region CONSTRUCTOR API

        public AwayDialogController(IUnityContainer container, InactivityMonitor inactivityMonitor, TimeTrackerController timeTracker)
            : base(container)
        {
            this.inactivityMonitor = inactivityMonitor;
            this.timeTracker = timeTracker;
        }
        
        public void Initialize()
        {
            StartInactivityWatch();
        }

#endregion

        private void StartInactivityWatch()
        {
            // The true argument asks Prism to hold a strong reference to the handler, so garbage
            // collection does not drop the subscription.
            eventAggregator.GetEvent<InactivityEvent>().Subscribe(InactyvityEventHandler, true);
        }

        private void InactyvityEventHandler(DateTime lastActivity)
        {
            if (!isAwayOn)
            {
                // Paused for as long as the dialog is open; CloseDialog starts it again.
                inactivityMonitor.StopMonitor();
                isAwayOn = true;
                this.lastActivity = lastActivity;

                Application.Current.MainWindow.FlashWindow(5);

                if (timer == null)
                {
                    timer = new DispatcherTimer();
                    timer.Tick += (o, e) => TimerTick();
                    timer.Interval = TimeSpan.FromMilliseconds(200);
                }
                timer.Start();
                ShowDialog();
            }
        }

        private void TimerTick()
        {
            // If dialog already closed, return
            DateTime now = DateTime.Now;
            if (viewModel != null)
            {
                // Skips the property change when the clock value has not moved since the previous
                // tick.
                if (now != lastTick)
                {
                    viewModel.CurrentTime = now;
                    this.lastTick = now;
                }
            }
        }

        private void ExecuteAcceptAway()
        {
            CloseDialog();
            AwayWindowClosedEventData eventData = new AwayWindowClosedEventData()
            {
                AwayOption = viewModel.AwayOption,
                ContinueTracking = viewModel.ContinueTracking,
                TimeOffsetToRemoveFromTracker = viewModel.TimeElapsed
            };

            // Only the Break option gets a description; every other option publishes it as null.
            if (viewModel.AwayOption == AwayOption.Break)
               eventData.OptionDescription = "Break";

          eventAggregator.GetEvent<AwayWindowClosedEvent>().Publish(eventData);
        }

        private void ExecuteCancelAway()
        {
            CloseDialog();
        }

        protected override void CloseDialog()
        {
            base.CloseDialog();
            inactivityMonitor.StartMonitor();
            isAwayOn = false;
            timer.Stop();

            eventAggregator.GetEvent<ShowWellcomeScreenEvent>().Publish(null);
        }

        protected override void InitializeViewModel()
        {
            viewModel.TaskTitle = timeTracker.GetTrackedTaskTitle();
            // By default the away time counts as part of the task and tracking continues;
            // StartTime shows the last activity time that came with the inactivity event.
            viewModel.AwayOption = AwayOption.PartOfTask;
            viewModel.AcceptAwayCommand = new DelegateCommand<object>(o => ExecuteAcceptAway());
            viewModel.CancelAwayCommand = new DelegateCommand<object>(o => ExecuteCancelAway());
            viewModel.ContinueTracking = true;
            viewModel.StartTime = lastActivity;
            viewModel.CurrentTime = DateTime.Now;          
        }

        private void StopInactivityWatch()
        {
            eventAggregator.GetEvent<InactivityEvent>().Unsubscribe(InactyvityEventHandler);
        }

        ~AwayDialogController()
        {
            StopInactivityWatch();
            if(timer!=null)
                timer.Stop();
        }
    }
}
