/*
 * Highlights the tile whose mode, passed as the converter parameter, equals the current view mode,
 * and leaves all other tiles transparent.
 */
using BelleVex.SA.ViewModels;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BelleVex.SA.Converters
{
    public class TicketViewModeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Color resultColor = Color.Transparent;
            try
            {
                // The parameter must be a TicketViewMode value itself; a plain string parameter
                // fails this pattern match and yields transparent.
                if (value is TicketViewMode viewMode && parameter is TicketViewMode tileMode)
                {
                    if (viewMode == tileMode)
                    {
                        resultColor = Color.FromHex("C4D8ED");
                    }
                }
            }
            catch (Exception)
            {
            }
            return resultColor;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
