/*
 * HTTP contract with generic results. GET, POST, PUT and DELETE take a URI plus either a
 * bearer-style token or a client id and secret. Authenticate turns a UserDto into an
 * Authentication, and the base URL can be resolved per client or reset.
 */
using BelleVex.SA.Common.Dtos;
using BelleVex.SA.Models;
using System.Threading.Tasks;

namespace BelleVex.SA.Services.Request
{
    public interface IRequestService
    {
        Task<TResult> GetAsync<TResult>(string uri, string token = "");
        Task<TResult> GetAsync<TResult>(string uri, string clientId = "", string clientSecret = "");
        /// <summary>
        /// The posted body and the returned value share the type TResult.
        /// </summary>
        Task<TResult> PostAsync<TResult>(string uri, TResult data, string token = "");
        Task<TResult> PostAsync<TResult>(string uri, TResult data, string clientId, string clientSecret);

        Task<Authentication> Authenticate(UserDto user, string clientId = "", string clientSecret = "");

        Task<TResult> PutAsync<TResult>(string uri, TResult data, string token = "");
        Task<TResult> DeleteAsync<TResult>(string uri, string token = "");
        /// <summary>
        /// Returns the base URL for the given client as a string; ResetBaseUrl clears it back to
        /// unresolved.
        /// </summary>
        Task<string> EnsureBaseUrl(string client);
        void ResetBaseUrl();
        void CancelOperation();
    }
}
