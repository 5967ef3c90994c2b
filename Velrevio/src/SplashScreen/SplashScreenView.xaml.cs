/*
 * Keeps the splash window open until two conditions both hold: at least two seconds have passed
 * and Close has been requested. It then plays the closeStoryboard fade before really closing.
 * Every close attempt passes through Window_Closing, which cancels it until the fade has finished.
 * Whichever arrives second, the timer tick or the Close call, starts the fade, and the
 * storyboard's Completed handler then closes the window for real.
 */
using System;
using System.Windows;
using System.ComponentModel;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows.Threading;


namespace Velrevio.SplashScreen
{
    public partial class SplashScreenView : Window
    {

        #region Fields
        private DispatcherTimer closeDelayTimer;
        private bool minimumVisibileTimeReached;
        private bool closeRequested;
        private bool fadeOutCompleted;
        private bool fadeOutStarted;
        #endregion

        #region Public Methods
        /// <summary>
        /// Declared with new, so it runs only when called through a SplashScreenView reference; a
        /// call through a Window reference skips setting closeRequested.
        /// </summary>
        public new void Close()
        {
            closeRequested = true;
            base.Close();
        }

        #endregion

        #region Constructor
        public SplashScreenView()
        {

            InitializeComponent();


            closeDelayTimer = new DispatcherTimer();
            closeDelayTimer.Interval = new TimeSpan(0, 0, 2);
            description.Text = DateTime.Now.Year.ToString() + " Velrevio Board, All rights reserved.";
            closeDelayTimer.Tick += (o, e) =>
            {
                minimumVisibileTimeReached = true;
                (o as DispatcherTimer).Stop();
                base.Close();
            };
            closeDelayTimer.Start();
        }
        #endregion

        #region Event Handlers
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Cancelled unless the minimum time, the request and the fade are all done.
            e.Cancel = !(minimumVisibileTimeReached && closeRequested) || !fadeOutCompleted;

            if (!fadeOutStarted && closeRequested && minimumVisibileTimeReached)
            {
                fadeOutStarted = true;
                (this.Resources["closeStoryboard"] as Storyboard).Begin();
            }

        }

        private void closeStoryboard_Completed(object sender, EventArgs e)
        {
            fadeOutCompleted = true;
            this.Close();
        }
        #endregion
    }
}
