/*
 * Colors a ticket by payment state: IsPayed above zero gives a fixed hex color, while unpaid
 * tickets, null and non-ticket values get IndianRed.
 */
using BelleVex.SA.Common.Entities;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BelleVex.SA.Converters
{
    public class TicketPaymentColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Color resultColor = Color.IndianRed;
            if(value is Ticket ticket)
            {
                // Any positive IsPayed value counts as paid, not only 1.
                if (ticket.IsPayed > 0)
                {
                    resultColor = Color.FromHex("09CD15");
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
