/*
 * Scrolls the nearest enclosing ZoomScrollViewer so the associated element comes into view when
 * the trigger fires. Invoke does the work at once on a loaded element and otherwise defers it to
 * the next Loaded event. PerformAction maps the element's center into the grid named "boardRoot"
 * and turns the element's edges into zoomed scroll units with a 20-unit padding. If the element is
 * fully in view it does nothing. If it is partly in view it moves the offsets by the overflow, and
 * if it is entirely outside it centers it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using Velrevio.Nui.Advanced;

namespace Velrevio.Nui.Behaviors
{
    public class AdjustFocusAction : TriggerAction<FrameworkElement>
    {
        protected override void Invoke(object parameter)
        {
            // Before loading, ActualWidth, ActualHeight and the parent chain may not be settled,
            // so the measurement waits for Loaded.
            if (AssociatedObject.IsLoaded)
                PerformAction();
            else
            {
                AssociatedObject.Loaded += AssociatedObject_Loaded;
            }
        }
        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing first makes the deferred action run once per Invoke, not again on
            // every later load.
            AssociatedObject.Loaded -= AssociatedObject_Loaded;
            PerformAction();
        }

        private void PerformAction()
        {
            var zoomScrollViewer = DependencyObjectExtensions.TryFindParent<ZoomScrollViewer>(AssociatedObject);
            var board = DependencyObjectExtensions.TryFindParent<Grid>(AssociatedObject,"boardRoot");
            if (zoomScrollViewer == null)
                    return;

            // This is the center of the element in board coordinates, and the four edges below are
            // derived from it by half the width or height.
            Point rootLocation = AssociatedObject.TranslatePoint(new Point(AssociatedObject.ActualWidth / 2, AssociatedObject.ActualHeight / 2), board);

            int boardPadding = 20;
            double verticalOffsetAbsolute1 = zoomScrollViewer.VerticalOffset;
            // Visible end is offset plus viewport, both in zoomed units. With offset 100, viewport 800
            // and zoom 2, the end is 900.
            double verticalOffsetAbsolute2 = zoomScrollViewer.VerticalOffset + zoomScrollViewer.ViewportHeight;
            double horizontalOffsetAbsolute1 = zoomScrollViewer.HorizontalOffset;
            double horizontalOffsetAbsolute2 = zoomScrollViewer.HorizontalOffset + zoomScrollViewer.ViewportWidth;
            // Edges are scaled by Zoom to match the scroll offsets, then shifted by the board
            // padding.
            double verticalToFocus1 = ((rootLocation.Y - AssociatedObject.ActualHeight / 2) * zoomScrollViewer.Zoom + boardPadding);
            double verticalToFocus2 = ((rootLocation.Y + AssociatedObject.ActualHeight / 2) * zoomScrollViewer.Zoom + boardPadding);
            double horizontalToFocus1 = ((rootLocation.X - AssociatedObject.ActualWidth / 2) * zoomScrollViewer.Zoom + boardPadding);
            double horizontalToFocus2 = ((rootLocation.X + AssociatedObject.ActualWidth / 2) * zoomScrollViewer.Zoom + boardPadding);

            // When all four edges lie strictly inside the visible window, there is nothing to
            // scroll.
            if (verticalToFocus1 > verticalOffsetAbsolute1 &&
                verticalOffsetAbsolute2 > verticalToFocus2 &&
                horizontalToFocus1 > horizontalOffsetAbsolute1 &&
                horizontalOffsetAbsolute2 > horizontalToFocus2)
                return;

            // Partly visible means at least one horizontal edge and at least one vertical edge lie
            // inside the window. Each overflowing side is then scrolled by exactly its overflow.
            // With a window from 0 to 800 and edges at 700 and 900, the right edge is 100 past the
            // end, so the offset grows by 100.
            if (((horizontalOffsetAbsolute1 < horizontalToFocus1 && horizontalToFocus1 < horizontalOffsetAbsolute2) ||
                (horizontalOffsetAbsolute1 < horizontalToFocus2 && horizontalToFocus2 < horizontalOffsetAbsolute2)) &&
                ((verticalOffsetAbsolute1 < verticalToFocus1 && verticalToFocus1 < verticalOffsetAbsolute2) ||
                (verticalOffsetAbsolute1 < verticalToFocus2 && verticalToFocus2 < verticalOffsetAbsolute2)))
            {
                if (horizontalOffsetAbsolute1 > horizontalToFocus1)
                    zoomScrollViewer.ScrollToHorizontalOffset(zoomScrollViewer.HorizontalOffset - (horizontalOffsetAbsolute1 - horizontalToFocus1));

                if (horizontalOffsetAbsolute2 < horizontalToFocus2)
                    zoomScrollViewer.ScrollToHorizontalOffset(zoomScrollViewer.HorizontalOffset + (horizontalToFocus2 - horizontalOffsetAbsolute2));


                if (verticalOffsetAbsolute1 > verticalToFocus1)
                    zoomScrollViewer.ScrollToVerticalOffset(zoomScrollViewer.VerticalOffset - (verticalOffsetAbsolute1 - verticalToFocus1));
                
                if (verticalOffsetAbsolute2 < verticalToFocus2)
                    zoomScrollViewer.ScrollToVerticalOffset(zoomScrollViewer.VerticalOffset + (verticalToFocus2 - verticalOffsetAbsolute2));

                // Forces a layout pass so the new offsets take effect before the method returns.
                zoomScrollViewer.UpdateLayout();

                return;
            }


            //if focus element is too much offset - just center it
            double verticalOffsetScroll = (rootLocation.Y - zoomScrollViewer.ViewportHeight / 2 / zoomScrollViewer.Zoom) * zoomScrollViewer.Zoom;
            // The same formula as the vertical one above reduces to center * zoom - viewport / 2.
            // With center 500, viewport 400 and zoom 2 the offset is (500 - 100) * 2 = 800.
            double horizontalOffsetScroll = (rootLocation.X - zoomScrollViewer.ViewportWidth / 2 / zoomScrollViewer.Zoom) * zoomScrollViewer.Zoom;
            
            // The offset is clamped to the range 0 to ScrollableHeight before the padding is
            // added.
            verticalOffsetScroll = verticalOffsetScroll > zoomScrollViewer.ScrollableHeight ? zoomScrollViewer.ScrollableHeight : verticalOffsetScroll <= 0 ? 0 : verticalOffsetScroll;
            horizontalOffsetScroll = horizontalOffsetScroll > zoomScrollViewer.ScrollableWidth ? zoomScrollViewer.ScrollableWidth : horizontalOffsetScroll <= 0 ? 0 : horizontalOffsetScroll;
            zoomScrollViewer.ScrollToVerticalOffset(verticalOffsetScroll + boardPadding);
            zoomScrollViewer.ScrollToHorizontalOffset(horizontalOffsetScroll + boardPadding);
            zoomScrollViewer.UpdateLayout();
        }
    }
}
