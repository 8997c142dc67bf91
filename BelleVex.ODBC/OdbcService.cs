/*
 * Runs queries and commands against a FileMaker database over one shared ODBC connection. It maps
 * result rows either to FMTable records or, through FMMapper, to entity objects. Every data method
 * first takes a one-slot semaphore and then calls EnsureConnection, so only one command uses the
 * connection at a time and the connection is opened or reopened on demand. On any exception a
 * method logs it with the query, closes the connection so the next call starts fresh, and
 * rethrows. The semaphore is released in a finally block either way.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace BelleVex.ODBC
{
    public class OdbcService
    {
        /// <summary>
        /// Shared by all calls; it builds the query text when no custom query is given and copies
        /// row values onto new entities.
        /// </summary>
        private FMMapper _mapper = new FMMapper();
        /// <summary>
        /// Null until first use and after CloseConnection; EnsureConnection replaces it whenever it
        /// is not open.
        /// </summary>
        private OdbcConnection? _connection;
        /// <summary>
        /// Has a count of one, so it serializes use of the connection across concurrent calls.
        /// </summary>
        private SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);
        private readonly String? _host;
        private readonly String? _database;
        private readonly String? _user;
        private readonly String? _password;
        private readonly ILogger<OdbcService>? _logger;

        public String Client { get; private set; }
        public FMMapper Mapper { get { return _mapper; } }

        /// <summary>
        /// Only client is required; the connection settings may be null and are placed into the
        /// connection string as given.
        /// </summary>
        public OdbcService(String client, String? host, String? database, String? user, String? password, ILogger<OdbcService>? logger)
        {
            this.Client = client ?? throw new ArgumentNullException(nameof(client));
            this._host = host;
            this._database = database;
            this._user = user;
            this._password = password;
            this._logger = logger;
        }

        /// <summary>
        /// Opens the connection ahead of the first query, under the same lock the data methods use.
        /// </summary>
        public async Task Warmup()
        {
            await _semaphore.WaitAsync();
            try
            {
                _ = await EnsureConnection();
            }
            finally
            {
                _ = _semaphore.Release();
            }
        }

        /// <summary>
        /// Disposes the connection and clears the field so the next EnsureConnection opens a new
        /// one; the data methods call it from their catch blocks while they hold the semaphore.
        /// </summary>
        public void CloseConnection()
        {
            if (_connection != null)
            {
                _logger?.LogInformation("Closing ODBC connection for client " + Client);
                _connection.Close();
                _connection.Dispose();
                _connection = null;
                _logger?.LogInformation("Closed ODBC connection for client " + Client);
            }
        }

        /// <summary>
        /// Runs a raw query and returns its rows as an FMTable; the field list is built once from
        /// the result schema and shared by every record.
        /// </summary>
        public async Task<FMTable?> GetEntities(String query)
        {
            FMTable? retVal = null;
            List<FMField> fields = new List<FMField>();
            try
            {
                await _semaphore.WaitAsync();
                // The lock is held across the whole command, including reading every row.
                OdbcConnection conn = await EnsureConnection();
                using (OdbcCommand command = conn.CreateCommand())
                {
                    command.CommandText = query;
                    // KeyInfo makes the schema carry the base table of each column.
                    using DbDataReader reader = await command.ExecuteReaderAsync(CommandBehavior.KeyInfo);
                    int resultCount = reader.FieldCount;

                    DataTable fieldTableSchema = reader.GetSchemaTable();
                    // Named after the table the first column comes from.
                    retVal = new FMTable(fieldTableSchema.Rows.Count > 0 ? fieldTableSchema.Rows[0]["BaseTableName"].ToString() : String.Empty);
                    foreach (DataRow fieldRow in fieldTableSchema.Rows)
                    {
                        // Schema rows come in column order, so fields[i] describes reader column
                        // i.
                        fields.Add(FMField.Create(fieldRow));
                    }
                    while (reader.Read())
                    {
                        FMRecord record = new FMRecord(fields);
                        for (int i = 0; i < resultCount; i++)
                        {
                            // Values are stored as the reader returns them, so database nulls
                            // arrive as DBNull rather than null.
                            record.Values[i].FieldValue = reader[i];
                        }
                        retVal.Records.Add(record);
                    }
                }
            }
            catch (OdbcException ex)
            {
                this._logger?.LogError(ex, $"In query {query} for client {this.Client}");
                this.CloseConnection();
                throw ex;
            }
            catch (Exception ex)
            {
                this._logger?.LogError(ex, $"In query {query} for client {this.Client}");
                this.CloseConnection();
                throw ex;
            }
            finally
            {
                _ = _semaphore.Release();
            }
            return retVal;
        }

        /// <summary>
        /// Maps every row of the query, or of the mapper's select for T when no query is given,
        /// onto a new T; an empty result gives an empty list.
        /// </summary>
        public async Task<List<T>?> GetEntities<T>(String? customQuery = null) where T : new()
        {
            List<T>? retVal = null;
            String query = customQuery ?? Mapper.ComposeSelectQuery<T>();
            Dictionary<FMField, Object> entityValues = new Dictionary<FMField, object>();
            List<FMField> fields = new List<FMField>();
            try
            {
                await _semaphore.WaitAsync();
                OdbcConnection conn = await EnsureConnection();
                retVal = new List<T>();
                using (OdbcCommand command = conn.CreateCommand())
                {
                    command.CommandText = query;
                    _logger?.LogDebug($"Executing query '{query}' for client {Client}.");
                    using OdbcDataReader reader = command.ExecuteReader();
                    int resultCount = reader.FieldCount;
                    DataTable fieldTableSchema = reader.GetSchemaTable();
                    foreach (DataRow fieldRow in fieldTableSchema.Rows)
                    {
                        fields.Add(FMField.Create(fieldRow));
                    }
                    while (reader.Read())
                    {
                        T entity = new T();
                        // One dictionary is cleared and refilled for each row, so the mapper must
                        // take what it needs during the call.
                        entityValues.Clear();
                        for (int i = 0; i < resultCount; i++)
                        {
                            // Keyed by field, so two columns with equal FMField keys make Add
                            // throw and the whole call fail.
                            entityValues.Add(fields[i], reader.GetValue(i));
                        }
                        Mapper.SetEntityValues<T>(entity, entityValues);
                        retVal.Add(entity);
                    }
                    _logger?.LogDebug($"Got {retVal.Count} entities");
                }
            }
            catch (OdbcException ex)
            {
                _logger?.LogError(ex, $"In query {query} for client {Client}");
                CloseConnection();
                throw ex;
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, $"In query {query} for client {Client}");
                CloseConnection();
                throw ex;
            }
            finally
            {
                _ = _semaphore.Release();
            }
            return retVal;
        }

        /// <summary>
        /// Returns the entity for the primary key, or default(T), which is null for reference
        /// types, when no row matches; if several rows come back, each replaces retVal, so the last
        /// one wins.
        /// </summary>
        public async Task<T> GetEntity<T>(Object pk, String? customQuery = null) where T : new()
        {
            T retVal = default(T);
            String query = customQuery ?? Mapper.ComposeSelectSingleQuery<T>(pk);
            Dictionary<FMField, Object> entityValues = new Dictionary<FMField, object>();
            List<FMField> fields = new List<FMField>();
            try
            {
                await _semaphore.WaitAsync();
                OdbcConnection conn = await EnsureConnection();
                using (OdbcCommand command = conn.CreateCommand())
                {
                    command.CommandText = query;
                    using OdbcDataReader reader = command.ExecuteReader();
                    int resultCount = reader.FieldCount;
                    DataTable fieldTableSchema = reader.GetSchemaTable();
                    foreach (DataRow fieldRow in fieldTableSchema.Rows)
                    {
                        fields.Add(FMField.Create(fieldRow));
                    }
                    while (reader.Read())
                    {
                        retVal = new T();
                        entityValues.Clear();
                        for (int i = 0; i < resultCount; i++)
                        {
                            entityValues.Add(fields[i], reader.GetValue(i));
                        }
                        Mapper.SetEntityValues<T>(retVal, entityValues);
                    }
                }
            }
            catch (OdbcException ex)
            {
                _logger?.LogError(ex, $"In query {query} for client {Client}");
                CloseConnection();
                throw ex;
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, $"In query {query} for client {Client}");
                CloseConnection();
                throw ex;
            }
            finally
            {
                _ = _semaphore.Release();
            }
            return retVal;
        }

        /// <summary>
        /// Returns the number of rows the delete affected, as reported by ExecuteNonQueryAsync.
        /// </summary>
        public async Task<int> DeleteEntity<T>(Object pk, String? customQuery = null)
        {
            int retVal = 0;
            String query = customQuery ?? Mapper.ComposeDeleteSingleQuery<T>(pk);
            try
            {
                await _semaphore.WaitAsync();
                OdbcConnection conn = await EnsureConnection();
                using (OdbcCommand command = conn.CreateCommand())
                {
                    command.CommandText = query;
                    retVal = await command.ExecuteNonQueryAsync();
                }
            }
            catch (OdbcException ex)
            {
                _logger?.LogError(ex, $"In query {query} for client {Client}");
                CloseConnection();
                throw ex;
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, $"In query {query} for client {Client}");
                CloseConnection();
                throw ex;
            }
            finally
            {
                _ = _semaphore.Release();
            }
            return retVal;
        }

        public async Task<int> UpdateEntity<T>(T entity, Object pk, List<String> propertiesToInclude, String? customQuery = null)
        {
            int retVal = 0;
            List<Object> containerParameters = new List<Object>();
            // The mapper fills containerParameters while it composes the query; with a custom
            // query it is not called, so no parameters are bound.
            String query = customQuery ?? Mapper.ComposeUpdateSingleQuery<T>(entity, pk, propertiesToInclude, containerParameters);
            try
            {
                await _semaphore.WaitAsync();
                OdbcConnection conn = await EnsureConnection();
                using (OdbcCommand command = conn.CreateCommand())
                {
                    command.CommandText = query;
                    // Parameters are added in list order and bound by position, so their order
                    // must match the placeholders in the composed query.
                    containerParameters.ForEach(x => command.Parameters.Add(new OdbcParameter { Value = x }));
                    retVal = await command.ExecuteNonQueryAsync();
                }
            }
            catch (OdbcException ex)
            {
                _logger?.LogError(ex, $"In query {query} for client {Client}");
                CloseConnection();
                throw ex;
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, $"In query {query} for client {Client}");
                CloseConnection();
                throw ex;
            }
            finally
            {
                _ = _semaphore.Release();
            }
            return retVal;
        }

        /// <summary>
        /// Inserts all given entities with one composed statement inside a read-committed
        /// transaction and returns the affected row count.
        /// </summary>
        public async Task<int> InsertEntities<T>(List<T> entities, List<String>? propertiesToInclude = null, String? customQuery = null)
        {
            int retVal = 0;
            List<Object> containerParameters = new List<Object>();
            String query = customQuery ?? Mapper.ComposeInsertQuery<T>(entities, propertiesToInclude, containerParameters);
            try
            {
                await _semaphore.WaitAsync();
                OdbcConnection conn = await EnsureConnection();
                using (OdbcTransaction transaction = conn.BeginTransaction(IsolationLevel.ReadCommitted))
                {
                    using (OdbcCommand command = conn.CreateCommand())
                    {
                        command.CommandText = query;
                        command.Transaction = transaction;
                        containerParameters.ForEach(x => command.Parameters.Add(new OdbcParameter { Value = x }));
                        retVal = await command.ExecuteNonQueryAsync();
                    }
                    // Reached only if the insert succeeded; on an exception the transaction is
                    // disposed uncommitted, which rolls it back, before the connection is closed.
                    transaction.Commit();
                }
            }
            catch (OdbcException ex)
            {
                _logger?.LogError(ex, $"In query {query} for client {Client}");
                CloseConnection();
                throw ex;
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, $"In query {query} for client {Client}");
                CloseConnection();
                throw ex;
            }
            finally
            {
                _ = _semaphore.Release();
            }
            return retVal;
        }

        /// <summary>
        /// Must be called while the semaphore is held; caller is filled automatically with the
        /// calling member's name and used only in the log message.
        /// </summary>
        private async Task<OdbcConnection> EnsureConnection([CallerMemberName] String? caller = null)
        {
            int failSafeCounter = 100;
            // Waits while another open attempt is in progress, up to 100 checks 100 ms apart,
            // about ten seconds in all.
            while (_connection != null && _connection.State == ConnectionState.Connecting && failSafeCounter > 0)
            {
                await Task.Delay(100);
                failSafeCounter--;
            }
            if (_connection == null || _connection.State != ConnectionState.Open)
            {
                // A connection in any state other than Open, such as Broken or Closed, is
                // disposed, followed by a half-second pause before reconnecting.
                if (_connection != null)
                {
                    _logger?.LogWarning($"Connection is beeing closed as state is {_connection.State}");
                    CloseConnection();
                    await Task.Delay(500);
                }
                // The connection string is rebuilt from the constructor values each time a
                // connection is opened.
                _connection = new OdbcConnection("Driver={FileMaker ODBC};Server=" + _host + ";Database=" + _database + ";UID=" + _user + ";PWD=" + _password);
                await _connection.OpenAsync();
                _logger?.LogWarning("ODBC onnection established for client " + Client + " from " + (caller ?? "unknown"));
            }
            return _connection;
        }
    }
}
