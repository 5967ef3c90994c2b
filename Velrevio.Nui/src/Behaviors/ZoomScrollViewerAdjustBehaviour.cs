/*
 * Scrolls an enclosing ZoomScrollViewer step by step until the attached element, plus a margin,
 * fits inside the viewport at the right and bottom. A size or visibility change enlists
 * AdjustScrollBarPosition with a static event manager shared by all instances. The Rendering event
 * raises that manager each frame, and the handler removes itself once nothing is left to scroll.
 */
namespace Velrevio.Nui.Behaviors {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Interactivity;
    using System.Windows.Media;
    using Velrevio.Nui.Advanced;

    public class ZoomScrollViewerAdjustBehaviour : Behavior<FrameworkElement> {

        /// <summary>
        /// ScrollViewerName Dependency property
        /// </summary>
        public static readonly DependencyProperty ScrollViewerNameProperty = DependencyProperty.Register("ScrollViewerName", typeof(string), typeof(ZoomScrollViewerAdjustBehaviour), new FrameworkPropertyMetadata(null));

        /// <summary>
        ///  ScrollViewerName
        /// </summary>
        public string ScrollViewerName {
            get {
                return (string)GetValue(ScrollViewerNameProperty);
            }
            set {
                SetValue(ScrollViewerNameProperty, value);
            }
        }

        /// <summary>
        /// Scroll step in pixels per call. It is chosen from the remaining distance, and a distance
        /// below 2 keeps the previous step.
        /// </summary>
        int verticalScrollAdjustStep = 5;
        int horizontalScrollAdjustStep = 5;

        protected override void OnAttached() {
            base.OnAttached();

            // Unloading the element leaves the static Rendering event and loading joins it again,
            // so the event does not keep a closed view alive.
            CompositionTarget.Rendering += CompositionTarget_Rendering;
            // Removing first keeps one subscription when Loaded fires again; the null check skips
            // re-adding after the behavior is detached.
            AssociatedObject.Loaded += (s, e) => { CompositionTarget.Rendering -= CompositionTarget_Rendering; if (AssociatedObject != null) CompositionTarget.Rendering += CompositionTarget_Rendering; };
            AssociatedObject.Unloaded += (s, e) => CompositionTarget.Rendering -= CompositionTarget_Rendering;
            AssociatedObject.SizeChanged += AssociatedObject_SizeChanged;
            AssociatedObject.IsVisibleChanged += AssociatedObject_IsVisibleChanged;
        }

        protected override void OnDetaching() {
            base.OnDetaching();
            CompositionTarget.Rendering -= CompositionTarget_Rendering;
            _weakTickEventManager.RemoveHandler(AdjustScrollBarPosition);
            AssociatedObject.SizeChanged -= AssociatedObject_SizeChanged;
            AssociatedObject.IsVisibleChanged -= AssociatedObject_IsVisibleChanged;
        }

        private void AssociatedObject_SizeChanged(object sender, SizeChangedEventArgs e) {
            OnSizeChanged();
        }

        private void AssociatedObject_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e) {
            OnSizeChanged();
        }

        private void OnSizeChanged() {
            if (!AssociatedObject.IsVisible) return;
            // Removing before adding keeps the manager from holding this handler twice.
            _weakTickEventManager.RemoveHandler(AdjustScrollBarPosition);
            _weakTickEventManager.AddHandler(AdjustScrollBarPosition);
        }

        private void AdjustScrollBarPosition(object sender, EventArgs e) {
            var parentElement = AssociatedObject.Parent as FrameworkElement;
            if (parentElement == null) return;
            parentElement = parentElement.Parent as FrameworkElement;


            // Both ancestors are found by name: the viewer by ScrollViewerName, and the grid named
            // boardRoot, which supplies the coordinate space for the element's position.
            var parent = DependencyObjectExtensions.TryFindParent<ZoomScrollViewer>(AssociatedObject, ScrollViewerName);
            var board = DependencyObjectExtensions.TryFindParent<Grid>(AssociatedObject, "boardRoot");

            if (parent == null) return;

            parent.UpdateLayout();

            var controlCoordinates = AssociatedObject.TranslatePoint(new Point(0, 0), board);
            // Gap between the element's bottom and the viewport's bottom, in board units. The
            // height gets 30 added plus 40 divided by Zoom. For Y 500, height 100, zoom 1, offset
            // 0 and viewport 600: 500+130+40-600 = 70, which picks a step of 15.
            var bottomDistance = controlCoordinates.Y + (AssociatedObject.ActualHeight + 30) + 40 / parent.Zoom - (parent.VerticalOffset + parent.ActualHeight) / parent.Zoom;
            var rightDistance = controlCoordinates.X + (AssociatedObject.ActualWidth + 30) + 40 / parent.Zoom - (parent.HorizontalOffset + parent.ActualWidth) / parent.Zoom;
            if (bottomDistance > 0) {
                if (bottomDistance > 100) verticalScrollAdjustStep = 30;
                else if (bottomDistance > 30) verticalScrollAdjustStep = 15;
                else if (bottomDistance > 10) verticalScrollAdjustStep = 3;
                else if (bottomDistance >= 2) verticalScrollAdjustStep = 2;
                parent.ScrollToVerticalOffset(parent.VerticalOffset + verticalScrollAdjustStep);
            }

            if (rightDistance > 0) {
                if (rightDistance > 100) horizontalScrollAdjustStep = 30;
                else if (rightDistance > 30) horizontalScrollAdjustStep = 15;
                else if (rightDistance > 10) horizontalScrollAdjustStep = 3;
                else if (rightDistance >= 2) horizontalScrollAdjustStep = 2;
                parent.ScrollToHorizontalOffset(parent.HorizontalOffset + horizontalScrollAdjustStep);
            }

            // Stops the per-frame adjustment only when both gaps are zero or less; the next size
            // or visibility change starts it again.
            if (bottomDistance <= 0 && rightDistance <= 0) {
                _weakTickEventManager.RemoveHandler(AdjustScrollBarPosition);
            }
        }

        static readonly WeakEventManager<EventArgs> _weakTickEventManager = new WeakEventManager<EventArgs>();
        private static void CompositionTarget_Rendering(object sender, EventArgs e) {
            _weakTickEventManager.RaiseEvent(null, EventArgs.Empty);
        }
    }
}
