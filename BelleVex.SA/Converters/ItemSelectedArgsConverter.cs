/*
 * Unwraps the selected item from a list's selection-changed event args, so a consumer of the
 * converted value gets the item itself instead of the args.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BelleVex.SA.Converters
{
    class ItemSelectedArgsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any other input, including null, throws instead of returning a default.
            if (!(value is SelectedItemChangedEventArgs e))
            {
                throw new ArgumentException("Expected TappedEventArgs as value", "value");
            }
            return e.SelectedItem;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
