/*
 * Keeps an element fixed vertically while the scroll viewer scrolls, moving the Y translate by the
 * vertical offset less Offset, both divided by Zoom. Setup waits for a visibility change that
 * finds the scroll viewer.
 */
using System.Windows;
using System.Windows.Controls;
using Velrevio.Nui.Advanced;

namespace Velrevio.Nui.Behaviors
{
    public class FrozenScheduleRowBehavior : FrozenControlBehaviorBase
    {
        protected override void InitializeTranslate()
        {
            AssociatedObject.IsVisibleChanged += AssociatedObject_IsVisibleChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.IsVisibleChanged -= AssociatedObject_IsVisibleChanged;
        }

        /// <summary>
        /// Being private and not an override, this handler hides the base one, so a hidden element
        /// never reaches OnDetaching through it. The base OnDetaching removes its own handler, and
        /// the override above removes this one.
        /// </summary>
        private void AssociatedObject_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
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
        }

        protected override void AdjustPosition(object sender, System.EventArgs e)
        {
            _translate.Y = _offset;
        }

        protected override void ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (_scrollViewer == null || _rootControl == null) return;

            Point p = AssociatedObject.TranslatePoint(new Point(0, 0), _rootControl);
            // A VerticalOffset of 400, Zoom 2 and Offset 40 give 200 minus 20, so 180.
            _offset = _scrollViewer.VerticalOffset / _scrollViewer.Zoom - Offset/_scrollViewer.Zoom;
            if (_offset < 0) _offset = 0;
        }
    }
}
