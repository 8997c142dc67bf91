/*
 * Dialog contract with an awaitable alert that has one button and a two-button confirmation that
 * returns a bool.
 */
using System.Threading.Tasks;

namespace BelleVex.SA.Services.Dialog
{
    public interface IDialogService
    {
        Task ShowAlertAsync(string message, string title, string buttonLabel);

        Task<bool> ConfirmAsync(string message, string title, string oKButtonLabel, string cancelButtonLabel);
    }
}
