/*
 * Returns full opacity when the index is exactly 1 and 0.3 otherwise, dimming the smiley for every
 * other value.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BelleVex.SA.Converters
{
    public class SmileyHappyOpacityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double result = 0.3;
            // A non-double value such as null or a boxed int keeps the dimmed 0.3.
            if (value is double index)
            {
                result = index == 1 ? 1 : 0.3;
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
