using System.Windows;

namespace Velrevio.Nui
{
    /// <summary>A drag cursor inside a DragPanel: its center and size in the panel, and for an in-place drag the item's offset from the center.</summary>
    public class DragPanelCursor
    {
        public DragCursor Cursor { get; set; }

        public Point Center { get; set; }

        public Size Size { get; set; }

        public Vector InPlaceItemOffset { get; set; }
    }
}
