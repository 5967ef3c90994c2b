using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;
using Velrevio.Nui.Advanced;

namespace Velrevio.Nui
{
    /// <summary>
    /// The drag-and-drop engine of one window. It shows the drag cursors on a ScatterCanvas in the
    /// adorner layer over the window's content and lets the pointers move them. As a cursor moves it
    /// raises QueryTarget on the element under the cursor's center and DragEnter, DragOver and
    /// DragLeave on the drop target: the nearest element with NuiDragDrop.AllowDrop set (or the
    /// cursor's DropTarget when ConstrainToDropTarget is set). When the pointers let go, Drop is
    /// raised on the target if its handlers gave effects, otherwise DragLeave on the target and
    /// DragCanceled on the drag source. The cursor then moves to the place the
    /// QueryCursorAnimationTarget handlers give, CursorAnimationCompleted is raised, the cursor is
    /// removed and DragCompleted is raised on the drag source.
    /// </summary>
    public class NuiDragDropHost : Adorner
    {
        private static readonly Dictionary<Window, NuiDragDropHost> instances = new Dictionary<Window, NuiDragDropHost>();

        private readonly ScatterCanvas canvas = new ScatterCanvas();
        private readonly List<DragCursor> cursors = new List<DragCursor>();

        private NuiDragDropHost(UIElement root)
            : base(root)
        {
            AddVisualChild(canvas);
        }

        /// <summary>Returns the host of the window, creating it over the window's content on first use.</summary>
        public static NuiDragDropHost GetInstance(Window window)
        {
            if (window == null)
                throw new ArgumentNullException("window");
            NuiDragDropHost host;
            if (instances.TryGetValue(window, out host))
                return host;

            var root = WindowUtilities.GetContentPresenter(window);
            var layer = root == null ? null : AdornerLayer.GetAdornerLayer(root);
            if (layer == null)
                throw new InvalidOperationException("WindowHasNoAdornerLayer");
            host = new NuiDragDropHost(root);
            layer.Add(host);
            instances[window] = host;
            window.Closed += (s, e) => instances.Remove(window);
            return host;
        }

        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index) => canvas;

        protected override Size MeasureOverride(Size constraint)
        {
            canvas.Measure(AdornedElement.RenderSize);
            return AdornedElement.RenderSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            canvas.Arrange(new Rect(finalSize));
            return finalSize;
        }

        /// <summary>
        /// Shows the cursor over the dragged visual, moved by offset, hands it to the pointers and
        /// raises the first drag events. With no pointers the cursor stays until a simulated drop.
        /// </summary>
        internal void BeginDragDrop(DragCursor cursor, FrameworkElement draggedVisual, List<Manipulator> manipulators, Vector offset)
        {
            cursor.PrepareContent();
            if (double.IsNaN(cursor.Width) && draggedVisual.ActualWidth > 0)
                cursor.Width = draggedVisual.ActualWidth;
            // The canvas covers the adorned content exactly, so both share coordinates.
            cursor.Center = draggedVisual.TranslatePoint(new Point(draggedVisual.ActualWidth / 2, draggedVisual.ActualHeight / 2), AdornedElement) + offset;
            cursor.Orientation = 0;
            cursor.AddHandler(ScatterViewItem.ScatterManipulationDeltaEvent, new ScatterManipulationDeltaEventHandler(OnCursorMoved), true);
            cursor.AddHandler(ScatterViewItem.ScatterManipulationCompletedEvent, new ScatterManipulationCompletedEventHandler(OnCursorReleased), true);
            canvas.Children.Add(cursor);
            cursors.Add(cursor);
            UpdateLayout();

            int captured = manipulators.Count(m => m.ManipulateElement(cursor));
            UpdateTarget(cursor);
            if (manipulators.Count > 0 && captured == 0)
                Release(cursor);
        }

        /// <summary>Returns the cursor of this window that has the key, or null.</summary>
        public DragCursor FindSimulatedCursor(object key)
        {
            return cursors.FirstOrDefault(c => c.SimulatedCursorKey != null && c.SimulatedCursorKey.Equals(key));
        }

        /// <summary>
        /// Ends the cursor's drag as a drop on dropTarget: a pointer still holding it lets go, the
        /// target it was over gets DragLeave, and after the next layout pass it moves to the place
        /// animationTarget's QueryCursorAnimationTarget handlers give.
        /// </summary>
        public void BeginSimulatedDropAnimation(DragCursor cursor, UIElement dropTarget, UIElement animationTarget)
        {
            if (cursor == null || !cursors.Contains(cursor))
                return;
            cursor.IsReleased = true;
            cursor.CancelManipulation();
            if (cursor.CurrentTarget != null && cursor.CurrentTarget != dropTarget)
                NuiDragDrop.RaiseDragLeaveEvents(cursor.CurrentTarget, cursor);
            cursor.CurrentTarget = dropTarget;
            cursor.State = DragCursorState.Dropped;
            Finish(cursor, animationTarget, true);
        }

        private void OnCursorMoved(object sender, ScatterManipulationDeltaEventArgs e)
        {
            var cursor = (DragCursor)sender;
            if (cursor.IsReleased)
                return;
            if (cursor.ConstrainToDropTarget && cursor.DropTarget != null && cursor.DropTarget.FindCommonVisualAncestor(canvas) != null)
            {
                Rect bounds = cursor.DropTarget.TransformToVisual(canvas).TransformBounds(new Rect(cursor.DropTarget.RenderSize));
                var center = new Point(Math.Max(bounds.Left, Math.Min(bounds.Right, cursor.Center.X)), Math.Max(bounds.Top, Math.Min(bounds.Bottom, cursor.Center.Y)));
                if (center != cursor.Center)
                    cursor.Center = center;
            }
            UpdateTarget(cursor);
        }

        private void OnCursorReleased(object sender, ScatterManipulationCompletedEventArgs e)
        {
            Release((DragCursor)sender);
        }

        private void UpdateTarget(DragCursor cursor)
        {
            if (cursor.IsReleased || VisualTreeHelper.GetParent(cursor) == null)
                return;
            var hit = AdornedElement.InputHitTest(cursor.GetCenter(AdornedElement)) as DependencyObject;
            while (hit != null && !(hit is UIElement))
                hit = hit.GetParentObject();
            if (hit != null)
                NuiDragDrop.RaiseQueryTargetEvents((UIElement)hit, cursor);

            UIElement target = cursor.ConstrainToDropTarget && cursor.DropTarget != null ? cursor.DropTarget : FindDropTarget(hit);
            if (target != cursor.CurrentTarget)
            {
                if (cursor.CurrentTarget != null)
                    NuiDragDrop.RaiseDragLeaveEvents(cursor.CurrentTarget, cursor);
                cursor.CurrentTarget = target;
                cursor.Effects = target == null ? DragDropEffects.None : NuiDragDrop.RaiseDragEnterEvents(target, cursor).Effects;
            }
            if (target != null)
                cursor.Effects = NuiDragDrop.RaiseDragOverEvents(target, cursor).Effects;
            cursor.State = target == null ? DragCursorState.NoTarget : cursor.Effects != DragDropEffects.None ? DragCursorState.Valid : DragCursorState.Invalid;
            if (cursor.DragSource != null)
                NuiDragDrop.RaiseGiveFeedbackEvents(cursor.DragSource, cursor);
        }

        private static UIElement FindDropTarget(DependencyObject element)
        {
            for (; element != null; element = element.GetParentObject())
                if (element is UIElement uiElement && NuiDragDrop.GetAllowDrop(uiElement))
                    return uiElement;
            return null;
        }

        private void Release(DragCursor cursor)
        {
            if (cursor.IsReleased)
                return;
            cursor.IsReleased = true;
            UIElement target = cursor.CurrentTarget;
            NuiDropEventArgs2 args;
            if (target != null && cursor.Effects != DragDropEffects.None)
            {
                cursor.State = DragCursorState.Dropped;
                args = NuiDragDrop.RaiseDropEvents(target, cursor);
                // A drop result with a simulated cursor key goes on as a simulated drop, which ends the cursor.
                if (cursor.SimulatedCursorKey != null)
                    return;
            }
            else
            {
                if (target != null)
                    NuiDragDrop.RaiseDragLeaveEvents(target, cursor);
                cursor.CurrentTarget = null;
                target = cursor.DragSource;
                cursor.State = DragCursorState.Canceled;
                args = target == null ? null : NuiDragDrop.RaiseDragCanceledEvents(target, cursor);
            }
            Finish(cursor, target, args != null && args.AnimateCursor && args.DropInertiaMode == DropInertiaMode.UseDropTarget);
        }

        private void Finish(DragCursor cursor, UIElement animationTarget, bool animate)
        {
            if (!animate || animationTarget == null)
            {
                Complete(cursor, animationTarget);
                return;
            }
            // Waits for layout, so the target already shows the dropped item the cursor moves onto.
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                if (!cursors.Contains(cursor))
                    return;
                var query = NuiDragDrop.RaiseQueryCursorAnimationTargetEvents(animationTarget, cursor);
                if (!query.Handled || (query.RelativeTo != null && query.RelativeTo.FindCommonVisualAncestor(canvas) == null))
                {
                    Complete(cursor, animationTarget);
                    return;
                }
                RoutedEventHandler moved = null;
                moved = (s, e) =>
                {
                    cursor.RemoveHandler(ScatterViewItem.ScatterMoveCompletedEvent, moved);
                    Complete(cursor, animationTarget);
                };
                cursor.AddHandler(ScatterViewItem.ScatterMoveCompletedEvent, moved);
                cursor.Move(query.RelativeTo, query.TargetCenter, query.TargetOrientation, query.TargetWidth, query.TargetHeight, query.TargetAnimationDuration, false);
            }));
        }

        private void Complete(DragCursor cursor, UIElement animationTarget)
        {
            if (!cursors.Contains(cursor))
                return;
            if (animationTarget != null)
                NuiDragDrop.RaiseCursorAnimationCompletedEvents(animationTarget, cursor);
            cursors.Remove(cursor);
            canvas.Children.Remove(cursor);
            if (cursor.DragSource != null)
                NuiDragDrop.RaiseDragCompletedEvents(cursor.DragSource, cursor);
        }
    }
}
