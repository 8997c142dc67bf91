/*
 * Shows an element only for ranks strictly between 0 and 4, the same range that gets a medal color
 * from the rank color converter.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BelleVex.SA.Converters
{
    public class RankVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool result = false;
            if (value is double rank)
            {
                // Fractional values count too: 3.5 returns true, while 4 and 0 return false.
                if (rank > 0 && rank < 4)
                {
                    result = true;
                }
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
