/*
 * Keeps an element fixed horizontally inside the base class's scroll viewer by moving its X
 * translate to follow the horizontal scroll.
 */
using System.Windows;
using System.Windows.Controls;

namespace Velrevio.Nui.Behaviors
{
    public class FrozenColumnBehavior : FrozenControlBehaviorBase
    {
        private bool isDark = false;
        protected override void InitializeTranslate()
        {
            base.InitializeTranslate();
        }

        protected override void AdjustPosition(object sender, System.EventArgs e)
        {
            _translate.X = _offset;
        }

        protected override void ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (_scrollViewer == null || _rootControl == null) return;

            Point p = AssociatedObject.TranslatePoint(new Point(0, 0), _rootControl);
            // Uses a fixed 42 rather than Offset: a HorizontalOffset of 300 at Zoom 2 gives 150
            // minus 21, so 129. Any result below zero is clamped to 0.
            _offset = _scrollViewer.HorizontalOffset / _scrollViewer.Zoom - 42 / _scrollViewer.Zoom;
            if (_offset < 0) _offset = 0;
        }
    }
}
