/*
 * Fires the trigger's actions on a touch down on the element, or on a left mouse press whose
 * release lands inside the element's bounds. A press subscribes to the containing window's
 * PreviewMouseLeftButtonUp, so the release is seen wherever it happens in the window. The release
 * handler unsubscribes and checks the position before running the actions.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Threading;

namespace Velrevio.Nui.Behaviors
{

    public class ClickTrigger : TriggerBase<UIElement>
    {
        /// <summary>
        /// Window whose release event is subscribed between a press and its release; null
        /// otherwise.
        /// </summary>
        private Window window = null;

        public ClickTrigger()
        {
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            base.AssociatedObject.MouseLeftButtonDown += OnMouseButtonDown;
            base.AssociatedObject.TouchDown += OnTouchDown;
        }

        private void OnTouchDown(object sender, TouchEventArgs e)
        {
            // Touches for which NoTouchHelper.IsTouchIgnorant returns true on the original source
            // are left to other handlers.
            if (NoTouchHelper.IsTouchIgnorant(e.OriginalSource))
                return;

            InvokeActions(null);
            e.Handled = true;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            base.AssociatedObject.MouseLeftButtonDown -= OnMouseButtonDown;
            base.AssociatedObject.TouchDown -= OnTouchDown;
        }

        private void OnMouseButtonDown(object sender, MouseButtonEventArgs e)
        {
            window = WindowUtilities.GetWindow(base.AssociatedObject);
            if (window != null)
            {
                // If no window is found, the press is ignored and no click can follow.
                window.PreviewMouseLeftButtonUp += window_PreviewMouseUp;
            }
        }

        private void window_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (window != null)
            {
                window.PreviewMouseLeftButtonUp -= window_PreviewMouseUp;
                window = null;
            }

            // Only invoke action if click is happening on control.
            Point mousePos = e.GetPosition(base.AssociatedObject);
            // Bounds are half-open: with a RenderSize of 100 by 30, a release at (99.5, 10) runs
            // the actions and a release at (100, 10) does not.
            if (      (mousePos.X >= 0) && (mousePos.Y >= 0)
                   && (mousePos.X < base.AssociatedObject.RenderSize.Width)
                   && (mousePos.Y < base.AssociatedObject.RenderSize.Height))
            {
                // Call BeginInvoke - the action itself may call ReleaseMouseCapture.
                Dispatcher.BeginInvoke(new Action(() => InvokeActions(null)));
            }
        }

        private void AttachMouseHandlers()
        {
            base.AssociatedObject.MouseLeave += OnMouseLeave;
            base.AssociatedObject.PreviewMouseLeftButtonUp += OnMouseButtonUp;
        }

        private void DetachMouseHandlers()
        {
            base.AssociatedObject.MouseLeave -= OnMouseLeave;
            base.AssociatedObject.MouseLeftButtonUp -= OnMouseButtonUp;
        }

        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            DetachMouseHandlers();
        }

        private void OnMouseButtonUp(object sender, MouseButtonEventArgs e)
        {
            DetachMouseHandlers();

            InvokeActions(null);
        }
    }
}
