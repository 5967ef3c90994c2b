/*
 * A Grid that shows one of its named children at a time and cross-fades when ActiveView changes.
 * Views lists the candidate child names, which are found with FindName, and the first name is the
 * default. On measure, EnsureTransition updates which element is the target and which is the
 * outgoing view. The AnimationTick handler advances transitionPhase from the clock. Arrange sets
 * the target's opacity to the phase and the outgoing view's to its complement, and hides the old
 * view when the fade completes.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Velrevio.Nui
{
    public class MultiViewPanel : Grid
    {
        public static readonly DependencyProperty ActiveViewProperty = DependencyProperty.Register("ActiveView", typeof(string), typeof(MultiViewPanel), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsMeasure));
        /// <summary>
        /// Comma-separated names of the children that act as views, resolved with FindName.
        /// </summary>
        public static readonly DependencyProperty ViewsProperty = DependencyProperty.Register("Views", typeof(string), typeof(MultiViewPanel), new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty TransitionDurationProperty = DependencyProperty.Register("TransitionDuration", typeof(TimeSpan), typeof(MultiViewPanel), new FrameworkPropertyMetadata(TimeSpan.FromMilliseconds(400)));

        public string ActiveView
        {
            get { return (string)GetValue(ActiveViewProperty); }
            set { SetValue(ActiveViewProperty, value); }
        }

        public string Views
        {
            get { return (string)GetValue(ViewsProperty); }
            set { SetValue(ViewsProperty, value); }
        }

        public TimeSpan TransitionDuration
        {
            get { return (TimeSpan)GetValue(TransitionDurationProperty); }
            set { SetValue(TransitionDurationProperty, value); }
        }
        private double measuredTransitionPhase = -1;


        private string targetViewName = null;

        private DateTime transitionStart;
        private double transitionPhase;
        private FrameworkElement oldView;
        private FrameworkElement targetView;

        /// <summary>
        /// This subscribes only when loaded, so an element that never loads gets no ticks, and its
        /// phase stays as EnsureTransition set it.
        /// </summary>
        public MultiViewPanel()
        {
            Loaded += (s, e) =>
            {
                BackgroundAnimation.AnimationTick -= BackgroundAnimation_AnimationTick;
                BackgroundAnimation.AnimationTick += BackgroundAnimation_AnimationTick;
            };
            Unloaded += (s, e) => BackgroundAnimation.AnimationTick -= BackgroundAnimation_AnimationTick;
        }

        private void BackgroundAnimation_AnimationTick(object sender, EventArgs e)
        {
            UpdateTransitionPhase();
            if (measuredTransitionPhase == this.transitionPhase) return;
            this.InvalidateMeasure();
        }

        private void UpdateTransitionPhase()
        {
            transitionPhase = (DateTime.Now - transitionStart).TotalSeconds / TransitionDuration.TotalSeconds;
            if (transitionPhase < 0) transitionPhase = 0;
            if (transitionPhase > 1) transitionPhase = 1;
        }

        public string DefaultViewName
        {
            get
            {
                // Entries are not trimmed or skipped: for ",A" the default is the empty string,
                // which EnsureTransition then ignores.
                return Views.Split(',').FirstOrDefault();
            }
        }

        private string ActiveViewName
        {
            get
            {
                if (string.IsNullOrEmpty(ActiveView)) return DefaultViewName; else return ActiveView;
            }
        }

        /// <summary>
        /// Does nothing when the name does not resolve to an element or the target has not changed.
        /// The first time, every listed view is hidden and the phase is set to 1, so the target
        /// appears fully at once. Later switches restart the fade at 0 and immediately hide the
        /// view that was still fading out, so at most two views are visible.
        /// </summary>
        public void EnsureTransition()
        {
            string targetName = ActiveViewName;
            if (string.IsNullOrEmpty(targetName)) return;
            if (targetViewName != null && targetViewName == targetName) return;

            var target = this.FindName(targetName) as FrameworkElement;
            if (target == null) return;

            if (targetView == null)
            {
                foreach (var childName in Views.Split(','))
                {
                    var child = this.FindName(childName) as FrameworkElement;
                    if (child != null) child.Visibility = Visibility.Hidden;
                }
                transitionStart = DateTime.Now - TransitionDuration;
                transitionPhase = 1;
            }
            else
            {

                transitionStart = DateTime.Now;
                transitionPhase = 0;
                if (oldView != null) oldView.Visibility = Visibility.Hidden;
            }
            // The previous target becomes the outgoing view. It stays visible and fades out during
            // arrange.
            oldView = targetView;
            targetView = target;
            targetView.Visibility = Visibility.Visible;
            targetViewName = targetName;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            EnsureTransition();
            return base.MeasureOverride(availableSize);
        }

        /// <summary>
        /// Opacity follows the phase: at 0.25 the new view is 25% opaque and the old one 75%. At 1
        /// the old view is hidden.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            if (targetView != null)
            {
                targetView.Opacity = transitionPhase;
            }
            if (oldView != null)
            {
                if (transitionPhase < 1)
                    oldView.Opacity = 1 - transitionPhase;
                else
                    oldView.Visibility = Visibility.Hidden;
            }
            return base.ArrangeOverride(finalSize);
        }

    }
}
