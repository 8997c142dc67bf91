/*
 * Turns a request status into localized text: rejected and accepted get their own labels, and
 * every other status, as well as null or non-status input, shows the pending label.
 */
using BelleVex.SA.Common.Enums;
using BelleVex.SA.Localization;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BelleVex.SA.Converters
{
    public class UserRequestStatusConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Starting from the pending label means any status without a case below, not only a
            // pending one, reads as pending.
            string resultValue = AppResources.label_UserRequestPending;
            if (value is UserRequestStatus)
            {
                switch ((UserRequestStatus)value)
                {
                    case UserRequestStatus.Rejected:
                        resultValue = AppResources.label_UserRequestRejected;
                        break;
                    case UserRequestStatus.Accepted:
                        resultValue = AppResources.label_UserRequestAccepted;
                        break;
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
