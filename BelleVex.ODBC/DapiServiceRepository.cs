/*
 * Keeps one DapiService per client name and hands it back on request. RegisterClient builds a new
 * service from the shared HTTP client factory and service logger, then adds it or replaces the
 * entry stored under that exact name. GetForClient finds an entry by name, ignoring case, and
 * throws if none matches. A client must therefore be registered before it is looked up.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Logging;

namespace BelleVex.ODBC
{
    public class DapiServiceRepository
    {
        private readonly ILogger<DapiServiceRepository> _logger;
        private readonly ILogger<DapiService> _dapiLogger;
        private readonly System.Net.Http.IHttpClientFactory _httpClientFactory;
        /// <summary>
        /// Keys keep the case they were registered with. Lookups compare them ignoring case.
        /// </summary>
        private ConcurrentDictionary<string, DapiService> _servicePool = new ConcurrentDictionary<string, DapiService>();

        public DapiServiceRepository(System.Net.Http.IHttpClientFactory httpClientFactory, ILogger<DapiServiceRepository> logger, ILogger<DapiService> dapiLogger)
        {
            _httpClientFactory = httpClientFactory;
            _logger = logger;
            _dapiLogger = dapiLogger;
        }

        public DapiService GetForClient(string clientName)
        {
            // The lowered name is also what appears in the not-registered message.
            clientName = clientName.ToLowerInvariant();

            // This scans every entry rather than indexing by key, so that a differently cased key
            // still matches. For example, "Acme" registered is found by "ACME". With no match,
            // FirstOrDefault yields a default pair whose Value is null.
            DapiService service = _servicePool.FirstOrDefault(x => x.Key.Equals(clientName, StringComparison.InvariantCultureIgnoreCase)).Value;
            if (service == null)
            {
                throw new Exception($"DAPI service for '{clientName}' was not registered.");
            }

            return service;
        }

        public void RegisterClient(string clientName, string host, string database, string user, string password)
        {
            // A fresh service is built even when the name is already registered, so an existing
            // entry is replaced rather than reused.
            DapiService service = new DapiService(clientName, host, database, user, password, _httpClientFactory, _dapiLogger);

            // This check compares keys exactly, so registering "Acme" and then "acme" keeps two
            // entries. A lookup then returns whichever of them the scan meets first.
            if (!_servicePool.ContainsKey(clientName))
            {
                _servicePool.TryAdd(clientName, service);
            }
            else
            {
                _servicePool[clientName] = service;
            }
        }
    }
}
