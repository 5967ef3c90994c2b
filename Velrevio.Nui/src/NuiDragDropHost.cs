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
    /// adorner layer over the window's content and lets the pointers move them. As a cursor moves,
    /// QueryTarget is raised on the element under the cursor's center. The elements with
    /// NuiDragDrop.AllowDrop set around that point (or only the cursor's DropTarget when
    /// ConstrainToDropTarget is set) are the candidate targets: DragEnter is raised on the innermost
    /// one and bubbles until a handler takes it, stopping before any element the cursor is already
    /// in; every element the cursor entered gets its own DragLeave when the cursor leaves it.
    /// DragOver is raised on the innermost candidate; the element whose handler takes it, with the
    /// effects it gives, is the drop target. When the pointers let go, the other entered elements get
    /// DragLeave and the target gets Drop if it gave effects; otherwise the drag source gets
    /// DragCanceled. The cursor then moves to the place the QueryCursorAnimationTarget handlers give,
    /// CursorAnimationCompleted is raised, the cursor is removed and DragCompleted is raised on the
    /// drag source. Except DragEnter, DragOver and QueryTarget, each event reaches only the element
    /// it is raised on.
    /// </summary>
    public class NuiDragDropHost : Adorner
    {
        private static readonly Dictionary<Window, NuiDragDropHost> instances = new Dictionary<Window, NuiDragDropHost>();
        private static readonly Func<UIElement, bool> Direct = e => true, Bubble = e => false;

        /// <summary>The raise in progress whose route is watched.</summary>
        [ThreadStatic]
        private static Route route;

        private readonly ScatterCanvas canvas = new ScatterCanvas();
        private readonly List<DragCursor> cursors = new List<DragCursor>();
        private readonly HashSet<DragCursor> finishing = new HashSet<DragCursor>();

        static NuiDragDropHost()
        {
            foreach (var e in new[] { NuiDragDrop.DragEnterEvent, NuiDragDrop.DragOverEvent, NuiDragDrop.DragLeaveEvent, NuiDragDrop.DropEvent, NuiDragDrop.DragCanceledEvent,
                NuiDragDrop.DragCompletedEvent, NuiDragDrop.GiveFeedbackEvent, NuiDragDrop.QueryCursorAnimationTargetEvent, NuiDragDrop.CursorAnimationCompletedEvent })
                EventManager.RegisterClassHandler(typeof(UIElement), e, new RoutedEventHandler(OnRoute), true);
        }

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

        /// <summary>Returns the cursor of this window that has the key and is not already on its way out, or null.</summary>
        public DragCursor FindSimulatedCursor(object key)
        {
            return cursors.FirstOrDefault(c => !finishing.Contains(c) && c.SimulatedCursorKey != null && c.SimulatedCursorKey.Equals(key));
        }

        /// <summary>
        /// Ends the cursor's drag as a drop on dropTarget: a pointer still holding it lets go, the
        /// other elements it was in get DragLeave, and after the next layout pass it moves to the
        /// place animationTarget's QueryCursorAnimationTarget handlers give.
        /// </summary>
        public void BeginSimulatedDropAnimation(DragCursor cursor, UIElement dropTarget, UIElement animationTarget)
        {
            if (cursor == null || !cursors.Contains(cursor) || finishing.Contains(cursor))
                return;
            cursor.IsReleased = true;
            cursor.CancelManipulation();
            foreach (var element in cursor.Entered.Concat(new[] { cursor.CurrentTarget }).Where(e => e != null && e != dropTarget).Distinct().ToList())
                Leave(cursor, element);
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

            var candidates = cursor.ConstrainToDropTarget && cursor.DropTarget != null ? new List<UIElement> { cursor.DropTarget } : DropTargets(hit);
            foreach (var element in cursor.Entered.Where(e => !candidates.Contains(e)).ToList())
                Leave(cursor, element);
            var inner = candidates.FirstOrDefault();
            Route path;
            if (inner != null && !cursor.Entered.Contains(inner))
            {
                Raise(inner, cursor.Entered.Contains, NuiDragDrop.RaiseDragEnterEvents, cursor, out path);
                cursor.Entered.AddRange(path.Entered);
            }

            cursor.Effects = DragDropEffects.None;
            cursor.CurrentTarget = inner;
            if (inner != null)
            {
                var over = Raise(inner, Bubble, NuiDragDrop.RaiseDragOverEvents, cursor, out path);
                cursor.Effects = over.Effects;
                if (over.Handled && path.Reached != null)
                    cursor.CurrentTarget = path.Reached;
            }
            cursor.State = inner == null ? DragCursorState.NoTarget : cursor.Effects != DragDropEffects.None ? DragCursorState.Valid : DragCursorState.Invalid;
            if (cursor.DragSource != null)
                Raise(cursor.DragSource, Direct, NuiDragDrop.RaiseGiveFeedbackEvents, cursor, out path);
        }

        /// <summary>The element and its ancestors that have AllowDrop set, innermost first.</summary>
        private static List<UIElement> DropTargets(DependencyObject element)
        {
            var targets = new List<UIElement>();
            for (; element != null; element = element.GetParentObject())
                if (element is UIElement uiElement && NuiDragDrop.GetAllowDrop(uiElement))
                    targets.Add(uiElement);
            return targets;
        }

        private static void Leave(DragCursor cursor, UIElement element)
        {
            cursor.Entered.Remove(element);
            Raise(element, Direct, NuiDragDrop.RaiseDragLeaveEvents, cursor, out _);
        }

        private void Release(DragCursor cursor)
        {
            if (cursor.IsReleased)
                return;
            cursor.IsReleased = true;
            UIElement target = cursor.Effects != DragDropEffects.None ? cursor.CurrentTarget : null;
            foreach (var element in cursor.Entered.Where(e => e != target).ToList())
                Leave(cursor, element);
            NuiDropEventArgs2 args;
            if (target != null)
            {
                cursor.State = DragCursorState.Dropped;
                args = Raise(target, Direct, NuiDragDrop.RaiseDropEvents, cursor, out _);
                // A drop result with a simulated cursor key goes on as a simulated drop, which ends the cursor.
                if (cursor.SimulatedCursorKey != null)
                    return;
            }
            else
            {
                cursor.CurrentTarget = target = cursor.DragSource;
                cursor.State = DragCursorState.Canceled;
                args = target == null ? null : Raise(target, Direct, NuiDragDrop.RaiseDragCanceledEvents, cursor, out _);
            }
            Finish(cursor, target, args != null && args.AnimateCursor && args.DropInertiaMode == DropInertiaMode.UseDropTarget);
        }

        private void Finish(DragCursor cursor, UIElement animationTarget, bool animate)
        {
            finishing.Add(cursor);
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
                Route path;
                var query = Raise(animationTarget, Direct, NuiDragDrop.RaiseQueryCursorAnimationTargetEvents, cursor, out path);
                if (!query.Handled || path.Stopped || (query.RelativeTo != null && query.RelativeTo.FindCommonVisualAncestor(canvas) == null))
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
                Raise(animationTarget, Direct, NuiDragDrop.RaiseCursorAnimationCompletedEvents, cursor, out _);
            cursors.Remove(cursor);
            finishing.Remove(cursor);
            canvas.Children.Remove(cursor);
            if (cursor.DragSource != null)
                Raise(cursor.DragSource, Direct, NuiDragDrop.RaiseDragCompletedEvents, cursor, out _);
        }

        /// <summary>
        /// Raises the events through raise, watching the bubbling pass: it stops before the first
        /// element past source for which stopAt is true, and notes the elements it reached.
        /// </summary>
        private static T Raise<T>(UIElement source, Func<UIElement, bool> stopAt, Func<UIElement, DragCursor, T> raise, DragCursor cursor, out Route path) where T : RoutedEventArgs
        {
            var outer = route;
            route = path = new Route { Source = source, StopAt = stopAt };
            try
            {
                return raise(source, cursor);
            }
            finally
            {
                route = outer;
            }
        }

        /// <summary>Runs on each element of a watched route before that element's own handlers.</summary>
        private static void OnRoute(object sender, RoutedEventArgs e)
        {
            var path = route;
            var element = sender as UIElement;
            if (path == null || element == null || e.OriginalSource != path.Source || e.Handled)
                return;
            if (element != path.Source && path.StopAt(element))
            {
                e.Handled = path.Stopped = true;
                return;
            }
            path.Reached = element;
            if (NuiDragDrop.GetAllowDrop(element))
                path.Entered.Add(element);
        }

        /// <summary>A watched route: where it started and stops, the last element it reached unhandled, and the drop targets among those.</summary>
        private class Route
        {
            public UIElement Source;
            public Func<UIElement, bool> StopAt;
            public UIElement Reached;
            public bool Stopped;
            public readonly List<UIElement> Entered = new List<UIElement>();
        }
    }
}
