/*
 * Turns on layout rounding for the attached element, so its layout lands on whole pixels. It also
 * exposes MinScale and MaxScale as bindable values, with defaults of 0.10 and 4.0.
 */
namespace Velrevio.Nui.Behaviors {
    using System.Windows;
    using System.Windows.Interactivity;

    public class ZoomCacheBehavior : Behavior<FrameworkElement> {
        public static readonly DependencyProperty MinScaleProperty;
        public static readonly DependencyProperty MaxScaleProperty;
        
        public double MinScale
        {
            get { return (double)this.GetValue(MinScaleProperty); }
            set { this.SetValue(MinScaleProperty, value); }
        }

        public double MaxScale
        {
            get { return (double)this.GetValue(MaxScaleProperty); }
            set { this.SetValue(MaxScaleProperty, value); }
        }
        
        /// <summary>
        /// Registration happens in the static constructor, which runs before any instance can read
        /// the properties through the wrappers above.
        /// </summary>
        static ZoomCacheBehavior()
        {
            MinScaleProperty = DependencyProperty.Register("MinScale", typeof(double), typeof(ZoomCacheBehavior), new FrameworkPropertyMetadata(0.10));
            MaxScaleProperty = DependencyProperty.Register("MaxScale", typeof(double), typeof(ZoomCacheBehavior), new FrameworkPropertyMetadata(4.0));
        }

        protected override void OnAttached()
        {
            this.AssociatedObject.UseLayoutRounding = true;
            base.OnAttached();
        }
    }
}
