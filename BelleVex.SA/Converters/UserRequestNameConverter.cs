/*
 * Turns a user request type into its localized display name from AppResources, with one label per
 * listed request type and an empty string for anything else.
 */
using BelleVex.SA.Common.Enums;
using BelleVex.SA.Localization;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BelleVex.SA.Converters
{
    public class UserRequestNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string resultValue = "";
            // The type test guards the cast, so null or a value of another type returns the empty
            // string instead of throwing.
            if(value is UserRequestType)
            {
                switch ((UserRequestType)value)
                {
                    case UserRequestType.Absence:
                        resultValue = AppResources.label_UserRequestAbsence;
                        break;
                    case UserRequestType.TicketExtension:
                        resultValue = AppResources.label_UserRequestTicketExtension;
                        break;
                    case UserRequestType.ChangeTicketData:
                        resultValue = AppResources.label_UserRequestTicketData;
                        break;
                    case UserRequestType.ChangeCustomerData:
                        resultValue = AppResources.label_UserRequestCustomerData;
                        break;
                    // The two ski race booking requests, add and remove, map to separate labels.
                    case UserRequestType.AddSkiRaceBookingRequest:
                        resultValue = AppResources.label_UserRequestSkiRaceAdd;
                        break;
                    case UserRequestType.RemoveSkiRaceBookingRequest:
                        resultValue = AppResources.label_UserRequestSkiRaceRemove;
                        // A type without a case here, including any added to the enum later, shows
                        // as an empty string, so a new type needs both a case and a resource
                        // entry.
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
