/*
 * A panel that places each named child according to one of several MorphLayouts and animates
 * between them when ActiveLayout changes. On measure it recomputes every layout for a new size and
 * calls EnsureTransition. That call captures each child's current rect and rotation as the start
 * of a new transition. Children are then sized by interpolating from those starts to the target
 * layout by transitionPhase. AnimationTick advances the phase from the clock and invalidates
 * measure while the phase changes. Arrange places and rotates children at the interpolated rects
 * and tells any MultiViewPanel child which view the target layout wants.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Velrevio.Nui
{
    public class MorphPanel : Panel
    {
        public static readonly DependencyProperty ItemPaddingProperty = DependencyProperty.Register("ItemPadding", typeof(double), typeof(MorphPanel), new FrameworkPropertyMetadata(5.0, FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsMeasure));
        public static readonly DependencyProperty LayoutsProperty = DependencyProperty.Register("Layouts", typeof(List<MorphLayout>), typeof(MorphPanel));
        public static readonly DependencyProperty ActiveLayoutProperty = DependencyProperty.Register("ActiveLayout", typeof(string), typeof(MorphPanel), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsMeasure));
        public static readonly DependencyProperty TransitionDurationProperty = DependencyProperty.Register("TransitionDuration", typeof(TimeSpan), typeof(MorphPanel), new FrameworkPropertyMetadata(TimeSpan.FromMilliseconds(400)));

        public double ItemPadding
        {
            get { return (double)GetValue(ItemPaddingProperty); }
            set { SetValue(ItemPaddingProperty, value); }
        }
        public List<MorphLayout> Layouts
        {
            get { return (List<MorphLayout>)GetValue(LayoutsProperty); }
            set { SetValue(LayoutsProperty, value); }
        }
        public string ActiveLayout
        {
            get { return (string)GetValue(ActiveLayoutProperty); }
            set { SetValue(ActiveLayoutProperty, value); }
        }
        public TimeSpan TransitionDuration
        {
            get { return (TimeSpan)GetValue(TransitionDurationProperty); }
            set { SetValue(TransitionDurationProperty, value); }
        }

        /// <summary>
        /// Subscribes right away, and again on each Loaded after first removing the handler, so a
        /// panel loaded more than once holds a single subscription. Unloaded drops the
        /// subscription, so an unloaded panel stops invalidating itself.
        /// </summary>
        public MorphPanel()
        {
            SetValue(LayoutsProperty, new List<MorphLayout>());
            BackgroundAnimation.AnimationTick += BackgroundAnimation_AnimationTick;
            Loaded += (s, e) => { BackgroundAnimation.AnimationTick -= BackgroundAnimation_AnimationTick; BackgroundAnimation.AnimationTick += BackgroundAnimation_AnimationTick; };
            Unloaded += (s, e) => BackgroundAnimation.AnimationTick -= BackgroundAnimation_AnimationTick;
        }

        /// <summary>
        /// The phase used by the last measure. Starting at -1 makes the first tick always trigger a
        /// measure.
        /// </summary>
        private double measuredTransitionPhase = -1;

        /// <summary>
        /// Once a transition finishes, the phase stays at 1 and matches the measured value, so
        /// further ticks cause no layout work.
        /// </summary>
        private void BackgroundAnimation_AnimationTick(object sender, EventArgs e)
        {
            UpdateTransitionPhase();
            if (measuredTransitionPhase == this.transitionPhase) return;
            this.InvalidateMeasure();
        }

        private MorphLayout targetLayout;
        /// <summary>
        /// For each child name, where the current transition starts. EnsureTransition fills this.
        /// </summary>
        private Dictionary<string, Rect> startPositions = new Dictionary<string, Rect>();
        private Dictionary<string, double> startRotations = new Dictionary<string, double>();
        private DateTime transitionStart;
        private double transitionPhase;
        private Size lastLayoutSize = Size.Empty;

        /// <summary>
        /// Interpolates from the start rect to the target layout's rect. A name with no start entry
        /// is shown at its target rect at every phase.
        /// </summary>
        private Rect GetCurrentPosition(string name)
        {
            Rect start;
            if (!startPositions.TryGetValue(name, out start)) start = targetLayout.GetItemLayout(name);
            return RectUtils.Lerp(start,
                            targetLayout.GetItemLayout(name), transitionPhase);
        }
        private double GetCurrentRotation(string name)
        {
            double start;
            if (!startRotations.TryGetValue(name, out start)) start = targetLayout.GetItemRotation(name);
            return RectUtils.Lerp(start,
                            targetLayout.GetItemRotation(name), transitionPhase);
        }

        /// <summary>
        /// The phase is elapsed time divided by TransitionDuration, clamped to 0..1. Example: 100
        /// ms after a start, with the 400 ms default, the phase is 0.25, so a rotation from 0 to
        /// -90 shows -22.5 degrees.
        /// </summary>
        private void UpdateTransitionPhase()
        {
            transitionPhase = (DateTime.Now - transitionStart).TotalSeconds / TransitionDuration.TotalSeconds;
            if (transitionPhase < 0) transitionPhase = 0;
            if (transitionPhase > 1) transitionPhase = 1;
        }

        /// <summary>
        /// A new transition starts only when ActiveLayout names a layout other than the current
        /// target. A name that matches no layout, including null, falls back to the first layout.
        /// The starts are read from the old target and old phase before targetLayout is replaced.
        /// An interrupted transition therefore continues from where the children are on screen
        /// instead of jumping.
        /// </summary>
        public void EnsureTransition()
        {
            if (targetLayout != null && targetLayout.Name == this.ActiveLayout) return;

            var newTargetLayoutName = Layouts.Where(l => l.Name.Equals(this.ActiveLayout)).FirstOrDefault();
            if (newTargetLayoutName == null) newTargetLayoutName = Layouts[0];
            foreach (UIElement child in Children)
            {
                FrameworkElement frameworkElement = child as FrameworkElement;
                if (frameworkElement != null)
                {
                    string name = frameworkElement.Name;
                    // On the first run the start equals the target, so children appear in place
                    // without animating.
                    if (targetLayout == null)
                    {
                        startPositions[name] = newTargetLayoutName.GetItemLayout(name);
                        startRotations[name] = newTargetLayoutName.GetItemRotation(name);
                    }
                    else
                    {
                        startPositions[name] = GetCurrentPosition(name);
                        startRotations[name] = GetCurrentRotation(name);
                    }
                }
            }
            if (targetLayout == null)
            {
                // Putting the start one duration in the past keeps the phase at 1 when the next
                // tick recomputes it.
                transitionStart = DateTime.Now - TransitionDuration;
                transitionPhase = 1;
            }
            else
            {
                transitionStart = DateTime.Now;
                transitionPhase = 0;
            }
            targetLayout = newTargetLayoutName;
            
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            // Layout happens only under a finite size. Under infinite or NaN constraints the panel
            // defers to the base measure.
            if (!double.IsInfinity(availableSize.Width) && !double.IsInfinity(availableSize.Height)
                && !double.IsNaN(availableSize.Width) && !double.IsNaN(availableSize.Height))
            {
                // Every layout is recomputed, not just the active one, so a later switch finds all
                // of them ready for this size.
                if (availableSize != lastLayoutSize)
                {
                    foreach (MorphLayout layout in Layouts)
                        layout.CalculateLayout(availableSize, ItemPadding);
                    lastLayoutSize = availableSize;
                }
                EnsureTransition();
                foreach (UIElement child in Children)
                {
                    FrameworkElement frameworkElement = child as FrameworkElement;

                    if (frameworkElement != null)
                    {
                        var arrangeRect = GetCurrentPosition(frameworkElement.Name);
                        // When the target layout has no rect for a child's name, GetItemLayout
                        // returns Rect.Empty and measure throws instead of placing the child.
                        if (arrangeRect == Rect.Empty) throw new Exception("No layout defined for " + frameworkElement.Name);

                        frameworkElement.Measure(arrangeRect.Size);
                    }
                }
                measuredTransitionPhase = transitionPhase;
                // The panel always claims the whole finite space it is offered.
                return availableSize;
            }
            else
            {
                return base.MeasureOverride(availableSize);
            }
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            if (!double.IsInfinity(finalSize.Width) && !double.IsInfinity(finalSize.Height)
                && !double.IsNaN(finalSize.Width) && !double.IsNaN(finalSize.Height))
            {
                foreach (UIElement child in Children)
                {
                    FrameworkElement frameworkElement = child as FrameworkElement;

                    if (frameworkElement != null)
                    {
                        // Uses the same phase as the preceding measure, so each child is arranged
                        // at the size it was measured for.
                        var rect = GetCurrentPosition(frameworkElement.Name);
                        if (rect == Rect.Empty) throw new Exception("No layout defined for " + frameworkElement.Name);
                        frameworkElement.Arrange(rect);
                        var angle = GetCurrentRotation(frameworkElement.Name);
                        if (angle != 0)
                        {
                            // An existing RotateTransform is reused and updated. Any other
                            // RenderTransform on the child is replaced, and at angle 0 the
                            // transform is removed. The centre is the middle of the arranged rect;
                            // combined with MorphLayout's swapped width and height, the turn
                            // brings the child back onto its cell.
                            RotateTransform transform = frameworkElement.RenderTransform as RotateTransform;
                            if (transform == null)
                            {
                                transform = new RotateTransform(angle, rect.Width / 2, rect.Height / 2);
                                frameworkElement.RenderTransform = transform;
                            }
                            else
                            {
                                transform.Angle = angle;
                                transform.CenterX = rect.Width / 2;
                                transform.CenterY = rect.Height / 2;
                            }
                        }
                        else
                            frameworkElement.RenderTransform = null;

                        MultiViewPanel mvp = frameworkElement as MultiViewPanel;
                        if (mvp != null)
                        {
                            // The view comes straight from the target layout and is not
                            // interpolated, so a MultiViewPanel begins its own fade as soon as the
                            // layout transition begins. When no view is named, the panel shows its
                            // default view.
                            string viewName = targetLayout.GetItemView(frameworkElement.Name);
                            if (string.IsNullOrEmpty(viewName))
                                viewName = mvp.DefaultViewName;
                            mvp.ActiveView = viewName;
                        }
                    }
                }

                return finalSize;
            }
            else
            {
                // Under infinite or NaN sizes, children are not arranged at all.
                return finalSize;
            }
        }

    }
}
