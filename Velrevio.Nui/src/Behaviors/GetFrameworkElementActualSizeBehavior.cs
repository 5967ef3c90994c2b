/*
 * Mirrors an element's actual width and height into the bindable Size property as a Point whenever
 * the element's size changes. The handler is kept in a field so that detaching can unsubscribe
 * that same delegate.
 */
using System.Windows;
using System.Windows.Interactivity;

namespace Velrevio.Nui.Behaviors
{
    public class GetFrameworkElementActualSizeBehavior : TriggerBase<UIElement>
    {
        public static readonly DependencyProperty SizeProperty = DependencyProperty.Register(
            "Size",
            typeof(Point),
            typeof(GetFrameworkElementActualSizeBehavior),
            new PropertyMetadata(default(Point)));

        SizeChangedEventHandler sizeChangedHandler;

        protected override void OnAttached()
        {
            var element = AssociatedObject as FrameworkElement;
            sizeChangedHandler = delegate(object o, SizeChangedEventArgs e)
                                       {
                                           // X carries ActualWidth and Y ActualHeight; Size keeps
                                           // its default (0, 0) until the first size change after
                                           // attaching.
                                           Size = new Point(element.ActualWidth, element.ActualHeight);
                                       };
            element.SizeChanged += sizeChangedHandler;
            base.OnAttached();
        }

        protected override void OnDetaching()
        {
            var element = AssociatedObject as FrameworkElement;
            element.SizeChanged -= sizeChangedHandler;
            sizeChangedHandler = null;
            base.OnDetaching();
        }

        public Point Size
        {
            get { return (Point)GetValue(SizeProperty); }
            set { SetValue(SizeProperty, value); }
        }
    }
}
