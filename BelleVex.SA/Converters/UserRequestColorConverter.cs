/*
 * Colors a user request by its status: rejected is red, accepted green, and every other status, or
 * a non-status value, orange.
 */
using BelleVex.SA.Common.Enums;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BelleVex.SA.Converters
{
    public class UserRequestColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Color resultColor = Color.Orange;
            // The type test guards the cast, so null or another type keeps orange instead of
            // throwing.
            if (value is UserRequestStatus)
            {
                switch ((UserRequestStatus)value)
                {
                    case UserRequestStatus.Rejected:
                        resultColor = Color.Red;
                        break;
                    case UserRequestStatus.Accepted:
                        resultColor = Color.Green;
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
