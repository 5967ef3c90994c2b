namespace Velrevio.Nui.Behaviors {
    using System;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Interactivity;
    using System.Windows.Media;

    /// <summary>
    /// Drags the element inside its parent by replacing its RenderTransform with a
    /// TranslateTransform. Coordinates reports the element's position relative to the parent.
    /// </summary>
    public class PhotoCropRectangleMoveBehavior : TriggerBase<UIElement> {
        private Point m_start;
        private Vector m_startOffset;
        private FrameworkElement m_sizeParent;

        /// <summary>
        /// Coordinates Dependency property
        /// </summary>
        public static readonly DependencyProperty CoordinatesProperty = DependencyProperty.Register("Coordinates", typeof(Point), typeof(PhotoCropRectangleMoveBehavior), new PropertyMetadata(new Point(), null));

        /// <summary>
        /// Coordinates of triggred element
        /// </summary>
        public Point Coordinates {
            get {
                return (Point)this.GetValue(CoordinatesProperty);
            }
            set {
                this.SetValue(CoordinatesProperty, value);
            }
        }

        /// <summary>
        /// Left button down. 
        /// </summary>
        /// <param name="sender">Trigger the mouse to do something</param>
        /// <param name="e">None of the parameters need to be modified</param>
        public void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            //Convert objects
            var FrameworkElement = sender as FrameworkElement;
            //Record current cursor position as starting position
            var win = WindowUtilities.GetWindow(FrameworkElement);
            // The position is taken relative to the window, not the element, so the start point
            // does not shift while the element moves under the cursor.
            m_start = e.GetPosition(win);
            //Record the offset of the current element
            m_startOffset = new Vector(FrameworkElement.RenderTransform.Value.OffsetX, FrameworkElement.RenderTransform.Value.OffsetY);
            isMouseLeftButtonDown = true;
        }

        /// <summary>
        /// Let go of the left button
        /// </summary>
        /// <param name="sender">Trigger the mouse to do something</param>
        /// <param name="e">None of the parameters need to be modified</param>
        public void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            isMouseLeftButtonDown = false;
        }


        bool isMouseLeftButtonDown = false;
        /// <summary>
        /// Mouse movement
        /// </summary>
        /// <param name="sender">Trigger the mouse to do something</param>
        /// <param name="e">None of the parameters need to be modified</param>
        public void OnMouseMove(object sender, MouseEventArgs e) {
            //Convert objects
            var FrameworkElement = sender as FrameworkElement;
            // The direct parent sets the bounds, so the element must sit directly inside a
            // FrameworkElement.
            var parentElement = FrameworkElement.Parent as FrameworkElement;
            // The live button state is checked as well as the flag, because a release outside the
            // element never reaches OnMouseLeftButtonUp.
            if (isMouseLeftButtonDown && e.LeftButton == MouseButtonState.Pressed) {
                //Change mouse style
                e.MouseDevice.OverrideCursor = Cursors.Hand;
                //Record current cursor position
                var win = WindowUtilities.GetWindow(FrameworkElement);
                var currentMousePoint = e.GetPosition(win);
                //Calculate cursor offset
                var offset = Point.Subtract(currentMousePoint, m_start);
                //Calculate current element's coordinate offset
                var currentElementOffset = new Point();
                // The new translation is the last stored offset plus the cursor travel since the
                // last accepted move. For example, offset (10, 0) and travel (5, -3) give (15,
                // -3).
                currentElementOffset.X = m_startOffset.X + offset.X;
                currentElementOffset.Y = m_startOffset.Y + offset.Y;
                //Gets the current element's location relative to the parent
                var controlCoordinates = FrameworkElement.TranslatePoint(new Point(0, 0), parentElement);
                //Some boundaries
                var hitTopBorder = false;
                var hitLeftBorder = false;
                var hitRightBorder = false;
                var hitBottomBorder = false;
                //See what boundary we're getting close to
                if (controlCoordinates.X + offset.X <= 0)
                    hitLeftBorder = true;
                if (controlCoordinates.Y + offset.Y <= 0)
                    hitTopBorder = true;
                // The right and bottom limits read Width and Height, not ActualWidth and
                // ActualHeight, so the element needs explicit sizes. With NaN these comparisons
                // are never true.
                if (controlCoordinates.X + offset.X >= parentElement.ActualWidth - FrameworkElement.Width)
                    hitRightBorder = true;
                if (controlCoordinates.Y + offset.Y >= parentElement.ActualHeight - FrameworkElement.Height)
                    hitBottomBorder = true;

                #region //Boundary decision line
                //Cross the upper and lower boundaries
                if (hitTopBorder && controlCoordinates.X + offset.X >= 0 && controlCoordinates.X + offset.X <= parentElement.ActualWidth - FrameworkElement.Width) {
                    // At the top edge only X follows the cursor, and the Y translation is set to
                    // 0.
                    MoveElement(FrameworkElement, currentMousePoint, controlCoordinates, currentElementOffset.X, 0);
                    //Cross the left and right boundaries
                } else if (hitLeftBorder && controlCoordinates.Y + offset.Y >= 0 && controlCoordinates.Y + offset.Y <= parentElement.ActualHeight - FrameworkElement.Height) {
                    // At the left edge the X translation is set to 0, and Y follows the cursor.
                    MoveElement(FrameworkElement, currentMousePoint, controlCoordinates, 0, currentElementOffset.Y);
                    //Cross the right boundaries
                } else if (hitRightBorder && controlCoordinates.Y + offset.Y >= 0 && controlCoordinates.Y + offset.Y <= parentElement.ActualHeight - FrameworkElement.Height) {
                    // At the right edge the X translation is the parent width minus the element
                    // width.
                    var left = parentElement.ActualWidth - FrameworkElement.Width;
                    MoveElement(FrameworkElement, currentMousePoint, controlCoordinates, left, currentElementOffset.Y);
                    //Cross the lower boundaries
                } else if (hitBottomBorder && controlCoordinates.X + offset.X >= 0 && controlCoordinates.X + offset.X <= parentElement.ActualWidth - FrameworkElement.Width) {
                    var top = parentElement.ActualHeight - FrameworkElement.Height;
                    MoveElement(FrameworkElement, currentMousePoint, controlCoordinates, currentElementOffset.X, top);
                    //If you don't cross the boundaries or corners
                } else if (!hitTopBorder && !hitBottomBorder && !hitRightBorder && !hitLeftBorder) {
                    // The element moves freely only when no border is hit. At a corner, or at a
                    // border while the other axis is out of range, no branch runs. The element
                    // then stays put and m_start is not re-based.
                    MoveElement(FrameworkElement, currentMousePoint, controlCoordinates, currentElementOffset.X, currentElementOffset.Y);
                }
                #endregion
            } else {
                //Change mouse style
                e.MouseDevice.OverrideCursor = Cursors.Arrow;
            }
            //Only the first record
            if (Coordinates.X == 0 && Coordinates.Y == 0) {
                //Record current element coordinates
                Coordinates = FrameworkElement.TranslatePoint(new Point(0, 0), parentElement);
            }
        }

        /// <summary>
        /// Element movement
        /// </summary>
        /// <param name="target">Who should move</param>
        /// <param name="currentMousePoint">The new mouse position</param>
        /// <param name="controlCoordinates">What is the new element location</param>
        /// <param name="x">Element in the direction of X movement</param>
        /// <param name="y">Element in the Y direction movement</param>
        public void MoveElement(FrameworkElement target, Point currentMousePoint, Point controlCoordinates, double x, double y) {
            // Each accepted move re-bases m_start and m_startOffset, so the next delta is measured
            // from this point. Coordinates receives the position measured before this move.
            target.RenderTransform = new TranslateTransform(x, y);
            // This forces the new transform into layout before the next TranslatePoint reads it.
            target.UpdateLayout();
            //Assign a new mouse position
            m_start = currentMousePoint;
            //Assign new element offset
            m_startOffset.X = x;
            m_startOffset.Y = y;
            //Output current element position
            Coordinates = controlCoordinates;
        }

        /// <summary>
        /// Reset the element position when the parent element size changes
        /// </summary>
        public void ResetCoordinates() {
            var target = AssociatedObject as FrameworkElement;
            var targetParent = target.Parent as FrameworkElement;
            // The translation returns to 0 and Coordinates to (0, 0), which lets OnMouseMove
            // record the first position again.
            target.RenderTransform = new TranslateTransform(0, 0);
            target.UpdateLayout();

            //Record current element coordinates
            Coordinates = new Point(0, 0);
        }

        /// <summary>
        /// Register event
        /// </summary>
        protected override void OnAttached() {
            base.OnAttached();

            this.AssociatedObject.MouseLeftButtonDown += this.OnMouseLeftButtonDown;
            this.AssociatedObject.MouseLeftButtonUp += this.OnMouseLeftButtonUp;
            this.AssociatedObject.MouseMove += this.OnMouseMove;
            // MouseLeave runs the same move step, so a fast drag that leaves the element gets one
            // more update. Outside a drag it restores the Arrow cursor.
            this.AssociatedObject.MouseLeave += this.OnMouseMove;

            var targetParent = (this.AssociatedObject as FrameworkElement).Parent as FrameworkElement;
            // The parent must already be set when attaching. Any change in the parent's size snaps
            // the element back to its untranslated position.
            targetParent.SizeChanged += this.OnParentSizeChanged;
            m_sizeParent = targetParent;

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
            if (m_sizeParent != null) {
                m_sizeParent.SizeChanged -= this.OnParentSizeChanged;
                m_sizeParent = null;
            }
        }

        private void OnParentSizeChanged(object sender, SizeChangedEventArgs e) {
            ResetCoordinates();
        }
    }
}
