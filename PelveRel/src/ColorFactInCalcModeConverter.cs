/*
 * WPF value converter that maps a byte flag to a background brush: 1 gives AntiqueWhite, anything
 * else gives Transparent. It converts one way only.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace PelveRel
{
    public class ColorFactInCalcModeConverter : IValueConverter
    {
        public object Convert(object value, Type type, object parameter, CultureInfo culture)
        {
            // Only a boxed byte equal to 1 matches, so null, a boxed int 1 or any other type falls
            // through to Transparent.
            return value is byte && (byte)value == 1 ? new SolidColorBrush(Colors.AntiqueWhite) : new SolidColorBrush(Colors.Transparent);
        }

        public object ConvertBack(object value, Type type, object parameter, CultureInfo culture)
        {
            // Brush-to-byte conversion is not provided, so two-way bindings fail here.
            throw new NotSupportedException();
        }
    }
}
