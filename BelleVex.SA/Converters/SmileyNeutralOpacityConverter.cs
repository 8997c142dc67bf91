/*
 * Returns full opacity for index 1 or 2 and 0.3 for anything else, so this smiley is bright in
 * both cases the happy and sad converters each cover alone.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BelleVex.SA.Converters
{
    public class SmileyNeutralOpacityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double result = 0.3;
            // Non-double input stays at 0.3.
            if (value is double index)
            {
                result = index == 2 || index == 1 ? 1 : 0.3;
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
