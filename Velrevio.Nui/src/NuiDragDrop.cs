using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace Velrevio.Nui
{
    /// <summary>Provides attached properties and events to enable a UI element to function as a drag-n-drop target.</summary>
    public class NuiDragDrop 
    {
        #region Animation Members

        /// <summary>
        /// This is a shared, writable value. Changing it affects every animation that reads it
        /// afterwards, and the default is 0.2 seconds.
        /// </summary>
        public static Duration AnimationDuration = new Duration(TimeSpan.FromSeconds(.2));

#pragma warning disable SA1201 // Elements must appear in the correct order
        /// <summary>
        /// A weak manager is used so a subscriber to the static AnimationTick event is not kept
        /// alive only by this class. Without it, every listener would live as long as the
        /// AppDomain.
        /// </summary>
        private static readonly WeakEventManager<EventArgs> _weakTickEventManager = new WeakEventManager<EventArgs>();
#pragma warning restore SA1201 // Elements must appear in the correct order

        /// <summary>Occurs when the UI updates for an animation frame.</summary>
        /// <remarks>
        /// This event is registered with a weak reference to prevent memory leaks.
        /// </remarks>
        public static event EventHandler AnimationTick
        {
            // Handlers are held weakly. A subscriber collected by the garbage collector simply
            // stops receiving ticks, without calling remove.
            add => _weakTickEventManager.AddHandler(value);
            remove => _weakTickEventManager.RemoveHandler(value);
        }

        /// <summary>
        /// Fires the UI update event.
        /// </summary>
        private static void CompositionTarget_Rendering(object sender, EventArgs e) => _weakTickEventManager.RaiseEvent(null, EventArgs.Empty);

        #endregion Animation Members

        #region Drag Canceled Members

        /// <summary>
        /// Each bubbling event has a tunnelling Preview twin with the same args type. The Raise
        /// methods depend on that match when they swap RoutedEvent on a single args object.
        /// </summary>
        public static readonly RoutedEvent GiveFeedbackEvent = EventManager.RegisterRoutedEvent("GiveFeedback", RoutingStrategy.Bubble, typeof(EventHandler<NuiDragOverEventArgs2>), typeof(NuiDragDrop));
        /// <summary>
        /// Canceled and Drop use NuiDropEventArgs2, while the other drag events use
        /// NuiDragOverEventArgs2. Handlers must be registered with the matching type.
        /// </summary>
        public static readonly RoutedEvent DragCanceledEvent = EventManager.RegisterRoutedEvent("DragCanceled", RoutingStrategy.Bubble, typeof(EventHandler<NuiDropEventArgs2>), typeof(NuiDragDrop));
        public static readonly RoutedEvent DragCompletedEvent = EventManager.RegisterRoutedEvent("DragCompleted", RoutingStrategy.Bubble, typeof(EventHandler<NuiDragOverEventArgs2>), typeof(NuiDragDrop));

        /// <summary>
        /// Tunnel routing means Preview handlers run from the root down to the element. They see
        /// the event before any bubbling handler does.
        /// </summary>
        public static readonly RoutedEvent PreviewGiveFeedbackEvent = EventManager.RegisterRoutedEvent("PreviewGiveFeedback", RoutingStrategy.Tunnel, typeof(EventHandler<NuiDragOverEventArgs2>), typeof(NuiDragDrop));
        public static readonly RoutedEvent PreviewDragCanceledEvent = EventManager.RegisterRoutedEvent("PreviewDragCanceled", RoutingStrategy.Tunnel, typeof(EventHandler<NuiDropEventArgs2>), typeof(NuiDragDrop));
        public static readonly RoutedEvent PreviewDragCompletedEvent = EventManager.RegisterRoutedEvent("PreviewDragCompleted", RoutingStrategy.Tunnel, typeof(EventHandler<NuiDragOverEventArgs2>), typeof(NuiDragDrop));

        /// <summary>
        /// QueryTarget uses its own args type. Its Raise method returns those args, so the caller
        /// can read the result a handler set.
        /// </summary>
        public static readonly RoutedEvent QueryTargetEvent = EventManager.RegisterRoutedEvent("QueryTarget", RoutingStrategy.Bubble, typeof(EventHandler<NuiQueryTargetEventArgs2>), typeof(NuiDragDrop));

        public static readonly RoutedEvent DragEnterEvent = EventManager.RegisterRoutedEvent("DragEnter", RoutingStrategy.Bubble, typeof(EventHandler<NuiDragOverEventArgs2>), typeof(NuiDragDrop));
        public static readonly RoutedEvent DragLeaveEvent = EventManager.RegisterRoutedEvent("DragLeave", RoutingStrategy.Bubble, typeof(EventHandler<NuiDragOverEventArgs2>), typeof(NuiDragDrop));
        public static readonly RoutedEvent DragOverEvent = EventManager.RegisterRoutedEvent("DragOver", RoutingStrategy.Bubble, typeof(EventHandler<NuiDragOverEventArgs2>), typeof(NuiDragDrop));
        public static readonly RoutedEvent DropEvent = EventManager.RegisterRoutedEvent("Drop", RoutingStrategy.Bubble, typeof(EventHandler<NuiDropEventArgs2>), typeof(NuiDragDrop));

        public static readonly RoutedEvent PreviewQueryTargetEvent = EventManager.RegisterRoutedEvent("PreviewQueryTarget", RoutingStrategy.Tunnel, typeof(EventHandler<NuiQueryTargetEventArgs2>), typeof(NuiDragDrop));

        public static readonly RoutedEvent PreviewDragEnterEvent = EventManager.RegisterRoutedEvent("PreviewDragEnter", RoutingStrategy.Tunnel, typeof(EventHandler<NuiDragOverEventArgs2>), typeof(NuiDragDrop));
        public static readonly RoutedEvent PreviewDragLeaveEvent = EventManager.RegisterRoutedEvent("PreviewDragLeave", RoutingStrategy.Tunnel, typeof(EventHandler<NuiDragOverEventArgs2>), typeof(NuiDragDrop));
        public static readonly RoutedEvent PreviewDragOverEvent = EventManager.RegisterRoutedEvent("PreviewDragOver", RoutingStrategy.Tunnel, typeof(EventHandler<NuiDragOverEventArgs2>), typeof(NuiDragDrop));
        public static readonly RoutedEvent PreviewDropEvent = EventManager.RegisterRoutedEvent("PreviewDrop", RoutingStrategy.Tunnel, typeof(EventHandler<NuiDropEventArgs2>), typeof(NuiDragDrop));

        /// <summary>
        /// The cursor-animation query also has its own args type. The caller reads the chosen
        /// target from the returned args.
        /// </summary>
        public static readonly RoutedEvent QueryCursorAnimationTargetEvent = EventManager.RegisterRoutedEvent("QueryCursorAnimationTarget", RoutingStrategy.Bubble, typeof(EventHandler<NuiQueryCursorAnimationTargetEventArgs2>), typeof(NuiDragDrop));
        public static readonly RoutedEvent PreviewQueryCursorAnimationTargetEvent = EventManager.RegisterRoutedEvent("PreviewQueryCursorAnimationTarget", RoutingStrategy.Tunnel, typeof(EventHandler<NuiQueryCursorAnimationTargetEventArgs2>), typeof(NuiDragDrop));

        public static readonly RoutedEvent CursorAnimationCompletedEvent = EventManager.RegisterRoutedEvent("CursorAnimationCompleted", RoutingStrategy.Bubble, typeof(EventHandler<NuiDragOverEventArgs2>), typeof(NuiDragDrop));
        public static readonly RoutedEvent PreviewCursorAnimationCompletedEvent = EventManager.RegisterRoutedEvent("PreviewCursorAnimationCompleted", RoutingStrategy.Tunnel, typeof(EventHandler<NuiDragOverEventArgs2>), typeof(NuiDragDrop));

        /// <summary>
        /// The default is false, so an element is not a drop target until this is set. Only the
        /// attached value on the element itself is read by GetAllowDrop, and it is not inherited.
        /// </summary>
        public static readonly DependencyProperty AllowDropProperty = DependencyProperty.RegisterAttached("AllowDrop", typeof(bool), typeof(NuiDragDrop), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None));

        static NuiDragDrop()
        {
            // The static constructor runs once, the first time this type is used. It subscribes
            // the per-frame callback, so AnimationTick only starts firing after some member of
            // NuiDragDrop has been touched.
            CompositionTarget.Rendering += CompositionTarget_Rendering;
        }

        /// <summary>Occurs when the drag cursor moves or when the keyboard state changes during the drag operation.</summary>
        /// <param name="element">The object to which <see cref="NuiDragOverEventArgs2"/> is added.</param>
        /// <param name="handler">An instance of <see cref="NuiDragOverEventArgs2"/>.</param>
        public static void AddGiveFeedbackHandler(DependencyObject element, EventHandler<NuiDragOverEventArgs2> handler)
        {
            AddHandler(element, GiveFeedbackEvent, handler);
        }

        /// <summary>Occurs when the drag cursor moves or when the keyboard state changes during a drag-and-drop operation.</summary>
        /// <param name="element">The object to which <see cref="NuiDragOverEventArgs2"/> was added.</param>
        /// <param name="handler">An instance of <see cref="NuiDragOverEventArgs2"/>.</param>
        public static void RemoveGiveFeedbackHandler(DependencyObject element, EventHandler<NuiDragOverEventArgs2> handler)
        {
            RemoveHandler(element, GiveFeedbackEvent, handler);
        }

        /// <summary>Occurs when the drag cursor moves or when the keyboard state changes during the drag operation.</summary>
        /// <param name="element">The object to which <see cref="NuiDragOverEventArgs2"/> is added.</param>
        /// <param name="handler">An instance of <see cref="NuiDragOverEventArgs2"/>.</param>
        public static void AddPreviewGiveFeedbackHandler(DependencyObject element, EventHandler<NuiDragOverEventArgs2> handler)
        {
            AddHandler(element, PreviewGiveFeedbackEvent, handler);
        }

        /// <summary>Occurs when the drag cursor moves or when the keyboard state changes during a drag-and-drop operation.</summary>
        /// <param name="element">The object to which <see cref="NuiDragOverEventArgs2"/> was added.</param>
        /// <param name="handler">An instance of <see cref="NuiDragOverEventArgs2"/>.</param>
        public static void RemovePreviewGiveFeedbackHandler(DependencyObject element, EventHandler<NuiDragOverEventArgs2> handler)
        {
            RemoveHandler(element, PreviewGiveFeedbackEvent, handler);
        }

        /// <summary>Constructs event arguments and raises the <see cref="NuiDragDrop.PreviewGiveFeedbackEvent"/> event and then the <see cref="NuiDragDrop.GiveFeedbackEvent"/> event.</summary>
        /// <param name="element">The visual element for which the drag or drag-over operation is occurring.</param>
        /// <param name="cursor">The visual element to be displayed at the current cursor position.</param>
        /// <returns>The event arguments.</returns>
        public static NuiDragOverEventArgs2 RaiseGiveFeedbackEvents(UIElement element, DragCursor cursor)
        {
            // The same args object is raised twice. Handlers on the preview pass can set values
            // that the bubbling pass then reads. Setting Handled during the preview pass stops the
            // bubbling event from being raised at all.
            NuiDragOverEventArgs2 newEventArgs = new NuiDragOverEventArgs2(PreviewGiveFeedbackEvent, element, cursor);
            element.RaiseEvent(newEventArgs);
            if(!newEventArgs.Handled)
            {
                // Only RoutedEvent changes between passes. Handled is still false here, so the
                // bubbling pass starts unhandled.
                newEventArgs.RoutedEvent = GiveFeedbackEvent;
                element.RaiseEvent(newEventArgs);
            }
            // The caller gets back the args after both passes, so it can read what the handlers
            // decided. If the preview pass was handled, only preview handlers had a chance to set
            // anything.
            return newEventArgs;
        }

            /// <summary>Occurs when there has been a change in the state of the drag cursor during a drag-and-drop operation.</summary>
            /// <param name="element">The object to which the handler is attached.</param>
            /// <param name="handler">An instance of <see cref="NuiDropEventArgs2"/>.</param>
            public static void AddDragCanceledHandler(DependencyObject element, EventHandler<NuiDropEventArgs2> handler)
        {
            AddHandler(element, DragCanceledEvent, handler);
        }

        /// <summary>Occurs when there has been a change in the state of the drag cursor during a drag-and-drop operation.</summary>
        /// <param name="element">The object for which the event handler was registered.</param>
        /// <param name="handler">An instance of <see cref="NuiDropEventArgs2"/>.</param>
        public static void RemoveDragCanceledHandler(DependencyObject element, EventHandler<NuiDropEventArgs2> handler)
        {
            RemoveHandler(element, DragCanceledEvent, handler);
        }

        /// <summary>Occurs when there has been a change in the state of the drag cursor during a drag-and-drop operation.</summary>
        /// <param name="element">The object to which the handler is attached.</param>
        /// <param name="handler">An instance of <see cref="NuiDropEventArgs2"/>.</param>
        public static void AddPreviewDragCanceledHandler(DependencyObject element, EventHandler<NuiDropEventArgs2> handler)
        {
            AddHandler(element, PreviewDragCanceledEvent, handler);
        }

        /// <summary>Occurs when there has been a change in the state of the drag cursor during a drag-and-drop operation.</summary>
        /// <param name="element">The object for which the event handler was registered.</param>
        /// <param name="handler">An instance of <see cref="NuiDropEventArgs2"/>.</param>
        public static void RemovePreviewDragCanceledHandler(DependencyObject element, EventHandler<NuiDropEventArgs2> handler)
        {
            RemoveHandler(element, PreviewDragCanceledEvent, handler);
        }

        /// <summary>Constructs event arguments and raises the <see cref="NuiDragDrop.PreviewDragCanceledEvent"/> event and then the <see cref="NuiDragDrop.DragCanceledEvent"/> event.</summary>
        /// <param name="element">The visual element for which the drag or drag-over operation is occurring.</param>
        /// <param name="cursor">The visual element to be displayed at the current cursor position.</param>
        /// <returns>The event arguments.</returns>
        public static NuiDropEventArgs2 RaiseDragCanceledEvents(UIElement element, DragCursor cursor)
        {
            // Cancel follows the same preview-then-bubble rule. A handled preview hides the cancel
            // from bubbling handlers.
            NuiDropEventArgs2 newEventArgs = new NuiDropEventArgs2(PreviewDragCanceledEvent, element, cursor);
            element.RaiseEvent(newEventArgs);
            if(!newEventArgs.Handled)
            {
                newEventArgs.RoutedEvent = DragCanceledEvent;
                element.RaiseEvent(newEventArgs);
            }
            return newEventArgs;
        }

        /// <summary>Occurs on a drop target when a drag-and-drop operation is completed or canceled.</summary>
        /// <param name="element">The object to which the handler is attached.</param>
        /// <param name="handler">An instance of <see cref="NuiDragOverEventArgs2"/>.</param>
        public static void AddDragCompletedHandler(DependencyObject element, EventHandler<NuiDragOverEventArgs2> handler)
        {
            AddHandler(element, DragCompletedEvent, handler);
        }

        /// <summary>Occurs on a drop target when a drag-and-drop operation is completed or canceled.</summary>
        /// <param name="element">The object for which the event handler was registered.</param>
        /// <param name="handler">An instance of <see cref="NuiDragOverEventArgs2"/>.</param>
        public static void RemoveDragCompletedHandler(DependencyObject element, EventHandler<NuiDragOverEventArgs2> handler)
        {
            RemoveHandler(element, DragCompletedEvent, handler);
        }

        /// <summary>Occurs on a drop target when a drag-and-drop operation is completed or canceled.</summary>
        /// <param name="element">The object to which the handler is attached.</param>
        /// <param name="handler">An instance of <see cref="NuiDragOverEventArgs2"/>.</param>
        public static void AddPreviewDragCompletedHandler(DependencyObject element, EventHandler<NuiDragOverEventArgs2> handler)
        {
            AddHandler(element, PreviewDragCompletedEvent, handler);
        }

        /// <summary>Occurs on a drop target when a drag-and-drop operation is completed or canceled.</summary>
        /// <param name="element">The object for which the event handler was registered.</param>
        /// <param name="handler">An instance of <see cref="NuiDragOverEventArgs2"/>.</param>
        public static void RemovePreviewDragCompletedHandler(DependencyObject element, EventHandler<NuiDragOverEventArgs2> handler)
        {
            RemoveHandler(element, PreviewDragCompletedEvent, handler);
        }

        /// <summary>Constructs event arguments and raises the <see cref="NuiDragDrop.PreviewDragCompletedEvent"/> event and then the <see cref="NuiDragDrop.DragCompletedEvent"/> event.</summary>
        /// <param name="element">The visual element for which the drag or drag-over operation is occurring.</param>
        /// <param name="cursor">The visual element to be displayed at the current cursor position.</param>
        /// <returns>The event arguments.</returns>
        public static NuiDragOverEventArgs2 RaiseDragCompletedEvents(UIElement element, DragCursor cursor)
        {
            NuiDragOverEventArgs2 newEventArgs = new NuiDragOverEventArgs2(PreviewDragCompletedEvent, element, cursor);
            element.RaiseEvent(newEventArgs);
            if(!newEventArgs.Handled)
            {
                newEventArgs.RoutedEvent = DragCompletedEvent;
                element.RaiseEvent(newEventArgs);
            }
            return newEventArgs;
        }

        /// <summary>Occurs when the drag cursor moves or when the keyboard state changes during the drag operation.</summary>
        /// <param name="element">The object to which the handler is attached.</param>
        /// <param name="handler">An instance of <see cref="NuiQueryTargetEventArgs2"/>.</param>
        public static void AddQueryTargetHandler(DependencyObject element, EventHandler<NuiQueryTargetEventArgs2> handler)
        {
            AddHandler(element, QueryTargetEvent, handler);
        }

        /// <summary>Occurs when the drag cursor moves or when the keyboard state changes during a drag-and-drop operation.</summary>
        /// <param name="element">The object for which the event handler was registered.</param>
        /// <param name="handler">An instance of <see cref="NuiQueryTargetEventArgs2"/>.</param>
        public static void RemoveQueryTargetHandler(DependencyObject element, EventHandler<NuiQueryTargetEventArgs2> handler)
        {
            RemoveHandler(element, QueryTargetEvent, handler);
        }

        /// <summary>Occurs when the drag cursor moves or when the keyboard state changes during the drag operation.</summary>
        /// <param name="element">The object to which the handler is attached.</param>
        /// <param name="handler">An instance of <see cref="NuiQueryTargetEventArgs2"/>.</param>
        public static void AddPreviewQueryTargetHandler(DependencyObject element, EventHandler<NuiQueryTargetEventArgs2> handler)
        {
            AddHandler(element, PreviewQueryTargetEvent, handler);
        }

        /// <summary>Occurs when the drag cursor moves or when the keyboard state changes during a drag-and-drop operation.</summary>
        /// <param name="element">The object for which the event handler was registered.</param>
        /// <param name="handler">An instance of <see cref="NuiQueryTargetEventArgs2"/>.</param>
        public static void RemovePreviewQueryTargetHandler(DependencyObject element, EventHandler<NuiQueryTargetEventArgs2> handler)
        {
            RemoveHandler(element, PreviewQueryTargetEvent, handler);
        }

        /// <summary>Constructs event arguments and raises the <see cref="NuiDragDrop.PreviewQueryTargetEvent"/> event and then the <see cref="NuiDragDrop.QueryTargetEvent"/> event.</summary>
        /// <param name="element">The visual element for which the drag or drag-over operation is occurring.</param>
        /// <param name="cursor">The visual element to be displayed at the current cursor position.</param>
        /// <returns>The event arguments.</returns>
        public static NuiQueryTargetEventArgs2 RaiseQueryTargetEvents(UIElement element, DragCursor cursor)
        {
            // Handlers fill in the answer on these args. When nothing handles the event, the
            // result keeps its initial value.
            NuiQueryTargetEventArgs2 newEventArgs = new NuiQueryTargetEventArgs2(PreviewQueryTargetEvent, element, cursor);
            element.RaiseEvent(newEventArgs);
            if(!newEventArgs.Handled)
            {
                newEventArgs.RoutedEvent = QueryTargetEvent;
                element.RaiseEvent(newEventArgs);
            }
            return newEventArgs;
        }

        /// <summary>Occurs when the drag cursor enters a drop target during a drag-and-drop operation.</summary>
        /// <param name="element">The object to which the handler is attached.</param>
        /// <param name="handler">An instance of <see cref="NuiDragOverEventArgs2"/>.</param>
        public static void AddDragEnterHandler(DependencyObject element, EventHandler<NuiDragOverEventArgs2> handler)
        {
            AddHandler(element, DragEnterEvent, handler);
        }

        /// <summary>Occurs when the drag cursor enters a drop target during a drag-and-drop operation.</summary>
        /// <param name="element">The object for which the event handler was registered.</param>
        /// <param name="handler">An instance of <see cref="NuiDragOverEventArgs2"/>.</param>
        public static void RemoveDragEnterHandler(DependencyObject element, EventHandler<NuiDragOverEventArgs2> handler)
        {
            RemoveHandler(element, DragEnterEvent, handler);
        }

        /// <summary>Occurs when the drag cursor enters a drop target during a drag-and-drop operation.</summary>
        /// <param name="element">The object to which the handler is attached.</param>
        /// <param name="handler">An instance of <see cref="NuiDragOverEventArgs2"/>.</param>
        public static void AddPreviewDragEnterHandler(DependencyObject element, EventHandler<NuiDragOverEventArgs2> handler)
        {
            AddHandler(element, PreviewDragEnterEvent, handler);
        }

        /// <summary>Occurs when the drag cursor enters a drop target during a drag-and-drop operation.</summary>
        /// <param name="element">The object for which the event handler was registered.</param>
        /// <param name="handler">An instance of <see cref="NuiDragOverEventArgs2"/>.</param>
        public static void RemovePreviewDragEnterHandler(DependencyObject element, EventHandler<NuiDragOverEventArgs2> handler)
        {
            RemoveHandler(element, PreviewDragEnterEvent, handler);
        }

        /// <summary>Constructs event arguments and raises the <see cref="NuiDragDrop.PreviewDragEnterEvent"/> event and then the <see cref="NuiDragDrop.DragEnterEvent"/> event.</summary>
        /// <param name="element">The visual element for which the drag or drag-over operation is occurring.</param>
        /// <param name="cursor">The visual element to be displayed at the current cursor position.</param>
        /// <returns>The event arguments.</returns>
        public static NuiDragOverEventArgs2 RaiseDragEnterEvents(UIElement element, DragCursor cursor)
        {
            NuiDragOverEventArgs2 newEventArgs = new NuiDragOverEventArgs2(PreviewDragEnterEvent, element, cursor);
            element.RaiseEvent(newEventArgs);
            if(!newEventArgs.Handled)
            {
                newEventArgs.RoutedEvent = DragEnterEvent;
                element.RaiseEvent(newEventArgs);
            }
            return newEventArgs;
        }

        /// <summary>Occurs when the drag cursor leaves the drop target during a drag-and-drop operation.</summary>
        /// <param name="element">The object to which the handler is attached.</param>
        /// <param name="handler">An instance of <see cref="NuiDragOverEventArgs2"/>.</param>
        public static void AddDragLeaveHandler(DependencyObject element, EventHandler<NuiDragOverEventArgs2> handler)
        {
            AddHandler(element, DragLeaveEvent, handler);
        }

        /// <summary>Occurs when the drag cursor leaves the drop target during a drag-and-drop operation.</summary>
        /// <param name="element">The object for which the event handler was registered.</param>
        /// <param name="handler">An instance of <see cref="NuiDragOverEventArgs2"/>.</param>
        public static void RemoveDragLeaveHandler(DependencyObject element, EventHandler<NuiDragOverEventArgs2> handler)
        {
            RemoveHandler(element, DragLeaveEvent, handler);
        }

        /// <summary>Occurs when the drag cursor leaves the drop target during a drag-and-drop operation.</summary>
        /// <param name="element">The object to which the handler is attached.</param>
        /// <param name="handler">An instance of <see cref="NuiDragOverEventArgs2"/>.</param>
        public static void AddPreviewDragLeaveHandler(DependencyObject element, EventHandler<NuiDragOverEventArgs2> handler)
        {
            AddHandler(element, PreviewDragLeaveEvent, handler);
        }

        /// <summary>Occurs when the drag cursor leaves the drop target during a drag-and-drop operation.</summary>
        /// <param name="element">The object for which the event handler was registered.</param>
        /// <param name="handler">An instance of <see cref="NuiDragOverEventArgs2"/>.</param>
        public static void RemovePreviewDragLeaveHandler(DependencyObject element, EventHandler<NuiDragOverEventArgs2> handler)
        {
            RemoveHandler(element, PreviewDragLeaveEvent, handler);
        }

        /// <summary>Constructs event arguments and raises the <see cref="NuiDragDrop.PreviewDragLeaveEvent"/> event and then the <see cref="NuiDragDrop.DragLeaveEvent"/> event.</summary>
        /// <param name="element">The visual element for which the drag or drag-over operation is occurring.</param>
        /// <param name="cursor">The visual element to be displayed at the current cursor position.</param>
        /// <returns>The event arguments.</returns>
        public static NuiDragOverEventArgs2 RaiseDragLeaveEvents(UIElement element, DragCursor cursor)
        {
            NuiDragOverEventArgs2 newEventArgs = new NuiDragOverEventArgs2(PreviewDragLeaveEvent, element, cursor);
            element.RaiseEvent(newEventArgs);
            if(!newEventArgs.Handled)
            {
                newEventArgs.RoutedEvent = DragLeaveEvent;
                element.RaiseEvent(newEventArgs);
            }
            return newEventArgs;
        }

        /// <summary>Occurs when the drag cursor moves over a drop target during a drag-and-drop operation.</summary>
        /// <param name="element">The object to which the handler is attached.</param>
        /// <param name="handler">An instance of <see cref="NuiDragOverEventArgs2"/>.</param>
        public static void AddDragOverHandler(DependencyObject element, EventHandler<NuiDragOverEventArgs2> handler)
        {
            AddHandler(element, DragOverEvent, handler);
        }

        /// <summary>Occurs when the drag cursor moves over a drop target during a drag-and-drop operation.</summary>
        /// <param name="element">The object for which the event handler was registered.</param>
        /// <param name="handler">An instance of <see cref="NuiDragOverEventArgs2"/>.</param>
        public static void RemoveDragOverHandler(DependencyObject element, EventHandler<NuiDragOverEventArgs2> handler)
        {
            RemoveHandler(element, DragOverEvent, handler);
        }

        /// <summary>	Occurs when the drag cursor moves over a drop target during a drag-and-drop operation.</summary>
        /// <param name="element">The object to which the handler is attached.</param>
        /// <param name="handler">An instance of <see cref="NuiDragOverEventArgs2"/>.</param>
        public static void AddPreviewDragOverHandler(DependencyObject element, EventHandler<NuiDragOverEventArgs2> handler)
        {
            AddHandler(element, PreviewDragOverEvent, handler);
        }

        /// <summary>	Occurs when the drag cursor moves over a drop target during a drag-and-drop operation.</summary>
        /// <param name="element">The object for which the event handler was registered.</param>
        /// <param name="handler">An instance of <see cref="NuiDragOverEventArgs2"/>.</param>
        public static void RemovePreviewDragOverHandler(DependencyObject element, EventHandler<NuiDragOverEventArgs2> handler)
        {
            RemoveHandler(element, PreviewDragOverEvent, handler);
        }

        /// <summary>Constructs event arguments and raises the <see cref="NuiDragDrop.PreviewDragOverEvent"/> event and then the <see cref="NuiDragDrop.DragOverEvent"/> event.</summary>
        /// <param name="element">The visual element for which the drag or drag-over operation is occurring.</param>
        /// <param name="cursor">The visual element to be displayed at the current cursor position.</param>
        /// <returns>The event arguments.</returns>
        public static NuiDragOverEventArgs2 RaiseDragOverEvents(UIElement element, DragCursor cursor)
        {
            // Effects starts at None on every drag-over, so a target accepts the drop only if a
            // handler sets it to something else. A value from an earlier move is never carried
            // over.
            NuiDragOverEventArgs2 newEventArgs = new NuiDragOverEventArgs2(PreviewDragOverEvent, element, cursor)
            {
                Effects = DragDropEffects.None,
            };
            // A preview handler that sets Handled here keeps bubbling DragOver handlers from
            // running. Whatever Effects value the preview handler left is what gets returned.
            element.RaiseEvent(newEventArgs);
            if(!newEventArgs.Handled)
            {
                newEventArgs.RoutedEvent = DragOverEvent;
                element.RaiseEvent(newEventArgs);
            }
            return newEventArgs;
        }

        /// <summary>Occurs when the drag cursor is over a drop target during a drag-and-drop operation and when the left mouse button is released; also occurs when the drag cursor is over a drop target and when the space bar is pressed during a drag-and-drop operation.</summary>
        /// <param name="element">The object to which the handler is attached.</param>
        /// <param name="handler">An instance of <see cref="NuiDropEventArgs2"/>.</param>
        public static void AddDropHandler(DependencyObject element, EventHandler<NuiDropEventArgs2> handler)
        {
            AddHandler(element, DropEvent, handler);
        }

        /// <summary>Occurs when the drag cursor is over a drop target during a drag-and-drop operation and when the left mouse button is released; also occurs when the drag cursor is over a drop target and when the space bar is pressed during a drag-and-drop operation.</summary>
        /// <param name="element">The object for which the event handler was registered.</param>
        /// <param name="handler">An instance of <see cref="NuiDropEventArgs2"/>.</param>
        public static void RemoveDropHandler(DependencyObject element, EventHandler<NuiDropEventArgs2> handler)
        {
            RemoveHandler(element, DropEvent, handler);
        }

        /// <summary>Occurs when the drag cursor is over a drop target during a drag-and-drop operation and when the left mouse button is released; also occurs when the drag cursor is over a drop target and when the space bar is pressed during a drag-and-drop operation.</summary>
        /// <param name="element">The object to which the handler is attached.</param>
        /// <param name="handler">An instance of <see cref="NuiDropEventArgs2"/>.</param>
        public static void AddPreviewDropHandler(DependencyObject element, EventHandler<NuiDropEventArgs2> handler)
        {
            AddHandler(element, PreviewDropEvent, handler);
        }

        /// <summary>Occurs when the drag cursor is over a drop target during a drag-and-drop operation and when the left mouse button is released; also occurs when the drag cursor is over a drop target and when the space bar is pressed during a drag-and-drop operation.</summary>
        /// <param name="element">The object for which the event handler was registered.</param>
        /// <param name="handler">An instance of <see cref="NuiDropEventArgs2"/>.</param>
        public static void RemovePreviewDropHandler(DependencyObject element, EventHandler<NuiDropEventArgs2> handler)
        {
            RemoveHandler(element, PreviewDropEvent, handler);
        }

        /// <summary>Constructs event arguments and raises the <see cref="NuiDragDrop.PreviewDropEvent"/> event and then the <see cref="NuiDragDrop.DropEvent"/> event.</summary>
        /// <param name="element">The visual element for which the drag or drag-over operation is occurring.</param>
        /// <param name="cursor">The visual element to be displayed at the current cursor position.</param>
        /// <returns>The event arguments.</returns>
        public static NuiDropEventArgs2 RaiseDropEvents(UIElement element, DragCursor cursor)
        {
            // Drop is raised on the element passed in. Routing alone decides which ancestors also
            // see it.
            NuiDropEventArgs2 newEventArgs = new NuiDropEventArgs2(PreviewDropEvent, element, cursor);
            element.RaiseEvent(newEventArgs);
            if(!newEventArgs.Handled)
            {
                newEventArgs.RoutedEvent = DropEvent;
                element.RaiseEvent(newEventArgs);
            }
            return newEventArgs;
        }

        /// <summary>Occurs when a mouse cursor animation is about to be played during a drag-and-drop operation.</summary>
        /// <param name="element">The object to which the handler is attached.</param>
        /// <param name="handler">An instance of <see cref="NuiQueryCursorAnimationTargetEventArgs2"/>.</param>
        public static void AddQueryCursorAnimationTargetHandler(DependencyObject element, EventHandler<NuiQueryCursorAnimationTargetEventArgs2> handler)
        {
            AddHandler(element, QueryCursorAnimationTargetEvent, handler);
        }

        /// <summary>Occurs when a mouse cursor animation is about to be played during a drag-and-drop operation.</summary>
        /// <param name="element">The object for which the event handler was registered.</param>
        /// <param name="handler">An instance of <see cref="NuiQueryCursorAnimationTargetEventArgs2"/>.</param>
        public static void RemoveQueryCursorAnimationTargetHandler(DependencyObject element, EventHandler<NuiQueryCursorAnimationTargetEventArgs2> handler)
        {
            RemoveHandler(element, QueryCursorAnimationTargetEvent, handler);
        }

        /// <summary>Occurs when a mouse cursor animation is about to be played during a drag-and-drop operation.</summary>
        /// <param name="element">The object to which the handler is attached.</param>
        /// <param name="handler">An instance of <see cref="NuiQueryCursorAnimationTargetEventArgs2"/>.</param>
        public static void AddPreviewQueryCursorAnimationTargetHandler(DependencyObject element, EventHandler<NuiQueryCursorAnimationTargetEventArgs2> handler)
        {
            AddHandler(element, PreviewQueryCursorAnimationTargetEvent, handler);
        }

        /// <summary>Occurs when a mouse cursor animation is about to be played during a drag-and-drop operation.</summary>
        /// <param name="element">The object for which the event handler was registered.</param>
        /// <param name="handler">An instance of <see cref="NuiQueryCursorAnimationTargetEventArgs2"/>.</param>
        public static void RemovePreviewQueryCursorAnimationTargetHandler(DependencyObject element, EventHandler<NuiQueryCursorAnimationTargetEventArgs2> handler)
        {
            RemoveHandler(element, PreviewQueryCursorAnimationTargetEvent, handler);
        }

        /// <summary>Constructs event arguments and raises the <see cref="NuiDragDrop.PreviewQueryCursorAnimationTargetEvent"/> event and then the <see cref="NuiDragDrop.QueryCursorAnimationTargetEvent"/> event.</summary>
        /// <param name="element">The visual element for which the drag or drag-over operation is occurring.</param>
        /// <param name="cursor">The visual element to be displayed at the current cursor position.</param>
        /// <returns>The event arguments.</returns>
        public static NuiQueryCursorAnimationTargetEventArgs2 RaiseQueryCursorAnimationTargetEvents(UIElement element, DragCursor cursor)
        {
            // The returned args tell the caller where the cursor animation should go.
            NuiQueryCursorAnimationTargetEventArgs2 newEventArgs = new NuiQueryCursorAnimationTargetEventArgs2(PreviewQueryCursorAnimationTargetEvent, element, cursor);
            element.RaiseEvent(newEventArgs);
            if(!newEventArgs.Handled)
            {
                newEventArgs.RoutedEvent = QueryCursorAnimationTargetEvent;
                element.RaiseEvent(newEventArgs);
            }
            return newEventArgs;
        }

        /// <summary>Occurs when a mouse cursor animation is completed.</summary>
        /// <param name="element">The object to which the handler is attached.</param>
        /// <param name="handler">An instance of <see cref="NuiDragOverEventArgs2"/>.</param>
        public static void AddCursorAnimationCompletedHandler(DependencyObject element, EventHandler<NuiDragOverEventArgs2> handler)
        {
            AddHandler(element, CursorAnimationCompletedEvent, handler);
        }

        /// <summary>Occurs when a mouse cursor animation is completed.</summary>
        /// <param name="element">The object for which the event handler was registered.</param>
        /// <param name="handler">An instance of <see cref="NuiDragOverEventArgs2"/>.</param>
        public static void RemoveCursorAnimationCompletedHandler(DependencyObject element, EventHandler<NuiDragOverEventArgs2> handler)
        {
            RemoveHandler(element, CursorAnimationCompletedEvent, handler);
        }

        /// <summary>Occurs when a mouse cursor animation is completed.</summary>
        /// <param name="element">The object to which the handler is attached.</param>
        /// <param name="handler">An instance of <see cref="NuiDragOverEventArgs2"/>.</param>
        public static void AddPreviewCursorAnimationCompletedHandler(DependencyObject element, EventHandler<NuiDragOverEventArgs2> handler)
        {
            AddHandler(element, PreviewCursorAnimationCompletedEvent, handler);
        }

        /// <summary>Occurs when a mouse cursor animation is completed.</summary>
        /// <param name="element">The object for which the event handler was registered.</param>
        /// <param name="handler">An instance of <see cref="NuiDragOverEventArgs2"/>.</param>
        public static void RemovePreviewCursorAnimationCompletedHandler(DependencyObject element, EventHandler<NuiDragOverEventArgs2> handler)
        {
            RemoveHandler(element, PreviewCursorAnimationCompletedEvent, handler);
        }

        /// <summary>Constructs event arguments and raises the <see cref="NuiDragDrop.PreviewCursorAnimationCompletedEvent"/> event and then the <see cref="NuiDragDrop.CursorAnimationCompletedEvent"/> event.</summary>
        /// <param name="element">The visual element for which the drag or drag-over operation is occurring.</param>
        /// <param name="cursor">The visual element to be displayed at the current cursor position.</param>
        /// <returns>The event arguments.</returns>
        public static NuiDragOverEventArgs2 RaiseCursorAnimationCompletedEvents(UIElement element, DragCursor cursor)
        {
            // This is raised after a cursor animation ends, with the same preview-then-bubble
            // order as the other events.
            NuiDragOverEventArgs2 newEventArgs = new NuiDragOverEventArgs2(PreviewCursorAnimationCompletedEvent, element, cursor);
            element.RaiseEvent(newEventArgs);
            if(!newEventArgs.Handled)
            {
                newEventArgs.RoutedEvent = CursorAnimationCompletedEvent;
                element.RaiseEvent(newEventArgs);
            }
            return newEventArgs;
        }

        /// <summary>
        /// Routed event helper method.
        /// </summary>
        private static void AddHandler(DependencyObject element, RoutedEvent routedEvent, Delegate handler)
        {
            // Only UIElement and ContentElement can hold routed event handlers. Any other
            // DependencyObject is rejected with ArgumentOutOfRangeException rather than being
            // ignored.
            if(element == null)
                throw new ArgumentNullException("element");
            else if(element is UIElement)
                ((UIElement)element).AddHandler(routedEvent, handler);
            else if(element is ContentElement)
                ((ContentElement)element).AddHandler(routedEvent, handler);
            else
                throw new ArgumentOutOfRangeException("element");
        }

        /// <summary>
        /// Routed event helper method.
        /// </summary>
        private static void RemoveHandler(DependencyObject element, RoutedEvent routedEvent, Delegate handler)
        {
            // This uses the same type rules as AddHandler, so removing a handler from an
            // unsupported element throws instead of doing nothing.
            if(element == null)
                throw new ArgumentNullException("element");
            else if(element is UIElement)
                ((UIElement)element).RemoveHandler(routedEvent, handler);
            else if(element is ContentElement)
                ((ContentElement)element).RemoveHandler(routedEvent, handler);
            else
                throw new ArgumentOutOfRangeException("element");
        }

        #endregion Drag Canceled Members

        #region Drag Members

        /// <summary>Gets a value indicating whether the property <see cref="AllowDropProperty"/> is true for the specified element.</summary>
        /// <param name="element">The element for which the property should be retrieved.</param>
        /// <returns>True if the property <see cref="AllowDropProperty"/> is true for the specified element; otherwise false.</returns>
        public static bool GetAllowDrop(UIElement element)
        {
            if(element == null)
                throw new ArgumentNullException("element");
            // A null element throws above. Otherwise the stored value, or the false default, is
            // returned.
            return (bool)element.GetValue(AllowDropProperty);
        }

        /// <summary>Sets a value indicating whether the property <see cref="AllowDropProperty"/> is true for the specified element.</summary>
        /// <param name="element">The element for which the property should be set.</param>
        /// <param name="value">True to set the property on the element; otherwise false.</param>
        public static void SetAllowDrop(UIElement element, bool value)
        {
            if(element == null)
                throw new ArgumentNullException("element");
            // Setting false stores a local false value rather than clearing the property.
            element.SetValue(AllowDropProperty, value);
        }

        #endregion Drag Members

        #region Drag/drop members

        /// <summary>Initiates a drag-and-drop operation.</summary>
        /// <param name="cursor">The visual element to be displayed at the current cursor position during the drag-and-drop operation.</param>
        /// <param name="draggedVisual">The visual element for which the drag-and-drop operation is initiated.</param>
        /// <param name="inputDevices">The input devices that are generating input that initiates the drag-and-drop operation.</param>
        /// <param name="offset">The offset of the cursor visual relative to the cursor.</param>
        public static void BeginDragDrop(DragCursor cursor, FrameworkElement draggedVisual, IEnumerable<InputDevice> inputDevices, Vector offset)
        {
            //check args
            if(cursor == null)
                throw new ArgumentNullException("cursor");
            if(draggedVisual == null)
                throw new ArgumentNullException("draggedVisual");
            if(inputDevices == null)
                throw new ArgumentNullException("inputDevices");
            // The cursor visual must have no visual parent when the drag begins, because a visual
            // can have only one parent. A cursor still attached elsewhere is rejected here before
            // any state is built.
            if(VisualTreeHelper.GetParent(cursor) != null)
                throw new InvalidOperationException("CursorMustBeRemovedFromVisualTree");

            //create list of manipulators
            List<Manipulator> manipulators = new List<Manipulator>();
            // One Manipulator is created for each input device. An empty sequence is allowed and
            // produces an empty list.
            foreach(InputDevice inputDevice in inputDevices)
                manipulators.Add(new Manipulator(inputDevice));

            //get draggedVisual's window
            Window owner = WindowUtilities.GetWindow(draggedVisual);
            // The host is looked up per window, so the dragged element must already be in a
            // window's tree. An element that is detached or not yet loaded ends the drag with this
            // exception.
            if(owner == null)
            {
                //should never get here
                throw new InvalidOperationException("DraggedVisualMustBeDescendantOfWindow");
            }

            //get host for current thread/window
            NuiDragDropHost host = NuiDragDropHost.GetInstance(owner);

            //have the host begin drag/drop operation
            host.BeginDragDrop(cursor, draggedVisual, manipulators, offset);
        }

        private static void SetBinding(
            DependencyObject source,
            FrameworkElement target,
            string path,
            DependencyProperty targetProperty,
            object convertParameter,
            IValueConverter converter)
        {
            // The binding is TwoWay, so changes on the target are written back to the source path.
            // The converter must handle both directions.
            Binding binding = new Binding(path);
            binding.Source = source;
            binding.Mode = BindingMode.TwoWay;
            binding.Converter = converter;
            // The parameter is handed to the converter on every conversion in both directions.
            binding.ConverterParameter = convertParameter;
            target.SetBinding(targetProperty, binding);
        }

        #endregion Drag/drop members
    }
}
