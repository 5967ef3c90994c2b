/*
 * Lets mouse and touch input move, rotate and scale a content element hosted in a ScatterCanvas,
 * and animates it to a target placement on request. Class handlers track which pointers are
 * pressed on the item and raise it to the top. The capture overrides switch IsActive. WPF
 * manipulation events turn each delta into new Center, Orientation, Width and Height values,
 * limited by min/max sizes and the parent's bounds, and report them as Scatter routed events.
 * UpdatePositioning reads the rotate/translate pair in RenderTransform to publish ActualCenter,
 * ActualOrientation and ShadowVector. Move writes the same four properties on each
 * NuiDragDrop.AnimationTick until its end time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Velrevio.Nui.Input;

namespace Velrevio.Nui {
    /// <summary>
    /// The two visual states that the IsActive setter switches between.
    /// </summary>
    [TemplateVisualState(Name="Normal", GroupName="CommonStates")]
    [TemplateVisualState(Name="Active", GroupName="CommonStates")]
    public class ScatterViewItem : ContentControl {
        /// <summary>
        /// Runs once for the type. It picks up the ScatterViewItem theme style, centres the render
        /// transform origin, turns manipulation on by default and hooks the pointer class handlers.
        /// </summary>
        static ScatterViewItem() {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ScatterViewItem), new FrameworkPropertyMetadata(typeof(ScatterViewItem)));
            // With origin (0.5, 0.5), rotation and scale pivot about the item's middle until
            // UpdateActiveState moves the origin under the contacts.
            UIElement.RenderTransformOriginProperty.OverrideMetadata(typeof(ScatterViewItem), new PropertyMetadata(new Point(.5, .5)));
            // Manipulation defaults to on, so touch raises the manipulation events below without
            // any opt-in in markup.
            UIElement.IsManipulationEnabledProperty.OverrideMetadata(typeof(ScatterViewItem), new PropertyMetadata(true));
            AttachClassEventHandlers();
        }

        /// <summary>
        /// A new item starts flagged as needing a render update, with updates not suppressed.
        /// </summary>
        public ScatterViewItem() {
            renderUpdateNeeded = true;
            renderUpdateDisabled = false;
        }

        #region IsInertiaEnabled



        /// <summary>
        /// Read only in OnManipulationInertiaStarting. When false, the inertia behaviours are left
        /// as WPF supplies them and the event is not marked handled.
        /// </summary>
        public static readonly DependencyProperty IsInertiaEnabledProperty =
            DependencyProperty.Register("IsInertiaEnabled", typeof(bool), typeof(ScatterViewItem), new FrameworkPropertyMetadata(true));

        public bool IsInertiaEnabled {
            get { return (bool)GetValue(IsInertiaEnabledProperty); }
            set { SetValue(IsInertiaEnabledProperty, value); }
        }

        #endregion IsInertiaEnabled

        #region DecelerationRate



        /// <summary>
        /// Becomes DesiredDeceleration of the translation inertia, in WPF's inertia units of
        /// device-independent pixels per millisecond squared. Values pass through
        /// ValidateDecelerationRate.
        /// </summary>
        public static readonly DependencyProperty DecelerationRateProperty =
            DependencyProperty.Register("DecelerationRate", typeof(double), typeof(ScatterViewItem), new FrameworkPropertyMetadata(0.00096), new ValidateValueCallback(ValidateDecelerationRate));

        public double DecelerationRate {
            get { return (double)GetValue(DecelerationRateProperty); }
            set { SetValue(DecelerationRateProperty, value); }
        }

        #endregion DecelerationRate

        #region AngularDecelerationRate



        /// <summary>
        /// Becomes DesiredDeceleration of the rotation inertia. It shares the validator with
        /// DecelerationRate.
        /// </summary>
        public static readonly DependencyProperty AngularDecelerationRateProperty =
            DependencyProperty.Register("AngularDecelerationRate", typeof(double), typeof(ScatterViewItem), new FrameworkPropertyMetadata(0.00072), new ValidateValueCallback(ValidateDecelerationRate));

        public double AngularDecelerationRate {
            get { return (double)GetValue(AngularDecelerationRateProperty); }
            set { SetValue(AngularDecelerationRateProperty, value); }
        }

        /// <summary>
        /// Accepts NaN or any finite value above zero. It rejects 0, negatives, positive infinity
        /// and non-double values, so setting DecelerationRate to 0 makes SetValue throw
        /// ArgumentException.
        /// </summary>
        private static bool ValidateDecelerationRate(object value) {
            if (!(value is double))
                return false;
            double v = (double)value;
            return (double.IsNaN(v) || (v > 0.0 && !double.IsPositiveInfinity(v)));
        }

        #endregion

        #region CanMove
        /// <summary>
        /// When false, translation is dropped from the allowed modes, and OnManipulationDelta
        /// zeroes both the translation and the centre shift that rotation and scale would cause.
        /// </summary>
        public bool CanMove {
            get { return (bool)GetValue(CanMoveProperty); }
            set { SetValue(CanMoveProperty, value); }
        }

        /// <summary>
        /// The change callback pushes the new mode set into a manipulation that is already running.
        /// </summary>
        public static readonly DependencyProperty CanMoveProperty =
          DependencyProperty.Register("CanMove", typeof(bool), typeof(ScatterViewItem), new FrameworkPropertyMetadata(true, new PropertyChangedCallback(OnAllowedManipulationsChanged)));
        #endregion

        #region CanRotate
        /// <summary>
        /// When false, Rotate is left out of the modes and each delta's rotation is treated as 0.
        /// </summary>
        public bool CanRotate {
            get { return (bool)GetValue(CanRotateProperty); }
            set { SetValue(CanRotateProperty, value); }
        }

        public static readonly DependencyProperty CanRotateProperty =
          DependencyProperty.Register("CanRotate", typeof(bool), typeof(ScatterViewItem), new FrameworkPropertyMetadata(true, new PropertyChangedCallback(OnAllowedManipulationsChanged)));
        #endregion

        #region CanScale
        /// <summary>
        /// When false, Scale is left out of the modes and each delta's scale factor stays 1.
        /// </summary>
        public bool CanScale {
            get { return (bool)GetValue(CanScaleProperty); }
            set { SetValue(CanScaleProperty, value); }
        }

        public static readonly DependencyProperty CanScaleProperty =
          DependencyProperty.Register("CanScale", typeof(bool), typeof(ScatterViewItem), new FrameworkPropertyMetadata(true, new PropertyChangedCallback(OnAllowedManipulationsChanged)));
        #endregion

        #region EnableSingleContactRotate
        /// <summary>
        /// When false, UpdatePositioning hands the manipulation pivot a NaN centre instead of
        /// ActualCenter.
        /// </summary>
        public bool EnableSingleContactRotate {
            get { return (bool)GetValue(EnableSingleContactRotateProperty); }
            set { SetValue(EnableSingleContactRotateProperty, value); }
        }

        public static readonly DependencyProperty EnableSingleContactRotateProperty =
          DependencyProperty.Register("EnableSingleContactRotate", typeof(bool), typeof(ScatterViewItem), new FrameworkPropertyMetadata(true));
        #endregion

        /// <summary>
        /// Static change callback shared by CanMove, CanRotate and CanScale. It forwards to the
        /// instance method only when the target is a ScatterViewItem.
        /// </summary>
        private static void OnAllowedManipulationsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            ScatterViewItem i = d as ScatterViewItem;
            if (i != null)
                i.OnAllowedManipulationsChanged();
        }

        #region Center
        /// <summary>
        /// Reuses ScatterCanvas.CenterProperty as the same identifier, so either identifier reads
        /// and writes one stored value. A NaN component means no centre has been requested yet, and
        /// EnsureManipulationProperties then fills it from ActualCenter.
        /// </summary>
        public static readonly DependencyProperty CenterProperty = ScatterCanvas.CenterProperty.AddOwner(typeof(ScatterViewItem));
        public Point Center {
            get { return (Point)GetValue(CenterProperty); }
            set { SetValue(CenterProperty, value); }
        }
        #endregion

        #region Orientation
        /// <summary>
        /// Shares ScatterCanvas.OrientationProperty the same way. The value is in degrees, and NaN
        /// means unset until EnsureManipulationProperties copies ActualOrientation.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty = ScatterCanvas.OrientationProperty.AddOwner(typeof(ScatterViewItem));
        public double Orientation {
            get { return (double)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }
        #endregion

        #region ActualCenter
        /// <summary>
        /// Read-only and NaN until UpdatePositioning stores the item's transformed middle point,
        /// expressed through TransformToParent.
        /// </summary>
        private static readonly DependencyPropertyKey ActualCenterPropertyKey =
          DependencyProperty.RegisterReadOnly("ActualCenter", typeof(Point), typeof(ScatterViewItem), new FrameworkPropertyMetadata(new Point(double.NaN, double.NaN)));
        public static readonly DependencyProperty ActualCenterProperty = ActualCenterPropertyKey.DependencyProperty;
        public Point ActualCenter {
            get { return (Point)GetValue(ActualCenterProperty); }
        }
        #endregion

        #region ActualOrientation
        /// <summary>
        /// Read-only and NaN until UpdatePositioning stores the render rotation normalised into [0,
        /// 360).
        /// </summary>
        private static readonly DependencyPropertyKey ActualOrientationPropertyKey =
          DependencyProperty.RegisterReadOnly("ActualOrientation", typeof(double), typeof(ScatterViewItem), new FrameworkPropertyMetadata(double.NaN));
        public static readonly DependencyProperty ActualOrientationProperty = ActualOrientationPropertyKey.DependencyProperty;
        public double ActualOrientation {
            get { return (double)GetValue(ActualOrientationProperty); }
        }
        #endregion

        #region IsActive
        /// <summary>
        /// AffectsParentArrange makes the parent arrange again on each change.
        /// OnIsActivativeChanged then updates the topmost state and raises Activated or
        /// Deactivated.
        /// </summary>
        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.Register("IsActive", typeof(bool), typeof(ScatterViewItem), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsParentArrange, OnIsActivativeChanged));
        public bool IsActive {
            get { return (bool)GetValue(IsActiveProperty); }
            // The visual state is switched before the value is stored. Only this CLR setter
            // switches it; a direct SetValue or a binding changes IsActive without a GoToState
            // call.
            set {
                if(value)
                    VisualStateManager.GoToState(this, "Active", true);
                else
                    VisualStateManager.GoToState(this, "Normal", true);
                SetValue(IsActiveProperty, value); }
        }
        #endregion

        #region IsTopmostOnActivation
        /// <summary>
        /// Default true. It gates the BringToTop on the first pointer down and all of
        /// UpdateTopmostState.
        /// </summary>
        public static readonly DependencyProperty IsTopmostOnActivationProperty =
            DependencyProperty.Register("IsTopmostOnActivation", typeof(bool), typeof(ScatterViewItem), new FrameworkPropertyMetadata(true));
        public bool IsTopmostOnActivation {
            get { return (bool)GetValue(IsTopmostOnActivationProperty); }
            set { SetValue(IsTopmostOnActivationProperty, value); }
        }
        #endregion

        #region StaysActive
        /// <summary>
        /// When true, losing every capture leaves IsActive set. Each change re-runs
        /// UpdateActiveState, so clearing it while nothing is captured deactivates the item at
        /// once.
        /// </summary>
        public static readonly DependencyProperty StaysActiveProperty =
            DependencyProperty.Register("StaysActive", typeof(bool), typeof(ScatterViewItem), new FrameworkPropertyMetadata(false, new PropertyChangedCallback(OnStaysActiveChanged)));
        public bool StaysActive {
            get { return (bool)GetValue(StaysActiveProperty); }
            set { SetValue(StaysActiveProperty, value); }
        }
        #endregion

        #region Z-Index
        /// <summary>
        /// The same identifier as Panel.ZIndexProperty, so this wrapper reads and writes the value
        /// Panel uses to order children.
        /// </summary>
        public static readonly DependencyProperty ZIndexProperty = Panel.ZIndexProperty.AddOwner(typeof(ScatterViewItem));
        public int ZIndex {
            get { return (int)GetValue(ZIndexProperty); }
            set { SetValue(ZIndexProperty, value); }
        }
        #endregion

        #region ShowsActivationEffects
        public static readonly DependencyProperty ShowsActivationEffectsProperty =
            DependencyProperty.Register("ShowsActivationEffects", typeof(bool), typeof(ScatterViewItem), new FrameworkPropertyMetadata(true));
        public bool ShowsActivationEffects {
            get { return (bool)GetValue(ShowsActivationEffectsProperty); }
            set { SetValue(ShowsActivationEffectsProperty, value); }
        }
        #endregion

        #region ShadowVector
        /// <summary>
        /// Written by UpdatePositioning as the vector from the item's centre to the parent's
        /// centre, turned by the negative orientation into the item's own frame.
        /// </summary>
        private static readonly DependencyPropertyKey ShadowVectorPropertyKey =
          DependencyProperty.RegisterReadOnly("ShadowVector", typeof(Vector), typeof(ScatterViewItem), new FrameworkPropertyMetadata(new Vector(0, 0)));
        public static readonly DependencyProperty ShadowVectorProperty = ShadowVectorPropertyKey.DependencyProperty;
        public Vector ShadowVector {
            get { return (Vector)GetValue(ShadowVectorProperty); }
        }
        #endregion

        #region Activated/Deactivated Routed Events
        /// <summary>
        /// Raised from OnIsActivativeChanged when IsActive turns true, then bubbles up the tree.
        /// </summary>
        public static readonly RoutedEvent ActivatedEvent =
          EventManager.RegisterRoutedEvent("Activated", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ScatterViewItem));
        public event RoutedEventHandler Activated {
            add { AddHandler(ActivatedEvent, value); }
            remove { RemoveHandler(ActivatedEvent, value); }
        }

        /// <summary>
        /// Raised from OnIsActivativeChanged when IsActive turns false.
        /// </summary>
        public static readonly RoutedEvent DeactivatedEvent =
          EventManager.RegisterRoutedEvent("Deactivated", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ScatterViewItem));
        public event RoutedEventHandler Deactivated {
            add { AddHandler(DeactivatedEvent, value); }
            remove { RemoveHandler(DeactivatedEvent, value); }
        }

        /// <summary>
        /// An override must call base or RaiseEvent itself, or the routed event is never raised.
        /// </summary>
        protected virtual void OnActivated(RoutedEventArgs e) {
            RaiseEvent(e);
        }

        protected virtual void OnDeactivated(RoutedEventArgs e) {
            RaiseEvent(e);
        }
        #endregion

        #region IsCaptured
        /// <summary>
        /// Counts touches captured by this element or any descendant. UpdateActiveState uses a
        /// narrower test: touches captured by this element itself, or the mouse captured by it.
        /// </summary>
        public bool IsCaptured {
            get {
                return (
                  IsMouseCaptured || this.TouchesCapturedWithin.Count() > 0
                );
            }
        }
        #endregion

        #region Render Update Management
        /// <summary>
        /// Set true by the constructor, by MeasureOverride inside a ScatterCanvas, by an IsActive
        /// change and by EnsureManipulationProperties. It is cleared only through the internal
        /// setter.
        /// </summary>
        bool renderUpdateNeeded;
        /// <summary>
        /// True only while OnManipulationDelta writes Orientation, Width, Height and Center. A
        /// finally block clears it even if one of those writes throws.
        /// </summary>
        bool renderUpdateDisabled;
        internal bool RenderUpdateNeeded {
            get { return renderUpdateNeeded; }
            set { renderUpdateNeeded = value; }
        }

        internal bool RenderUpdateDisabled {
            get { return renderUpdateDisabled; }
        }
        #endregion

        #region Manipulation Management
        /// <summary>
        /// Ids of the pointers currently pressed on the item: -1 for the mouse, TouchDevice.Id for
        /// each touch. Duplicates are never stored, and the count drives UpdateTopmostState.
        /// </summary>
        private List<int> manipulatorsWithin = new List<int>();
        /// <summary>
        /// The single manipulator created on mouse capture and dropped on capture loss; null when
        /// the mouse isn't driving a manipulation.
        /// </summary>
        private MouseManipulator mouseManipulator = null;

        // cached orientation to determine if we need to
        // update rendering rects
        double cachedOrientation = double.NaN;
        /// <summary>
        /// NaN until measured. An explicit Width or Height overwrites its dimension on every
        /// measure inside a ScatterCanvas; otherwise the first child's desired size fills a NaN
        /// dimension once and then sticks.
        /// </summary>
        Size preferredSize = new Size(double.NaN, double.NaN);
        /// <summary>
        /// True only for the duration of CancelManipulation. It is passed into
        /// ScatterManipulationCompletedEventArgs, so a completion raised during that call is
        /// reported as cancelled.
        /// </summary>
        bool cancellingManipulation = false;

        // topmost indication for dirty tracking
        bool isTopmost;
        /// <summary>
        /// Whether UpdateTopmostState last brought the item to the top and has not yet sent it back
        /// above the inactive items.
        /// </summary>
        internal bool IsTopmost {
            get { return isTopmost; }
        }

        /// <summary>
        /// Maps the three flags onto WPF modes. CanMove alone gives TranslateX | TranslateY, and
        /// all three false give None.
        /// </summary>
        private ManipulationModes GetAllowedManipulations() {
            ManipulationModes modes = ManipulationModes.None;
            if (CanMove) {
                modes |= ManipulationModes.TranslateX;
                modes |= ManipulationModes.TranslateY;
            }
            if (CanRotate) {
                modes |= ManipulationModes.Rotate;
            }
            if (CanScale) {
                modes |= ManipulationModes.Scale;
            }
            return modes;
        }

        /// <summary>
        /// Only a running manipulation is retargeted here. A new one picks its modes up in
        /// OnManipulationStarting.
        /// </summary>
        private void OnAllowedManipulationsChanged() {
            if (Manipulation.IsManipulationActive(this)) {
                ManipulationModes currentMode = Manipulation.GetManipulationMode(this);
                ManipulationModes modes = GetAllowedManipulations();
                Manipulation.SetManipulationMode(this, modes); 
                
            }
        }
        #endregion

        #region Activation Management
        /// <summary>
        /// Every handler is registered with handledEventsToo true, so pointer bookkeeping still
        /// runs when a child inside the item marks the event handled.
        /// </summary>
        private static void AttachClassEventHandlers() {
            EventManager.RegisterClassHandler(typeof(ScatterViewItem),
              Mouse.PreviewMouseDownEvent, new MouseButtonEventHandler(HandlePreviewMouseDown), true);
            EventManager.RegisterClassHandler(typeof(ScatterViewItem),
              Mouse.PreviewMouseUpEvent, new MouseButtonEventHandler(HandlePreviewMouseUp), true);
            EventManager.RegisterClassHandler(typeof(ScatterViewItem),
              Mouse.MouseLeaveEvent, new MouseEventHandler(HandleMouseLeave), true);

            EventManager.RegisterClassHandler(typeof(ScatterViewItem),
              UIElement.PreviewTouchDownEvent, new EventHandler<TouchEventArgs>(HandlePreviewContactDown), true);
            EventManager.RegisterClassHandler(typeof(ScatterViewItem),
              UIElement.PreviewTouchUpEvent, new EventHandler<TouchEventArgs>(HandlePreviewContactUp), true);
            EventManager.RegisterClassHandler(typeof(ScatterViewItem),
              UIElement.TouchLeaveEvent, new EventHandler<TouchEventArgs>(HandleContactLeave), true);
        }

        /// <summary>
        /// The BringToTop check runs before AddManipulator, so it fires only when the mouse is the
        /// first pointer on an item that has none.
        /// </summary>
        private static void HandlePreviewMouseDown(object sender, MouseButtonEventArgs e) {
            ScatterViewItem item = sender as ScatterViewItem;
            if (item != null) {
                if(item.manipulatorsWithin.Count == 0 && item.IsTopmostOnActivation)
                    item.BringToTop();
                item.AddManipulator(-1);
            }
        }

        /// <summary>
        /// Removing -1 when the mouse isn't tracked does nothing, so a stray up event is harmless.
        /// </summary>
        private static void HandlePreviewMouseUp(object sender, MouseButtonEventArgs e) {
            ScatterViewItem item = sender as ScatterViewItem;
            if (item != null) {
                item.RemoveManipulator(-1);
            }
        }

        /// <summary>
        /// Leaving the item counts as a release for the mouse entry.
        /// </summary>
        private static void HandleMouseLeave(object sender, MouseEventArgs e) {
            ScatterViewItem item = sender as ScatterViewItem;
            if (item != null) {
                item.RemoveManipulator(-1);
            }
        }

        /// <summary>
        /// Same flow as the mouse down handler, keyed by the touch device's id.
        /// </summary>
        private static void HandlePreviewContactDown(object sender, TouchEventArgs e) {
            ScatterViewItem item = sender as ScatterViewItem;
            if (item != null) {
                if(item.manipulatorsWithin.Count == 0 && item.IsTopmostOnActivation)
                    item.BringToTop();
                item.AddManipulator(e.TouchDevice.Id);
            }
        }

        /// <summary>
        /// A touch lift drops that touch's id.
        /// </summary>
        private static void HandlePreviewContactUp(object sender, TouchEventArgs e) {
            ScatterViewItem item = sender as ScatterViewItem;
            if (item != null) {
                item.RemoveManipulator(e.TouchDevice.Id);
            }
        }

        /// <summary>
        /// A touch sliding off the item drops its id just like a lift.
        /// </summary>
        private static void HandleContactLeave(object sender, TouchEventArgs e) {
            ScatterViewItem item = sender as ScatterViewItem;
            if (item != null) {
                item.RemoveManipulator(e.TouchDevice.Id);
            }
        }

        /// <summary>
        /// Ignores an id already present, so repeated downs from one pointer can't inflate the
        /// count. The topmost state is re-evaluated only when the list changes.
        /// </summary>
        private void AddManipulator(int id) {
            if (!manipulatorsWithin.Contains(id)) {
                manipulatorsWithin.Add(id);
                UpdateTopmostState();
            }
        }

        /// <summary>
        /// Re-evaluates the topmost state only if the id was actually present.
        /// </summary>
        private void RemoveManipulator(int id) {
            if (manipulatorsWithin.Contains(id)) {
                manipulatorsWithin.Remove(id);
                UpdateTopmostState();
            }
        }

        /// <summary>
        /// Does nothing unless the visual parent is a ScatterCanvas.
        /// </summary>
        public void BringToTop() {
            ScatterCanvas scatter = VisualParent as ScatterCanvas;
            if (scatter != null)
                scatter.BringToTop(this);
        }

        /// <summary>
        /// Does nothing unless the visual parent is a ScatterCanvas.
        /// </summary>
        public void BringAboveInactive() {
            ScatterCanvas scatter = VisualParent as ScatterCanvas;
            if (scatter != null)
                scatter.BringAboveInactive(this);
        }

        /// <summary>
        /// Example: the first touch makes the count 1, so shouldBeTopmost is true while isTopmost
        /// is false; BringToTop runs and the flag is set. When the last pointer lifts and IsActive
        /// is false, the item goes back above the inactive items. With IsTopmostOnActivation false
        /// nothing changes, the flag included.
        /// </summary>
        private void UpdateTopmostState() {
            if (IsTopmostOnActivation) {
                bool shouldBeTopmost = (manipulatorsWithin.Count > 0 || IsActive);
                if (shouldBeTopmost && !isTopmost) {
                    BringToTop();
                    isTopmost = true;
                }
                else
                    if (!shouldBeTopmost && isTopmost) {
                        // The flag is cleared before BringAboveInactive, so IsTopmost already
                        // reads false during that call.
                        isTopmost = false;
                        BringAboveInactive();
                    }
            }
        }

        /// <summary>
        /// Decides activation only from captures held by this element itself, so a capture held by
        /// a child does not activate it.
        /// </summary>
        private void UpdateActiveState() {
            bool isCaptured = (TouchesCaptured.Count() > 0 || Mouse.Captured == this);
            // becoming active
            if (isCaptured && !IsActive) {
                // The IsActive change callback runs synchronously here, before the origin below is
                // moved.
                IsActive = true;

                // update the render transform origin if possible
                if (    !double.IsNaN(ActualWidth) && !double.IsNaN(ActualHeight)
                    && !MathUtilities.IsZero(ActualWidth) && !MathUtilities.IsZero(ActualHeight)) {

                    // Moves the transform origin to the contact average as fractions of the size.
                    // Example: a 200×100 item touched at (150, 25) gets origin (0.75, 0.25), so
                    // rotation and scale pivot under the finger.
                    Point contactsCenter = GetContactsCenter();
                    if (MathUtilities.IsPointValid(contactsCenter))
                        RenderTransformOrigin = contactsCenter;
                }
            }
            else
                // going inactive
                if (!isCaptured && IsActive && !StaysActive) {
                    // Deactivates only when nothing is captured and StaysActive is false.
                    IsActive = false;
                }
        }

        /// <summary>
        /// Order: topmost state first, which sees the new IsActive, then the Activated or
        /// Deactivated event, then the render flag.
        /// </summary>
        private static void OnIsActivativeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            ScatterViewItem item = d as ScatterViewItem;
            if (item != null) {
                item.UpdateTopmostState();
                if ((bool)e.NewValue) {
                    RoutedEventArgs newEventArgs = new RoutedEventArgs(ActivatedEvent);
                    item.OnActivated(newEventArgs);
                }
                else {
                    RoutedEventArgs newEventArgs = new RoutedEventArgs(DeactivatedEvent);
                    item.OnDeactivated(newEventArgs);
                }
                item.RenderUpdateNeeded = true;
            }
        }

        /// <summary>
        /// Re-checks activation at once, so switching StaysActive off after release deactivates the
        /// item.
        /// </summary>
        private static void OnStaysActiveChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            ScatterViewItem item = d as ScatterViewItem;
            if (item != null)
                item.UpdateActiveState();
        }

        /// <summary>
        /// GotTouchCapture bubbles, so this also fires when a child captures a touch. Activation is
        /// re-evaluated only when the capture went to this element.
        /// </summary>
        protected override void OnGotTouchCapture(TouchEventArgs e) {
            if (e.TouchDevice.Captured == this) {
                UpdateActiveState();
            }

            base.OnGotTouchCapture(e);
        }

        /// <summary>
        /// Any touch capture loss re-evaluates activation. UpdateActiveState itself checks what is
        /// still captured.
        /// </summary>
        protected override void OnLostTouchCapture(TouchEventArgs e) {
            UpdateActiveState();
            base.OnLostTouchCapture(e);
        }

        /// <summary>
        /// Only the left button captures the mouse. Marking the event handled stops the press from
        /// bubbling past the item.
        /// </summary>
        protected override void OnMouseDown(MouseButtonEventArgs e) {
            if (e.ChangedButton == MouseButton.Left) {
                CaptureMouse();
                e.Handled = true;
            }
            base.OnMouseDown(e);
        }

        /// <summary>
        /// Releases only a capture this element holds, and only for the left button.
        /// </summary>
        protected override void OnMouseUp(MouseButtonEventArgs e) {
            if (e.ChangedButton == MouseButton.Left && Mouse.Captured == this) {
                ReleaseMouseCapture();
                e.Handled = true;
            }
            base.OnMouseUp(e);
        }

        /// <summary>
        /// GotMouseCapture bubbles as well, so everything here runs only when this element holds
        /// the capture. A second capture while a manipulator exists only re-evaluates activation.
        /// </summary>
        protected override void OnGotMouseCapture(MouseEventArgs e) {
            if (Mouse.Captured == this) {
                UpdateActiveState();
                if (mouseManipulator != null) {
                    e.Handled = true;
                    return;
                }
                // The mouse gets a manipulator attached to the capturing source and registered
                // through Manipulation.AddManipulator, so it feeds the same manipulation events as
                // touch.
                mouseManipulator = new MouseManipulator(e.Device as MouseDevice);
                mouseManipulator.Attach(e.OriginalSource as UIElement);
                Manipulation.AddManipulator(e.OriginalSource as UIElement, mouseManipulator);

                e.Handled = true;
            }
            base.OnGotMouseCapture(e);
        }

        /// <summary>
        /// Activation is re-evaluated first. Then the manipulator, if any, is unregistered,
        /// detached and cleared, so the next capture builds a fresh one.
        /// </summary>
        protected override void OnLostMouseCapture(MouseEventArgs e) {
            UpdateActiveState();

            if (mouseManipulator != null) {
                Manipulation.RemoveManipulator(e.OriginalSource as UIElement, mouseManipulator);
                mouseManipulator.Detach(e.OriginalSource as UIElement);
                mouseManipulator = null;

                e.Handled = true;
            }
            base.OnLostMouseCapture(e);
        }

        /// <summary>
        /// Averages the touches captured by this element and, if this element holds the mouse
        /// capture, the mouse position, all in local coordinates. Each axis is divided by the size
        /// to give a fraction. Example: touches at (40, 20) and (120, 60) on a 160×80 item give
        /// (0.5, 0.5). With no contacts it returns (NaN, NaN).
        /// </summary>
        Point GetContactsCenter() {
            double x = 0, y = 0;
            int count = 0;
            // go through all the touch devices
            foreach (TouchDevice device in this.TouchesCaptured) {
                Point p = device.GetTouchPoint(this).Position;
                x += p.X;
                y += p.Y;
                ++count;
            }
            if (Mouse.Captured == this) {
                Point p = Mouse.GetPosition(this);
                x += p.X;
                y += p.Y;
                ++count;
            }
            if (count > 0)
                return new Point(x / count / ActualWidth, y / count / ActualHeight);
            else
                return new Point(double.NaN, double.NaN);
        }

        /// <summary>
        /// Passes a zero offset, so the result is only the correction ConstrainToBounds needs,
        /// added to ActualCenter. It does nothing without a ScatterCanvas parent or with
        /// ActualCenter or ActualOrientation still unset.
        /// </summary>
        public void BringIntoBounds() {
            ScatterCanvas parent = VisualParent as ScatterCanvas;
            if (    parent != null
                 && MathUtilities.IsPointValid(ActualCenter)
                 && MathUtilities.IsFiniteAndReal(ActualOrientation)) {
                Vector offset = ConstrainToBounds(new Vector(0, 0));
                Center = ActualCenter + offset;
            }
        }

        /// <summary>
        /// Turns a requested scale factor into one that keeps the scaled RenderSize within the
        /// min/max limits. Width is checked first and height last, so height wins when they
        /// conflict. Example: size 200×100, factor 0.4, MinWidth 100; the width would be 80, so the
        /// factor becomes 0.5. Default MaxWidth is infinite and is skipped.
        /// </summary>
        double ConstrainScale(double desiredScale) {
            // A factor of 1, within MathUtilities tolerance, is returned unchanged without any
            // limit checks.
            if (MathUtilities.IsZero(desiredScale - 1))
                return desiredScale;
            Size size = RenderSize;
            double desiredWidth = size.Width * desiredScale;
            if (     MathUtilities.IsFiniteAndReal(MinWidth)
                  && MinWidth > desiredWidth) {
                desiredScale = MinWidth / size.Width;
            }
            if (     MathUtilities.IsFiniteAndReal(MaxWidth)
                  && MaxWidth < desiredWidth) {
                desiredScale = MaxWidth / size.Width;
            }
            // The height check uses the factor as already revised by the width limits.
            double desiredHeight = size.Height * desiredScale;
            if (     MathUtilities.IsFiniteAndReal(MinHeight)
                  && MinHeight > desiredHeight) {
                desiredScale = MinHeight / size.Height;
            }
            if (     MathUtilities.IsFiniteAndReal(MaxHeight)
                  && MaxHeight < desiredHeight) {
                desiredScale = MaxHeight / size.Height;
            }

            return desiredScale;
        }

        /// <summary>
        /// At least this many units of the item's bounds must stay over the parent along each axis.
        /// </summary>
        const double ENSURE_VISIBLE = 48;
        /// <summary>
        /// Adjusts a proposed move so the item stays visible. Example: with the parent 800 wide and
        /// the moved bounds starting at x 780, only 20 units remain, so xCorrect is 20 − 48 = −28
        /// and the left edge lands at 752. Returns the offset unchanged when the parent's
        /// KeepItemsInBounds is false.
        /// </summary>
        Vector ConstrainToBounds(Vector desiredOffset) {
            if (!ScatterCanvas.GetKeepItemsInBounds(this))
                return desiredOffset;
            ScatterCanvas parent = VisualParent as ScatterCanvas;
            Rect bounds = GetBounds();
            bounds.Offset(desiredOffset);
            // The parent rectangle starts at (0, 0) and takes its size from the parent's
            // RenderSize.
            Rect parentBounds = new Rect(new Point(0, 0), parent.RenderSize);

            double xCorrect = 0, yCorrect = 0;
            // correct to ensure visibility
            if (parentBounds.Right - bounds.Left < ENSURE_VISIBLE)
                xCorrect = parentBounds.Right - bounds.Left - ENSURE_VISIBLE;
            if (parentBounds.Bottom - bounds.Top < ENSURE_VISIBLE)
                yCorrect = parentBounds.Bottom - bounds.Top - ENSURE_VISIBLE;
            // The far-side tests subtract, so a shortfall on the left or top pushes the item
            // positively. Example: a right edge at 30 gives 30 − 48 = −18, and subtracting that
            // adds 18.
            if (bounds.Right - parentBounds.Left < ENSURE_VISIBLE)
                xCorrect -= bounds.Right - parentBounds.Left - ENSURE_VISIBLE;
            if (bounds.Bottom - parentBounds.Top < ENSURE_VISIBLE)
                yCorrect -= bounds.Bottom - parentBounds.Top - ENSURE_VISIBLE;
            Vector correction = new Vector(xCorrect, yCorrect);

            return desiredOffset + correction;
        }
        #endregion

        #region Update Positioning
        /// <summary>
        /// Publishes the actual placement after layout. Orientation comes from the render
        /// transform; the centre is recomputed when the orientation or bounds changed; the pivot is
        /// refreshed during a manipulation; the shadow vector is recomputed last. It returns early
        /// without a ScatterCanvas parent.
        /// </summary>
        internal void UpdatePositioning(Size parentSize) {

            ScatterCanvas parent = VisualParent as ScatterCanvas;
            if (parent == null)
                return;
            bool modified = false;
            // % keeps the sign, so −30 stays −30 and the next step turns it into 330.
            double normalizedOrientation = GetRenderOrientation() % 360.0;
            if (normalizedOrientation < 0.0)
                normalizedOrientation += 360.0;
            // cachedOrientation starts as NaN, and NaN never compares equal, so the first call
            // always writes ActualOrientation.
            if (normalizedOrientation != cachedOrientation) {
                SetValue(ActualOrientationPropertyKey, normalizedOrientation);
                modified = true;
                cachedOrientation = normalizedOrientation;
            }
            Rect layoutRect = GetBounds();
            // A new orientation forces a new centre even when the bounds happen to match the
            // cached rectangle.
            if (modified || layoutRect != cachedLayoutRect) {
                // The centre is the item's layout middle pushed through TransformToParent.
                Point newCenter = TranslatePointToParent(new Point(ActualWidth * .5, ActualHeight * .5));
                SetValue(ActualCenterPropertyKey, newCenter);
                modified = true;
                cachedLayoutRect = layoutRect;
            }

            if (modified && Manipulation.IsManipulationActive(this)) {
                // The pivot radius is half the larger side and never below 1. Example: a 300×120
                // item gets 150.
                double pivotRadius = Math.Max(1.0, Math.Max(ActualWidth, ActualHeight) / 2.0);
                Point rotationCenter = ActualCenter;
                if (!EnableSingleContactRotate)
                    rotationCenter = new Point(double.NaN, double.NaN);
                Manipulation.SetManipulationPivot(this, new ManipulationPivot(rotationCenter, pivotRadius));
            }

            if (modified) {
                // Example: parent 1000×800 and ActualCenter (700, 400) give (−200, 0) before
                // rotation. The vector is then rotated by −ActualOrientation into the item's
                // frame.
                Vector newShadowVector = new Point(parentSize.Width / 2.0, parentSize.Height / 2.0) - ActualCenter;
                newShadowVector = MathUtilities.Rotate(newShadowVector, -ActualOrientation);
                SetValue(ShadowVectorPropertyKey, newShadowVector);
            }
        }
        #endregion

        #region Layout Management
        /// <summary>
        /// Outside a ScatterCanvas this is a plain ContentControl measure. Inside one, explicit
        /// Width and Height win, a missing dimension measures the child with the available space,
        /// the child's desired size fills what is still unknown, and the result is clamped to the
        /// min/max limits.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize) {
            if (!(VisualParent is ScatterCanvas))
                return base.MeasureOverride(availableSize);
            renderUpdateNeeded = true;
            if (!double.IsNaN(Width))
                preferredSize.Width = Width;
            if (!double.IsNaN(Height))
                preferredSize.Height = Height;
            // Only the first visual child is measured. With none, the result comes from the
            // explicit sizes alone.
            if (VisualChildrenCount > 0) {
                UIElement child = GetVisualChild(0) as UIElement;
                if (child != null) {
                    // use whatever size was specified, else use whatever the parent
                    // requests, the infinite measure case will be handled below
                    Size measureSize = preferredSize;
                    if (double.IsNaN(measureSize.Width))
                        measureSize.Width = availableSize.Width;
                    if (double.IsNaN(measureSize.Height))
                        measureSize.Height = availableSize.Height;
                    if (double.IsNaN(measureSize.Width))
                        measureSize.Width = availableSize.Width;
                    if (double.IsNaN(measureSize.Height))
                        measureSize.Height = availableSize.Height;
                    // The measure size is clamped, so the child is never offered more than
                    // MaxWidth or MaxHeight or less than the minimums.
                    measureSize = ConstrainToMinMax(measureSize);

                    child.Measure(measureSize);
                    if (double.IsNaN(preferredSize.Width))
                        preferredSize.Width = child.DesiredSize.Width;
                    if (double.IsNaN(preferredSize.Height))
                        preferredSize.Height = child.DesiredSize.Height;
                }
            }
            // An infinite dimension is reported as 0, because WPF rejects an infinite size
            // returned from measure.
            Size resultSize = ConstrainToMinMax(preferredSize);
            if (double.IsInfinity(resultSize.Width))
                resultSize.Width = 0;
            if (double.IsInfinity(resultSize.Height))
                resultSize.Height = 0;
            return resultSize;
        }

        /// <summary>
        /// The explicit size, falling back to the measured preferredSize, then clamped. It stays
        /// NaN in any dimension that neither source has filled.
        /// </summary>
        internal Size RequiredSize {
            get {
                Size size = new Size(Width, Height);
                if (double.IsNaN(size.Width))
                    size.Width = preferredSize.Width;
                if (double.IsNaN(size.Height))
                    size.Height = preferredSize.Height;
                size = ConstrainToMinMax(size);
                return size;
            }
        }

        /// <summary>
        /// Max is applied after Min, so MinWidth wins when it exceeds MaxWidth. Example: MinWidth
        /// 100, MaxWidth 80 and width 90 give 100. A NaN size passes through unchanged, because
        /// Math.Min and Math.Max return NaN.
        /// </summary>
        Size ConstrainToMinMax(Size size) {
            size.Width = Math.Max(MinWidth, Math.Min(MaxWidth, size.Width));
            size.Height = Math.Max(MinHeight, Math.Min(MaxHeight, size.Height));
            return size;
        }

        /// <summary>
        /// A change to any of the six size properties makes a ScatterCanvas parent measure again.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e) {
            base.OnPropertyChanged(e);

            // remeasure the parent when size properties change
            if (   e.Property == WidthProperty
                || e.Property == MinWidthProperty
                || e.Property == MaxWidthProperty
                || e.Property == HeightProperty
                || e.Property == MinHeightProperty
                || e.Property == MaxHeightProperty) {
                ScatterCanvas parent = System.Windows.Media.VisualTreeHelper.GetParent(this) as ScatterCanvas;
                if (parent != null)
                    parent.InvalidateMeasure();
            }
        }
        #endregion

        /// <summary>
        /// Pins the four requested properties to concrete values before deltas are applied to them.
        /// Any missing actual value first forces a synchronous layout pass with the render flag
        /// set. Without this, Width *= delta_s or Center += delta_t on a NaN value would stay NaN.
        /// </summary>
        private void EnsureManipulationProperties() {
            #region check for whether we need to update
            if (    double.IsNaN(ActualCenter.X) || double.IsNaN(ActualCenter.Y)
                 || double.IsNaN(ActualOrientation)
                 || double.IsNaN(ActualWidth) || double.IsNaN(ActualHeight)) {
                renderUpdateNeeded = true;
                UpdateLayout();
            }
            #endregion
            if (double.IsNaN(Width)) {
                Width = ActualWidth;
            }
            if (double.IsNaN(Height)) {
                Height = ActualHeight;
            }
            if (double.IsNaN(Orientation)) {
                Orientation = ActualOrientation;
            }
            if (double.IsNaN(Center.X) || double.IsNaN(Center.Y)) {
                Center = ActualCenter;
            }
        }

        #region Manipulation Event Overrides
        /// <summary>
        /// The parent serves as manipulation container, so a running manipulation is completed
        /// whenever the item changes parent.
        /// </summary>
        protected override void OnVisualParentChanged(DependencyObject oldParent) {
            if (Manipulation.IsManipulationActive(this))
                Manipulation.CompleteManipulation(this);
            base.OnVisualParentChanged(oldParent);
        }

        /// <summary>
        /// Inside a ScatterCanvas the modes come from the Can* flags, one finger can manipulate,
        /// and the parent becomes the container. Deltas are then in parent coordinates, the same
        /// space as Center.
        /// </summary>
        protected override void OnManipulationStarting(ManipulationStartingEventArgs e) {
            if (!(VisualParent is ScatterCanvas)) {
                base.OnManipulationStarting(e);
                return;
            }
            e.Mode = GetAllowedManipulations();
            e.IsSingleTouchEnabled = true;
            e.ManipulationContainer = (VisualParent as UIElement);
            e.Handled = true;

            base.OnManipulationStarting(e);
        }

        /// <summary>
        /// Snapshots taken in OnManipulationStarted. OnManipulationCompleted measures the whole
        /// gesture's totals against them.
        /// </summary>
        double initialWidth, initialHeight, initialOrientation;
        Point initialCenter;
        /// <summary>
        /// The origin of the most recent applied delta, or of the start. It is reported as the
        /// origin of the completed event.
        /// </summary>
        Point lastOrigin;
        /// <summary>
        /// EnsureManipulationProperties runs before the snapshot, so the initial values are
        /// concrete numbers, not NaN.
        /// </summary>
        protected override void OnManipulationStarted(ManipulationStartedEventArgs e) {
            if (!(VisualParent is ScatterCanvas)) {
                base.OnManipulationStarted(e);
                return;
            }
            EnsureManipulationProperties();
            initialCenter = this.Center;
            initialWidth = this.Width;
            initialHeight = this.Height;
            initialOrientation = this.Orientation;
            lastOrigin = e.ManipulationOrigin;

            ScatterManipulationStartedEventArgs newEventArgs = new ScatterManipulationStartedEventArgs(this, e.ManipulationOrigin);
            RaiseEvent(newEventArgs);
            e.Handled = true;

            base.OnManipulationStarted(e);
        }

        /// <summary>
        /// The origin of the last delta that passed the change test. Completion resets it to NaN,
        /// so the first delta of the next gesture always passes that test.
        /// </summary>
        Point lastManipulationOrigin;
        protected override void OnManipulationDelta(ManipulationDeltaEventArgs e) {
            if (!(VisualParent is ScatterCanvas)) {
                base.OnManipulationDelta(e);
                return;
            }

            // A delta with the same origin and no translation, rotation or expansion is skipped,
            // though it is still marked handled.
            if (    lastManipulationOrigin != e.ManipulationOrigin
                 || e.DeltaManipulation.Translation.X != 0
                 || e.DeltaManipulation.Translation.Y != 0
                 || e.DeltaManipulation.Rotation != 0
                 || e.DeltaManipulation.Expansion.Length != 0) {

                lastManipulationOrigin = e.ManipulationOrigin;
                EnsureManipulationProperties();

                // The vector from the pivot (this step's origin minus its translation) to the
                // centre. Example: centre (300, 200), origin (250, 200) and translation (10, 0)
                // give a pivot at (240, 200) and vr (60, 0).
                Vector vr = Center - (e.ManipulationOrigin - e.DeltaManipulation.Translation);

                // apply the rotation
                double delta_r = CanRotate ? e.DeltaManipulation.Rotation % 360.0 : 0;
                if (delta_r > 180)
                    delta_r -= 360;
                if (delta_r <= -180)
                    delta_r += 360;

                // apply the scaling
                double delta_s = 1;
                // Uniform no-scale is (1, 1), whose LengthSquared is 2. Any other vector yields
                // one factor: its length over √2. Example: (1.1, 1.3) gives √2.9 ≈ 1.703, over
                // 1.414 ≈ 1.204, which ConstrainScale then limits.
                if (CanScale && e.DeltaManipulation.Scale.LengthSquared != 2)
                    delta_s = ConstrainScale(e.DeltaManipulation.Scale.Length / Math.Sqrt(2));

                // apply translation
                Vector delta_t = CanMove ? e.DeltaManipulation.Translation : new Vector(0, 0);
                // Rotating about the pivot moves the centre by vr rotated by delta_r minus vr, so
                // the point under the contacts stays put.
                if (CanMove && delta_r != 0)
                    delta_t += MathUtilities.Rotate(vr, delta_r) - vr;
                // Scaling about the pivot moves the centre by vr·(s − 1). Example: vr (60, 0) and
                // s 1.5 add (30, 0).
                if (CanMove && delta_s != 1)
                    delta_t += vr * delta_s - vr;
                // The bounds check runs last, on the combined translation.
                delta_t = ConstrainToBounds(delta_t);

                bool modified = false;
                // All property writes happen while render updates are suppressed. One positioning
                // update in the finally then covers them.
                renderUpdateDisabled = true;
                try {
                    if (delta_r != 0) {
                        // Adding 360 before % keeps the result non-negative. Example: 5 with −10
                        // becomes 355.
                        Orientation = (Orientation + delta_r + 360) % 360;
                        modified = true;
                    }
                    if (delta_s != 1) {
                        // Both width and height share the same scale, since we can only
                        // apply an equal scale on every axis
                        Width *= delta_s;
                        Height *= delta_s;
                        modified = true;
                    }
                    if (delta_t.LengthSquared > 0) {
                        Center += delta_t;
                        modified = true;
                    }
                }
                finally {
                    // The flag is cleared even if a write throws, and the item is repositioned
                    // only when something changed.
                    renderUpdateDisabled = false;
                    if (modified)
                        ScatterCanvas.UpdateItemPositioning(this);
                }

                lastOrigin = e.ManipulationOrigin;
                // Reports the clamped translation and the rotation and scale actually applied, not
                // the raw input deltas.
                ScatterManipulationDeltaEventArgs newEventArgs = new ScatterManipulationDeltaEventArgs(this, e.ManipulationOrigin, delta_t.X, delta_t.Y, delta_r, delta_s);
                RaiseEvent(newEventArgs);
            }
            e.Handled = true;

            base.OnManipulationDelta(e);
        }

        /// <summary>
        /// Raises a delta event with no real change: translation and rotation are 0, the scale
        /// argument is also 0, and the origin is the item's middle in its own coordinates.
        /// </summary>
        public void RaiseScatterManipulationDelta()
        {
            ScatterManipulationDeltaEventArgs newEventArgs = new ScatterManipulationDeltaEventArgs(this, new Point(ActualWidth / 2, ActualHeight / 2), 0, 0, 0, 0);
            RaiseEvent(newEventArgs);
        }

        /// <summary>
        /// Unlike the other overrides, this one also runs with no visual parent, as when
        /// OnVisualParentChanged completes the manipulation of an item just removed.
        /// </summary>
        protected override void OnManipulationCompleted(ManipulationCompletedEventArgs e) {
            if (VisualParent != null && !(VisualParent is ScatterCanvas)) {
                base.OnManipulationCompleted(e);
                return;
            }
            lastManipulationOrigin = new Point(double.NaN, double.NaN);
            EnsureManipulationProperties();
            // The total rotation over the gesture, wrapped to at most 180 either way. Example:
            // from 350 to 20 gives −330, which becomes 30.
            double delta_r = (Orientation - initialOrientation) % 360.0;
            if (delta_r < -180)
                delta_r += 360;
            if (delta_r > 180)
                delta_r -= 360;
            // Both ratios are computed and the larger is reported as the scale. Example: 200×100
            // growing to 300×150 gives 1.5.
            double delta_sw = Width / initialWidth;
            double delta_sh = Height / initialHeight;
            Vector deltaCenter = Center - initialCenter;

            ScatterManipulationCompletedEventArgs newEventArgs =
              new ScatterManipulationCompletedEventArgs(this, lastOrigin, deltaCenter.X, deltaCenter.Y, delta_r, Math.Max(delta_sw, delta_sh), cancellingManipulation);
            RaiseEvent(newEventArgs);

            e.Handled = true;

            base.OnManipulationCompleted(e);
        }

        /// <summary>
        /// The Scatter inertia event is raised before the behaviours are configured. With inertia
        /// disabled, e goes on unchanged and unhandled.
        /// </summary>
        protected override void OnManipulationInertiaStarting(ManipulationInertiaStartingEventArgs e) {
            if (!(VisualParent is ScatterCanvas)) {
                base.OnManipulationInertiaStarting(e);
                return;
            }
            ScatterManipulationInertiaStartingEventArgs newEventArgs = new ScatterManipulationInertiaStartingEventArgs(this);
            RaiseEvent(newEventArgs);
            if (IsInertiaEnabled) {
                e.TranslationBehavior = new InertiaTranslationBehavior() {
                    InitialVelocity = e.InitialVelocities.LinearVelocity,
                    DesiredDeceleration = this.DecelerationRate
                };
                e.RotationBehavior = new InertiaRotationBehavior() {
                    InitialVelocity = e.InitialVelocities.AngularVelocity,
                    DesiredDeceleration = this.AngularDecelerationRate
                };
                e.Handled = true;
            }
            base.OnManipulationInertiaStarting(e);
        }

        /// <summary>
        /// The flag covers the capture releases and the completion. Releasing captures runs the
        /// capture-loss overrides, which may deactivate the item and drop the mouse manipulator
        /// first.
        /// </summary>
        public void CancelManipulation() {
            cancellingManipulation = true;
            ReleaseAllTouchCaptures();
            ReleaseMouseCapture();
            if (Manipulation.IsManipulationActive(this))
                Manipulation.CompleteManipulation(this);
            cancellingManipulation = false;
        }
        #endregion

        #region Moving
        /// <summary>
        /// A linear blend with the eased fraction from TAt. Example: 100 to 200 halfway through the
        /// duration gives t ≈ 0.866 and about 186.6.
        /// </summary>
        public double Interpolate(double start, double end, DateTime dt) {
            double t = TAt(dt, this.moveStartTime, this.moveTime);
            return (start * (1.0 - t) + t * end);
        }
        /// <summary>
        /// Maps a time onto 0..1 for the move. A time before the start gives 0, and a zero or
        /// negative duration or any time at or past the end gives 1, so interpolation never
        /// overshoots the target.
        /// </summary>
        private double TAt(DateTime dt, DateTime startTime, DateTime endTime) {
            TimeSpan duration = endTime - startTime;
            if (duration.TotalSeconds <= 0.0)
                return 1.0;
            TimeSpan dtFromStart = dt - startTime;
            if (dtFromStart <= TimeSpan.Zero)
                return 0.0;
            else
                if (dtFromStart >= duration)
                    return 1.0;
                else {
                    // Eases out along a quarter circle: fast at first, slow at the end. Example:
                    // halfway, pos is 0.5 and the result is √0.75 ≈ 0.866.
                    double pos = dtFromStart.TotalSeconds / duration.TotalSeconds;
                    pos = 1.0 - pos;
                    return Math.Sqrt(1.0 - pos * pos);
                }
        }
        /// <summary>
        /// One animation step. Missing start or target values are filled from the actual values,
        /// then the four properties are written, a moving event is raised, and on the last tick the
        /// handler unhooks and reports completion. A NaN target, as from Move with a null
        /// relativeTo, takes the current placement, so the item stays where it is.
        /// </summary>
        void NuiDragDrop_AnimationTick(object sender, EventArgs e) {
            DateTime dt = DateTime.Now;
            if (!MathUtilities.IsPointValid(moveStartCenter)) {
                moveStartCenter = ActualCenter;
            }
            // A zero start size is replaced by the current actual size.
            if (moveStartWidth == 0 || moveStartHeight == 0) {
                moveStartWidth = this.ActualWidth;
                moveStartHeight = this.ActualHeight;
            }
            if (!MathUtilities.IsFiniteAndReal(moveStartAngle))
                moveStartAngle = ActualOrientation;
            if (!MathUtilities.IsPointValid(moveCenter)) {
                moveCenter = ActualCenter;
                moveAngle = ActualOrientation;
                moveWidth = this.ActualWidth;
                moveHeight = this.ActualHeight;
            }

            Center = new Point(Interpolate(moveStartCenter.X, moveCenter.X, dt), Interpolate(moveStartCenter.Y, moveCenter.Y, dt));
            Orientation = Interpolate(moveStartAngle, moveAngle, dt);
            Width = Interpolate(moveStartWidth, moveWidth, dt);
            Height = Interpolate(moveStartHeight, moveHeight, dt);

            ScatterAnimationMovingEventArgs newEventArgs = new ScatterAnimationMovingEventArgs(this);
            RaiseEvent(newEventArgs);
            // TAt returns exactly 1 at or past moveTime, so this final tick lands on the target
            // values before unhooking.
            if (dt >= moveTime) {
                NuiDragDrop.AnimationTick -= NuiDragDrop_AnimationTick;
                isMoveActive = false;

                RoutedEventArgs moveCompletedEventArgs = new RoutedEventArgs(ScatterMoveCompletedEvent, this);
                RaiseEvent(moveCompletedEventArgs);
            }
        }
        Storyboard moveStoryboard;
        /// <summary>
        /// True while subscribed to AnimationTick. It keeps Move from subscribing a second time.
        /// </summary>
        bool isMoveActive = false;
        double moveStartWidth, moveStartHeight;
        Point moveCenter;
        double moveAngle;
        double moveWidth;
        double moveHeight;
        /// <summary>
        /// The absolute end time of the running move.
        /// </summary>
        DateTime moveTime;

        /// <summary>
        /// Start values captured by the first Move call of a run.
        /// </summary>
        Point moveStartCenter;
        double moveStartAngle;
        DateTime moveStartTime;
        /// <summary>
        /// The targets are replaced on every call, but the start values, start time and end time
        /// are set only when no move is running. A call made mid-flight retargets the run without
        /// restarting its clock.
        /// </summary>
        public void Move(Point newCenter, double newAngle, double newWidth, double newHeight, Duration moveDuration) {
            moveCenter = newCenter;
            moveAngle = newAngle;
            moveWidth = newWidth;
            moveHeight = newHeight;
            if (isMoveActive)
                return;
            isMoveActive = true;
            moveStartCenter = ActualCenter;
            moveStartAngle = ActualOrientation;
            moveStartWidth = this.ActualWidth;
            moveStartHeight = this.ActualHeight;

            moveStartTime = DateTime.Now;
            // A Duration without a TimeSpan, such as Automatic or Forever, falls back to 100 ms.
            if (moveDuration.HasTimeSpan)
                moveTime = DateTime.Now + moveDuration.TimeSpan;
            else
                moveTime = moveStartTime + TimeSpan.FromMilliseconds(100.0);
          
            NuiDragDrop.AnimationTick += NuiDragDrop_AnimationTick;

        }

        void moveStoryboard_CurrentTimeInvalidated(object sender, EventArgs e) {
            ScatterAnimationMovingEventArgs newEventArgs = new ScatterAnimationMovingEventArgs(this);
            RaiseEvent(newEventArgs);
        }

        /// <summary>
        /// Unless told to continue, any running move is unhooked first, so the Move call below
        /// restarts from the current placement. Target size is scaled by the transform from
        /// relativeTo into the canvas, or by an enclosing ZoomScrollViewer's zoom. It throws
        /// without a ScatterCanvas parent.
        /// </summary>
        public void Move(FrameworkElement relativeTo, Point newCenter, double newAngle, double newWidth, double newHeight, Duration moveDuration, bool continueAnimationIfStarted) {
            if (!continueAnimationIfStarted && isMoveActive) {
                NuiDragDrop.AnimationTick -= NuiDragDrop_AnimationTick;
                isMoveActive = false;
            }
            ScatterCanvas scatter = VisualParent as ScatterCanvas;
            if (scatter == null)
                throw new InvalidOperationException("Cannot perform Move operation unless hosted in ScatterCanvas");
            // A null relativeTo passes a NaN centre, which the tick handler replaces with the
            // current placement.
            if (relativeTo == null) {
                Move(new Point(double.NaN, double.NaN), 0, 0, 0, moveDuration);
            }
            else {
                // translate the zoom and other into canvas scale
                double angle;
                Vector translate;
                double scaleX, scaleY;
                // Any exception while getting or decomposing the transform, for example when the
                // two elements share no visual ancestor, ends the call without moving.
                try {
                    MathUtilities.GetRotateScaleTranslateForTransform(relativeTo.TransformToVisual(scatter), out angle, out scaleX, out scaleY, out translate);
                }
                catch {
                    return;
                }
                // handle ZoomScrollViewer
                ZoomScrollViewer sv;
                // An enclosing ZoomScrollViewer's zoom replaces both scale factors from the
                // transform.
                if (WindowUtilities.TryGetFirstVisualParent(relativeTo, out sv)) {
                    scaleX = sv.Zoom;
                    scaleY = sv.Zoom;
                }

                // newCenter is given in relativeTo's coordinates and mapped into the canvas.
                Point d = relativeTo.TranslatePoint(newCenter, scatter);
                double w = newWidth * scaleX;
                double h = newHeight * scaleY;
                // Rounds the current orientation to the nearer of 0 or 360, so the item turns
                // upright the short way. Example: 90 gives 270 − 270 = 0, and 200 gives 380 − 20 =
                // 360.
                double a = ActualOrientation + 180 - (ActualOrientation + 180) % 360;
                Move(d, a, w, h, moveDuration);
            }

        }

        void OnMoveAnimationCompleted(object sender, EventArgs e) {
            moveStoryboard.Completed -= OnMoveAnimationCompleted;
            moveStoryboard.CurrentTimeInvalidated -= moveStoryboard_CurrentTimeInvalidated;
            Width = moveWidth;
            Height = moveHeight;
            Orientation = moveAngle;
            Center = moveCenter;
            moveStoryboard.Remove(this);
            moveStoryboard = null;
            isMoveActive = false;

            RoutedEventArgs newEventArgs = new RoutedEventArgs(ScatterMoveCompletedEvent, this);
            RaiseEvent(newEventArgs);
        }

        #region Routed Events
        /// <summary>
        /// Raised from OnManipulationStarted with the gesture's starting origin.
        /// </summary>
        public static readonly RoutedEvent ScatterManipulationStartedEvent =
          EventManager.RegisterRoutedEvent("ScatterManipulationStarted", RoutingStrategy.Bubble, typeof(ScatterManipulationStartedEventHandler), typeof(ScatterViewItem));

        /// <summary>
        /// Raised from OnManipulationDelta for each delta that changed something, and by
        /// RaiseScatterManipulationDelta.
        /// </summary>
        public static readonly RoutedEvent ScatterManipulationDeltaEvent =
          EventManager.RegisterRoutedEvent("ScatterManipulationDelta", RoutingStrategy.Bubble, typeof(ScatterManipulationDeltaEventHandler), typeof(ScatterViewItem));

        /// <summary>
        /// Raised from OnManipulationCompleted with the gesture totals and the cancel flag.
        /// </summary>
        public static readonly RoutedEvent ScatterManipulationCompletedEvent =
          EventManager.RegisterRoutedEvent("ScatterManipulationCompleted", RoutingStrategy.Bubble, typeof(ScatterManipulationCompletedEventHandler), typeof(ScatterViewItem));

        /// <summary>
        /// Raised when a tick-driven move reaches its end time.
        /// </summary>
        public static readonly RoutedEvent ScatterMoveCompletedEvent =
          EventManager.RegisterRoutedEvent("ScatterMoveCompleted", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ScatterViewItem));

        /// <summary>
        /// Raised on each animation tick after the four properties have been written.
        /// </summary>
        public static readonly RoutedEvent ScatterAnimationMovingEvent =
          EventManager.RegisterRoutedEvent("ScatterAnimationMoving", RoutingStrategy.Bubble, typeof(ScatterAnimationMovingEventHandler), typeof(ScatterViewItem));

        /// <summary>
        /// Raised from OnManipulationInertiaStarting before the inertia behaviours are set.
        /// </summary>
        public static readonly RoutedEvent ScatterManipulationInertiaStartingEvent =
          EventManager.RegisterRoutedEvent("ScatterManipulationInertiaStarting", RoutingStrategy.Bubble, typeof(ScatterManipulationInertiaStartingEventHandler), typeof(ScatterViewItem));
        #endregion
        #endregion

        #region Extensions
        /// <summary>
        /// Expects RenderTransform to be a TransformGroup of exactly two children with the rotation
        /// first. Any other shape yields 0.
        /// </summary>
        internal double GetRenderOrientation() {
            double angle = 0;
            TransformGroup tg = RenderTransform as TransformGroup;
            if (tg != null && tg.Children.Count == 2) {
                RotateTransform rt = tg.Children[0] as RotateTransform;
                if (rt != null) {
                    angle = rt.Angle;
                }
            }
            return angle;
        }

        /// <summary>
        /// Same expected shape, reading the translation from the second child. Any other shape
        /// yields a zero vector.
        /// </summary>
        internal Vector GetRenderLayoutOffset() {
            Vector offset = new Vector(0, 0);
            TransformGroup tg = RenderTransform as TransformGroup;
            if (tg != null && tg.Children.Count == 2) {
                TranslateTransform tt = tg.Children[1] as TranslateTransform;
                if (tt != null) {
                    offset.X = tt.X;
                    offset.Y = tt.Y;
                }
            }
            return offset;
        }

        /// <summary>
        /// Applies RenderTransform about RenderTransformOrigin: shift the origin to (0, 0),
        /// transform, shift back. Example: 200×100 with origin (0.5, 0.5) uses shifts of (−100,
        /// −50) and (100, 50). The matrix holds only RenderTransform.
        /// </summary>
        internal GeneralTransform TransformToParent() {
            Matrix m = Matrix.Identity;
            m.Translate(-RenderTransformOrigin.X * ActualWidth,
              -RenderTransformOrigin.Y * ActualHeight);
            m *= RenderTransform.Value;
            m.Translate(RenderTransformOrigin.X * ActualWidth,
              RenderTransformOrigin.Y * ActualHeight);

            return new MatrixTransform(m);
        }

        internal Point TranslatePointToParent(Point p) {
            return TransformToParent().Transform(p);
        }

        /// <summary>
        /// The last bounds seen by UpdatePositioning. It starts as a zero-sized rectangle at (0,
        /// 0).
        /// </summary>
        Rect cachedLayoutRect = new Rect();
        /// <summary>
        /// Unions the boxes of the transformed vertical and horizontal midlines, not of the
        /// corners. Unrotated 200×100 gives (0, 0, 200, 100). At angles other than multiples of 90°
        /// the result is smaller than the box around the rotated corners.
        /// </summary>
        internal Rect GetBounds() {
            GeneralTransform tx = TransformToParent();
            Rect layoutRect = new Rect(
              tx.Transform(new Point((RenderSize.Width) / 2, 0)),
              tx.Transform(new Point((RenderSize.Width) / 2, RenderSize.Height))
            );
            Rect layoutRect2 = new Rect(
              tx.Transform(new Point(0, (RenderSize.Height) / 2)),
              tx.Transform(new Point(RenderSize.Width, (RenderSize.Height) / 2))
            );
            layoutRect.Union(layoutRect2);
            return layoutRect;
        }
        #endregion
    }
}
