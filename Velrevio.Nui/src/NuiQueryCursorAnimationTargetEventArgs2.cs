using System.Windows;

namespace Velrevio.Nui
{
    /// <summary>
    /// Data of the QueryCursorAnimationTarget event: a handler that sets Handled gives the place,
    /// size and angle the released cursor moves to, with the center in RelativeTo's coordinates
    /// (a null RelativeTo keeps the cursor where it is).
    /// </summary>
    public class NuiQueryCursorAnimationTargetEventArgs2 : RoutedEventArgs
    {
        public NuiQueryCursorAnimationTargetEventArgs2(RoutedEvent routedEvent, object source, DragCursor cursor)
            : base(routedEvent, source)
        {
            Cursor = cursor;
            TargetAnimationDuration = NuiDragDrop.AnimationDuration;
        }

        public DragCursor Cursor { get; private set; }

        public FrameworkElement RelativeTo { get; set; }

        public Point TargetCenter { get; set; }

        public double TargetOrientation { get; set; }

        public double TargetWidth { get; set; }

        public double TargetHeight { get; set; }

        public Duration TargetAnimationDuration { get; set; }
    }
}
