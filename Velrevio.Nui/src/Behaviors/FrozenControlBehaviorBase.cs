/*
 * Base for behaviors that keep an element pinned while a ZoomScrollViewer scrolls, by moving a
 * translate transform. Subclasses compute _offset in ScrollChanged and copy it into _translate in
 * AdjustPosition. The base wires ScrollChanged to the scroll viewer and runs AdjustPosition on
 * every rendered frame through the weak tick manager. Once _detached is set, whether by a real
 * detach or by the element becoming hidden, that wiring is not restored.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Media;
using Velrevio.Nui.Advanced;

namespace Velrevio.Nui.Behaviors
{
    public abstract class FrozenControlBehaviorBase : Behavior<FrameworkElement>
    {
        /// <summary>
        /// Name passed to the ancestor lookup for the scroll viewer; RootControlName does the same
        /// for _rootControl.
        /// </summary>
        public static readonly DependencyProperty ScrollViewerNameProperty =
            DependencyProperty.Register("ScrollViewerName", typeof(string), typeof(FrozenControlBehaviorBase),
            new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty RootControlNameProperty =
            DependencyProperty.Register("RootControlName", typeof(string), typeof(FrozenControlBehaviorBase),
            new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Amount that some subclasses subtract from the scroll offset, divided by the scroll
        /// viewer's Zoom like the offset itself; defaults to 0.
        /// </summary>
        public static readonly DependencyProperty OffsetProperty =
            DependencyProperty.Register("Offset", typeof(int), typeof(FrozenControlBehaviorBase),
            new FrameworkPropertyMetadata(0));
        
        /// <summary>
        /// The per-frame handler is held weakly; the static Rendering event is left while the
        /// element is unloaded, so it does not keep a closed view alive.
        /// </summary>
        protected readonly WeakEventManager<EventArgs> _weakTickEventManager = new WeakEventManager<EventArgs>();
        protected readonly TranslateTransform _translate = new TranslateTransform();
        protected readonly TransformGroup group = new TransformGroup();
        protected bool _detached = false;
        protected ZoomScrollViewer _scrollViewer;
        protected FrameworkElement _rootControl;
        /// <summary>
        /// Written by ScrollChanged and read by AdjustPosition, so the translate changes on the
        /// next rendered frame rather than inside the scroll event.
        /// </summary>
        protected double _offset;

        public string ScrollViewerName
        {
            get { return (string) GetValue(ScrollViewerNameProperty); }
            set { SetValue(ScrollViewerNameProperty, value); }
        }

        public string RootControlName
        {
            get { return (string) GetValue(RootControlNameProperty); }
            set { SetValue(RootControlNameProperty, value); }
        }

        public int Offset
        {
            get { return (int)GetValue(OffsetProperty); }
            set { SetValue(OffsetProperty, value); }
        }

        protected abstract void AdjustPosition(object sender, EventArgs e);

        protected abstract void ScrollChanged(object sender, ScrollChangedEventArgs e);

        protected override void OnAttached()
        {
            base.OnAttached();

            // Rendering fires every frame, so the translate follows the scroll position before
            // each frame is drawn. Unloading the element leaves the event and loading joins it again.
            CompositionTarget.Rendering += CompositionTarget_Rendering;
            // Removing before adding keeps a single subscription. OnAttached has already
            // subscribed, so without the removal the first Loaded would register the handler twice
            // and raise the tick twice per frame.
            AssociatedObject.Loaded += (s, e) => { CompositionTarget.Rendering -= CompositionTarget_Rendering; if (!_detached) CompositionTarget.Rendering += CompositionTarget_Rendering; };
            AssociatedObject.Unloaded += (s, e) => CompositionTarget.Rendering -= CompositionTarget_Rendering;
            InitializeTranslate();
        }

        protected override void OnDetaching()
        {
            // This guard makes detaching run only once, since a hidden element calls it before the
            // framework detaches the behavior.
            if (_detached) return;
            
            base.OnDetaching();

            AssociatedObject.IsVisibleChanged -= AssociatedObject_IsVisibleChanged;
            CompositionTarget.Rendering -= CompositionTarget_Rendering;
            _weakTickEventManager.RemoveHandler(AdjustPosition);

            if (_scrollViewer != null) _scrollViewer.ScrollChanged -= ScrollChanged;
            _detached = true;
        }

        protected virtual void InitializeTranslate()
        {
            // Lookup is by name among ancestors. Before the element is placed in the visual tree
            // none is found, and the setup runs again once the element is loaded.
            _scrollViewer = DependencyObjectExtensions.TryFindParent<ZoomScrollViewer>(AssociatedObject, ScrollViewerName);
            // Returning here leaves the transform and ScrollChanged unset, so the element does not
            // move until a later lookup succeeds.
            if (_scrollViewer == null) { AssociatedObject.Loaded += InitializeOnLoad; return; }
            AssociatedObject.IsVisibleChanged += AssociatedObject_IsVisibleChanged;
            _scrollViewer.ScrollChanged += ScrollChanged;
            _weakTickEventManager.AddHandler(AdjustPosition);
            group.Children.Add(_translate);
            AssociatedObject.RenderTransform = group;
            _rootControl = DependencyObjectExtensions.TryFindParent<FrameworkElement>(AssociatedObject, RootControlName);
        }

        private void InitializeOnLoad(object sender, RoutedEventArgs e)
        {
            ((FrameworkElement)sender).Loaded -= InitializeOnLoad;
            if (!_detached) InitializeTranslate();
        }

        protected void CompositionTarget_Rendering(object sender, EventArgs e)
        {
            _weakTickEventManager.RaiseEvent(null, EventArgs.Empty);
        }

        protected virtual void AssociatedObject_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!AssociatedObject.IsVisible)
            {
                // Hiding the element ends the wiring through OnDetaching. Because _detached is
                // then set, showing or reloading the element does not restore tracking.
                OnDetaching();
            }
        }
    }
}
