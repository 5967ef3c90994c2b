/*
 * Turns a TreeViewItem into a left margin proportional to its depth, so nested items indent by a
 * fixed step; any other value yields a zero margin, and converting back throws.
 */
namespace Velrevio.Nui {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;

    public class LeftMarginMultiplierConverter : IValueConverter
    {
        /// <summary>
        /// Indent per level in device-independent units; with Length 19 and a depth of 2 from
        /// GetDepth, the result is a left margin of 38.
        /// </summary>
        public double Length { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var item = value as TreeViewItem;
            if (item == null)
                return new Thickness(0);

            return new Thickness(Length * item.GetDepth(), 0, 0, 0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
