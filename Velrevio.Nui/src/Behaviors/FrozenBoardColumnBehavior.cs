using System.Windows;
using System.Windows.Controls;

namespace Velrevio.Nui.Behaviors
{
    /// <summary>
    /// Board column frozen horizontally; setup happens on attach, or once the element is loaded when
    /// the scroll viewer is not yet an ancestor.
    /// </summary>
    public class FrozenBoardColumnBehavior : FrozenControlBehaviorBase
    {
        protected override void InitializeTranslate()
        {
            base.InitializeTranslate();
        }

        /// <summary>
        /// Overridden empty so hiding the element does not detach it.
        /// </summary>
        protected override void AssociatedObject_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Ignore IsVisibleChanged, unfreeze on detach.
        }

        protected override void AdjustPosition(object sender, System.EventArgs e)
        {
            _translate.X = _offset;
        }

        protected override void ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (_scrollViewer == null || _rootControl == null) return;

            Point p = AssociatedObject.TranslatePoint(new Point(0, 0), _rootControl);
            // Same formula as the schedule column: horizontal offset 500, Zoom 2, Offset 100 gives
            // 200.
            _offset = _scrollViewer.HorizontalOffset / _scrollViewer.Zoom - Offset/_scrollViewer.Zoom;
            if (_offset < 0) _offset = 0;
        }
    }
}
