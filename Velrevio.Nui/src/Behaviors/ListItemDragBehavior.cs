/*
 * Raises a bubbling DragDropStarting routed event when a drag begins on an element. The event
 * carries the element's DataContext as the item, the element itself as its container, and the
 * input devices and offset. ListItemDragBehavior overrides StartDragDrop to raise it on its
 * AssociatedObject. Handlers such as ListDragDropBehavior's register through the static Add and
 * Remove methods and start the drag.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace Velrevio.Nui.Behaviors
{
    /// <summary>
    /// Offset has a public setter so a handler can change it; the other values stay as set when the
    /// arguments were built.
    /// </summary>
    public class ListItemDragStartingEventArgs : RoutedEventArgs
    {
        internal ListItemDragStartingEventArgs(object item, FrameworkElement itemContainer, List<InputDevice> devices, Vector offset)
        {
            Item = item;
            ItemContainer = itemContainer;
            Devices = devices;
            Offset = offset;
        }

        public object Item
        {
            get;
            private set;
        }

        public FrameworkElement ItemContainer
        {
            get;
            private set;
        }

        public List<InputDevice> Devices
        {
            get;
            private set;
        }

        public Vector Offset
        {
            get;
            set;
        }
    }

    public class ListItemDragBehavior : DragBehavior
    {
        /// <summary>
        /// Bubbling lets a handler on the element or on any ancestor receive the event.
        /// </summary>
        public static readonly RoutedEvent DragDropStartingEvent = EventManager.RegisterRoutedEvent("DragDropStarting", RoutingStrategy.Bubble, typeof(ListItemDragStartingEventHandler), typeof(ListItemDragBehavior));

        public static void AddDragDropStartingHandler(DependencyObject element, ListItemDragStartingEventHandler handler)
        {
            RoutedEventHelper.AddHandler(element, DragDropStartingEvent, handler);
        }

        public static void RemoveDragDropStartingHandler(DependencyObject element, ListItemDragStartingEventHandler handler)
        {
            RoutedEventHelper.RemoveHandler(element, DragDropStartingEvent, handler);
        }

        /// <summary>
        /// A null target raises nothing and returns null; otherwise the arguments are returned
        /// after the event has run.
        /// </summary>
        internal ListItemDragStartingEventArgs RaiseDragDropStartingEvent(DependencyObject target, object item, FrameworkElement itemContainer, List<InputDevice> devices, Vector offset)
        {
            if (target == null) return null;
            ListItemDragStartingEventArgs args = new ListItemDragStartingEventArgs(item, itemContainer, devices, offset);
            args.RoutedEvent = DragDropStartingEvent;
            RoutedEventHelper.RaiseEvent(target, args);
            return args;
        }

        /// <summary>
        /// Returns true whether or not any handler answered the event.
        /// </summary>
        protected override bool StartDragDrop(List<InputDevice> devices, Vector offset)
        {
            RaiseDragDropStartingEvent(AssociatedObject, AssociatedObject.DataContext, AssociatedObject, devices, offset);
            return true;
        }
    }
}
