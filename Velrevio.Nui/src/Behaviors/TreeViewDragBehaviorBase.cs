/*
 * Detects the start of a drag on a TreeView from mouse or touch input and hands the pressed
 * devices to an overridable drag-start hook. A press records the device's start point in window
 * coordinates and subscribes move, release and leave handlers on the window, once per device kind,
 * so movement is followed even outside the tree. Each move compares the offset from the start
 * point with DragThreshold and AllowedDirections. A qualifying move calls PerformDragDrop, which
 * clears all tracking before calling StartDragDrop, while a release, leave, disallowed direction
 * or failed start drops only that device.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace Velrevio.Nui.Behaviors
{
    public class TreeViewDragBehaviorBase : Behavior<TreeView>
    {
        /// <summary>
        /// Distance a pointer must travel from its start point before a drag begins, in the same
        /// units as window positions; defaults to 5.
        /// </summary>
        public static readonly DependencyProperty DragThresholdProperty;
        /// <summary>
        /// Flag set tested against the dominant axis of the movement; the default All allows every
        /// direction.
        /// </summary>
        public static readonly DependencyProperty AllowedDirectionsProperty;

        static TreeViewDragBehaviorBase()
        {
            DragThresholdProperty = DependencyProperty.Register("DragThreshold",
                        typeof(double), typeof(TreeViewDragBehaviorBase),
                        new FrameworkPropertyMetadata(5.0), ValidateDragTreshold);

            AllowedDirectionsProperty = DependencyProperty.Register("AllowedDirections",
                        typeof(DragDirections), typeof(TreeViewDragBehaviorBase),
                        new FrameworkPropertyMetadata(DragDirections.All));
        }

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
        /// Rejects non-doubles, negatives and positive infinity; NaN is rejected too, because any
        /// comparison with NaN, including &gt;= 0.0, is false.
        /// </summary>
        private static bool ValidateDragTreshold(Object value)
        {
            if (!(value is double))
                return false;

            var threshold = (double)value;
            return (threshold >= 0.0) && !double.IsPositiveInfinity(threshold);
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.TouchDown += OnTouchDown;
            AssociatedObject.PreviewMouseLeftButtonDown += OnPreviewMouseLeftButtonDown;
        }

        /// <summary>
        /// With a window, DetachAllDevices both clears tracking and removes the window handlers;
        /// without one, only the dictionaries can be cleared, since the handlers were added to a
        /// window.
        /// </summary>
        protected override void OnDetaching()
        {
            var window = WindowUtilities.GetWindow(AssociatedObject);
            if (window != null)
                DetachAllDevices(window);
            else
            {
                dragPositions.Clear();
                dragStartPositions.Clear();
            }

            AssociatedObject.PreviewMouseLeftButtonDown -= OnPreviewMouseLeftButtonDown;
            AssociatedObject.TouchDown -= OnTouchDown;

            base.OnDetaching();
        }

        /// <summary>
        /// Records the start point first, then begins tracking the device unless it is already
        /// tracked. A mouse is only tracked while no other device is, so a mouse press during a
        /// touch drag is ignored, whereas each touch device is tracked separately. The window
        /// handlers for a device kind are added only for the first device of that kind, guarded by
        /// mouseAttached and touchAttached.
        /// </summary>
        private void AttachDevice(Window window, InputDevice device)
        {
            AddStartPosition(window, device);

            if (dragPositions.ContainsKey(device))
                return;

            if (device is MouseDevice)
            {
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

        /// <summary>
        /// Stops tracking one device. Mouse handlers are removed at once because at most one mouse
        /// can be tracked, given that AttachDevice only adds a mouse to an empty dictionary.
        /// </summary>
        private void DetachDevice(Window window, InputDevice device)
        {
            if (dragPositions.ContainsKey(device))
                dragPositions.Remove(device);
            if (dragStartPositions.ContainsKey(device))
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
                // Any touch device still tracked keeps the touch handlers subscribed, so one
                // finger lifting does not end another finger's tracking.
                foreach (var d in dragPositions.Keys)
                    if (d is TouchDevice)
                        return;

                window.PreviewTouchMove -= window_PreviewTouchMove;
                window.PreviewTouchUp -= window_PreviewTouchUp;
                window.TouchLeave -= window_TouchLeave;
                touchAttached = false;
            }
        }

        /// <summary>
        /// Clears every tracked device and removes whichever handler groups are subscribed;
        /// PerformDragDrop calls it before starting a drag, so later moves no longer reach this
        /// behavior's handlers.
        /// </summary>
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

        /// <summary>
        /// Stores where the device was pressed. A touch device's start point is overwritten on a
        /// repeated press. A mouse start point is only stored when no start point exists at all, so
        /// an existing mouse entry is never replaced (the dictionary is non-empty whenever it holds
        /// the mouse), and a mouse press during a touch is not recorded.
        /// </summary>
        private void AddStartPosition(Window window, InputDevice device)
        {
            if (dragStartPositions.Keys.Contains(device))
            {
                if (device is MouseDevice)
                {
                    if (dragStartPositions.Count > 0)
                        return;

                    dragStartPositions[device] = (device as MouseDevice).GetPosition(window);
                }

                if (device is TouchDevice)
                {
                    dragStartPositions[device] = (device as TouchDevice).GetTouchPoint(window).Position;
                }

            }
            else
            {
                if (device is MouseDevice)
                {
                    if (dragStartPositions.Count > 0)
                        return;
                    dragStartPositions.Add(device, (device as MouseDevice).GetPosition(window));
                }

                if (device is TouchDevice)
                {
                    dragStartPositions.Add(device, (device as TouchDevice).GetTouchPoint(window).Position);
                }
            }
        }

        /// <summary>
        /// Unlike mouse presses, touch presses are marked handled, which stops them reaching
        /// handlers further along the route that do not ask for handled events.
        /// </summary>
        private void OnTouchDown(object sender, TouchEventArgs e)
        {
            var window = WindowUtilities.GetWindow(sender as DependencyObject);
            if (window == null)
                return;

            AttachDevice(window, e.Device);
            e.Handled = true;
        }

        private void window_TouchLeave(object sender, TouchEventArgs e)
        {
            var window = sender as Window;
            if (window == null)
                return;

            DetachDevice(window, e.Device);

            e.Handled = true;
        }

        private void window_PreviewTouchUp(object sender, TouchEventArgs e)
        {
            var window = sender as Window;
            if (window == null)
                return;

            DetachDevice(window, e.Device);

            e.Handled = true;
        }

        /// <summary>
        /// Ignores devices that are not both tracked and started. A move inside the threshold is
        /// left alone. Beyond it, an allowed direction tries the drag and a disallowed one abandons
        /// this device, so a later move in an allowed direction cannot revive it without a new
        /// press.
        /// </summary>
        private void window_PreviewTouchMove(object sender, TouchEventArgs e)
        {
            var window = sender as Window;
            if (window == null)
                return;

            if (dragPositions.ContainsKey(e.Device) && dragStartPositions.Keys.Contains(e.Device))
            {
                Point start = dragStartPositions[e.Device];
                // The offset is measured from the press point, not the previous move: start
                // (10,10) and current (13,14) give delta (3,4).
                Vector delta = (e.GetTouchPoint(window).Position - start);

                // With the default threshold 5, delta (3,4) has squared length 25, which is not
                // below 25, so it counts as beyond the threshold.
                if (IsWithinDragTreshold(delta))
                    return;

                if (IsAllowedDirection(delta))
                {
                    if (!PerformDragDrop(delta))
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
        /// The press is not marked handled, so it continues its normal route to the tree and its
        /// items.
        /// </summary>
        private void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (ignoreNextMouseDown)
            {
                ignoreNextMouseDown = false;
                return;
            }
            var window = WindowUtilities.GetWindow(sender as DependencyObject);
            if (window == null)
                return;

            AttachDevice(window, e.Device);
        }

        /// <summary>
        /// Leaving the window abandons the mouse's tracking; events are ignored when the mouse is
        /// not tracked.
        /// </summary>
        private void window_MouseLeave(object sender, MouseEventArgs e)
        {
            if (!dragPositions.ContainsKey(e.MouseDevice))
                return;

            var window = sender as Window;
            if (window == null)
                return;

            DetachDevice(window, e.Device);
        }

        private void window_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!dragPositions.ContainsKey(e.MouseDevice))
                return;

            var window = sender as Window;
            if (window == null)
                return;

            DetachDevice(window, e.Device);
        }

        /// <summary>
        /// Mirrors window_PreviewTouchMove, except that a move in a disallowed direction drops the
        /// mouse without marking the event handled.
        /// </summary>
        private void window_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (!dragPositions.ContainsKey(e.MouseDevice))
                return;

            var window = sender as Window;
            if (window == null)
                return;

            if (dragPositions.ContainsKey(e.Device) && dragStartPositions.Keys.Contains(e.Device))
            {
                Point start = dragStartPositions[e.Device];
                Vector delta = (e.GetPosition(window) - start);

                if (IsWithinDragTreshold(delta))
                    return;

                if (IsAllowedDirection(delta))
                {
                    if (!PerformDragDrop(delta))
                        DetachDevice(window, e.Device);
                    e.Handled = true;
                }
                else
                {
                    DetachDevice(window, e.Device);
                }
            }
        }

        /// <summary>
        /// Compares squared lengths to avoid a square root. A delta exactly at the threshold lies
        /// outside it, so a threshold of 0 lets any move, even a zero one, proceed.
        /// </summary>
        private bool IsWithinDragTreshold(Vector v)
        {
            var sqDragThreshold = DragThreshold * DragThreshold;
            if (v.LengthSquared < sqDragThreshold)
                return true;

            return false;
        }

        /// <summary>
        /// Classifies the move by its larger axis and tests that direction's flag: (-6,2) is Left,
        /// (1,-8) is Up, and equal magnitudes such as (4,-4) fall to the vertical branch and count
        /// as Up. A zero vector, reachable only when DragThreshold is 0, passes unless
        /// AllowedDirections is None.
        /// </summary>
        private bool IsAllowedDirection(Vector v)
        {
            if (v.X == 0.0 && v.Y == 0.0)
                return (AllowedDirections != DragDirections.None);

            if (Math.Abs(v.X) > Math.Abs(v.Y))
            {
                if (v.X < 0.0)
                    return (AllowedDirections & DragDirections.Left) == DragDirections.Left;
                else
                    return (AllowedDirections & DragDirections.Right) == DragDirections.Right;
            }
            else
            {
                if (v.Y < 0.0)
                    return (AllowedDirections & DragDirections.Up) == DragDirections.Up;
                else
                    return (AllowedDirections & DragDirections.Down) == DragDirections.Down;
            }
        }

        /// <summary>
        /// Copies the tracked devices before DetachAllDevices clears the dictionary, so the list
        /// passed to StartDragDrop survives the clear. It returns false without a window, which
        /// makes the move handlers detach the device; otherwise it returns StartDragDrop's result.
        /// </summary>
        protected virtual bool PerformDragDrop(Vector offset)
        {
            var devices = new List<InputDevice>(dragPositions.Keys);

            var window = WindowUtilities.GetWindow(AssociatedObject);
            if (window == null)
                return false;

            DetachAllDevices(window);

            return StartDragDrop(devices, offset);
        }

        /// <summary>
        /// Hook for derived classes to begin the actual drag with the devices and the offset that
        /// crossed the threshold; the base does nothing and reports success.
        /// </summary>
        protected virtual bool StartDragDrop(List<InputDevice> devices, Vector offset)
        {
            return true;
        }

        /// <summary>
        /// Devices currently being followed; presence here is what the move, release and leave
        /// handlers check before acting.
        /// </summary>
        private Dictionary<InputDevice, Point> dragPositions = new Dictionary<InputDevice, Point>();
        /// <summary>
        /// Press points in window coordinates, the origin of every movement delta.
        /// </summary>
        private Dictionary<InputDevice, Point> dragStartPositions = new Dictionary<InputDevice, Point>();
        /// <summary>
        /// Record whether each device kind's window handlers are subscribed, so they are added once
        /// and removed once.
        /// </summary>
        private bool mouseAttached = false;
        private bool touchAttached = false;
        private bool ignoreNextMouseDown = false;
    }
}
