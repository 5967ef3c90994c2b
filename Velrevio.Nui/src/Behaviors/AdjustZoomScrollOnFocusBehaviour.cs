/*
 * Keeps an element in view inside a ZoomScrollViewer whenever it receives focus. The behavior
 * hooks GotFocus on attach and unhooks it on detach. On each focus it finds the ancestor viewer,
 * optionally by name, and takes the element's top-left in the "boardRoot" grid, scaled by Zoom. It
 * then scrolls each axis when the element comes within a 55-unit margin of a visible edge.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using Velrevio.Nui.Advanced;

namespace Velrevio.Nui.Behaviors
{
    public class AdjustZoomScrollOnFocusBehaviour : Behavior<FrameworkElement>
    {
        /// <summary>
        /// This value is passed to TryFindParent as the name to match, and null or empty picks the
        /// nearest ZoomScrollViewer ancestor.
        /// </summary>
        public static readonly DependencyProperty ScrollViewerTitleProperty =
            DependencyProperty.Register("ScrollViewerTitle",
                typeof(string), typeof(AdjustZoomScrollOnFocusBehaviour),
                new FrameworkPropertyMetadata(null));

        public string ScrollViewerTitle
        {
            get { return (string)GetValue(ScrollViewerTitleProperty); }
            set { SetValue(ScrollViewerTitleProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.GotFocus += AssociatedObject_GotFocus;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.GotFocus -= AssociatedObject_GotFocus;
        }

        private void AssociatedObject_GotFocus(object sender, RoutedEventArgs e)
        {
            GotFocus();
        }

        private void GotFocus()
        {
            var zoomScrollViewer = DependencyObjectExtensions.TryFindParent<ZoomScrollViewer>(AssociatedObject, ScrollViewerTitle);
            var board = DependencyObjectExtensions.TryFindParent<Grid>(AssociatedObject, "boardRoot");
            if (zoomScrollViewer == null)
                return;

            // Top-left in board coordinates, scaled by the zoom as the scroll offsets are.
            Point relativeLocation = AssociatedObject.TranslatePoint(new Point(0, 0), board);
            relativeLocation = new Point(relativeLocation.X * zoomScrollViewer.Zoom, relativeLocation.Y * zoomScrollViewer.Zoom);

            // The value is positive when the top edge lies above the offset plus the 55 margin,
            // and the new offset is then top - 110. With offset 300 and top 320, offset1 is 35 and
            // the view scrolls to 210.
            double offset1 = zoomScrollViewer.VerticalOffset + 55 - relativeLocation.Y; //element may be obscured by toolbar 
            if (offset1 > 0)
                zoomScrollViewer.ScrollToVerticalOffset(zoomScrollViewer.VerticalOffset - offset1 - 55);

            // Bottom overflow is measured against the viewer's ActualHeight. When it is positive,
            // the scroll leaves the bottom edge 110 units above the visible end.
            double offset2 = relativeLocation.Y + AssociatedObject.ActualHeight * zoomScrollViewer.Zoom + 55 - (zoomScrollViewer.VerticalOffset + zoomScrollViewer.ActualHeight);
            if (offset2 > 0)
                zoomScrollViewer.ScrollToVerticalOffset(zoomScrollViewer.VerticalOffset + offset2 + 55);

            // These are the horizontal counterparts of the two vertical checks, using
            // HorizontalOffset and ActualWidth.
            double offset3 = zoomScrollViewer.HorizontalOffset + 55 - relativeLocation.X;  //  element may be obscured by toolbar 
            if (offset3 > 0)
                zoomScrollViewer.ScrollToHorizontalOffset(zoomScrollViewer.HorizontalOffset - offset3 - 55);

            double offset4 = relativeLocation.X + AssociatedObject.ActualWidth * zoomScrollViewer.Zoom + 55 - (zoomScrollViewer.HorizontalOffset + zoomScrollViewer.ActualWidth);
            if (offset4 > 0)
                zoomScrollViewer.ScrollToHorizontalOffset(zoomScrollViewer.HorizontalOffset + offset4 + 55);
        }
    }
}
