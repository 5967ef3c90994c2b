/*
 * Turns an ItemsControl into both a drop target and a drag source for the NuiDragDrop system. On
 * attach it subscribes to the NuiDragDrop events on the list. It keeps every realized item
 * container wired to a ListItemDragBehavior, whose DragDropStarting event builds a DragCursor and
 * starts the drag. Each drag event is forwarded to the first DragPanel in the list's visual tree,
 * and the Command decides, for the dragged data and the panel's hit-test index, whether a drop is
 * allowed and what it produces. The cursorsInside list records cursors over the list so
 * UpdateState can set the attached State. SimulateDrag and SimulateDrop use the same path for
 * cursors identified by a key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace Velrevio.Nui.Behaviors
{
    /// <summary>
    /// Every NuiDragDrop handler below returns early, leaving the event unhandled, when the list's
    /// visual tree holds no DragPanel, so the list's template must provide one.
    /// </summary>
    public class ListDragDropBehavior : Behavior<ItemsControl>
    {
        /// <summary>
        /// Decides whether a drop is accepted and what a drop does; while it is null, CanDrop
        /// answers false, so every cursor gets the No cursor and no drag event is handled.
        /// </summary>
        public IListDropCommand Command
        {
            get { return (IListDropCommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(IListDropCommand),
            typeof(ListDragDropBehavior),
            new FrameworkPropertyMetadata(null));

        public static DropTargetState GetState(DependencyObject d)
        {
            return (DropTargetState)d.GetValue(StateProperty);
        }

        public static void SetState(DependencyObject d, DropTargetState value)
        {
            d.SetValue(StateProperty, value);
        }

        /// <summary>
        /// Attached rather than plain so the value lives on the associated ItemsControl itself;
        /// UpdateState writes it there, and its default is NoCursors.
        /// </summary>
        public static readonly DependencyProperty StateProperty =
            DependencyProperty.RegisterAttached("State", typeof(DropTargetState),
            typeof(ListDragDropBehavior),
            new FrameworkPropertyMetadata(DropTargetState.NoCursors));

        /// <summary>
        /// When null, a drag cursor renders its item with the list's own ItemTemplate instead; the
        /// choice is made each time a cursor is built.
        /// </summary>
        public DataTemplate ContentTemplate
        {
            get { return (DataTemplate)GetValue(ContentTemplateProperty); }
            set { SetValue(ContentTemplateProperty, value); }
        }

        public static readonly DependencyProperty ContentTemplateProperty =
            DependencyProperty.Register("ContentTemplate", typeof(DataTemplate), typeof(ListDragDropBehavior),
            new FrameworkPropertyMetadata(null, OnContentTemplateChanged));

        /// <summary>
        /// Passes the change to the instance overload so a subclass can react; the new value is
        /// read back from the property, which by now equals e.NewValue.
        /// </summary>
        private static void OnContentTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ListDragDropBehavior behavior = (ListDragDropBehavior)d;
            DataTemplate oldValue = (DataTemplate)e.OldValue;
            DataTemplate newValue = behavior.ContentTemplate;
            behavior.OnContentTemplateChanged(oldValue, newValue);
        }

        /// <summary>
        /// Notification that the <see cref="ContentTemplate" /> property has been changed.
        /// This method is provided to we can update any associated <see cref="DragCursor" />
        /// instances, since the content template may have been specified after we have
        /// already created the cursor.
        /// </summary>
        protected virtual void OnContentTemplateChanged(DataTemplate oldContentTemplate, DataTemplate newContentTemplate)
        {
        }

        /// <summary>
        /// Copied onto the cursor only for drags started by input; SimulateDrag leaves CanRotate at
        /// the cursor's own default.
        /// </summary>
        public bool CanRotateCursor
        {
            get { return (bool)GetValue(CanRotateCursorProperty); }
            set { SetValue(CanRotateCursorProperty, value); }
        }
        public static readonly DependencyProperty CanRotateCursorProperty =
            DependencyProperty.Register("CanRotateCursor", typeof(bool), typeof(ListDragDropBehavior),
            new FrameworkPropertyMetadata(true));

        /// <summary>
        /// When true, each new cursor gets this list as its DropTarget with ConstrainToDropTarget
        /// set, and the same flag is passed to DragPanel.DragItem.
        /// </summary>
        public bool ConstrainDragToList
        {
            get { return (bool)GetValue(ConstrainDragToListProperty); }
            set { SetValue(ConstrainDragToListProperty, value); }
        }
        public static readonly DependencyProperty ConstrainDragToListProperty =
            DependencyProperty.Register("ConstrainDragToList", typeof(bool), typeof(ListDragDropBehavior),
            new FrameworkPropertyMetadata(false));

        public bool UseSourceSizing
        {
            get { return (bool)GetValue(UseSourceSizingProperty); }
            set { SetValue(UseSourceSizingProperty, value); }
        }
        public static readonly DependencyProperty UseSourceSizingProperty =
            DependencyProperty.Register("UseSourceSizing", typeof(bool), typeof(ListDragDropBehavior),
            new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Name of a descendant found with ChildTreeHelper.FindChild inside each item container;
        /// when it is found, the drag behavior and handler attach to it, the drag resolves against
        /// it, and the panel uses the name to place the landing animation. When it is not found,
        /// the container itself is used.
        /// </summary>
        public string DropAreaName
        {
            get { return (string)GetValue(DropAreaNameProperty); }
            set { SetValue(DropAreaNameProperty, value); }
        }
        public static readonly DependencyProperty DropAreaNameProperty =
            DependencyProperty.Register("DropAreaName", typeof(string), typeof(ListDragDropBehavior));

        /// <summary>
        /// When false, no ListItemDragBehavior is added, but the DragDropStarting handler is still
        /// attached, so a drag starts only if something else raises that event on the element.
        /// </summary>
        public bool AttachListItemDragBehavior
        {
            get { return (bool)GetValue(AttachListItemDragBehaviorProperty); }
            set { SetValue(AttachListItemDragBehaviorProperty, value); }
        }
        public static readonly DependencyProperty AttachListItemDragBehaviorProperty =
            DependencyProperty.Register("AttachListItemDragBehavior", typeof(bool), typeof(ListDragDropBehavior),
            new FrameworkPropertyMetadata(true));

        /// <summary>
        /// Holds the item containers themselves, never their drop-area children, so BindAllItems
        /// can compare them with what ContainerFromItem returns.
        /// </summary>
        List<FrameworkElement> boundContainers = new List<FrameworkElement>();

        /// <summary>
        /// The handlers here make the list a drop target; binding runs once at once for containers
        /// that already exist, and again on every generator status change.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            NuiDragDrop.SetAllowDrop(AssociatedObject, true);
            NuiDragDrop.AddDragEnterHandler(AssociatedObject, AssociatedObject_DragEnter);
            NuiDragDrop.AddDragOverHandler(AssociatedObject, AssociatedObject_DragOver);
            NuiDragDrop.AddDragLeaveHandler(AssociatedObject, AssociatedObject_DragLeave);
            NuiDragDrop.AddDropHandler(AssociatedObject, AssociatedObject_Drop);
            NuiDragDrop.AddDragCanceledHandler(AssociatedObject, AssociatedObject_DragCanceled);
            NuiDragDrop.AddDragCompletedHandler(AssociatedObject, AssociatedObject_DragCompleted);
            NuiDragDrop.AddQueryCursorAnimationTargetHandler(AssociatedObject, AssociatedObject_QueryCursorAnimationTarget);
            NuiDragDrop.AddCursorAnimationCompletedHandler(AssociatedObject, AssociatedObject_CursorAnimationCompletedHandler);

            AssociatedObject.ItemContainerGenerator.StatusChanged += ItemContainerGenerator_StatusChanged;
            BindAllItems();
        }

        /// <summary>
        /// Runs on every generator status change, such as after items change; BindAllItems only
        /// compares and updates, so containers already bound are not bound again.
        /// </summary>
        void ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {
            BindAllItems();
        }

        /// <summary>
        /// Iterates a copy of boundContainers because UnbindContainer removes from that list;
        /// enumerating it directly would throw.
        /// </summary>
        protected override void OnDetaching()
        {
            NuiDragDrop.SetAllowDrop(AssociatedObject, false);
            NuiDragDrop.RemoveDragEnterHandler(AssociatedObject, AssociatedObject_DragEnter);
            NuiDragDrop.RemoveDragOverHandler(AssociatedObject, AssociatedObject_DragOver);
            NuiDragDrop.RemoveDragLeaveHandler(AssociatedObject, AssociatedObject_DragLeave);
            NuiDragDrop.RemoveDropHandler(AssociatedObject, AssociatedObject_Drop);
            NuiDragDrop.RemoveDragCanceledHandler(AssociatedObject, AssociatedObject_DragCanceled);
            NuiDragDrop.RemoveDragCompletedHandler(AssociatedObject, AssociatedObject_DragCompleted);
            NuiDragDrop.RemoveCursorAnimationCompletedHandler(AssociatedObject, AssociatedObject_CursorAnimationCompletedHandler);

            AssociatedObject.ItemContainerGenerator.StatusChanged -= ItemContainerGenerator_StatusChanged;
            foreach (var container in boundContainers.ToList())
                UnbindContainer(container);
            base.OnDetaching();
        }

        /// <summary>
        /// Compares realized containers with bound ones. Items without a realized container are
        /// skipped. Example: bound {A, B}, realized {B, C} binds C and unbinds A, leaving {B, C}.
        /// </summary>
        private void BindAllItems()
        {
            var list = new List<FrameworkElement>();
            foreach (var item in AssociatedObject.Items)
            {
                var container = AssociatedObject.ItemContainerGenerator.ContainerFromItem(item)
                    as FrameworkElement;
                if (container != null)
                    list.Add(container);
            }

            foreach (var container in list.Where(i => !boundContainers.Contains(i)))
                BindContainer(container);

            // Copied with ToList because UnbindContainer removes from boundContainers while this
            // loop runs.
            foreach (var container in boundContainers.Where(i => !list.Contains(i)).ToList())
                UnbindContainer(container);
        }

        /// <summary>
        /// Binding attaches the drag behavior and starting handler to the drop-area child when one
        /// is named and found, else to the container; only the container is recorded.
        /// </summary>
        private void BindContainer(FrameworkElement container)
        {
            if (container == null) return;

            var realContainer = container;

            if (!string.IsNullOrEmpty(DropAreaName))
            {
                // A container not yet loaded is not recorded either, so it is only added to
                // boundContainers when the Loaded retry succeeds.
                if (!container.IsLoaded)
                {
                    // if the item isn't loaded yet, then we can't find its drop area, so just wait until the item is loaded...
                    container.Loaded += (o, a) => BindContainer(o as FrameworkElement);
                    return;
                }

                var visualTransformationMonitor = ChildTreeHelper.FindChild(container, DropAreaName);
                if (visualTransformationMonitor != null)
                    container = visualTransformationMonitor;
            }

            if (AttachListItemDragBehavior)
            {
                // An existing ListItemDragBehavior is reused, so binding the same element again
                // does not stack a second one.
                var existingBehvior = Interaction.GetBehaviors(container).Where(b => b is ListItemDragBehavior).FirstOrDefault() as ListItemDragBehavior;
                if (existingBehvior == null)
                {
                    existingBehvior = new ListItemDragBehavior();

                    Interaction.GetBehaviors(container).Add(existingBehvior);
                }
            }

            ListItemDragBehavior.AddDragDropStartingHandler(container, container_DragDropStarting);

            // The container itself is stored so that later comparisons in BindAllItems match
            // ContainerFromItem results.
            boundContainers.Add(realContainer);
        }

        /// <summary>
        /// Resolves the drop-area child the same way binding did, so the behavior and handler are
        /// removed from the element they were added to.
        /// </summary>
        private void UnbindContainer(FrameworkElement container)
        {
            if (container == null) return;

            // unbind using realContainer instead of container (because we might have changed container to the result of drop area name during binding)
            var realContainer = container;

            if (!string.IsNullOrEmpty(DropAreaName))
            {
                var visualTransformationMonitor = ChildTreeHelper.FindChild(container, DropAreaName);
                if (visualTransformationMonitor != null)
                    container = visualTransformationMonitor;
            }

            if (AttachListItemDragBehavior)
            {
                // Removes the first ListItemDragBehavior found on the element, whoever added it.
                var existingBehvior = Interaction.GetBehaviors(container).Where(b => b is ListItemDragBehavior).FirstOrDefault() as ListItemDragBehavior;
                if (existingBehvior != null)
                {
                    Interaction.GetBehaviors(container).Remove(existingBehvior);
                }
            }

            ListItemDragBehavior.RemoveDragDropStartingHandler(container, container_DragDropStarting);

            boundContainers.Remove(realContainer);
        }

        /// <summary>
        /// Marking the event handled stops it from bubbling past this list. The sender is the
        /// element the drag behavior sits on, either the drop-area child or the container. It is
        /// mapped back to the item container through its DataContext, so a drop-area child must
        /// share the item as its DataContext.
        /// </summary>
        private void container_DragDropStarting(object sender, ListItemDragStartingEventArgs e)
        {
            e.Handled = true;

            var sourceListItem = sender as FrameworkElement;
            sourceListItem = (FrameworkElement)AssociatedObject.ItemContainerGenerator.ContainerFromItem(sourceListItem.DataContext);

            // The item is both Data, which the Command receives, and ItemContent, which the cursor
            // renders, inside a fresh ContentControl.
            var cursor = new DragCursor()
            {
                Data = e.Item,
                DragSource = AssociatedObject,
                Style = null,
                ItemContainer = new ContentControl(),
                ItemContent = e.Item,
                ItemTemplate = ContentTemplate != null ? ContentTemplate : AssociatedObject.ItemTemplate,
                CanRotate = CanRotateCursor,    // this is a strange place to do this, but since it isn't dependent on the particular list we are dragging from (outside to that list), it's OK here...
            };

            if (ConstrainDragToList)
            {
                cursor.DropTarget = AssociatedObject;
                cursor.ConstrainToDropTarget = true;
            }

            // The cursor's container is a ContentControl, so the list's item container style is
            // only reused when it targets exactly that type.
            if (AssociatedObject.ItemContainerStyle != null &&
                AssociatedObject.ItemContainerStyle.TargetType == typeof(ContentControl))
                cursor.ItemContainerStyle = AssociatedObject.ItemContainerStyle;

            // Without a panel no drag begins, although the starting event is already marked
            // handled.
            var dragPanel = GetPanel();
            if (dragPanel == null) return;

            // tell the drag panel about the cursor, which allows it to manage other aspects of the cursor
            dragPanel.DragItem(sourceListItem, cursor, ConstrainDragToList);

            // The element the drag resolves against is the one that raised the event, or, with
            // DropAreaName set, the named child of the item container.
            FrameworkElement cursorResolutionElement = e.ItemContainer;
            if (!string.IsNullOrEmpty(DropAreaName))
                cursorResolutionElement = ChildTreeHelper.FindChild(sourceListItem, DropAreaName);

            NuiDragDrop.BeginDragDrop(cursor, cursorResolutionElement, e.Devices, e.Offset);
        }

        /// <summary>
        /// Starts a drag for the item with no input devices and a zero offset, identified by
        /// simulatedCursorKey. Nothing happens when the item has no realized container, is not in a
        /// window, or is not visible to the user there.
        /// </summary>
        internal void SimulateDrag(object simulatedCursorKey, object item)
        {
            var container = AssociatedObject.ItemContainerGenerator.ContainerFromItem(item) as FrameworkElement;
            if (container == null) return;

            var window = WindowUtilities.GetWindow(container);
            if (window == null || !VisibilityHelper.IsUserVisible(container, window)) return;

            // The host belongs to the list's window, the same one SimulateDrop searches for the
            // key later.
            var host = NuiDragDropHost.GetInstance(WindowUtilities.GetWindow(AssociatedObject));
            // due to kinematics in capturing, it's possible that we will get multiple simulated
            // drag events, so ensure that this actually corresponds to a new drag (first one wins)
            var existingCursor = host.FindSimulatedCursor(simulatedCursorKey);
            if (existingCursor != null)
                return;


            var cursor = new DragCursor()
            {
                SimulatedCursorKey = simulatedCursorKey,
                Data = item,
                DragSource = AssociatedObject,
                Style = null,
                    ItemContainer = new ContentControl(),
                ItemContent = item,
                ItemTemplate = ContentTemplate != null ? ContentTemplate : AssociatedObject.ItemTemplate
            };
            if (ConstrainDragToList)
            {
                cursor.DropTarget = AssociatedObject;
                cursor.ConstrainToDropTarget = true;
            }
            if (AssociatedObject.ItemContainerStyle != null &&
                AssociatedObject.ItemContainerStyle.TargetType == typeof(ContentControl))
                cursor.ItemContainerStyle = AssociatedObject.ItemContainerStyle;

            var dragPanel = GetPanel();
            if (dragPanel == null) return;
            dragPanel.DragItem(container, cursor, ConstrainDragToList);
            NuiDragDrop.BeginDragDrop(cursor, container, new List<InputDevice>(), new Vector());
        }

        /// <summary>
        /// Completes a drop for a cursor found by key in the window's host. It starts the cursor's
        /// drop animation onto the list, has the panel insert just this item and resets State. It
        /// stops silently if the window, cursor or panel is missing. When the list is not loaded
        /// yet, this waits for its Loaded event.
        /// </summary>
        internal void SimulateDrop(object simulatedCursorKey, object item)
        {
            Action<object, object> simulateDrop = (cursorKey, droppedItem) =>
            {
                Window window = WindowUtilities.GetWindow(AssociatedObject);
                if (window == null) return;
                NuiDragDropHost host = NuiDragDropHost.GetInstance(window);

                DragCursor droppingCursor = host.FindSimulatedCursor(cursorKey);

                if (droppingCursor == null) return;

                host.BeginSimulatedDropAnimation(droppingCursor, AssociatedObject, AssociatedObject);
                DragPanel dragPanel = GetPanel();
                if (dragPanel == null) return;

                dragPanel.PerformDrop(droppingCursor, new List<object>() { droppedItem });

                UpdateState(null, DragDropEffects.None);
            };

            if (AssociatedObject.IsLoaded)
            {
                simulateDrop(simulatedCursorKey, item);
            }
            else
            {
                AssociatedObject.Loaded += (s, e) => 
                simulateDrop(simulatedCursorKey, item);
            }
        }

        /// <summary>
        /// Cursors currently over the list: added on DragEnter and removed on DragLeave and Drop.
        /// UpdateState derives State from this list.
        /// </summary>
        List<DragCursor> cursorsInside = new List<DragCursor>();

        /// <summary>
        /// Searched again on every call, so a DragPanel replaced by a template change is picked up
        /// without any cache.
        /// </summary>
        public DragPanel GetPanel()
        {
            var panel = WindowUtilities.GetVisualDescendants<DragPanel>(AssociatedObject).FirstOrDefault();
            return panel;
        }

        /// <summary>
        /// The cursor is recorded even when the drop is refused, so later UpdateState calls count
        /// it. On refusal only the pointer changes to No, and the event stays unhandled.
        /// </summary>
        private void AssociatedObject_DragEnter(object sender, NuiDragOverEventArgs2 args)
        {
            var panel = GetPanel();
            if (panel == null) return;

            cursorsInside.Add(args.Cursor);

            // The panel's hit-test index is the position passed with the cursor's data to the
            // Command.
            if (CanDrop(args.Cursor.Data, panel.HitTest(args.Cursor)))
            {
                args.Effects = DragDropEffects.Move;
                panel.CursorIn(args.Cursor);
                UpdateState(args.Cursor, args.Effects);
                args.Handled = true;
                args.Cursor.Cursor = Cursors.Arrow;
            }
            else
            {
                args.Cursor.Cursor = Cursors.No;
            }
        }

        /// <summary>
        /// Re-checks the drop on every move, because the hit-test index, and so the Command's
        /// answer, can change as the cursor moves.
        /// </summary>
        private void AssociatedObject_DragOver(object sender, NuiDragOverEventArgs2 args)
        {
            var panel = GetPanel();
            if (panel == null) return;

            var canDrop = CanDrop(args.Cursor.Data, panel.HitTest(args.Cursor));
            if (canDrop)
            {
                panel.CursorMove(args.Cursor);
                args.Effects = DragDropEffects.Move;
                UpdateState(args.Cursor, args.Effects);
                args.Handled = true;
                args.Cursor.Cursor = Cursors.Arrow;
            }
            else
            {
                args.Cursor.Cursor = Cursors.No;
            }
        }

        private void AssociatedObject_DragLeave(object sender, NuiDragOverEventArgs2 args)
        {
            var panel = GetPanel();
            if (panel == null) return;

            // The panel is told the cursor left from any position, so a gap made at a valid
            // position goes; a cursor the panel never took in is ignored there.
            panel.CursorOut(args.Cursor);

            // Removed before UpdateState so the leaving cursor no longer counts; since it is no
            // longer in the list, the effects passed with it are ignored.
            cursorsInside.Remove(args.Cursor);
            UpdateState(args.Cursor, args.Effects);
            args.Handled = true;
        }

        /// <summary>
        /// The Command's result chooses the path. A result carrying a simulated key gives that key
        /// to the cursor and calls its callback without dropping here, so a later SimulateDrop with
        /// the same key can find the cursor. Any other result is dropped into the panel at once.
        /// </summary>
        private void AssociatedObject_Drop(object sender, NuiDropEventArgs2 args)
        {
            var panel = GetPanel();
            if (panel == null) return;

            cursorsInside.Remove(args.Cursor);

            DropResult result = Drop(args.Cursor.Data, panel.HitTest(args.Cursor));
            if (result.SimulatedCursorKey != null)
            {
                args.Cursor.SimulatedCursorKey = result.SimulatedCursorKey;
                if (result.SimulatedCursorCreatedCallback != null)
                    result.SimulatedCursorCreatedCallback(result.SimulatedCursorKey);
                args.Handled = true;
            }
            else
            {
                panel.PerformDrop(args.Cursor, result.DroppedItems);
                // A null cursor makes every remaining cursor count with its own Effects.
                UpdateState(null, DragDropEffects.None);
                args.AnimateCursor = true;
                args.DropInertiaMode = DropInertiaMode.UseDropTarget;
                args.Handled = true;
            }
        }

        /// <summary>
        /// The panel restores the cancelled drag, and the cursor animates under the drop target's
        /// inertia rule; cursorsInside is left untouched here.
        /// </summary>
        private void AssociatedObject_DragCanceled(object sender, NuiDropEventArgs2 args)
        {
            var panel = GetPanel();
            if (panel == null) return;

            panel.CancelDrag(args.Cursor);

            args.AnimateCursor = true;
            args.DropInertiaMode = DropInertiaMode.UseDropTarget;
            args.Handled = true;
        }

        /// <summary>
        /// Lets the panel finish its record of the drag once the drag ends.
        /// </summary>
        private void AssociatedObject_DragCompleted(object sender, NuiDragOverEventArgs2 args)
        {
            var panel = GetPanel();
            if (panel == null) return;

            panel.CompleteDrag(args.Cursor);
            args.Handled = true;
        }

        /// <summary>
        /// Tells the panel the cursor's closing animation is over, so it can clear what it shows
        /// for that cursor.
        /// </summary>
        private void AssociatedObject_CursorAnimationCompletedHandler(object sender, NuiDragOverEventArgs2 args)
        {
            var panel = GetPanel();
            if (panel == null) return;

            panel.CursorDisappearComplete(args.Cursor);
            args.Handled = true;
        }

        /// <summary>
        /// Sends the cursor to the panel's target slot when the panel supplies one. The centre is
        /// the offset plus half the size: offset (10, 20) and size 100×40 give (60, 40). Otherwise
        /// RelativeTo is null and the cursor keeps its own size, centred on itself.
        /// </summary>
        private void AssociatedObject_QueryCursorAnimationTarget(object sender, NuiQueryCursorAnimationTargetEventArgs2 args)
        {
            var panel = GetPanel();
            if (panel == null) return;

            Point visualTransformationTargetOffset;
            Size visualTransformationTargetSize;
            if (panel.GetCursorTargetLayout(args.Cursor, DropAreaName,
                out visualTransformationTargetOffset, out visualTransformationTargetSize))
            {
                args.RelativeTo = panel;
                args.TargetCenter = new Point(
                    visualTransformationTargetOffset.X + visualTransformationTargetSize.Width / 2,
                    visualTransformationTargetOffset.Y + visualTransformationTargetSize.Height / 2);
                args.TargetOrientation = 0;
                args.TargetWidth = visualTransformationTargetSize.Width;
                args.TargetHeight = visualTransformationTargetSize.Height;
                args.TargetAnimationDuration = NuiDragDrop.AnimationDuration;
            }
            else
            {
                args.RelativeTo = null;
                args.TargetCenter = new Point(
                    args.Cursor.ActualWidth / 2,
                    args.Cursor.ActualHeight / 2);
                args.TargetOrientation = 0;
                args.TargetWidth = args.Cursor.ActualWidth;
                args.TargetHeight = args.Cursor.ActualHeight;
                args.TargetAnimationDuration = NuiDragDrop.AnimationDuration;
            }
            args.Handled = true;
        }
            
        /// <summary>
        /// Without a Command every position is refused.
        /// </summary>
        private bool CanDrop(object parameter, int index)
        {
            if (Command != null)
                return Command.CanExecute(parameter, index);
            else
                return false;
        }

        /// <summary>
        /// Without a Command this yields null instead of a DropResult.
        /// </summary>
        private DropResult Drop(object parameter, int index)
        {
            if (Command != null)
                return Command.Execute(parameter, index);
            else
                return null;
        }

        /// <summary>
        /// The cursor argument lets a caller give fresh effects for that cursor before its own
        /// Effects property is updated. Example: A inside with Effects None, B passed with Move,
        /// gives DropValid. An empty list gives NoCursors.
        /// </summary>
        private void UpdateState(DragCursor cursor, DragDropEffects effects)
        {
            bool anyCanDrop = false;
            bool anyCursor = false;
            foreach (var test in cursorsInside)
            {
                anyCursor = true;
                bool thisCanDrop = ((test == cursor) ? effects : test.Effects) != DragDropEffects.None;
                anyCanDrop = anyCanDrop || thisCanDrop;
            }

            if (!anyCursor)
                SetState(AssociatedObject, DropTargetState.NoCursors);
            else if (anyCanDrop)
                SetState(AssociatedObject, DropTargetState.DropValid);
            else
                SetState(AssociatedObject, DropTargetState.DropInvalid);
        }
    }

    /// <summary>
    /// The constructor chosen decides the drop path: the Drop handler checks SimulatedCursorKey,
    /// and a null key leads to DroppedItems being dropped into the panel.
    /// </summary>
    public class DropResult
    {
        public IList<object> DroppedItems
        {
            get;
            set;
        }

        public object SimulatedCursorKey
        {
            get;
            set;
        }

        public Action<object> SimulatedCursorCreatedCallback
        {
            get;
            set;
        }

        public DropResult(object simulatedCursorKey, Action<object> simulatedCursorCreatedCallback)
        {
            SimulatedCursorKey = simulatedCursorKey;
            SimulatedCursorCreatedCallback = simulatedCursorCreatedCallback;
        }

        public DropResult(IList<object> droppedItems)
        {
            DroppedItems = droppedItems;
        }
    }


    /// <summary>
    /// Wraps delegates as an IListDropCommand; the position is the panel's hit-test index.
    /// </summary>
    public class ListDropCommand : IListDropCommand
    {
        private readonly Func<object, int, DropResult> _execute;
        private readonly Func<object, int, bool> _canExecute;

        public ListDropCommand(Func<object, int, DropResult> execute)
            : this(execute, null)
        {
        }

        public ListDropCommand(Func<object, int, DropResult> execute, Func<object, int, bool> canExecute)
        {
            // The execute delegate is required, because Execute calls it without checking.
            if (execute == null)
                throw new ArgumentNullException("execute");

            _execute = execute;
            _canExecute = canExecute;
        }

        /// <summary>
        /// Marks the method so the debugger steps over it.
        /// </summary>
        [System.Diagnostics.DebuggerStepThrough]
        public bool CanExecute(object parameter, int position)
        {
            // With no canExecute delegate every position is allowed.
            return _canExecute == null || _canExecute(parameter, position);
        }

        public DropResult Execute(object parameter, int position)
        {
            return _execute(parameter, position);
        }
    }
}
