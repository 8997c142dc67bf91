using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Net.Http.Headers;
using Microsoft.Extensions.Logging;
using System.Linq;

namespace BelleVex.ODBC;

/// <summary>
/// Service class for connecting via the FileMaker Data API (DAPI).
/// Allows serverless deployment - no persistent database connections needed.
/// </summary>
public class DapiService
{
    // connection parameters
    private readonly string _host;
    private readonly string _database;
    private readonly string _user;
    private readonly string _password;
    // specific configuration for client - this is needed to have a single code base for all clients
    public string Client { get; private set; }
    public FMMapper Mapper { get; } = new();
    private readonly ILogger<DapiService> _logger;
    private readonly IHttpClientFactory _httpClientFactory;

    // controlling concurrency
    private readonly Timer _tokenTimer;
    private string _token = "";
    private DateTime _tokenFetched = DateTime.MinValue;
    // limits the number of concurrent calls to the FileMaker Server
    private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(10, 10);
    // to guarantee there is only one call to get the token at any time
    private readonly SemaphoreSlim _tokenSemaphore = new SemaphoreSlim(1, 1);

    // creates an instance to be used for a specific PRIVARIA client
    public DapiService(string client, string host, string database, string user, string password, IHttpClientFactory httpClientFactory, ILogger<DapiService> logger)
    {
        Client = client ?? throw new ArgumentNullException(nameof(client));
        _httpClientFactory = httpClientFactory ?? throw new ArgumentNullException(nameof(httpClientFactory));
        _host = host;
        _database = database;
        _user = user;
        _password = password;
        _logger = logger;
        // setting the token timer to run every 10 minutes to ensure to keep the token alive
        _tokenTimer = new(TokenTimerElapsed);
        // Both the first run and the interval are 600000 ms (ten minutes), so a token is renewed
        // even when no calls are made.
        _tokenTimer.Change(600000, 600000);
    }

    #region CRUD methods

    public async Task<int> DeleteEntity<T>(object pk) where T : new()
    {
        int retVal = 0;
        string url = string.Concat("https://", _host, "/fmi/data/vLatest/databases/", _database, "/layouts/", Mapper.GetTableLayoutName(typeof(T)), "/records/");
        // The record is looked up before a slot is taken, as GetEntity takes a slot of its own.
        (T entity, string recordId) = await GetEntity<T>(pk);
        try
        {
            // The slot is taken inside the try, so the finally always releases it; up to ten
            // requests run at once and the eleventh waits.
            await _semaphore.WaitAsync();
            if (!string.IsNullOrEmpty(recordId))
            {
                url += recordId;
                if (await EnsureToken())
                {
                    // A new client is made for each call because the Authorization header is set
                    // on the client's default headers, which must not be shared across tokens.
                    HttpClient client = _httpClientFactory.CreateClient("Default");
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _token);
                    HttpResponseMessage? response = await client.DeleteAsync(url);
                    if (response != null && response.IsSuccessStatusCode)
                    {
                        ResetTokenTimer();
                        //query response for error info
                        DapiResponse? responseContent = JsonConvert.DeserializeObject<DapiResponse>(await response.Content.ReadAsStringAsync());
                        // A successful HTTP status alone is not enough; the result is only 1 when
                        // the first message in the body has code "0".
                        if (responseContent != null && responseContent.Messages?.Any() == true && responseContent.Messages.First().Code == "0")
                        {
                            retVal = 1;
                        }
                    }
                }
            }
            else
            {
                // An unknown key is not an error: the method returns 0 without calling the
                // server's delete.
                _logger?.LogDebug($"Could not find record {pk} to delete - maybe already deleted");
            }
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, $"Used primary key {pk} for client {Client}");
            throw;
        }
        finally
        {
            _semaphore.Release();
        }
        return retVal;
    }

    // remark: this doesn't return the generated pk unless there is a pk defined (the private underlying field is modified, not the public property), but the new record is still created and can be obtained by querying other fields
    // propertiesToInclude can be used to limit the properties that are used for the composition of a fieldset - if null, all properties are used
    // customFieldset can be used to specify a custom fieldset (all preceding parameters will be ignored)
    public async Task<T?> InsertEntity<T>(T entity, List<string>? propertiesToInclude = null, string? customFieldset = null)
    {
        T? retVal = default;
        string fieldset = customFieldset ?? Mapper.ComposeFieldset(entity, DbOperationTypes.Insert, propertiesToInclude);
        string url = string.Concat("https://", _host, "/fmi/data/vLatest/databases/", _database, "/layouts/", Mapper.GetTableLayoutName(typeof(T)), "/records");
        try
        {
            await _semaphore.WaitAsync();
            if (await EnsureToken())
            {
                HttpClient client = _httpClientFactory.CreateClient("Default");
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _token);
                HttpResponseMessage? response = await client.PostAsync(url, new FmStringContent(fieldset, Encoding.UTF8, "application/json"));
                if (response != null && response.IsSuccessStatusCode)
                {
                    ResetTokenTimer();
                    //query response for new record info
                    DapiResponse? responseContent = JsonConvert.DeserializeObject<DapiResponse>(await response.Content.ReadAsStringAsync());
                    if (responseContent != null)
                    {
                        //we have a valid response, now get the new record
                        if (responseContent.ResponseInfo?.RecordId != null)
                        {
                            // instead of reusing the client and token, we can also use the Location header to make a new request
                            response = await client.GetAsync(url + "/" + responseContent.ResponseInfo.RecordId);
                            if (response != null && response.IsSuccessStatusCode)
                            {
                                //query response for error info
                                DapiResponse? recordContent = JsonConvert.DeserializeObject<DapiResponse>(await response.Content.ReadAsStringAsync());
                                // Any record count other than exactly one gives null even though
                                // the record was created.
                                if (recordContent?.ResponseInfo?.Data?.Count == 1)
                                {
                                    // The caller's own instance is filled and returned, so the
                                    // argument and the result are the same object.
                                    Mapper.SetEntityValues(entity, recordContent.ResponseInfo.Data.First().Values);
                                    retVal = entity;
                                }
                            }
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, $"Used fieldset {fieldset} for client {Client}");
            throw;
        }
        finally
        {
            _semaphore.Release();
        }
        return retVal;
    }
    public async Task<(T?, string)> GetEntity<T>(object id) where T : new()
    {
        T? retVal = default;
        string recordId = string.Empty;
        // The request is built from the key before the slot is taken, so a fault in the mapper
        // raises no log entry here.
        string request = Mapper.ComposeSingleRequest<T>(id);
        string url = string.Concat("https://", _host, "/fmi/data/vLatest/databases/", _database, "/layouts/", Mapper.GetTableLayoutName(typeof(T)), "/_find");
        try
        {
            await _semaphore.WaitAsync();
            if (await EnsureToken())
            {
                HttpClient client = _httpClientFactory.CreateClient("Default");
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _token);
                HttpResponseMessage? response = await client.PostAsync(url, new FmStringContent(request, Encoding.UTF8, "application/json"));
                if (response != null && response.IsSuccessStatusCode)
                {
                    ResetTokenTimer();
                    //query response for error info
                    DapiResponse? responseContent = JsonConvert.DeserializeObject<DapiResponse>(await response.Content.ReadAsStringAsync());
                    // Zero matches or more than one match both give (null, ""); callers take an
                    // empty record id to mean not found.
                    if (responseContent?.ResponseInfo?.Data?.Count == 1)
                    {
                        //we have a valid response, now instantiate the object with the returned data
                        retVal = new T();
                        recordId = responseContent.ResponseInfo.Data.First().RecordId;
                        Mapper.SetEntityValues(retVal, responseContent.ResponseInfo.Data.First().Values);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, $"In fieldset {request} for client {Client}");
            throw;
        }
        finally
        {
            _semaphore.Release();
        }
        // The record id travels with the entity because update and delete address records by
        // record id, not by primary key.
        return new(retVal, recordId);
    }
    // completley new instances are returned, not the entities that were used to find them
    public async Task<Dictionary<string, T?>> Find<T>(Dictionary<string, string> criteria, int limit) where T : new()
    {
        Dictionary<string, T?> retVal = new();
        // The limit is passed on to the mapper, so the number of records returned is decided by
        // the server request.
        string request = Mapper.ComposeFindRequest(criteria, limit);
        string url = string.Concat("https://", _host, "/fmi/data/vLatest/databases/", _database, "/layouts/", Mapper.GetTableLayoutName(typeof(T)), "/_find");
        try
        {
            await _semaphore.WaitAsync();
            if (await EnsureToken())
            {
                HttpClient client = _httpClientFactory.CreateClient("Default");
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _token);
                HttpResponseMessage? response = await client.PostAsync(url, new FmStringContent(request, Encoding.UTF8, "application/json"));
                if (response != null && response.IsSuccessStatusCode)
                {
                    ResetTokenTimer();
                    //query response for error info
                    DapiResponse? responseContent = JsonConvert.DeserializeObject<DapiResponse>(await response.Content.ReadAsStringAsync());
                    if (responseContent?.ResponseInfo?.Data?.Count > 0)
                    {
                        //we have a valid response, now create the objects with the returned data
                        foreach (var entity in responseContent.ResponseInfo.Data)
                        {
                            //instantiate the object with the returned data
                            T? newEntity = new();
                            Mapper.SetEntityValues(newEntity, entity.Values);
                            // Keys are server record ids; a repeated id would make Add throw, and
                            // the exception is logged and rethrown.
                            retVal.Add(entity.RecordId, newEntity);
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, $"In fieldset {request} for client {Client}");
            throw;
        }
        finally
        {
            _semaphore.Release();
        }
        return retVal;
    }
    // remark: this doesn't use pks for update since Dapi doesn't need them
    // propertiesToInclude can be used to limit the properties that are used for a diff fieldset - if null, all properties are used
    // customFieldset can be used to specify a custom fieldset (all preceding parameters will be ignored)
    public async Task<T?> UpdateEntity<T>(T entity, string recordId, List<string>? propertiesToInclude = null, string? customFieldset = null)
    {
        T? retVal = default;
        // A custom fieldset replaces the mapped one as a whole, so propertiesToInclude is then
        // unused.
        string fieldset = customFieldset ?? Mapper.ComposeFieldset(entity, DbOperationTypes.Update, propertiesToInclude);
        string url = string.Concat("https://", _host, "/fmi/data/vLatest/databases/", _database, "/layouts/", Mapper.GetTableLayoutName(typeof(T)), "/records/", recordId);
        try
        {
            await _semaphore.WaitAsync();
            if (await EnsureToken())
            {
                HttpClient client = _httpClientFactory.CreateClient("Default");
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _token);
                HttpResponseMessage? response = await client.PatchAsync(url, new FmStringContent(fieldset, Encoding.UTF8, "application/json"));
                if (response != null && response.IsSuccessStatusCode)
                {
                    ResetTokenTimer();
                    // we need to get the record again because it is possible that some values are modified by FM (i.e. calculation)
                    HttpResponseMessage? getResponse = await client.GetAsync(url);
                    if (getResponse != null && getResponse.IsSuccessStatusCode)
                    {
                        //query response for error info
                        DapiResponse? responseContent = JsonConvert.DeserializeObject<DapiResponse>(await getResponse.Content.ReadAsStringAsync());
                        if (responseContent?.ResponseInfo?.Data?.Count == 1)
                        {
                            // The record read back must carry the requested id; if it does not,
                            // the result is null and an error is logged instead of the entity
                            // being changed.
                            if (responseContent.ResponseInfo.Data[0].RecordId == recordId)
                            {
                                //return the updated object
                                Mapper.SetEntityValues(entity, responseContent.ResponseInfo.Data.First().Values);
                                retVal = entity;
                            }
                            else
                            {
                                //yikes - we really shouldn't be creating new records when we are updating!!
                                _logger?.LogError("DAPI should update record but instead created new record! Used record id " + recordId + " / returned record id " + responseContent.ResponseInfo.Data[0].RecordId);
                            }
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, $"Used fieldset {fieldset} for client {Client}");
            throw;
        }
        finally
        {
            _semaphore.Release();
        }
        return retVal;
    }
    #endregion

    #region reference data
    // returns the metadata for a given layout so that we can map metadata to records
    internal async Task<DapiResponse?> GetLayoutMetadata(string layoutName)
    {
        DapiResponse? retVal = null;
        string url = string.Concat("https://", _host, "/fmi/data/vLatest/databases/", _database, "/layouts/", layoutName);
        try
        {
            await _semaphore.WaitAsync();
            if (await EnsureToken())
            {
                HttpClient client = _httpClientFactory.CreateClient("Default");
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _token);
                HttpResponseMessage? response = await client.GetAsync(url);
                if (response != null && response.IsSuccessStatusCode)
                {
                    ResetTokenTimer();
                    //query response for table fields
                    retVal = JsonConvert.DeserializeObject<DapiResponse>(await response.Content.ReadAsStringAsync());
                }
            }
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, $"For layout {layoutName}");
            throw;
        }
        finally
        {
            _semaphore.Release();
        }
        return retVal;
    }

    // use this before calling a dapi method unless you reasonably know you have a token - a new token is only fetched if none exists or it is older than 10 minutes
    public async Task<bool> EnsureToken()
    {
        bool retVal = false;
        try
        {
            // Serialises token checks and refreshes with the timer callback, so only one session
            // request runs at a time and _token is never replaced while another caller is
            // mid-check.
            await _tokenSemaphore.WaitAsync();
            // if the token is empty or the token is older than 10 minutes, reload the token
            if (string.IsNullOrEmpty(_token) || _tokenFetched.AddMinutes(10) < DateTime.Now)
            {
                retVal = await FetchToken();
            }
            else
            {
                retVal = true;
            }
        }
        finally
        {
            _tokenSemaphore.Release();
        }
        return retVal;
    }
    // the standard fetch token method is not thread safe, so any time you want to fetch a token in case none exists or is expired, use EnsureToken instead of this method
    private async Task<bool> FetchToken()
    {
        bool retVal = false;
        // the new token endpoint are sessions
        string url = string.Concat("https://", _host, "/fmi/data/vLatest/databases/", _database, "/sessions");
        HttpClient client = _httpClientFactory.CreateClient("Default");
        // Basic credentials are "user:password" encoded as UTF-8 and then Base64, and are sent
        // only to the sessions endpoint.
        byte[] authBytes = Encoding.UTF8.GetBytes($"{_user}:{_password}");
        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(authBytes));
        // The sessions endpoint is sent an empty JSON object as its body.
        HttpResponseMessage? response = await client.PostAsync(url, new FmStringContent("{}", Encoding.UTF8, "application/json"));
        if (response?.IsSuccessStatusCode == true)
        {
            DapiResponse? responseContent = JsonConvert.DeserializeObject<DapiResponse>(await response.Content.ReadAsStringAsync());
            if (responseContent?.ResponseInfo?.Token != null)
            {
                // The token is stored before the timer is reset, so calls waiting on the token
                // lock see the new value as soon as the lock is released.
                _token = responseContent.ResponseInfo.Token;
                retVal = true;
                ResetTokenTimer();
                _logger?.LogDebug($"FileMaker token fetched");
            }
        }
        else
        {
            // When there is no response at all, response?.Content gives null and the await fails
            // with an exception that leaves FetchToken, rather than this line logging.
            _logger?.LogError($"Could not get FileMaker token. Details: {await response?.Content.ReadAsStringAsync()}");
        }
        return retVal;
    }
    /// <summary>
    /// Timer callbacks cannot be awaited, so every exception is caught here; one that escaped an
    /// async void method would end the process.
    /// </summary>
    private async void TokenTimerElapsed(object? state)
    {
        try
        {
            // Takes the same lock as EnsureToken, so a timer refresh and an on-demand fetch never
            // overlap.
            await _tokenSemaphore.WaitAsync();
            _logger?.LogDebug($"Token timer elapsed, fetching new token");
            // The result is ignored; if the fetch fails the old token stays, and the next
            // EnsureToken only fetches again once the ten-minute age has passed.
            await FetchToken();
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "");
        }
        finally
        {
            _tokenSemaphore.Release();
        }
    }

    // after any API call, the token timer is reset
    private void ResetTokenTimer()
    {
        // Moving the timestamp and the timer together keeps EnsureToken's age check and the
        // background refresh on the same ten-minute schedule.
        _tokenFetched = DateTime.Now;
        ////FileMaker has a default absolute authentication wall timeout of 900 seconds
        _tokenTimer.Change(600000, 600000);
    }
    #endregion

    public class FmStringContent : ByteArrayContent
    {
        private const string DefaultMediaType = "application/json";
        public FmStringContent(string content) : this(content, null, null) { }
        public FmStringContent(string content, Encoding encoding) : this(content, encoding, null) { }
        public FmStringContent(string content, Encoding encoding, string mediaType) : base(GetContentByteArray(content, encoding))
        {
            // A null media type falls back to application/json, and a null encoding to UTF-8, in
            // GetContentByteArray.
            this.Headers.ContentType = new MediaTypeHeaderValue(mediaType ?? DefaultMediaType);
        }

        private static byte[] GetContentByteArray(string content, Encoding encoding)
        {
            if (content == null)
            {
                // A null body is rejected before any bytes are built, so the base constructor is
                // never given null.
                throw new ArgumentNullException(nameof(content));
            }
            if (encoding == null)
            {
                encoding = Encoding.UTF8;
            }
            return encoding.GetBytes(content);
        }
    }
}
