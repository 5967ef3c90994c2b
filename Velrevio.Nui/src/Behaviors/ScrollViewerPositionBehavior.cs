/*
 * Keeps a horizontal scroll position across reloads of a ZoomScrollViewer. While loaded, each
 * scroll change copies the offset and the total extent width into two dependency properties. On
 * the next Loaded, the saved offset is rescaled to the new extent and applied. isLoaded turns on
 * only after that restore, so scroll events raised during loading do not overwrite the saved
 * values.
 */
namespace Velrevio.Nui.Behaviors {
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Interactivity;

    public class ScrollViewerPositionBehavior : Behavior<ScrollViewer> {

        /// <summary>
        /// HorizontalOffset Dependency property
        /// </summary>
        public static readonly DependencyProperty HorizontalOffsetProperty = DependencyProperty.Register("HorizontalOffset", typeof(double), typeof(ScrollViewerPositionBehavior), new FrameworkPropertyMetadata(0d));

        /// <summary>
        ///  HorizontalOffset
        /// </summary>
        public double HorizontalOffset {
            get { return (double)GetValue(HorizontalOffsetProperty); }
            set { SetValue(HorizontalOffsetProperty, value); }
        }

        /// <summary>
        /// ContentWidth Dependency property
        /// </summary>
        public static readonly DependencyProperty ContentWidthProperty = DependencyProperty.Register("ContentWidth", typeof(double), typeof(ScrollViewerPositionBehavior), new FrameworkPropertyMetadata(0d));

        /// <summary>
        ///  ContentWidth
        /// </summary>
        public double ContentWidth {
            get { return (double)GetValue(ContentWidthProperty); }
            set { SetValue(ContentWidthProperty, value); }
        }

        /// <summary>
        /// Register event
        /// </summary>
        protected override void OnAttached() {
            base.OnAttached();
            AssociatedObject.ScrollChanged += ScrollChanged;
            AssociatedObject.Loaded += AssociatedObject_Loaded;
        }

        /// <summary>
        /// Unlock event
        /// </summary>
        protected override void OnDetaching() {
            base.OnDetaching();
            AssociatedObject.ScrollChanged -= ScrollChanged;
            AssociatedObject.Loaded -= AssociatedObject_Loaded;
            // Clearing the flag means a later attach again restores before it records.
            isLoaded = false;
        }

        private void AssociatedObject_Loaded(object o, RoutedEventArgs e) {
            OnLoad(o);
        }

        public bool isLoaded = false;
        public void ScrollChanged(object o, ScrollChangedEventArgs args) {
            // Ignored until OnLoad has restored the saved offset; otherwise the viewer's initial
            // offset would replace it.
            if (isLoaded) {
                ZoomScrollViewer scroll = o as ZoomScrollViewer;
                HorizontalOffset = scroll.HorizontalOffset;
                ContentWidth = scroll.ExtentWidth;
            }
        }

        /// <summary>
        /// When the scroll viewer is loaded
        /// </summary>
        /// <param name="o">The loaded scroll viewer</param>
        public void OnLoad(object o) {
            ZoomScrollViewer scroll = o as ZoomScrollViewer;
            if (this.ContentWidth != 0) {
                // Scales the offset by how much the extent has changed. A saved offset of 200
                // against a width of 1000, with a new extent of 1500, gives a proportion of 1.5,
                // so the viewer scrolls to 300. A ContentWidth of 0 means nothing has been stored
                // yet, and it also avoids dividing by zero.
                double proportion = scroll.ExtentWidth / this.ContentWidth;
                HorizontalOffset = HorizontalOffset * proportion;
                scroll.ScrollToHorizontalOffset(HorizontalOffset);
            }
            isLoaded = true;
        }
    }
}
