/*
 * Colors a notification by its sender name, matched case-insensitively against four fixed keys;
 * unknown names and non-string values get orange.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BelleVex.SA.Converters
{
    public class TeamNotificationColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Color resultColor = Color.Orange;
            if (value is string senderName)
            {
                // ToLower without arguments uses the current culture, so the lowering of the name
                // follows the device culture.
                switch (senderName.ToLower())
                {
                    case "fehler":
                        resultColor = Color.Red;
                        break;
                    // This case gives the same orange as the fallback, so removing it would not
                    // change the result.
                    case "ok":
                        resultColor = Color.Orange;
                        break;
                    case "antwort":
                        resultColor = Color.Green;
                        break;
                    case "gelesen":
                        resultColor = Color.LightGreen;
                        break;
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
