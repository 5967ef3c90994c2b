/*
 * Keeps an element fixed horizontally while the scroll viewer scrolls, subtracting Offset from the
 * scroll offset. Unlike the base, all lookup and wiring waits for the first visibility change that
 * finds the scroll viewer.
 */
using System.Windows;
using System.Windows.Controls;
using Velrevio.Nui.Advanced;

namespace Velrevio.Nui.Behaviors
{
    public class FrozenScheduleColumnBehavior : FrozenControlBehaviorBase
    {
        protected override void InitializeTranslate()
        {
            AssociatedObject.IsVisibleChanged += AssociatedObject_IsVisibleChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            // Base OnDetaching already removes this handler; removing a delegate that is not
            // subscribed does nothing, so the second removal has no effect.
            AssociatedObject.IsVisibleChanged -= AssociatedObject_IsVisibleChanged;
        }

        protected override void AssociatedObject_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Runs the setup once. A failed lookup returns before the base handler, so hiding the
            // element at that point does not detach.
            if (_scrollViewer == null)
            {
                _scrollViewer = DependencyObjectExtensions.TryFindParent<ZoomScrollViewer>(AssociatedObject, ScrollViewerName);
                if (_scrollViewer == null) return;
                _scrollViewer.ScrollChanged += ScrollChanged;
                _weakTickEventManager.AddHandler(AdjustPosition);
                group.Children.Add(_translate);
                AssociatedObject.RenderTransform = group;

                _rootControl = DependencyObjectExtensions.TryFindParent<FrameworkElement>(AssociatedObject, RootControlName);
            }

            // The base handler calls OnDetaching when the element becomes hidden.
            base.AssociatedObject_IsVisibleChanged(sender, e);
        }

        protected override void AdjustPosition(object sender, System.EventArgs e)
        {
            _translate.X = _offset;
        }

        protected override void ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (_scrollViewer == null || _rootControl == null) return;

            Point p = AssociatedObject.TranslatePoint(new Point(0, 0), _rootControl);
            // A HorizontalOffset of 500, Zoom 2 and Offset 100 give 250 minus 50, so 200; negative
            // results are clamped to 0.
            _offset = _scrollViewer.HorizontalOffset / _scrollViewer.Zoom - Offset / _scrollViewer.Zoom;
            if (_offset < 0) _offset = 0;
        }
    }
}
