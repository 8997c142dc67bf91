/*
 * Picks a color for a rank given as a double: ranks 1, 2 and 3 get gold, silver and brown, and
 * everything else keeps a fixed hex default.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BelleVex.SA.Converters
{
    public class RankColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Color resultColor = Color.FromHex("C4D8ED");
            // Only a boxed double matches here, so an int rank or null keeps the default color.
            if (value is double rank)
            {
                if(rank > 0)
                {
                    // Case labels compare exactly, so 2.0 yields silver while 2.5 or 4 falls
                    // through to the default.
                    switch (rank)
                    {
                        case 1:
                            resultColor = Color.Gold;
                            break;
                        case 2:
                            resultColor = Color.Silver;
                            break;
                        case 3:
                            resultColor = Color.Brown;
                            break;
                    }
                }
                
            }
            return resultColor;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
