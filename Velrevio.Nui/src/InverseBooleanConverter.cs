/*
 * Value converter for one-way bindings that flips a boolean, so true becomes false and false
 * becomes true; converting back is not supported and throws.
 */
namespace Velrevio.Nui {
    using System;
    using System.Globalization;
    using System.Windows.Data;

    [ValueConversion(typeof(bool), typeof(bool))]
    public class InverseBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only bool targets are accepted; a value that is not a boxed bool fails at the cast
            // below.
            if (targetType != typeof(bool))
                throw new InvalidOperationException("The target must be a boolean");

            return (!(bool)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
