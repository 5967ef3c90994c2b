namespace Velrevio.Nui.Behaviors {
    using System;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Interactivity;
    using System.Windows.Media;
    /// <summary>
    /// Drags the element with no bounds by rewriting its RenderTransform while the left button is
    /// held.
    /// </summary>
    public class FrameworkElementMoveBehavior : TriggerBase<UIElement> {
        private bool isMouseLeftButtonDown = false;
        private Point m_start;
        private Vector m_startOffset;

        /// <summary>
        /// Left button down. 
        /// </summary>
        /// <param name="sender">Mouse capture</param>
        /// <param name="e">None of the parameters need to be modified</param>
        public void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            //Convert objects
            var FrameworkElement = sender as FrameworkElement;
            //Record current cursor position as starting position
            var win = WindowUtilities.GetWindow(FrameworkElement);
            // The position is relative to the window, so the start point does not move along with
            // the element.
            m_start = e.GetPosition(win);
            //Record the offset of the current element
            m_startOffset = new Vector(FrameworkElement.RenderTransform.Value.OffsetX, FrameworkElement.RenderTransform.Value.OffsetY);
            isMouseLeftButtonDown = true;
        }

        /// <summary>
        /// Left button up
        /// </summary>
        /// <param name="sender">Mouse capture</param>
        /// <param name="e">None of the parameters need to be modified</param>
        public void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            isMouseLeftButtonDown = false;
        }

        /// <summary>
        /// Mouse movement
        /// </summary>
        /// <param name="sender">Mouse capture</param>
        /// <param name="e">None of the parameters need to be modified</param>
        public void OnMouseMove(object sender, MouseEventArgs e) {
            // The live button state is checked too, because a release outside the element never
            // reaches OnMouseLeftButtonUp.
            if (isMouseLeftButtonDown && e.LeftButton == MouseButtonState.Pressed) {
                //Convert objects
                FrameworkElement c = sender as FrameworkElement;
                //Record current cursor position
                Window win = WindowUtilities.GetWindow(c);
                Point currentMousePoint = e.GetPosition(win);
                //Calculate cursor offset
                Vector offset = Point.Subtract(currentMousePoint, m_start);
                //Calculate current element's coordinate offset
                Point currentElementOffset = new Point();
                // The stored offset plus the cursor delta gives the new translation. For example,
                // offset (20, 0) with the cursor moving from (100, 100) to (104, 98) gives (24,
                // -2).
                currentElementOffset.X = m_startOffset.X + offset.X;
                currentElementOffset.Y = m_startOffset.Y + offset.Y;

                #region //Boundary decision line
                c.UpdateLayout();
                //Assign currentControlOffset to the current element's offset
                c.RenderTransform = new TranslateTransform(currentElementOffset.X, currentElementOffset.Y);
                // Re-basing on every move makes each delta incremental, so rounding errors do not
                // accumulate from the press point.
                c.UpdateLayout();
                //Assign a new mouse position
                m_start = currentMousePoint;
                //Assign new element offset
                m_startOffset.X = currentElementOffset.X;
                m_startOffset.Y = currentElementOffset.Y;
                #endregion
            }
        }

        /// <summary>
        /// Register event
        /// </summary>
        protected override void OnAttached() {
            base.OnAttached();

            this.AssociatedObject.MouseLeftButtonDown += this.OnMouseLeftButtonDown;
            this.AssociatedObject.MouseLeftButtonUp += this.OnMouseLeftButtonUp;
            this.AssociatedObject.MouseMove += this.OnMouseMove;
            // MouseLeave runs the same step, so the element catches up when the cursor leaves it
            // mid-drag.
            this.AssociatedObject.MouseLeave += this.OnMouseMove;
        }

        /// <summary>
        /// Unlock event
        /// </summary>
        protected override void OnDetaching() {
            base.OnDetaching();

            this.AssociatedObject.MouseLeftButtonDown -= this.OnMouseLeftButtonDown;
            this.AssociatedObject.MouseLeftButtonUp -= this.OnMouseLeftButtonUp;
            this.AssociatedObject.MouseMove -= this.OnMouseMove;
            this.AssociatedObject.MouseLeave -= this.OnMouseMove;
        }
    }
}
