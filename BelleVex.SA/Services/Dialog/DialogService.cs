/*
 * Shows alerts and yes/no questions on the app's MainPage.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BelleVex.SA.Services.Dialog
{
    /// <summary>
    /// Shows alerts and confirmations on the current page.
    /// </summary>
    public class DialogService : IDialogService
    {
        public Task ShowAlertAsync(string message, string title, string buttonLabel)
        {
            // MainPage must already be set; DisplayAlert takes the title first, the reverse of
            // this method's order.
            return Application.Current.MainPage.DisplayAlert(title, message, buttonLabel);
        }

        public Task<bool> ConfirmAsync(string message, string title, string oKButtonLabel, string cancelButtonLabel)
        {
            // Gives true when the OK button is pressed and false for cancel.
            return Application.Current.MainPage.DisplayAlert(title, message, oKButtonLabel, cancelButtonLabel);
        }
    }
}
