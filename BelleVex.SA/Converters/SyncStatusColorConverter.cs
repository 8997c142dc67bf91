/*
 * Chooses a status color from either a SyncState value or an entity's remote flags, keeping the
 * initial color when neither type matches or no relevant state or flag is set.
 */
using BelleVex.SA.Common.Entities;
using BelleVex.SA.Common.Enums;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BelleVex.SA.Converters
{
    public class SyncStatusColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Color resultColor = Color.FromHex("09CD15");
            // The enum check runs first; NewEntity and Deleted share one color, Changed gets
            // another, and other states keep the default.
            if (value is SyncState)
            {
                switch ((SyncState)value)
                {
                    case SyncState.NewEntity:
                    case SyncState.Deleted:
                        resultColor = Color.FromHex("FF0000");
                        break;
                    case SyncState.Changed:
                        resultColor = Color.FromHex("FF9900");
                        break;
                }
            }
            else if (value is BaseEntity baseEntity)
            {
                // Remote creation or deletion takes precedence, so an entity flagged both created
                // and changed gets the same color as a created one.
                if (baseEntity.RemotelyCreated || baseEntity.RemotelyDeleted)
                {
                    resultColor = Color.FromHex("FF0000");
                }
                else if (baseEntity.RemotelyChanged)
                {
                    resultColor = Color.FromHex("FF9900");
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
