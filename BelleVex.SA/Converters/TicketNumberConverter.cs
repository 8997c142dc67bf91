/*
 * Builds the ticket number text for a time-recording ticket item, showing a localized
 * missing-ticket label instead when the item is marked as missing.
 */
using BelleVex.SA.Common.Entities;
using BelleVex.SA.Localization;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BelleVex.SA.Converters
{
    public class TicketNumberConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string resultValue = "";
            if (value is TimeRecordingTicketItem ticketItem)
            {
                // Any positive TicketMissing wins over an existing number; zero or below shows the
                // number, or an empty string when it is null.
                if (ticketItem.TicketMissing > 0)
                {
                    resultValue = AppResources.label_MissingTicket;
                }
                else
                {
                    resultValue = ticketItem.TicketNumber?.ToString() ?? "";
                }
            }
            return resultValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
