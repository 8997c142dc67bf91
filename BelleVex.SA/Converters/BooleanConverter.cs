/*
 * Inverts a bool in both directions, so a two-way binding stays inverted; the cast expects a
 * non-null bool and throws on anything else.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BelleVex.SA.Converters
{
    public class BooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }
    }
}
