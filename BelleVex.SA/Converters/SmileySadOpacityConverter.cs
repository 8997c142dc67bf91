/*
 * Returns full opacity only when the index is exactly 2, otherwise 0.3; for example 2.0 gives 1
 * and 3.0 gives 0.3.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BelleVex.SA.Converters
{
    public class SmileySadOpacityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double result = 0.3;
            // Null or non-double input keeps the dimmed default.
            if (value is double index)
            {
                result = index == 2 ? 1 : 0.3;
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
