/*
 * Models the ordered slots of a drag-and-drop stacking panel. Each reservation holds one entry's
 * role, container, cursor binding and the timing that animates its size and position, and the
 * model is a list of these that ends in a terminator. Callers set Now through BeginOperation or
 * BeginLayout, change state with AddItem, CheckForRemovedItems, the drag methods and the cursor
 * methods, and then call Recalculate to retire finished animations and recompute targets.
 * LayoutPass is the shared walk: it lays reservations end to end along one axis and opens a gap
 * for each registered cursor. DropItems queues drops that AddItem later claims when their
 * containers arrive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Velrevio.Nui
{
    /// <summary>
    /// Represents an item in a DragPanel, where an item belongs to an item in the ItemsSource (or any item when the ItemsSource is null), or an item that is being animated as it disappears
    /// </summary>
    public class DragPanelReservation
    {
        /// <summary>
        /// Type of the DragPanel item.  This is updated as animation completes and operations engage/disengage.
        /// </summary>
        public DragPanelReservationType Type { get; set; }

        /// <summary>
        /// The container that represents the item.
        /// </summary>
        public FrameworkElement ItemContainer { get; set; }

        /// <summary>
        /// The underlying item for the drag panel (if any)
        /// </summary>
        public object Item { get; set; }

        /// <summary>
        /// When the type is one of InPlaceDraggedItem, it is bound to a specific cursor
        /// </summary>
        public DragCursor Cursor { get; set; }

        /// <summary>
        /// When the type is WaitingDroppedItem, the item is expected to appear as specified by the indicated item
        /// </summary>
        public object ExpectedItem { get; set; }
        public bool arrange = true;
        public Rect arrangeRect;

        /// <summary>
        /// Location of the item.
        /// </summary>
        public Point Location { get; set; }

        public Point LocationNoHoles { get; set; }

        /// <summary>
        /// Start location, used in the default location interpolation function
        /// </summary>
        public Point StartLocation { get; set; }

        /// <summary>
        /// Desired location, used in the default location interpolation function
        /// </summary>
        public Point DesiredLocation { get; set; }

        /// <summary>
        /// Time window for the location animation. Interpolate(Point) and LocationAt read progress
        /// from it, and AddItem and UpdateLayout restart it with a span of
        /// NuiDragDrop.AnimationDuration.
        /// </summary>
        public DateTime LocationStartTime { get; set; }
        public DateTime LocationEndTime { get; set; }

        /// <summary>
        /// The current desired size of the item.
        /// </summary>
        public Size DesiredSize { get; set; }

        /// <summary>
        /// Start size, used in interpolation functions.
        /// </summary>
        public Size StartSize { get; set; }

        /// <summary>
        /// Interpolation start time
        /// </summary>
        public DateTime SizeStartTime { get; set; }

        /// <summary>
        /// Interpolation end time
        /// </summary>
        public DateTime SizeEndTime { get; set; }

        /// <summary>
        /// Interpolate the size at a given time
        /// </summary>
        public Size Interpolate(Size start, Size end, DateTime dt)
        {
            // t comes from the eased TAt curve over the size window, so a 0 to 100 wide animation
            // sampled at the window's midpoint reports about 86.6, not 50.
            double t = TAt(dt, SizeStartTime, SizeEndTime);
            // Linear blend per dimension: t = 0 gives start and t = 1 gives end, and because TAt
            // clamps to 0..1 the result never overshoots either size.
            return new Size(start.Width * (1 - t) + end.Width * t, start.Height * (1 - t) + end.Height * t);
        }

        /// <summary>
        /// Interpolate the location at a given time
        /// </summary>
        public Point Interpolate(Point start, Point end, DateTime dt)
        {
            // Same blend as the size overload, but timed by the location window, so size and
            // position can run on different schedules.
            double t = TAt(dt, LocationStartTime, LocationEndTime);
            return new Point(start.X * (1 - t) + end.X * t, start.Y * (1 - t) + end.Y * t);
        }

        /// <summary>
        /// The scalar to be applied to this item's width in stack layout, and it's height in wrap layout
        /// </summary>
        public double ScaleAt(DateTime dt)
        {
            // Settled and in-place types keep full scale, types listed in the second group
            // contribute 0, and only appearing and disappearing items follow the eased curve.
            switch (Type)
            {
                case DragPanelReservationType.Item:
                case DragPanelReservationType.InPlaceDraggedItem:
                case DragPanelReservationType.InPlaceDroppedItem:
                    return 1;

                // These types contribute nothing through this factor, whatever SizeAt returns for
                // them.
                case DragPanelReservationType.DroppedItem:
                case DragPanelReservationType.WaitingDroppedItem:
                case DragPanelReservationType.DraggedItem:
                case DragPanelReservationType.ReturnedItem:
                case DragPanelReservationType.WaitingInPlaceDroppedItem:
                case DragPanelReservationType.Terminator:
                    return 0;

                // We use interpolation for the actual value, but not for the actual size since we have ScaleAt
                case DragPanelReservationType.AppearingItem:
                case DragPanelReservationType.DisappearingItem:
                    // Both types use the same rising TAt value, which goes from 0 at SizeStartTime
                    // to 1 at SizeEndTime.
                    return TAt(dt, SizeStartTime, SizeEndTime);

                // Any type not listed, such as InPlaceDraggedItemWaitingCursor, scales to 0.
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Get t at a given interpolation time, given start and end time.
        /// 
        /// t = 0 at start
        /// 0 <= t <= 1 between start and end
        /// t = 1 at and after end
        /// 
        /// in between, follows:
        /// 
        /// http://en.wikipedia.org/wiki/Circle
        /// 
        /// x = (1-t)
        /// y = sqrt(1-x2)
        /// 
        /// </summary>
        public double TAt(DateTime dt, DateTime startTime, DateTime endTime)
        {
            // A zero or negative window means no animation, so t stays 0 for every dt and
            // Interpolate returns the start value.
            TimeSpan delta = endTime - startTime;
            if (delta.TotalSeconds <= 0) return 0;
            TimeSpan dt0 = dt - startTime;
            // Clamping before and after the window lets callers pass any time.
            if (dt0 <= TimeSpan.Zero) return 0;
            if (dt0 >= delta) return 1;
            // Linear progress is mapped onto a quarter circle. For example, a 200 ms window
            // sampled 50 ms in gives 0.25, then x = 0.75, then sqrt(1 - 0.5625) ≈ 0.66, so motion
            // is fast at first and slows near the end.
            double t = dt0.TotalSeconds / delta.TotalSeconds;
            t = 1 - t;
            return Math.Sqrt(1 - t * t);
        }

        /// <summary>
        /// Current animated position between StartLocation and DesiredLocation. UpdateLayout uses
        /// it as the new start when a target moves, so a redirected animation continues from where
        /// the item is.
        /// </summary>
        public Point LocationAt(DateTime dt)
        {
            return Interpolate(StartLocation, DesiredLocation, dt);
        }

        /// <summary>
        /// Space the reservation takes at dt, chosen by Type: growing types go from StartSize to
        /// DesiredSize, shrinking types go toward zero, and settled types hold DesiredSize.
        /// LayoutPass uses it unless asked for desired sizes.
        /// </summary>
        public Size SizeAt(DateTime dt)
        {
            switch (Type)
            {
                case DragPanelReservationType.Item:
                    return DesiredSize;
                case DragPanelReservationType.AppearingItem:
                    return Interpolate(StartSize, DesiredSize, dt);
                case DragPanelReservationType.DisappearingItem:
                    // Shrinks from the size captured when disappearing began, so an item
                    // interrupted mid-appear fades from its current size rather than from full
                    // size.
                    return Interpolate(StartSize, default(Size), dt);

                case DragPanelReservationType.DroppedItem:
                    return DesiredSize;
                case DragPanelReservationType.InPlaceDroppedItem:
                    return DesiredSize;
                case DragPanelReservationType.WaitingDroppedItem:
                    // Occupies no space in the flow.
                    return default(Size);

                case DragPanelReservationType.DraggedItem:
                    // A dragged item collapses from its full size to nothing over the size window
                    // that BeginDragItem starts, while keeping its place in the list.
                    return Interpolate(DesiredSize, default(Size), dt);
                case DragPanelReservationType.InPlaceDraggedItem:
                    return Interpolate(DesiredSize, default(Size), dt);
                case DragPanelReservationType.InPlaceDraggedItemWaitingCursor:
                    return DesiredSize;
                case DragPanelReservationType.ReturnedItem:
                    // Grows back from StartSize to DesiredSize over the window that CancelDragItem
                    // starts.
                    return Interpolate(StartSize, DesiredSize, dt);

                case DragPanelReservationType.Terminator:
                    // The terminator keeps its infinite size, which LayoutPass and HitTest rely
                    // on; see the model's constructor.
                    return DesiredSize;

                default:
                    return default(Size);
            }
        }

        /// <summary>
        /// False only for disappearing items, which still take space while they fade but no longer
        /// count as list entries, for example in HitTest's index.
        /// </summary>
        public bool IsItemInList()
        {
            switch (Type)
            {
                case DragPanelReservationType.DisappearingItem:
                    return false;
            }
            return true;
        }

        public override string ToString()
        {
            return Type.ToString();
        }

    }

    /// <summary>
    /// The ordered reservations of one panel, with the terminator last. AddItem inserts before it,
    /// and Recalculate and CheckForRemovedItems leave it in place.
    /// </summary>
    public class DragPanelReservationModel : List<DragPanelReservation>
    {
        /// <summary>
        /// Seeds the terminator with infinite desired size. Its midpoint along either axis is then
        /// infinite, so LayoutPass places every remaining cursor before it and HitTest always stops
        /// at it without counting it.
        /// </summary>
        public DragPanelReservationModel()
        {
            // Add terminator item
            Add(new DragPanelReservation { Type = DragPanelReservationType.Terminator, DesiredSize = new Size(Double.PositiveInfinity, Double.PositiveInfinity) });
        }

        /// <summary>
        /// Shared animation clock. Apart from BeginLayout and BeginOperation, which set it, every
        /// start time, end time and SizeAt or LocationAt call here uses this value, so one pass
        /// sees one instant.
        /// </summary>
        public DateTime Now { get; set; }

        /// <summary>
        /// VerticalStack lays entries along Y; every other value is treated as horizontal along X.
        /// </summary>
        public DragPanelLayoutType LayoutType { get; set; }

        /// <summary>
        /// Finds the reservation bound to a cursor among the cursor-carrying types. Item,
        /// appearing, disappearing, waiting and terminator entries are never matched.
        /// </summary>
        public DragPanelReservation GetItemByCursor(DragCursor cursor)
        {
            return this.Where(i => (i.Type == DragPanelReservationType.InPlaceDroppedItem || i.Type == DragPanelReservationType.InPlaceDraggedItemWaitingCursor || i.Type == DragPanelReservationType.InPlaceDraggedItem || i.Type == DragPanelReservationType.DraggedItem || i.Type == DragPanelReservationType.ReturnedItem || i.Type == DragPanelReservationType.DroppedItem) && i.Cursor == cursor).FirstOrDefault();
        }

        /// <summary>
        /// Matches by container regardless of type and returns the first match or null.
        /// </summary>
        public DragPanelReservation GetItem(FrameworkElement container)
        {
            return this.Where(i => i.ItemContainer == container).FirstOrDefault();
        }

        /// <summary>
        /// Skips disappearing entries, so an item re-added while its old reservation is still
        /// fading resolves to the new one. The comparison uses object.Equals, so value-equal items
        /// match.
        /// </summary>
        public DragPanelReservation GetItem(object item)
        {
            return this.Where(i => i.Type != DragPanelReservationType.DisappearingItem && Equals(i.Item, item)).FirstOrDefault();
        }

        /// <summary>
        /// Narrower than GetItemByCursor: it matches only entries that are being dropped or
        /// returned for this cursor.
        /// </summary>
        public DragPanelReservation GetTargetItem(DragCursor cursor)
        {
            return this.Where(i => (i.Type == DragPanelReservationType.InPlaceDroppedItem || i.Type == DragPanelReservationType.DroppedItem || i.Type == DragPanelReservationType.ReturnedItem) && i.Cursor.Equals(cursor)).FirstOrDefault();
        }

        /// <summary>
        /// Cursors hovering over the panel, ordered by center along the layout axis. Each opens a
        /// gap of its own extent in LayoutPass but holds no reservation of its own.
        /// </summary>
        readonly List<DragPanelCursor> _cursors = new List<DragPanelCursor>();
        /// <summary>
        /// Drops announced by DropItems whose containers have not arrived yet; AddItem consumes the
        /// matching entry.
        /// </summary>
        readonly List<DragPanelReservation> _expectedItems = new List<DragPanelReservation>();

        /// <summary>
        /// Lays reservations end to end along the layout axis and passes a running offset to both
        /// callbacks. fnItem returning false ends the walk, and fnCursor returning false stops
        /// placing cursors before that item. useDesired picks DesiredSize over the animated
        /// SizeAt(Now).
        /// </summary>
        void LayoutPass(bool useDesired, Func<double, DragPanelCursor, DragPanelReservation, bool> fnCursor, Func<double, DragPanelReservation, bool> fnItem)
        {
            // c indexes _cursors and only moves forward, so each cursor reaches fnCursor at most
            // once per pass; this relies on _cursors being sorted.
            var c = 0;
            if (LayoutType == DragPanelLayoutType.VerticalStack)
            {
                var y = 0.0;
                for (var i = 0; i < Count; i++)
                {
                    var item = this[i];
                    var desiredSize = useDesired ? item.DesiredSize : item.SizeAt(Now);
                    // A cursor goes before this item when its leading edge lies above the item's
                    // midpoint. Example: items are 40 high and a cursor is centered at 50 with
                    // height 20, so its edge is 40. Item 0 has midpoint 20 and sits at 0. Item 1
                    // has midpoint 60, so the cursor takes 40 to 60 and item 1 moves to 60.
                    while (c < _cursors.Count && (_cursors[c].Center.Y - _cursors[c].Size.Height / 2 < (y + desiredSize.Height / 2)))
                    {
                        if (!fnCursor(y, _cursors[c], item))
                            break;
                        // The gap equals the cursor's own height, which pushes later items down.
                        y += _cursors[c].Size.Height;
                        c++;
                    }
                    // fnItem sees the offset after any cursor gaps have been added.
                    if (!fnItem(y, item))
                        break;
                    // Size is read again after the callback, so any change the callback made to
                    // the item is used for the advance.
                    desiredSize = useDesired ? item.DesiredSize : item.SizeAt(Now);
                    y = y + desiredSize.Height;
                }
            }
            else
            {
                var x = 0.0;
                for (var i = 0; i < Count; i++)
                {
                    var item = this[i];
                    var desiredSize = useDesired ? item.DesiredSize : item.SizeAt(Now);
                    // Same rule as the vertical branch, using X and widths.
                    while (c < _cursors.Count && (_cursors[c].Center.X - _cursors[c].Size.Width / 2 < (x + desiredSize.Width / 2)))
                    {
                        if (!fnCursor(x, _cursors[c], item))
                            break;
                        x += _cursors[c].Size.Width;
                        c++;
                    }
                    if (!fnItem(x, item))
                        break;
                    desiredSize = useDesired ? item.DesiredSize : item.SizeAt(Now);
                    x = x + desiredSize.Width;
                }
            }
        }

        /// <summary>
        /// Registers a new container. With animate set, the item grows from zero over
        /// AnimationDuration; otherwise it is a full-size Item at once.
        /// </summary>
        public void AddItem(object data, FrameworkElement container, FrameworkElement before, Size desiredSize, bool animate)
        {
            var item = new DragPanelReservation
            {
                Type = DragPanelReservationType.AppearingItem,
                Item = data,
                ItemContainer = container,
                SizeStartTime = Now,
                SizeEndTime = Now + NuiDragDrop.AnimationDuration.TimeSpan,
                StartSize = new Size(0, 0),
                DesiredSize = desiredSize,
                LocationStartTime = Now,
                LocationEndTime = Now + NuiDragDrop.AnimationDuration.TimeSpan
            };

            if (!animate)
            {
                item.Type = DragPanelReservationType.Item;

                item.StartSize = item.DesiredSize;
                if (LayoutType == DragPanelLayoutType.VerticalStack)
                    this.Last().StartLocation += new Vector(0, item.DesiredSize.Height);  // Make space for the item
                else
                    this.Last().StartLocation += new Vector(item.DesiredSize.Width, 0);  // Make space for the item
            }

            // A drop announced earlier for this data is claimed here. The new reservation inherits
            // the drop's type, start position and cursor, so it continues from the drop point, and
            // each announced entry is used once.
            var i0 = _expectedItems.Where(i => i.Item.Equals(data)).FirstOrDefault();
            if (i0 != null)
            {
                _expectedItems.Remove(i0);
                item.Type = i0.Type;
                item.StartLocation = i0.StartLocation;
                item.Cursor = i0.Cursor;
            }

            // A null or unknown before falls back to appending.
            if (before == null || GetItem(before) == null)
                Insert(Count - 1, item);  // Insert at end (but before terminator)
            else
                Insert(IndexOf(GetItem(before)), item);

            // Walks only up to the new item to learn its slot offset. The callback's y parameter
            // holds the X offset in horizontal layout.
            LayoutPass(false, (y, c, i) => true, (y, i) =>
            {
                if (i.Equals(item))
                {
                    if (LayoutType == DragPanelLayoutType.VerticalStack)
                    {
                        item.DesiredLocation = new Point(0, y);
                        // An in-place drop keeps the StartLocation it inherited from the drop, so
                        // it animates from where it was released; other items start in their slot.
                        if (item.Type != DragPanelReservationType.InPlaceDroppedItem)
                            item.StartLocation = new Point(0, y);
                    }
                    else
                    {
                        item.DesiredLocation = new Point(y, 0);
                        if (item.Type != DragPanelReservationType.InPlaceDroppedItem)
                            item.StartLocation = new Point(y, 0);
                    }
                    // Stops the walk once the new item is placed.
                    return false;
                }

                return true;
            });

        }

        /// <summary>
        /// Retargets every reservation to its slot in the current flow, including cursor gaps, then
        /// pins in-place dragged items to their cursors.
        /// </summary>
        void UpdateLayout()
        {
            LayoutPass(false, (y, c, i) => true, (y, i) =>
            {
                var point = LayoutType == DragPanelLayoutType.VerticalStack ? new Point(0, y) : new Point(y, 0);
                // Only a changed slot restarts the animation, and it restarts from the item's
                // current interpolated point, so repeated calls do not reset motion already in
                // progress.
                if (i.DesiredLocation != point)
                {
                    i.StartLocation = i.LocationAt(Now);
                    i.DesiredLocation = point;
                    i.LocationStartTime = Now;
                    i.LocationEndTime = Now + NuiDragDrop.AnimationDuration.TimeSpan;
                }
                return true;
            });

            // If a DroppedItem has indicated a preset inplace drop, then the new inplace drop height
            // will override the cursor size, so that even if the cursors moves, the dropped items
            // will provide room for the cursor, since the cursor does not have a reservation itself.
            // Using a *reservation item* itself for the cursor would be a way to resolve this as well.
            foreach (var i in this.Where(i => i.Type == DragPanelReservationType.InPlaceDraggedItem))
            {
                // Items whose cursor is not registered keep their location.
                var c = _cursors.Where(a => a.Cursor.Equals(i.Cursor)).FirstOrDefault();
                if (c != null)
                {
                    if (LayoutType == DragPanelLayoutType.VerticalStack)
                    {
                        // Start and desired are set equal, so the item follows the cursor without
                        // animating.
                        i.StartLocation = new Point(0, c.Center.Y + c.InPlaceItemOffset.Y);
                        i.DesiredLocation = new Point(0, c.Center.Y + c.InPlaceItemOffset.Y);
                    }
                    else
                    {
                        i.StartLocation = new Point(c.Center.X + c.InPlaceItemOffset.X, 0);
                        i.DesiredLocation = new Point(c.Center.X + c.InPlaceItemOffset.X, 0);
                    }
                }
            }

        }

        /// <summary>
        /// Returns the list index at which a cursor at center would insert: the count of list
        /// entries whose midpoint lies before the cursor's leading edge. Midpoints use DesiredSize,
        /// while offsets advance by animated sizes. Example with no cursors registered: items 40
        /// high and a cursor centered at 50 with height 20 give 1, because item 0's midpoint 20 is
        /// passed and item 1's midpoint 60 is not.
        /// </summary>
        public int HitTest(DragCursor cursor, Point center, Size size)
        {
            var index = 0;
            LayoutPass(false, (y, c, i) => true, (y, i) =>
            {
                if (LayoutType == DragPanelLayoutType.VerticalStack)
                {
                    if (center.Y - size.Height / 2 < y + i.DesiredSize.Height / 2)
                        return false;
                }
                else
                {
                    if (center.X - size.Width / 2 < y + i.DesiredSize.Width / 2)
                        return false;
                }
                // Disappearing entries still advance the offset but add nothing to the index.
                if (i.IsItemInList())
                {
                    index++;
                }
                return true;
            });
            return index;
        }

        /// <summary>
        /// Starts the disappear animation for reservations whose container is not in list,
        /// shrinking them from their current animated size; Recalculate removes them once the
        /// window ends. Terminator, waiting and already-disappearing entries are left alone.
        /// </summary>
        public void CheckForRemovedItems(IList<FrameworkElement> list)
        {
            foreach (var item in new List<DragPanelReservation>(this))
            {
                if (!list.Contains(item.ItemContainer))
                {
                    switch (item.Type)
                    {
                        case DragPanelReservationType.Item:
                        case DragPanelReservationType.AppearingItem:
                        case DragPanelReservationType.DroppedItem:
                        case DragPanelReservationType.DraggedItem:
                        case DragPanelReservationType.ReturnedItem:
                        case DragPanelReservationType.InPlaceDraggedItem:
                        case DragPanelReservationType.InPlaceDraggedItemWaitingCursor:
                        case DragPanelReservationType.InPlaceDroppedItem:
                            item.StartSize = item.SizeAt(Now);  // Interpolate from current position in animation
                            item.Type = DragPanelReservationType.DisappearingItem;
                            item.SizeStartTime = Now;
                            item.SizeEndTime = Now + NuiDragDrop.AnimationDuration.TimeSpan;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing for an unknown container. The item then collapses through SizeAt but keeps
        /// its place in the list.
        /// </summary>
        public void BeginDragItem(FrameworkElement container, DragCursor cursor, bool inPlaceDrag)
        {
            var item = GetItem(container);
            if (item == null) return;

            item.Type = inPlaceDrag ? DragPanelReservationType.InPlaceDraggedItem : DragPanelReservationType.DraggedItem;
            item.Cursor = cursor;
            item.SizeStartTime = Now;
            item.SizeEndTime = Now + NuiDragDrop.AnimationDuration.TimeSpan;
        }

        /// <summary>
        /// Turns the cursor's item into a ReturnedItem that grows from StartSize to DesiredSize;
        /// CursorDisappearComplete later settles it into an Item.
        /// </summary>
        public void CancelDragItem(DragCursor cursor)
        {
            var item = GetItemByCursor(cursor);
            item.Type = DragPanelReservationType.ReturnedItem;
            item.SizeStartTime = Now;
            item.SizeEndTime = Now + NuiDragDrop.AnimationDuration.TimeSpan;
        }

        /// <summary>
        /// Ends a drag by growing the item from its current animated size back to DesiredSize as an
        /// AppearingItem and unbinding the cursor. Recalculate promotes it to Item when the window
        /// ends.
        /// </summary>
        public void CompleteDragItem(DragCursor cursor)
        {
            var item = GetItemByCursor(cursor);
            if (item == null) return;

            item.StartSize = item.SizeAt(Now);
            item.Type = DragPanelReservationType.AppearingItem;
            item.SizeStartTime = Now;
            item.SizeEndTime = Now + NuiDragDrop.AnimationDuration.TimeSpan;
            item.Cursor = null;
        }

        /// <summary>
        /// Registers a cursor entering the panel. If an item is waiting for this cursor, the offset
        /// from the cursor center to the item's target location is recorded so UpdateLayout keeps
        /// the item at that offset as the cursor moves, and the item becomes InPlaceDraggedItem.
        /// </summary>
        public void CursorIn(DragCursor cursor, Point center, Size size)
        {
            var c = new DragPanelCursor { Cursor = cursor, Center = center, Size = size };

            var item = this.Where(i => i.Type == DragPanelReservationType.InPlaceDraggedItemWaitingCursor && i.Cursor == cursor).FirstOrDefault();
            if (item != null)
            {
                size = item.DesiredSize;
                c.InPlaceItemOffset = item.DesiredLocation - center;
                item.Type = DragPanelReservationType.InPlaceDraggedItem;
            }

            // Keeps _cursors sorted by center along the stack axis, which LayoutPass expects.
            var index = 0;
            // Inserts before the first cursor whose center is not less, so when centers are equal
            // the new cursor goes first.
            while (index < _cursors.Count && (LayoutType == DragPanelLayoutType.VerticalStack ? _cursors[index].Center.Y < center.Y : _cursors[index].Center.X < center.X))
                index++;
            _cursors.Insert(index, c);
        }

        /// <summary>
        /// Updates a registered cursor's center and size and moves it to its sorted position. An
        /// in-place dragged item replaces the given size with its own DesiredSize, and unknown
        /// cursors are ignored.
        /// </summary>
        public void CursorMove(DragCursor cursor, Point center, Size size)
        {
            var item = this.Where(i => i.Type == DragPanelReservationType.InPlaceDraggedItem && i.Cursor == cursor).FirstOrDefault();
            if (item != null) size = item.DesiredSize;

            var index = 0;
            while (index < _cursors.Count && (LayoutType == DragPanelLayoutType.VerticalStack ? _cursors[index].Center.Y < center.Y : _cursors[index].Center.X < center.X))
                index++;

            var c = _cursors.Where(a => a.Cursor.Equals(cursor)).FirstOrDefault();
            // The index was found with the old entry still in the list, so if that entry sits
            // earlier, removing it shifts the target down by one. Example: centers 10, 30, 50 with
            // the first moved to 40 give index 2, which is adjusted to 1 and yields 30, 40, 50.
            if (_cursors.IndexOf(c) < index)
                index--;
            _cursors.Remove(c);

            if (c != null)
            {
                c.Center = center;
                c.Size = size;
                _cursors.Insert(index, c);
            }
        }

        /// <summary>
        /// Removes the cursor so its gap closes on the next layout; an unknown cursor leaves the
        /// list unchanged.
        /// </summary>
        public void CursorOut(DragCursor cursor, Point center, Size size)
        {
            var c = _cursors.Where(c1 => c1.Cursor.Equals(cursor)).FirstOrDefault();
            _cursors.Remove(c);
        }

        /// <summary>
        /// Handles a drop: existing reservations for the dropped items become DroppedItem entries
        /// tied to the cursor, each dropped item is queued in _expectedItems for AddItem, and the
        /// cursor's gap is removed. With e null, only the cursor is removed.
        /// </summary>
        public void DropItems(DragCursor cursor, Point center, Size size, IList<object> e)
        {
            //Extract dropped items from list if any
            if (e != null)
            {
                for (int i = 0; i < e.Count; i++)
                {
                    var item = e[i];

                    // Matches by reference, unlike GetItem(object).
                    var r = this.Where(i0 => i0.Item == item).FirstOrDefault(); //Look for a dragged item, we will also accept existing items as drops
                    if (r != null)
                    {
                        r.Type = DragPanelReservationType.DroppedItem;
                        r.Cursor = cursor;
                    }

                    var r0 = new DragPanelReservation
                    {
                        Item = item,
                        Cursor = cursor,
                    };

                    // A constrained drop whose cursor is registered becomes an in-place drop
                    // starting at the drop center plus the recorded offset, so AddItem animates it
                    // from there.
                    if (cursor.ConstrainToDropTarget)
                    {
                        var c = _cursors.Where(a => a.Cursor.Equals(cursor));
                        if (c.Count() > 0)
                        {
                            var first = c.First();
                            r0.Type = DragPanelReservationType.InPlaceDroppedItem;
                            if (LayoutType == DragPanelLayoutType.VerticalStack)
                                r0.StartLocation = new Point(0, center.Y + first.InPlaceItemOffset.Y);
                            else
                                r0.StartLocation = new Point(center.X + first.InPlaceItemOffset.X, 0);
                        }
                    }
                    else
                    {
                        r0.Type = DragPanelReservationType.DroppedItem;
                    }

                    _expectedItems.Add(r0);
                }
            }

            var c0 = _cursors.Where(c => c.Cursor.Equals(cursor)).FirstOrDefault();
            _cursors.Remove(c0);
        }

        /// <summary>
        /// Advances animation state: finished appearing items become Item, finished disappearing
        /// items are removed, and then every target location is recomputed. A copy is iterated
        /// because removal changes the list.
        /// </summary>
        public void Recalculate()
        {
            foreach (var item in new List<DragPanelReservation>(this))
            {
                if (item.Type == DragPanelReservationType.AppearingItem && item.SizeEndTime <= Now)
                    item.Type = DragPanelReservationType.Item;
                if (item.Type == DragPanelReservationType.DisappearingItem && item.SizeEndTime <= Now)
                {
                    Remove(item);
                }
            }

            UpdateLayout();
        }

        /// <summary>
        /// Settles dropped, in-place dropped and returned items into plain Items. Any other bound
        /// type keeps its type but loses the cursor.
        /// </summary>
        public void CursorDisappearComplete(DragCursor cursor)
        {
            var item = GetItemByCursor(cursor);
            if (item == null) return;

            if (item.Type == DragPanelReservationType.DroppedItem) item.Type = DragPanelReservationType.Item;
            if (item.Type == DragPanelReservationType.InPlaceDroppedItem) item.Type = DragPanelReservationType.Item;
            if (item.Type == DragPanelReservationType.ReturnedItem) item.Type = DragPanelReservationType.Item;
            item.Cursor = null;
        }

        public bool HasAnimation
        {
            get
            {
                // End times are compared inclusively, so an animation still counts as running at
                // its final instant.
                return this.Any(i => i.SizeEndTime >= Now || i.LocationEndTime >= Now);
            }
        }

        /// <summary>
        /// Set by BeginOperation so that the next BeginLayout reuses the operation's Now instead of
        /// reading the clock again.
        /// </summary>
        bool timeUpdated = false;
        /// <summary>
        /// Reads the clock unless an operation already set Now, then clears the flag, so only the
        /// first layout after an operation shares its timestamp.
        /// </summary>
        internal void BeginLayout()
        {
            if (!timeUpdated) Now = DateTime.Now;
            timeUpdated = false;
        }

        /// <summary>
        /// Sets Now unless an earlier operation already did so since the last layout. For example,
        /// two operations before one layout both use the first operation's time, and that layout
        /// uses it too.
        /// </summary>
        internal void BeginOperation()
        {
            if (!timeUpdated) Now = DateTime.Now;
            timeUpdated = true;
        }
    }

}
