using System;
using System.Globalization;
using System.Windows.Data;
using Velrevio.Common.Utils;

namespace Velrevio.Common.Converters
{
    /// <summary>
    /// Gives a number (such as a member's order) its colour from UniqueColorProvider, as "#RRGGBB".
    /// </summary>
    public class IntToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is int number ? UniqueColorProvider.GetUniqueColor(number) : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
