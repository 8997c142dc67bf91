/*
 * Push-notification contract that registers a token, optionally with an enabled flag, shows a push
 * with a body and title, and saves a token.
 */
using System.Threading.Tasks;

namespace BelleVex.SA.Services.Notification
{
    public interface INotificationService
    {
        Task<bool> RegisterPush(string token);

        Task<bool> RegisterPush(bool enabled, string token);

        Task ShowPush(string body, string title);

        void SaveToken(string token);
    }
}
