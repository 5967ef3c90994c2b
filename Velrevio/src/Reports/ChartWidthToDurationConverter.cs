/*
 * Maps a chart's width to an animation duration that grows in steps as the width grows, for
 * one-way bindings.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Velrevio.Reports
{
    public class ChartWidthToDurationConverter : IValueConverter
    {

        #region IValueConverter Members

        /// <summary>
        /// Example: 800 is below 1200 but not below 600, giving one second. Text that fails to
        /// parse leaves 0 and yields 300 ms; parsing uses the current culture, not the culture
        /// argument.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var chartWidth = 0.0;
            double.TryParse(value.ToString(), out chartWidth);
            if (chartWidth < 300)
                return new Duration(TimeSpan.FromMilliseconds(300));

            if (chartWidth < 600)
                return new Duration(TimeSpan.FromMilliseconds(500));

            if (chartWidth < 1200)
                return new Duration(TimeSpan.FromSeconds(1));

            return new Duration(TimeSpan.FromSeconds(2));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
