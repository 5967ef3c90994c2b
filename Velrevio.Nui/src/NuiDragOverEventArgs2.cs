using System.Windows;

namespace Velrevio.Nui
{
    /// <summary>
    /// Data of the drag events that report a cursor over, entering or leaving a target. Handlers
    /// of DragEnter and DragOver set Effects to accept the drop; NuiDragDropHost keeps it on the cursor.
    /// </summary>
    public class NuiDragOverEventArgs2 : RoutedEventArgs
    {
        public NuiDragOverEventArgs2(RoutedEvent routedEvent, object source, DragCursor cursor)
            : base(routedEvent, source)
        {
            Cursor = cursor;
        }

        public DragCursor Cursor { get; private set; }

        public DragDropEffects Effects { get; set; }
    }
}
