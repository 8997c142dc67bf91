/*
 * Keeps the device's push token and a push-on flag in the settings, and shows an incoming push as
 * an alert with a localized OK button. The assembly attribute registers the class with
 * Xamarin.Forms' DependencyService. Each call resolves its settings or dialog service from
 * ViewModelLocator when it runs, and registration always reports true.
 */
using System.Threading.Tasks;
using BelleVex.SA.Services.Dialog;
using BelleVex.SA.Services.Settings;
using BelleVex.SA.ViewModels.Base;

[assembly: Xamarin.Forms.Dependency(typeof(BelleVex.SA.Services.Notification.NotificationService))]

namespace BelleVex.SA.Services.Notification
{
    /// <summary>
    /// Keeps the push registration of this device and shows a received push inside the app.
    /// </summary>
    public class NotificationService : INotificationService
    {
        public Task<bool> RegisterPush(string token)
        {
            // Registering with only a token switches push on.
            return this.RegisterPush(true, token);
        }

        public Task<bool> RegisterPush(bool enabled, string token)
        {
            this.SaveToken(token);
            ViewModelLocator.Resolve<ISettingsService>().PushEnabled = enabled;
            return Task.FromResult(true);
        }

        public Task ShowPush(string body, string title)
        {
            return ViewModelLocator.Resolve<IDialogService>().ShowAlertAsync(body, title, BelleVex.SA.Localization.AppResources.glo_Ok);
        }

        public void SaveToken(string token)
        {
            ViewModelLocator.Resolve<ISettingsService>().PushToken = token;
        }
    }
}
