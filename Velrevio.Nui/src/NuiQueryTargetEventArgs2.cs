using System.Windows;

namespace Velrevio.Nui
{
    /// <summary>Data of the QueryTarget event, raised on the element under a moving cursor's center.</summary>
    public class NuiQueryTargetEventArgs2 : RoutedEventArgs
    {
        public NuiQueryTargetEventArgs2(RoutedEvent routedEvent, object source, DragCursor cursor)
            : base(routedEvent, source)
        {
            Cursor = cursor;
        }

        public DragCursor Cursor { get; private set; }
    }
}
