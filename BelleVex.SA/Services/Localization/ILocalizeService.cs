/*
 * Reads the current CultureInfo and sets the locale.
 */
using System.Globalization;

namespace BelleVex.SA.Services.Localization
{
    public interface ILocalizeService
    {
        CultureInfo GetCurrentCultureInfo();

        void SetLocale(CultureInfo ci);
    }
}
