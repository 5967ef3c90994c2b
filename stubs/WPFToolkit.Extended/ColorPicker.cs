// Stand-in for the Extended WPF Toolkit (WPFToolkit.Extended), written from the project's calls.
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Microsoft.Windows.Controls
{
    /// <summary>
    /// A drop-down of colour swatches (the named WPF colours); the chosen one is SelectedColor.
    /// </summary>
    public class ColorPicker : ComboBox
    {
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register("SelectedColor", typeof(Color), typeof(ColorPicker),
            new FrameworkPropertyMetadata(Colors.Black, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedColorChanged));

        public static readonly RoutedEvent SelectedColorChangedEvent = EventManager.RegisterRoutedEvent("SelectedColorChanged", RoutingStrategy.Bubble,
            typeof(RoutedPropertyChangedEventHandler<Color>), typeof(ColorPicker));

        public ColorPicker()
        {
            // This picker derives from ComboBox and lists the fully opaque named WPF colours,
            // unlike the toolkit's ColorPicker, which is its own control with a popup palette.
            ItemsSource = typeof(Colors).GetProperties().Select(p => (Color)p.GetValue(null)).Where(c => c.A == 255).Distinct().ToList();
            var swatch = new FrameworkElementFactory(typeof(Rectangle));
            swatch.SetValue(Shape.WidthProperty, 16.0);
            swatch.SetValue(Shape.HeightProperty, 12.0);
            swatch.SetBinding(Shape.FillProperty, new System.Windows.Data.Binding { Converter = new ColorToBrush() });
            ItemTemplate = new DataTemplate { VisualTree = swatch };
        }

        public Color SelectedColor
        {
            get { return (Color)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        public event RoutedPropertyChangedEventHandler<Color> SelectedColorChanged
        {
            add { AddHandler(SelectedColorChangedEvent, value); }
            remove { RemoveHandler(SelectedColorChangedEvent, value); }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (SelectedItem is Color c)
                SelectedColor = c;
        }

        private static void OnSelectedColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var picker = (ColorPicker)d;
            picker.SelectedItem = e.NewValue;
            picker.RaiseEvent(new RoutedPropertyChangedEventArgs<Color>((Color)e.OldValue, (Color)e.NewValue, SelectedColorChangedEvent));
        }

        private class ColorToBrush : System.Windows.Data.IValueConverter
        {
            public object Convert(object value, System.Type t, object p, System.Globalization.CultureInfo c) { return value is Color color ? new SolidColorBrush(color) : null; }
            public object ConvertBack(object value, System.Type t, object p, System.Globalization.CultureInfo c) { throw new System.NotSupportedException(); }
        }
    }
}
