using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Velrevio.Nui
{
    /// <summary>
    /// The visual that follows the pointer during a drag started by NuiDragDrop.BeginDragDrop. It
    /// carries the dragged Data to the drop target; the pointers move it as a ScatterViewItem in
    /// the window's NuiDragDropHost. It shows ItemContent with ItemTemplate inside ItemContainer.
    /// </summary>
    public class DragCursor : ScatterViewItem
    {
        public static readonly DependencyProperty StateProperty = DependencyProperty.Register("State", typeof(DragCursorState), typeof(DragCursor), new FrameworkPropertyMetadata(DragCursorState.NoTarget));

        public DragCursor()
        {
            // The drop happens where the pointer lets go, so the cursor does not glide on.
            IsInertiaEnabled = false;
        }

        /// <summary>The dragged data, handed to the drop target.</summary>
        public object Data { get; set; }

        /// <summary>The element the drag started from; it gets DragCanceled and DragCompleted.</summary>
        public FrameworkElement DragSource { get; set; }

        public ContentControl ItemContainer { get; set; }

        public Style ItemContainerStyle { get; set; }

        public object ItemContent { get; set; }

        public DataTemplate ItemTemplate { get; set; }

        /// <summary>The key a simulated drag or a drop that continues as a simulated drop is found by (NuiDragDropHost.FindSimulatedCursor).</summary>
        public object SimulatedCursorKey { get; set; }

        /// <summary>With ConstrainToDropTarget, the only target of the drag; the cursor then stays inside it.</summary>
        public UIElement DropTarget { get; set; }

        public bool ConstrainToDropTarget { get; set; }

        /// <summary>The effects the current target gave in its last DragEnter or DragOver; None refuses the drop.</summary>
        public DragDropEffects Effects { get; set; }

        public DragCursorState State
        {
            get { return (DragCursorState)GetValue(StateProperty); }
            internal set { SetValue(StateProperty, value); }
        }

        /// <summary>The drop target: the element that took the last DragOver (or the one a drop went to).</summary>
        internal UIElement CurrentTarget;

        /// <summary>The elements that got DragEnter and no DragLeave yet.</summary>
        internal readonly List<UIElement> Entered = new List<UIElement>();

        /// <summary>Set once the pointers let go (or the drag ends otherwise); later moves and releases are ignored.</summary>
        internal bool IsReleased;

        /// <summary>The cursor's center in the coordinates of the given element.</summary>
        public Point GetCenter(UIElement relativeTo)
        {
            var parent = VisualParent as UIElement;
            return parent == null ? Center : parent.TranslatePoint(Center, relativeTo);
        }

        internal void PrepareContent()
        {
            var container = ItemContainer ?? new ContentControl();
            if (ItemContainerStyle != null)
                container.Style = ItemContainerStyle;
            container.ContentTemplate = ItemTemplate;
            // An element that already has a parent cannot be shown twice, so its picture is shown.
            var element = ItemContent as FrameworkElement;
            container.Content = element != null && (element.Parent != null || VisualTreeHelper.GetParent(element) != null)
                ? new Rectangle { Width = element.ActualWidth, Height = element.ActualHeight, Fill = new VisualBrush(element) }
                : ItemContent;
            Content = container;
        }
    }
}
