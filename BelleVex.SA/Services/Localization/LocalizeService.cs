/*
 * Sets and reports the culture that texts and formats follow; it is registered with the
 * Xamarin.Forms DependencyService.
 */
using System.Globalization;
using System.Threading;

[assembly: Xamarin.Forms.Dependency(typeof(BelleVex.SA.Services.Localization.LocalizeService))]

namespace BelleVex.SA.Services.Localization
{
    /// <summary>
    /// The culture the app's texts and formats follow.
    /// </summary>
    public class LocalizeService : ILocalizeService
    {
        public CultureInfo GetCurrentCultureInfo()
        {
            return CultureInfo.CurrentUICulture;
        }

        public void SetLocale(CultureInfo ci)
        {
            // The current thread is changed at once, and the two defaults make threads started
            // afterwards use the same culture for formats and for texts.
            Thread.CurrentThread.CurrentCulture = ci;
            Thread.CurrentThread.CurrentUICulture = ci;
            CultureInfo.DefaultThreadCurrentCulture = ci;
            CultureInfo.DefaultThreadCurrentUICulture = ci;
        }
    }
}
