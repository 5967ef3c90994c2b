/*
 * Invokes the trigger's actions on a double click or double tap on the attached element. Mouse
 * input relies on the system click count, while touch is tracked here: a first tap stores its
 * point and device id, starts a 200 ms timer and listens to touch moves on the window. A matching
 * second tap before the timer ticks fires the actions, while drifting, the tick or detaching ends
 * the wait and removes that window listener.
 */
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Threading;

namespace Velrevio.Nui.Behaviors
{
    public class DoubleClickTrigger : TriggerBase<UIElement>
    {
        public static int CurrentTouchEvent { get; set; }
        /// <summary>
        /// Read only in OnTouchDown: a first tap whose timestamp is less than 500 ms past this
        /// value cannot begin a double tap.
        /// </summary>
        public static int LastTouchEvent { get; set; }

        private Point touchPoint;
        private int touchId;
        private Window window;
        private readonly DispatcherTimer timer;

        public DoubleClickTrigger()
        {
            timer = new DispatcherTimer { Interval = new System.TimeSpan(0, 0, 0, 0, 200) };
            timer.Tick += OnTimerTick;
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.MouseLeftButtonDown += OnMouseButtonDown;
            AssociatedObject.TouchDown += OnTouchDown;
        }

        private void OnTouchMove(object sender, TouchEventArgs e)
        {
            if (timer.IsEnabled)
            {
                var point = e.GetTouchPoint(AssociatedObject).Position;

                // Drifting more than 3 units while waiting cancels the pending double tap; a move
                // of (3,2) has length about 3.6 and cancels.
                if ((point - touchPoint).Length > 3)
                {
                    timer.Stop();
                    if (window != null) window.PreviewTouchMove -= OnTouchMove;
                }
            }
        }

        private void OnTouchDown(object sender, TouchEventArgs e)
        {
            if (NoTouchHelper.IsTouchIgnorant(e.OriginalSource))
                return;

            var point = e.GetTouchPoint(AssociatedObject).Position;

            if (!timer.IsEnabled)
            {
                if (e.Timestamp - LastTouchEvent < 500)
                    return;

                touchPoint = point;
                touchId = e.TouchDevice.Id;
                timer.Start();

                if (window == null) window = WindowUtilities.GetWindow(AssociatedObject);
                if (window != null) window.PreviewTouchMove += OnTouchMove;
            }
            else if ((point - touchPoint).Length < 10 && touchId == e.TouchDevice.Id && (window == null || window.TouchesOver.Count() == 1))
            {
                InvokeActions(null);
                timer.Stop();
                if (window != null) window.PreviewTouchMove -= OnTouchMove;

                e.Handled = true;
            }
            else
            {
                // A tap that fails those checks becomes the new first tap and restarts the 200 ms
                // wait from its own point; the window listener is still attached.
                timer.Stop();
                timer.Start();
                touchPoint = point;
                touchId = e.TouchDevice.Id;
            }
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.MouseLeftButtonDown -= OnMouseButtonDown;
            AssociatedObject.TouchDown -= OnTouchDown;

            if (timer.IsEnabled)
            {
                if (window != null) window.PreviewTouchMove -= OnTouchMove;
                timer.Stop();
            }
        }

        private void OnMouseButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                InvokeActions(null);
                e.Handled = true;
            }
        }

        private void OnTimerTick(object sender, System.EventArgs e)
        {
            if (window != null) window.PreviewTouchMove -= OnTouchMove;
            timer.Stop();
        }
    }   
}
