/*
 * Flags a ticket state string containing an exclamation mark, returning IndianRed when the binding
 * target wants a Color and Bold when it wants FontAttributes.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BelleVex.SA.Converters
{
    class TimeRecordingTicketStateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null is returned for states without the mark, for non-string values and for any
            // other target type, so one converter serves both color and font bindings.
            object result = null;
            if (value is string ticketState)
            {
                if (ticketState.Contains("!"))
                {
                    if (targetType == typeof(Color))
                    {
                        result = Color.IndianRed;
                    }
                    else if (targetType == typeof(FontAttributes))
                    {
                        result = FontAttributes.Bold;
                    }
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
