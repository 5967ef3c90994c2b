using System.Windows;

namespace Velrevio.Nui
{
    /// <summary>
    /// Data of the Drop and DragCanceled events. Handlers tell NuiDragDropHost how the released
    /// cursor leaves: AnimateCursor false removes it at once; DropInertiaMode.UseDropTarget moves it
    /// to the place the QueryCursorAnimationTarget handlers give.
    /// </summary>
    public class NuiDropEventArgs2 : RoutedEventArgs
    {
        public NuiDropEventArgs2(RoutedEvent routedEvent, object source, DragCursor cursor)
            : base(routedEvent, source)
        {
            Cursor = cursor;
            AnimateCursor = true;
        }

        public DragCursor Cursor { get; private set; }

        public bool AnimateCursor { get; set; }

        public DropInertiaMode DropInertiaMode { get; set; }
    }
}
