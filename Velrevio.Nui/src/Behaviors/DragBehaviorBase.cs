/*
 * Recognises a drag gesture on the attached element from the mouse or from one or more touches and
 * passes it to StartDragDrop, which subclasses override. A left button press or touch down on the
 * element records the device's press position in window and element coordinates and subscribes
 * move, release and leave handlers on the window, once per device kind. Each later move measures
 * the total offset from the press: below DragThreshold it is ignored, in an allowed direction it
 * starts the drop, and in any other direction it stops tracking that device, as do a release or
 * leaving the window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace Velrevio.Nui.Behaviors
{
    public class DragBehaviorBase: Behavior<FrameworkElement>
    {
        public static readonly DependencyProperty DragThresholdProperty = DependencyProperty.Register("DragThreshold", typeof(double), typeof(DragBehaviorBase), new FrameworkPropertyMetadata(5.0), ValidateDragTreshold);
        public static readonly DependencyProperty AllowedDirectionsProperty = DependencyProperty.Register("AllowedDirections", typeof(DragDirections), typeof(DragBehaviorBase), new FrameworkPropertyMetadata(DragDirections.All));

        /// <summary>
        /// Window-relative press point of each tracked device; it is never updated after the press,
        /// so move offsets are measured from the press, not from the previous move.
        /// </summary>
        private Dictionary<InputDevice, Point> dragPositions = new Dictionary<InputDevice, Point>();
        /// <summary>
        /// Element-relative press point; only its keys are read in this class, as a second check
        /// that a device is still tracked.
        /// </summary>
        private Dictionary<InputDevice, Point> dragStartPositions = new Dictionary<InputDevice, Point>();
        /// <summary>
        /// These flags record whether the window-level mouse and touch handler sets are subscribed,
        /// so each set is added once and removed once.
        /// </summary>
        private bool mouseAttached = false;
        private bool touchAttached = false;

        public double DragThreshold
        {
            get { return (double)GetValue(DragThresholdProperty); }
            set { SetValue(DragThresholdProperty, value); }
        }

        public DragDirections AllowedDirections
        {
            get { return (DragDirections)GetValue(AllowedDirectionsProperty); }
            set { SetValue(AllowedDirectionsProperty, value); }
        }

        /// <summary>
        /// Accepts only doubles that are zero or positive and finite: NaN fails the &gt;= 0 test,
        /// and negatives and positive infinity are refused, so setting one throws instead of
        /// storing it.
        /// </summary>
        private static bool ValidateDragTreshold(object value)
        {
            if (!(value is double))
            {
                return false;
            }
            double actual = (double)value;
            return actual >= 0 && !double.IsPositiveInfinity(actual);
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.TouchDown += OnTouchDown;
            AssociatedObject.MouseLeftButtonDown += OnMouseLeftButtonDown;
        }

        protected override void OnDetaching()
        {
            // With no window the window handlers stay subscribed, since they cannot be
            // reached; the maps are still emptied so those handlers find nothing tracked.
            var window = WindowUtilities.GetWindow(AssociatedObject);

            if (window != null)
                DetachAllDevices(window);
            else
            {
                dragPositions.Clear();
                dragStartPositions.Clear();
            }

            AssociatedObject.TouchDown -= OnTouchDown;
            AssociatedObject.MouseLeftButtonDown -= OnMouseLeftButtonDown;
            base.OnDetaching();
        }

        private void AttachDevice(Window window, InputDevice device)
        {
            // The start point is recorded before the duplicate check, so a touch device already in
            // the map gets its element-relative start point overwritten.
            AddStartPosition(window, device);

            if (dragPositions.ContainsKey(device))
                return;

            if (device is MouseDevice)
            {
                // A mouse press is tracked only when nothing else is, so the mouse never joins a
                // touch gesture in progress; it also returns before any window handler is added.
                if (dragPositions.Count > 0)
                    return;

                dragPositions[device] = (device as MouseDevice).GetPosition(window);
            }

            if (device is MouseDevice && !mouseAttached)
            {
                window.PreviewMouseMove += window_PreviewMouseMove;
                window.PreviewMouseLeftButtonUp += window_PreviewMouseLeftButtonUp;
                window.MouseLeave += window_MouseLeave;
                mouseAttached = true;
            }

            // Touches are not limited this way: several fingers can be tracked at once and every
            // one is passed to StartDragDrop.
            if (device is TouchDevice)
                dragPositions[device] = (device as TouchDevice).GetTouchPoint(window).Position;

            if (device is TouchDevice && !touchAttached)
            {
                window.PreviewTouchMove += window_PreviewTouchMove;
                window.PreviewTouchUp += window_PreviewTouchUp;
                window.TouchLeave += window_TouchLeave;
                touchAttached = true;
            }
        }

        private void DetachDevice(Window window, InputDevice device)
        {
            if (dragPositions.ContainsKey(device))
                dragPositions.Remove(device);

            dragStartPositions.Remove(device);

            if (device is MouseDevice && mouseAttached)
            {
                window.PreviewMouseMove -= window_PreviewMouseMove;
                window.PreviewMouseLeftButtonUp -= window_PreviewMouseLeftButtonUp;
                window.MouseLeave -= window_MouseLeave;
                mouseAttached = false;
            }

            if (device is TouchDevice && touchAttached)
            {
                // Touch handlers stay while any other touch is still tracked and are removed only
                // after the last one has left the map.
                foreach (var inputDevice in dragPositions.Keys)
                    if (inputDevice is TouchDevice)
                        return;

                window.PreviewTouchMove -= window_PreviewTouchMove;
                window.PreviewTouchUp -= window_PreviewTouchUp;
                window.TouchLeave -= window_TouchLeave;
                touchAttached = false;
            }
        }

        private void DetachAllDevices(Window window)
        {
            dragPositions.Clear();
            dragStartPositions.Clear();

            if (mouseAttached)
            {
                window.PreviewMouseMove -= window_PreviewMouseMove;
                window.PreviewMouseLeftButtonUp -= window_PreviewMouseLeftButtonUp;
                window.MouseLeave -= window_MouseLeave;
                mouseAttached = false;
            }

            if (touchAttached)
            {
                window.PreviewTouchMove -= window_PreviewTouchMove;
                window.PreviewTouchUp -= window_PreviewTouchUp;
                window.TouchLeave -= window_TouchLeave;
                touchAttached = false;
            }
        }

        private void AddStartPosition(Window window, InputDevice device)
        {
            // A mouse start point is written only when the map is empty, so an existing mouse
            // entry is kept and a mouse press during a touch gesture adds nothing; touch entries
            // are always set to the current point.
            if (dragStartPositions.Keys.Contains(device))
            {
                if (device is MouseDevice)
                {
                    if (dragStartPositions.Count > 0)
                        return;

                    dragStartPositions[device] = (device as MouseDevice).GetPosition(AssociatedObject);
                }

                if (device is TouchDevice)
                {
                    dragStartPositions[device] = (device as TouchDevice).GetTouchPoint(AssociatedObject).Position;
                }
            }
            else
            {
                if (device is MouseDevice)
                {
                    if (dragStartPositions.Count > 0)
                        return;

                    dragStartPositions.Add(device, (device as MouseDevice).GetPosition(AssociatedObject));
                }

                if (device is TouchDevice)
                {
                    dragStartPositions.Add(device, (device as TouchDevice).GetTouchPoint(AssociatedObject).Position);
                }
            }
        }

        private void OnTouchDown(object sender, TouchEventArgs e)
        {
            if (NoTouchHelper.IsTouchIgnorant(e.OriginalSource))
                return;

            var window = WindowUtilities.GetWindow(sender as DependencyObject);

            if (window == null)
                return;

            AttachDevice(window, e.Device);
            // Marking the press handled keeps it from reaching ancestors' handlers that do not ask
            // for handled events.
            e.Handled = true;
        }

        private void window_TouchLeave(object sender, TouchEventArgs e)
        {
            var window = sender as Window;

            if (window == null)
                return;

            // No tracking check here: detaching an untracked touch removes nothing and keeps the
            // touch handlers while a tracked touch remains.
            DetachDevice(window, e.Device);
            e.Handled = true;
        }

        private void window_PreviewTouchUp(object sender, TouchEventArgs e)
        {
            // For an ignored source the release still ends tracking of that device, but the event
            // is left unhandled.
            if (NoTouchHelper.IsTouchIgnorant(e.OriginalSource))
            {
                if (sender is Window)
                    DetachDevice(sender as Window, e.Device);
                return;
            }

            var window = sender as Window;

            if (window == null)
                return;

            DetachDevice(window, e.Device);
            e.Handled = true;
        }

        private void window_PreviewTouchMove(object sender, TouchEventArgs e)
        {
            if (NoTouchHelper.IsTouchIgnorant(e.OriginalSource))
                return;

            var window = sender as Window;

            if (window == null)
                return;

            // After a drop has started or the device was released, the maps no longer hold it and
            // the move is skipped.
            if (dragPositions.ContainsKey(e.Device) && dragStartPositions.Keys.Contains(e.Device))
            {
                // Offset is total movement from the press: pressed at (200,120) and now at
                // (207,118) gives (7,-2).
                var offset = e.GetTouchPoint(window).Position - dragPositions[e.Device];

                if (IsWithinDragTreshold(offset))
                    return;

                if (IsAllowedDirection(offset))
                {
                    // A failed start, such as no window being found, stops tracking only this
                    // device; on success every device was already released.
                    if (!PerformDragDrop(offset))
                        DetachDevice(window, e.Device);

                    e.Handled = true;
                }
                else
                {
                    // Passing the threshold in a disallowed direction abandons the gesture for
                    // this device, so moving back in an allowed direction later starts nothing.
                    DetachDevice(window, e.Device);
                    e.Handled = true;
                }
            }
        }

        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (NoTouchHelper.IsTouchIgnorant(e.OriginalSource))
                return;

            var window = WindowUtilities.GetWindow(sender as DependencyObject);

            if (window == null)
                return;

            AttachDevice(window, e.Device);
            e.Handled = true;
        }

        private void window_MouseLeave(object sender, MouseEventArgs e)
        {
            // The window raises this for every mouse move over it, so moves by a mouse not pressed
            // on the element are ignored first.
            if (!dragPositions.ContainsKey(e.MouseDevice))
                return;

            var window = sender as Window;

            if (window == null)
                return;

            DetachDevice(window, e.Device);
            e.Handled = true;
        }

        private void window_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!dragPositions.ContainsKey(e.MouseDevice))
                return;

            var window = sender as Window;

            if (window == null)
                return;

            DetachDevice(window, e.Device);
            e.Handled = true;
        }

        private void window_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (!dragPositions.ContainsKey(e.MouseDevice))
                return;

            var window = sender as Window;

            if (window == null)
                return;

            if (dragPositions.ContainsKey(e.Device) && dragStartPositions.Keys.Contains(e.Device))
            {
                var offset = e.GetPosition(window) - dragPositions[e.Device];

                if (IsWithinDragTreshold(offset))
                    return;

                if (IsAllowedDirection(offset))
                {
                    if (!PerformDragDrop(offset))
                        DetachDevice(window, e.Device);

                    e.Handled = true;
                }
                else
                {
                    DetachDevice(window, e.Device);
                    e.Handled = true;
                }
            }
        }



        /// <summary>
        /// Compares squared lengths to avoid a square root: with threshold 5, (3,4) gives 25, not
        /// below 25, so it counts as a drag, while (3,3) gives 18 and stays within.
        /// </summary>
        private bool IsWithinDragTreshold(Vector v)
        {
            double dragThresholdSquared = DragThreshold * DragThreshold;

            if (v.LengthSquared < dragThresholdSquared)
                return true;

            return false;
        }

        private bool IsAllowedDirection(Vector v)
        {
            // A zero offset only gets here when DragThreshold is 0; it is allowed unless
            // AllowedDirections is None.
            if (v.X == 0 && v.Y == 0)
                return AllowedDirections != DragDirections.None;

            // The larger axis decides and a tie goes to the vertical test: (-8,3) needs Left, and
            // (5,-5) needs Up.
            if (Math.Abs(v.X) > Math.Abs(v.Y))
            {
                if (v.X < 0)
                    return (AllowedDirections & DragDirections.Left) == DragDirections.Left;

                return (AllowedDirections & DragDirections.Right) == DragDirections.Right;
            }
            else
            {
                if (v.Y < 0)
                    return (AllowedDirections & DragDirections.Up) == DragDirections.Up;

                return (AllowedDirections & DragDirections.Down) == DragDirections.Down;
            }
        }

        protected virtual bool PerformDragDrop(Vector offset)
        {
            // The device list is copied before DetachAllDevices empties the map it comes from; the
            // copy includes touches that have not moved.
            var devices = new List<InputDevice>(dragPositions.Keys);
            var window = WindowUtilities.GetWindow(AssociatedObject);

            // Without a window nothing is released, and returning false makes the caller detach
            // only the moving device.
            if (window == null)
                return false;

            DetachAllDevices(window);

            return StartDragDrop(devices, offset);
        }

        protected virtual bool StartDragDrop(List<InputDevice> devices, Vector offset)
        {
            return true;
        }
    }
}
