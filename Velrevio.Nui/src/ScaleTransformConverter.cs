/*
 * Binding converter that turns a double into a uniform ScaleTransform with equal X and Y. Any
 * other value gives an identity ScaleTransform, and converting back throws NotSupportedException.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace Velrevio.Nui
{
    public class ScaleTransformConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is double)
            {
                var val = (double)value;
                return new ScaleTransform { ScaleY = val, ScaleX = val };
            }

            return new ScaleTransform();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
