/*
 * Every call is sent as one HttpRequestMessage through SendAsync. The public methods choose the
 * verb, an optional JSON body and an Authorization header built by Bearer or Basic, and SendAsync
 * turns the answer into an object or an exception. The HttpClient and the base URL are static, so
 * every instance shares them. The cancellation source belongs to the instance and is replaced on
 * each CancelOperation.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using BelleVex.SA.Common.Dtos;
using BelleVex.SA.Exceptions;
using BelleVex.SA.Helpers;
using BelleVex.SA.Models;
using BelleVex.SA.Services.Settings;
using Newtonsoft.Json;

namespace BelleVex.SA.Services.Request
{
    /// <summary>
    /// JSON over HTTP to the back end. A token goes as a Bearer header, a client id and secret as
    /// Basic credentials. A failed answer raises HttpRequestExceptionEx with its status; no
    /// connection raises ConnectionException.
    /// </summary>
    public class RequestService : IRequestService
    {
        /// <summary>
        /// Credentials go on each request, not on the shared client's default headers, so parallel
        /// calls with different tokens do not mix.
        /// </summary>
        private static readonly HttpClient _client = new HttpClient();
        /// <summary>
        /// Kept until ResetBaseUrl clears it, so a later change of ServiceUrl is not seen before
        /// that.
        /// </summary>
        private static string _baseUrl;
        private readonly ISettingsService _settingsService;
        /// <summary>
        /// Each request takes this source's token when it is sent, so cancelling reaches only
        /// requests already under way.
        /// </summary>
        private CancellationTokenSource _cancellation = new CancellationTokenSource();

        public RequestService(ISettingsService settingsService)
        {
            _settingsService = settingsService;
        }

        public Task<TResult> GetAsync<TResult>(string uri, string token = "")
        {
            return SendAsync<TResult>(HttpMethod.Get, uri, null, Bearer(token));
        }

        public Task<TResult> GetAsync<TResult>(string uri, string clientId = "", string clientSecret = "")
        {
            return SendAsync<TResult>(HttpMethod.Get, uri, null, Basic(clientId, clientSecret));
        }

        public Task<TResult> PostAsync<TResult>(string uri, TResult data, string token = "")
        {
            return SendAsync<TResult>(HttpMethod.Post, uri, data, Bearer(token));
        }

        public Task<TResult> PostAsync<TResult>(string uri, TResult data, string clientId, string clientSecret)
        {
            return SendAsync<TResult>(HttpMethod.Post, uri, data, Basic(clientId, clientSecret));
        }

        public Task<TResult> PutAsync<TResult>(string uri, TResult data, string token = "")
        {
            return SendAsync<TResult>(HttpMethod.Put, uri, data, Bearer(token));
        }

        public Task<TResult> DeleteAsync<TResult>(string uri, string token = "")
        {
            return SendAsync<TResult>(HttpMethod.Delete, uri, null, Bearer(token));
        }

        /// <summary>
        /// Logs in at the service URL of the settings.
        /// </summary>
        public Task<Authentication> Authenticate(UserDto user, string clientId = "", string clientSecret = "")
        {
            return SendAsync<Authentication>(HttpMethod.Post, UriHelper.CombineUri(_settingsService.ServiceUrl, "authenticate"), user, Basic(clientId, clientSecret));
        }

        /// <summary>
        /// The base of the client's data calls, built from the service URL once and then kept.
        /// </summary>
        public Task<string> EnsureBaseUrl(string client)
        {
            if (string.IsNullOrEmpty(_baseUrl))
            {
                _baseUrl = UriHelper.CombineUri(_settingsService.ServiceUrl);
            }
            return Task.FromResult(_baseUrl);
        }

        public void ResetBaseUrl()
        {
            _baseUrl = null;
        }

        public void CancelOperation()
        {
            _cancellation.Cancel();
            // Cancel first, then swap. Calls holding the old token stay cancelled, and calls made
            // afterwards get a fresh, uncancelled one.
            _cancellation = new CancellationTokenSource();
        }

        private static AuthenticationHeaderValue Bearer(string token)
        {
            // An empty or null token sends no Authorization header at all.
            return string.IsNullOrEmpty(token) ? null : new AuthenticationHeaderValue("Bearer", token);
        }

        private static AuthenticationHeaderValue Basic(string clientId, string clientSecret)
        {
            // An empty client id sends no header. Otherwise the header is the UTF-8 text
            // "id:secret" in Base64: id app and secret s give "app:s", sent as "Basic YXBwOnM=".
            // An empty secret still sends "id:".
            return string.IsNullOrEmpty(clientId) ? null : new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(clientId + ":" + clientSecret)));
        }

        private async Task<TResult> SendAsync<TResult>(HttpMethod method, string uri, object data, AuthenticationHeaderValue authorization)
        {
            var request = new HttpRequestMessage(method, uri) { Headers = { Authorization = authorization } };
            request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            // GET and DELETE pass null, so their requests carry no body.
            if (data != null)
            {
                request.Content = new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json");
            }

            HttpResponseMessage response;
            try
            {
                // A cancelled token or the client's timeout raises TaskCanceledException, which is
                // not caught here and reaches the caller unchanged.
                response = await _client.SendAsync(request, _cancellation.Token);
            }
            catch (HttpRequestException)
            {
                // Any HttpRequestException, such as an unreachable host, becomes
                // ConnectionException with the login-failed text, whatever the call was.
                throw new ConnectionException(BelleVex.SA.Localization.AppResources.glo_LoginFailed);
            }

            // The body is read before the status check, so error answers pass their text into the
            // exception.
            string content = await response.Content.ReadAsStringAsync();
            if (!response.IsSuccessStatusCode)
            {
                // 401 and 403 become ServiceAuthenticationException. Any other non-success status,
                // such as 404 or 500, becomes HttpRequestExceptionEx carrying that status.
                if (response.StatusCode == HttpStatusCode.Unauthorized || response.StatusCode == HttpStatusCode.Forbidden)
                {
                    throw new ServiceAuthenticationException(content);
                }
                throw new HttpRequestExceptionEx(response.StatusCode, content);
            }
            return JsonConvert.DeserializeObject<TResult>(content);
        }
    }
}
