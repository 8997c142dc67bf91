/*
 * Maps an int to whether it is non-zero, treating any non-int value, including null, as true;
 * ConvertBack hands the value back unchanged.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BelleVex.SA.Converters
{
    public class IsPersonConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is int number)
            {
                return number != 0;
            }
            return true;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
