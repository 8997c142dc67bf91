/*
 * Keeps the app's local repositories in step with a REST backend, one entity kind per method, and
 * reports progress through two events and a set of public Syncing flags. Each Sync method takes a
 * shared one-slot semaphore, checks connectivity and resolves the base URL. It then runs some of
 * four steps: push local edits and deletes, fetch remote changes (since a stored watermark or
 * within a date range), fetch remote deletes, and push locally created rows. Watermarks, "synced"
 * flags and ticket date ranges live in the settings service, and ResetSync clears them. SyncAsync
 * runs the methods in a fixed order and folds their Results into one, while the Calculate methods
 * count today's items in the local store.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using Plugin.Connectivity;
using AutoMapper;
using BelleVex.SA.Common.Entities;
using BelleVex.SA.Exceptions;
using BelleVex.SA.Services.Request;
using BelleVex.SA.Common.Dtos;
using BelleVex.SA.Services.Store;
using BelleVex.SA.Services.Settings;
using BelleVex.SA.Helpers;
using System.Linq.Expressions;
using BelleVex.SA.Localization;
using BelleVex.SA.Services.Logging;
using System.Net;

namespace BelleVex.SA.Services.Sync
{
    /// <summary>
    /// Holds one repository per synced table plus settings, request, mapping and logging services,
    /// all injected through the constructor. Instance state is the semaphore, the two configuration
    /// flags and the Syncing status flags; the recreation check is static and shared by every
    /// instance.
    /// </summary>
    public class SyncService : ISyncService
    {
        /// <summary>
        /// Path segments used when pushing. A PUT or DELETE goes to base + "/" + segment + "/" +
        /// dto.Id, and a POST goes to base + "/" + segment. Fetch URLs are written as literal paths
        /// inside each method, so changing a segment here does not move the matching fetch.
        /// </summary>
        const string _controllerValueLists = "valuelists";
        const string _controllerCustomers = "customers";
        const string _controllerStaff = "staff";
        const string _controllerTimeRecordings = "timerecordings";
        const string _controllerTimeRecordingTicketItems = "timerecordingticketitems";
        const string _controllerTimeRecordingTimeItems = "timerecordingtimeitems";
        const string _controllerExternalDocuments = "externaldocuments";
        const string _controllerTickets = "tickets";
        const string _controllerGroupAssignments = "groupassignments";
        const string _controllerUserRequests = "userrequests";
        const string _controllerLevels = "levels";
        const string _controllerDispositions = "dispositions";
        const string _controllerTeamNotifications = "teamnotifications";
        const string _controllerSkiRaces = "skiraces";
        const string _controllerSkiRaceAttendees = "skiraceattendees";

        /// <summary>
        /// One slot, so at most one Sync method of this instance runs its body at a time; a second
        /// caller waits in WaitAsync until the first releases in its finally block. SyncAsync does
        /// not take it itself; it awaits the methods one after another, and each takes and releases
        /// it in turn. PostTicketLevelChange, GetTicketAsync and the Calculate methods never touch
        /// it.
        /// </summary>
        readonly SemaphoreSlim _syncSemaphore = new SemaphoreSlim(1, 1);

        ISettingsService _settingsService;
        IRequestService _requestService;
        IMapper _mapper;
        CustomerRepository _customerRepository;
        StaffRepository _staffRepository;
        TimeRecordingRepository _timeRecordingRepository;
        TimeRecordingTicketItemRepository _timeRecordingTicketItemRepository;
        TimeRecordingTimeItemRepository _timeRecordingTimeItemRepository;
        ExternalDocumentRepository _externalDocumentRepository;
        TicketRepository _ticketRepository;
        GroupAssignmentRepository _groupAssignmentRepository;
        DateRepository _dateRepository;
        TicketFeedbackRepository _feedbackRepository;
        TicketLevelRepository _levelRepository;
        SkiRaceRepository _skiRaceRepository;
        SkiRaceAttendeeRepository _skiRaceAttendeeRepository;
        ValueListRepository _valueListRepository;
        UserRequestRepository _userRequestRepository;
        DispositionRepository _dispositionRepository;
        TeamNotificationRepository _teamNotificationRepository;
        ILoggingService _loggingService;
        /// <summary>
        /// Chooses the counting mode of CalculateGroupTicketsAsync: count group tickets by their
        /// own dates, or count group tickets that match today's group assignments. It stays false
        /// unless the app configuration has a value for the key.
        /// </summary>
        bool _showGroupTicketsInsteadOfGroups;
        DataContext _dataContext;
        /// <summary>
        /// Static, so the DataContext.WasRecreated check in the constructor runs for the first
        /// instance created in the process only; later instances skip it.
        /// </summary>
        static bool _dbContextRecreationChecked;
        /// <summary>
        /// When true, time recordings whose PersonsNextDayManual has no value are held back from
        /// both the PUT and the POST step. Read in the constructor and read again at the start of
        /// each SyncAsync run, so a direct call to SyncTimeRecordingsAsync uses whatever value was
        /// read last.
        /// </summary>
        bool _personsTomorrowEntryRequired;

        /// <summary>
        /// Set to true only by SyncAsync, and only when every step returned success; nothing in
        /// this class sets it back to false.
        /// </summary>
        public bool InitiallySynced { get; set; } = false;
        /// <summary>
        /// Status flags for observers. Each Sync method sets its own flag(s) after the connectivity
        /// check and clears them in its finally block; SyncAsync raises a whole set at the start,
        /// so during a full run they drop to false one by one as each step finishes.
        /// </summary>
        public bool SyncingCustomers { get; private set; } = false;
        public bool SyncingStaff { get; private set; } = false;
        public bool SyncingTimeRecordings { get; private set; } = false;
        public bool SyncingTimeRecodingTicketItems { get; private set; } = false;
        public bool SyncingTimeRecordingTimeItems { get; private set; } = false;
        public bool SyncingExternalDocuments { get; private set; } = false;
        public bool SyncingTickets { get; private set; } = false;
        public bool SyncingGroupAssignments { get; private set; } = false;
        public bool SyncingDates { get; private set; } = false;
        public bool SyncingTicketFeedbacks { get; private set; } = false;
        public bool SyncingTicketLevels { get; private set; } = false;
        public bool SyncingSkiRaces { get; private set; } = false;
        public bool SyncingSkiRaceAttendees { get; private set; } = false;
        public bool SyncingValueLists { get; private set; } = false;
        public bool SyncingUserRequests { get; private set; } = false;
        public bool SyncingDispositions { get; private set; } = false;
        public bool SyncingTeamNotifications { get; private set; } = false;
        /// <summary>
        /// Lowercased, so the client compared in the push queries and passed to EnsureBaseUrl is
        /// always lower case; the push-changes queries lowercase the stored Client before
        /// comparing.
        /// </summary>
        string Client => _settingsService.Client.ToLower();
        string Userid => _settingsService.UserId;
        string Token => _settingsService.Token;

        /// <summary>
        /// SyncActionStarted carries a localized label built as "&lt;title&gt; - &lt;step&gt;",
        /// raised once per step that runs. SyncActionFinished carries the entity type of the method
        /// that finished, or typeof(SyncService) when the whole SyncAsync run ends.
        /// </summary>
        public event EventHandler<string> SyncActionStarted;
        public event EventHandler<Type> SyncActionFinished;

        /// <summary>
        /// Stores the injected services, runs the one-time recreation check, and reads the two
        /// configuration values used later by the counting and time-recording code.
        /// </summary>
        public SyncService(
            ISettingsService settingsService,
            IRequestService requestService,
            IMapper mapper,
            CustomerRepository customerRepository,
            StaffRepository staffRepository,
            TimeRecordingRepository timeRecordingRepository,
            TimeRecordingTicketItemRepository timeRecordingTicketItemRepository,
            TimeRecordingTimeItemRepository timeRecordingTimeItemRepository,
            ExternalDocumentRepository externalDocumentRepository,
            TicketRepository ticketRepository,
            GroupAssignmentRepository groupAssignmentRepository,
            DateRepository dateRepository,
            TicketFeedbackRepository feedbackRepository,
            TicketLevelRepository levelRepository,
            SkiRaceRepository skiRaceRepository,
            SkiRaceAttendeeRepository skiRaceAttendeeRepository,
            ValueListRepository valueListRepository,
            UserRequestRepository userRequestRepository,
            DispositionRepository dispositionRepository,
            TeamNotificationRepository teamNotificationRepository,
            ILoggingService loggingService,
            DataContext dataContext)
        {
            _settingsService = settingsService;
            _requestService = requestService;
            _mapper = mapper;
            _customerRepository = customerRepository;
            _staffRepository = staffRepository;
            _timeRecordingRepository = timeRecordingRepository;
            _timeRecordingTicketItemRepository = timeRecordingTicketItemRepository;
            _timeRecordingTimeItemRepository = timeRecordingTimeItemRepository;
            _externalDocumentRepository = externalDocumentRepository;
            _ticketRepository = ticketRepository;
            _groupAssignmentRepository = groupAssignmentRepository;
            _dateRepository = dateRepository;
            _feedbackRepository = feedbackRepository;
            _levelRepository = levelRepository;
            _skiRaceRepository = skiRaceRepository;
            _skiRaceAttendeeRepository = skiRaceAttendeeRepository;
            _valueListRepository = valueListRepository;
            _userRequestRepository = userRequestRepository;
            _dispositionRepository = dispositionRepository;
            _teamNotificationRepository = teamNotificationRepository;
            _loggingService = loggingService;
            _dataContext = dataContext;

            // When the local database was recreated, the stored watermarks and synced flags would
            // describe data that no longer exists; ResetSync clears them so every table takes its
            // initial path on the next sync. The static flag is set before the check, so the reset
            // happens at most once per process.
            if (!_dbContextRecreationChecked)
            {
                _dbContextRecreationChecked = true;
                if (DataContext.WasRecreated)
                {
                    ResetSync();
                }
            }

            // The assignment sits inside the if, so when GetAppConfiguration returns false the
            // field keeps its default of false instead of taking the out value.
            if (_settingsService.GetAppConfiguration(AppConfigurationKey.ShowGroupTicketsInsteadOfGroups, out bool showGroupTicketsInsteadOfGroups))
            {
                _showGroupTicketsInsteadOfGroups = showGroupTicketsInsteadOfGroups;
            }

            // Unlike the app setting above, the out value is stored whether or not the lookup
            // reports success.
            _settingsService.GetUserConfiguration(UserConfigurationKey.PersonsTomorrowEntryRequired, out _personsTomorrowEntryRequired);
        }

        /// <summary>
        /// Full sync of every table in a fixed order. Each step's Result is collected; the method
        /// succeeds only if all succeed. Each Sync method catches exceptions raised inside its own
        /// try block and turns them into a failed Result, so one failing table does not stop the
        /// tables after it.
        /// </summary>
        public async Task<Result> SyncAsync()
        {
            var retVal = new Result();
            var syncResults = new List<Result>();

            try
            {
                // Raised up front so the UI can show every listed table as pending; each inner
                // method clears its own flag in its finally block when its part of the run ends.
                SyncingCustomers = true;
                SyncingStaff = true;
                SyncingTimeRecordings = true;
                SyncingTimeRecodingTicketItems = true;
                SyncingTimeRecordingTimeItems = true;
                SyncingExternalDocuments = true;
                SyncingTickets = true;
                SyncingGroupAssignments = true;
                SyncingDates = true;
                SyncingTicketFeedbacks = true;
                SyncingTicketLevels = true;
                SyncingSkiRaces = true;
                SyncingSkiRaceAttendees = true;
                SyncingValueLists = true;
                SyncingUserRequests = true;
                SyncingDispositions = true;

                // Read again here so a change to the user setting since construction takes effect
                // in this run's time-recording pushes.
                _settingsService.GetUserConfiguration(UserConfigurationKey.PersonsTomorrowEntryRequired, out _personsTomorrowEntryRequired);

                // Customers and value lists come first; tickets are fetched after them in this
                // run.
                syncResults.Add(await SyncCustomersAsync());

                syncResults.Add(await SyncValueListsAsync());

                // Tickets for a window of TicketsDayRange days either side of now, with clearData
                // true, so the four ticket tables are emptied and refilled. For example, with a
                // range of 7 at noon on the 10th, the window runs from noon on the 3rd to noon on
                // the 17th.
                syncResults.Add(await SyncTicketsAsync(DateTime.Now.AddDays(_settingsService.TicketsDayRange * (-1)), DateTime.Now.AddDays(_settingsService.TicketsDayRange), true));

                // SyncTimeRecordingsAsync is called with its default of true, so it fetches all of
                // this instructor's time recordings; the two item methods pass false and fetch
                // only rows modified after their watermarks.
                syncResults.Add(await SyncTimeRecordingsAsync());
                syncResults.Add(await SyncTimeRecordingTicketItemsAsync(false));
                syncResults.Add(await SyncTimeRecordingTimeItemsAsync(false));

                // Group assignments and dispositions use the same day window as tickets and are
                // also cleared first. DateTime.Now is read again for each call, so the three
                // windows can differ by the few moments between the calls.
                syncResults.Add(await SyncGroupAssignmentsAsync(DateTime.Now.AddDays(_settingsService.TicketsDayRange * (-1)), DateTime.Now.AddDays(_settingsService.TicketsDayRange), true));
                syncResults.Add(await SyncDispositionsAsync(DateTime.Now.AddDays(_settingsService.TicketsDayRange * (-1)), DateTime.Now.AddDays(_settingsService.TicketsDayRange), true));

                syncResults.Add(await SyncStaffAsync());

                syncResults.Add(await SyncExternalDocumentsAsync());

                syncResults.Add(await SyncUserRequestsAsync());

                syncResults.Add(await SyncTeamNotificationsAsync());

                syncResults.Add(await SyncSkiRacesAsync());
                syncResults.Add(await SyncSkiRaceAttendeesAsync());
                    
                // Only the first failed Result's message is reported; later failures are still
                // logged by their own methods but do not appear in the returned message.
                var errorResult = syncResults.FirstOrDefault(x => x.Success == false);
                if (errorResult != null)
                {
                    retVal.Update(false, errorResult.Message);
                }
                else
                {
                    // Reached only when every collected Result succeeded.
                    InitiallySynced = true;
                    retVal.Update(true);
                }
            }
            catch (Exception ex)
            {
                // Handles only exceptions that escape the inner methods' own handlers; retVal is
                // returned as it stood when the exception was thrown, because Update is not called
                // here.
                _loggingService.LogError(ex);
            }
            finally
            {
                SyncingCustomers = false;
                SyncingStaff = false;
                SyncingTimeRecordings = false;
                SyncingTimeRecodingTicketItems = false;
                SyncingTimeRecordingTimeItems = false;
                SyncingExternalDocuments = false;
                SyncingTickets = false;
                SyncingGroupAssignments = false;
                SyncingDates = false;
                SyncingTicketFeedbacks = false;
                SyncingTicketLevels = false;
                SyncingSkiRaces = false;
                SyncingSkiRaceAttendees = false;
                SyncingValueLists = false;
                SyncingUserRequests = false;
                SyncingDispositions = false;

                // Signals the end of the whole run with the service's own type, after the
                // per-table events the inner methods raised.
                OnSyncActionFinished(typeof(SyncService));
            }

            return retVal;
        }

        /// <summary>
        /// Pull-only sync: fetch changes since the stored watermark, then (after the first run)
        /// fetch deletes since their own watermark. Customers, staff, external documents, ski races
        /// and attendees follow this same shape.
        /// </summary>
        public async Task<Result> SyncValueListsAsync()
        {
            var retVal = new Result();
            // Settings are read before waiting on the semaphore, so a run that had to wait still
            // uses the client and token current when it was called.
            string client = Client;
            string token = Token;

            try
            {
                // Inside the try, so the finally block below releases the slot on every path out,
                // including the early return when offline.
                await _syncSemaphore.WaitAsync();

                _loggingService.LogInfo("Started syncing ValueLists");

                // The early return still passes through finally: the flag is cleared, the
                // semaphore released and SyncActionFinished raised, so listeners see a finish
                // event even though nothing was fetched.
                if (!IsConnected())
                {
                    _loggingService.LogWarn("Could not sync ValueLists as there is no connection");
                    retVal.Update(false, AppResources.err_NoConnection);
                    return retVal;
                }

                SyncingValueLists = true;
                // Separate watermarks for changes and deletes; each is advanced only by its own
                // step. After ResetSync both are DateTime.MinValue, so the first fetch asks for
                // everything modified after MinValue.
                DateTime lastFetchChangesTime = _settingsService.LastValueListsFetchChanges;
                DateTime lastFetchDeletesTime = _settingsService.LastValueListsFetchDeletes;
                DateTime currentFetchChangesTime = DateTime.MinValue;
                DateTime currentFetchDeletesTime = DateTime.MinValue;
                // Initial when the synced flag is false, which is the state after ResetSync or on
                // a fresh install. The initial path replaces the table and skips the deletes step.
                bool initialSync = !_settingsService.ValueListsSynced;

                // On an authentication failure EnsureBaseUrl logs and returns an empty string
                // rather than throwing; other exceptions propagate to the catch below.
                string baseUrl = await EnsureBaseUrl(client);

                // Fetch changes

                OnSyncActionStarted(AppResources.title_ValueLists + " - " + AppResources.syncaction_fetchchanges);

                // The date is formatted by ToStringDate from the helpers, so the wire format is
                // whatever that extension produces.
                var valueListList = await _requestService.GetAsync<IList<ValueListDto>>(UriHelper.CombineUri(baseUrl, "/valuelists?modifiedAfter=" + lastFetchChangesTime.ToStringDate()), token);
                if (valueListList != null && valueListList.Count > 0)
                {
                    _loggingService.LogInfo(string.Format("Got {0} remotely changed ValueLists", valueListList.Count));
                    var valueLists = _mapper.Map<IList<ValueList>>(valueListList);

                    // Truncate then bulk insert only when the fetch returned at least one row; an
                    // empty fetch on the initial run leaves the table as it was.
                    if (initialSync)
                    {
                        await _valueListRepository.TruncateAsync();
                        await _valueListRepository.InsertAllItems(valueLists);
                    }
                    else
                    {
                        // Incremental path: SaveItemsAsync merges the fetched rows into the
                        // existing table.
                        await _valueListRepository.SaveItemsAsync(valueLists, true);
                    }

                    // The new watermark is the latest SyncTime among the fetched rows, so the next
                    // run asks only for rows changed after the newest one already seen.
                    currentFetchChangesTime = valueLists.Max(x => x.SyncTime);
                }

                // The watermark never moves backwards. For example, with last = 10:00 and fetched
                // SyncTimes 09:58 and 10:05, 10:05 is stored; with no rows fetched, current stays
                // MinValue and 10:00 is kept.
                _settingsService.LastValueListsFetchChanges = currentFetchChangesTime > lastFetchChangesTime ? currentFetchChangesTime : lastFetchChangesTime;
                // Set after the changes step even when nothing was fetched, so the next call is no
                // longer initial and will also fetch deletes.
                _settingsService.ValueListsSynced = true;

                // Fetch deletes

                if (!initialSync)
                {
                    // The deletes step is skipped on the initial run, so the deletes watermark
                    // keeps its stored value and the next run asks for all deletions after it.
                    OnSyncActionStarted(AppResources.title_ValueLists + " - " + AppResources.syncaction_fetchdeletes);

                    // Same endpoint as the changes fetch, filtered by deletion time instead of
                    // modification time.
                    valueListList = await _requestService.GetAsync<IList<ValueListDto>>(UriHelper.CombineUri(baseUrl, "/valuelists?deletedAfter=" + lastFetchDeletesTime.ToStringDate()), token);
                    if (valueListList != null && valueListList.Count > 0)
                    {
                        _loggingService.LogInfo(string.Format("Got {0} remotely deleted ValueLists", valueListList.Count));
                        var valueLists = _mapper.Map<IList<ValueList>>(valueListList);

                        // deleting from db explicitly because the SaveItemAsync and SaveItemsAsync would convert deleted back to not deleted because the UUID is the same
                        foreach (var valueList in valueLists)
                        {
                            await _valueListRepository.DeleteItemAsync(valueList);
                        }

                        // Deletes use SyncTimeDeleted for their watermark, independently of
                        // SyncTime.
                        currentFetchDeletesTime = valueLists.Max(x => x.SyncTimeDeleted);
                    }

                    // Same guard as for changes: an empty result keeps the previous deletes
                    // watermark.
                    _settingsService.LastValueListsFetchDeletes = currentFetchDeletesTime > lastFetchDeletesTime ? currentFetchDeletesTime : lastFetchDeletesTime;
                }

                _loggingService.LogInfo("Finished syncing ValueLists");

                // Success is reported only when both steps finished without throwing.
                retVal.Update(true);
            }
            catch (Exception ex)
            {
                _loggingService.LogError(ex, nameof(SyncValueListsAsync));
                // Any exception, including one from the request service or a repository, ends the
                // method here; the watermarks written before the failure stay written.
                retVal.Update(ex);
            }
            finally
            {
                // Runs on success, failure and the offline return alike, so the flag is always
                // cleared and the slot always released before the finish event.
                SyncingValueLists = false;
                _syncSemaphore.Release();

                OnSyncActionFinished(typeof(ValueList));
            }

            return retVal;
        }

        /// <summary>
        /// Customers follow the value-list pattern: changes since the watermark, then deletes after
        /// the first run.
        /// </summary>
        public async Task<Result> SyncCustomersAsync()
        {
            var retVal = new Result();
            string client = Client;
            string token = Token;

            try
            {
                await _syncSemaphore.WaitAsync();

                _loggingService.LogInfo("Started syncing Customers");

                if (!IsConnected())
                {
                    _loggingService.LogWarn("Could not sync Customers as there is no connection");
                    retVal.Update(false, AppResources.err_NoConnection);
                    return retVal;
                }

                SyncingCustomers = true;
                DateTime lastFetchChangesTime = _settingsService.LastCustomersFetchChanges;
                DateTime lastFetchDeletesTime = _settingsService.LastCustomersFetchDeletes;
                DateTime currentFetchChangesTime = DateTime.MinValue;
                DateTime currentFetchDeletesTime = DateTime.MinValue;
                bool initialSync = !_settingsService.CustomersSynced;

                string baseUrl = await EnsureBaseUrl(client);

                // Fetch changes

                OnSyncActionStarted(AppResources.title_Customers + " - " + AppResources.syncaction_fetchchanges);

                // Remote customers modified after the stored watermark; on the first run after
                // ResetSync the watermark is MinValue, so all customers are returned.
                var customers = await _requestService.GetAsync<IList<CustomerDto>>(UriHelper.CombineUri(baseUrl, "/customers?modifiedAfter=" + lastFetchChangesTime.ToStringDate()), token);
                if (customers != null && customers.Count > 0)
                {
                    _loggingService.LogInfo(string.Format("Got {0} remotely changed Customers", customers.Count));
                    var entities = _mapper.Map<IList<Customer>>(customers);

                    // On the first run the fetched list replaces the whole table, dropping any
                    // local rows not returned.
                    if(initialSync)
                    {
                        await _customerRepository.TruncateAsync();
                        await _customerRepository.InsertAllItems(entities);
                    }
                    else
                    {
                        await _customerRepository.SaveItemsAsync(entities, true);
                    }

                    currentFetchChangesTime = entities.Max(x => x.SyncTime);
                }

                // Kept as the greater of the new and stored values, as in SyncValueListsAsync.
                _settingsService.LastCustomersFetchChanges = currentFetchChangesTime > lastFetchChangesTime ? currentFetchChangesTime : lastFetchChangesTime;
                _settingsService.CustomersSynced = true;

                // Fetch deletes

                if(!initialSync)
                {
                    OnSyncActionStarted(AppResources.title_Customers + " - " + AppResources.syncaction_fetchdeletes);

                    // Deletes since the stored deletes watermark, which is independent of the
                    // changes watermark above.
                    customers = await _requestService.GetAsync<IList<CustomerDto>>(UriHelper.CombineUri(baseUrl, "/customers?deletedAfter=" + lastFetchDeletesTime.ToStringDate()), token);
                    if (customers != null && customers.Count > 0)
                    {
                        _loggingService.LogInfo(string.Format("Got {0} remotely deleted Customers", customers.Count));
                        var entities = _mapper.Map<IList<Customer>>(customers);

                        // deleting from db explicitly because the SaveItemAsync and SaveItemsAsync would convert deleted back to not deleted because the UUID is the same
                        foreach (var customer in entities)
                        {   
                            await _customerRepository.DeleteItemAsync(customer);
                        }

                        // Latest SyncTimeDeleted among the deleted customers becomes the candidate
                        // watermark for the next run.
                        currentFetchDeletesTime = entities.Max(x => x.SyncTimeDeleted);
                    }

                    _settingsService.LastCustomersFetchDeletes = currentFetchDeletesTime > lastFetchDeletesTime ? currentFetchDeletesTime : lastFetchDeletesTime;
                }

                _loggingService.LogInfo("Finished syncing Customers");

                retVal.Update(true);
            }
            catch (Exception ex)
            {
                _loggingService.LogError(ex, nameof(SyncCustomersAsync));
                retVal.Update(ex);
            }
            finally
            {
                SyncingCustomers = false;
                _syncSemaphore.Release();

                OnSyncActionFinished(typeof(Customer));
            }

            return retVal;
        }

        /// <summary>
        /// Staff follow the same pull-only pattern as customers and value lists.
        /// </summary>
        public async Task<Result> SyncStaffAsync()
        {
            var retVal = new Result();
            string client = Client;
            string token = Token;

            try
            {
                await _syncSemaphore.WaitAsync();

                _loggingService.LogInfo("Started syncing Staff");

                if (!IsConnected())
                {
                    _loggingService.LogWarn("Could not sync Staff as there is no connection");
                    retVal.Update(false, AppResources.err_NoConnection);
                    return retVal;
                }

                SyncingStaff = true;
                DateTime lastFetchChangesTime = _settingsService.LastStaffFetchChanges;
                DateTime lastFetchDeletesTime = _settingsService.LastStaffFetchDeletes;
                DateTime currentFetchChangesTime = DateTime.MinValue;
                DateTime currentFetchDeletesTime = DateTime.MinValue;
                bool initialSync = !_settingsService.StaffSynced;

                string baseUrl = await EnsureBaseUrl(client);

                // Fetch changes

                OnSyncActionStarted(AppResources.title_Staff + " - " + AppResources.syncaction_fetchchanges);

                // Staff changed after the watermark; MinValue after ResetSync yields the full
                // list.
                var staffList = await _requestService.GetAsync<IList<StaffDto>>(UriHelper.CombineUri(baseUrl, "/staff?modifiedAfter=" + lastFetchChangesTime.ToStringDate()), token);
                if (staffList != null && staffList.Count > 0)
                {
                    _loggingService.LogInfo(string.Format("Got {0} remotely changed Staff-members", staffList.Count));
                    var entities = _mapper.Map<IList<Staff>>(staffList);

                    if (initialSync)
                    {
                        await _staffRepository.TruncateAsync();
                        await _staffRepository.InsertAllItems(entities);
                    }
                    else
                    {
                        await _staffRepository.SaveItemsAsync(entities, true);
                    }

                    currentFetchChangesTime = entities.Max(x => x.SyncTime);
                }

                // Keeps the later of the two times, so an empty or older result never rewinds the
                // watermark.
                _settingsService.LastStaffFetchChanges = currentFetchChangesTime > lastFetchChangesTime ? currentFetchChangesTime : lastFetchChangesTime;
                _settingsService.StaffSynced = true;

                // Fetch deletes

                if (!initialSync)
                {
                    OnSyncActionStarted(AppResources.title_Staff + " - " + AppResources.syncaction_fetchdeletes);

                    // Fetched only when the table has been synced before.
                    staffList = await _requestService.GetAsync<IList<StaffDto>>(UriHelper.CombineUri(baseUrl, "/staff?deletedAfter=" + lastFetchDeletesTime.ToStringDate()), token);
                    if (staffList != null && staffList.Count > 0)
                    {
                        _loggingService.LogInfo(string.Format("Got {0} remotely deleted Staff-members", staffList.Count));
                        var entities = _mapper.Map<IList<Staff>>(staffList);

                        // deleting from db explicitly because the SaveItemAsync and SaveItemsAsync would convert deleted back to not deleted because the UUID is the same
                        foreach (var staff in entities)
                        {
                            await _staffRepository.DeleteItemAsync(staff);
                        }

                        currentFetchDeletesTime = entities.Max(x => x.SyncTimeDeleted);
                    }

                    _settingsService.LastStaffFetchDeletes = currentFetchDeletesTime > lastFetchDeletesTime ? currentFetchDeletesTime : lastFetchDeletesTime;
                }

                _loggingService.LogInfo("Finished syncing Staff");

                retVal.Update(true);
            }
            catch (Exception ex)
            {
                _loggingService.LogError(ex, nameof(SyncStaffAsync));
                retVal.Update(ex);
            }
            finally
            {
                SyncingStaff = false;
                _syncSemaphore.Release();

                OnSyncActionFinished(typeof(Staff));
            }

            return retVal;
        }

        /// <summary>
        /// Two-way sync of time recordings in four ordered steps: push local edits and deletes,
        /// fetch remote changes, fetch remote deletes, then POST rows created on this device. On an
        /// initial run nothing is pushed, and a non-empty fetch truncates the table, so rows still
        /// flagged for pushing are removed along with the rest.
        /// </summary>
        public async Task<Result> SyncTimeRecordingsAsync(bool fetchAllRemoteChanges = true)
        {
            var retVal = new Result();
            string client = Client;
            string userId = Userid;
            string token = Token;

            try
            {
                await _syncSemaphore.WaitAsync();

                _loggingService.LogInfo("Started syncing TimeRecordings");

                if (!IsConnected())
                {
                    _loggingService.LogWarn("Could not sync TimeRecordings as there is no connection");
                    retVal.Update(false, AppResources.err_NoConnection);
                    return retVal;
                }

                // Set only after the connectivity check, so an offline call never shows the flag
                // as active.
                SyncingTimeRecordings = true;
                DateTime lastFetchChangesTime = _settingsService.LastTimeRecordingsFetchChanges;
                DateTime lastFetchDeletesTime = _settingsService.LastTimeRecordingsFetchDeletes;
                DateTime currentFetchChangesTime = DateTime.MinValue;
                DateTime currentFetchDeletesTime = DateTime.MinValue;
                // Decides both whether the pushes run and whether the fetched list replaces the
                // table or is merged into it.
                bool initialSync = !_settingsService.TimeRecordingsSynced;

                string baseUrl = await EnsureBaseUrl(client);

                string uri;

                // Push additions and changes

                if (!initialSync)
                {
                    // Local edits go to the server before the fetch, so they reach the server
                    // before fetched rows are written over the local ones.
                    OnSyncActionStarted(AppResources.title_TimeRecording + " - " + AppResources.syncaction_pushchanges);

                    // Picks rows of this client that were changed locally but already exist
                    // remotely; rows marked RemotelyCreated are left for the POST step at the end.
                    var changedTimeRecordings = await _timeRecordingRepository.GetItemsByConditionAsync(e => e.Client.ToLower() == client && e.RemotelyChanged == true && e.RemotelyCreated == false); // don't push items that have been created on this client
                    if (changedTimeRecordings?.Count > 0)
                    {
                        _loggingService.LogInfo($"Got {changedTimeRecordings.Count} locally changed and deleted TimeRecordings");

                        foreach (var timeRecording in changedTimeRecordings)
                        {
                            var dto = _mapper.Map<TimeRecordingDto>(timeRecording);
                            uri = UriHelper.CombineUri(baseUrl, "/" + _controllerTimeRecordings + "/" + dto.Id);

                            // A local delete is sent as DELETE and the row is then removed
                            // locally. A failing DELETE throws out of the loop to the outer catch,
                            // and the remaining items wait for the next run.
                            if (timeRecording.RemotelyDeleted)
                            {
                                await _requestService.DeleteAsync<TimeRecordingDto>(uri, token);
                                await _timeRecordingRepository.DeleteItemAsync(timeRecording);
                            }
                            else
                            {
                                try
                                {
                                    // With the persons-for-tomorrow rule active, a recording
                                    // without PersonsNextDayManual is neither sent nor saved, so
                                    // it stays flagged and is tried again next sync. For example,
                                    // rule on and value null: skipped; rule off: sent regardless.
                                    if (!_personsTomorrowEntryRequired || timeRecording.PersonsNextDayManual.HasValue)
                                    {
                                        await _requestService.PutAsync<TimeRecordingDto>(uri, dto, token);
                                        await _timeRecordingRepository.SaveItemAsync(timeRecording, true);
                                    }
                                }
                                catch (HttpRequestExceptionEx ex)
                                {
                                    // A 404 means the server has no row with this Id. The row is
                                    // marked RemotelyCreated and saved with false, so the POST
                                    // step later in this same run picks it up and creates it.
                                    if (ex.HttpCode == HttpStatusCode.NotFound)
                                    {
                                        timeRecording.RemotelyCreated = true;
                                        await _timeRecordingRepository.SaveItemAsync(timeRecording, false);
                                    }
                                }
                            }
                        }
                    }
                }

                // Fetch changes

                OnSyncActionStarted(AppResources.title_TimeRecording + " - " + AppResources.syncaction_fetchchanges);

                // When true, the fetch ignores the watermark and returns all of this instructor's
                // time recordings; when false, only those modified after it.
                if (fetchAllRemoteChanges)
                {
                    uri = UriHelper.CombineUri(baseUrl, "/timerecordings/forInstructor/" + userId);
                }
                else
                {
                    uri = UriHelper.CombineUri(baseUrl, "/timerecordings/forInstructor/" + userId + "?modifiedAfter=" + lastFetchChangesTime.ToStringDate());
                }

                var fetchedTimeRecordings = await _requestService.GetAsync<IList<TimeRecordingDto>>(uri, token);
                if (fetchedTimeRecordings != null && fetchedTimeRecordings.Count > 0)
                {
                    _loggingService.LogInfo(string.Format("Got {0} remotely changed TimeRecordings", fetchedTimeRecordings.Count));
                    var changedTimeRecordings = _mapper.Map<IList<TimeRecording>>(fetchedTimeRecordings);

                    // Initial run: replace the table; otherwise merge the fetched rows with
                    // SaveItemsAsync.
                    if (initialSync)
                    {
                        await _timeRecordingRepository.TruncateAsync();
                        await _timeRecordingRepository.InsertAllItems(changedTimeRecordings);
                    }
                    else
                    {
                        await _timeRecordingRepository.SaveItemsAsync(changedTimeRecordings, true);
                    }

                    currentFetchChangesTime = changedTimeRecordings.Max(x => x.SyncTime);
                }

                // The watermark still advances after a full fetch, so a later call with false only
                // asks for rows newer than anything seen here.
                _settingsService.LastTimeRecordingsFetchChanges = currentFetchChangesTime > lastFetchChangesTime ? currentFetchChangesTime : lastFetchChangesTime;
                _settingsService.TimeRecordingsSynced = true;

                // Fetch deletes

                if (!initialSync)
                {
                    OnSyncActionStarted(AppResources.title_TimeRecording + " - " + AppResources.syncaction_fetchdeletes);
                    // The deletes query is not scoped to the instructor, unlike the changes query
                    // above.
                    uri = UriHelper.CombineUri(baseUrl, "/timerecordings?deletedAfter=" + lastFetchDeletesTime.ToStringDate());

                    fetchedTimeRecordings = await _requestService.GetAsync<IList<TimeRecordingDto>>(uri, token);
                    if (fetchedTimeRecordings != null && fetchedTimeRecordings.Count > 0)
                    {
                        _loggingService.LogInfo(string.Format("Got {0} remotely deleted TimeRecordings", fetchedTimeRecordings.Count));
                        var deletedTimeRecordings = _mapper.Map<IList<TimeRecording>>(fetchedTimeRecordings);

                        // deleting from db explicitly because the SaveItemAsync and SaveItemsAsync would convert deleted back to not deleted because the UUID is the same
                        foreach (var timeRecording in deletedTimeRecordings)
                        {
                            await _timeRecordingRepository.DeleteItemAsync(timeRecording);
                        }

                        currentFetchDeletesTime = deletedTimeRecordings.Max(x => x.SyncTimeDeleted);
                    }

                    _settingsService.LastTimeRecordingsFetchDeletes = currentFetchDeletesTime > lastFetchDeletesTime ? currentFetchDeletesTime : lastFetchDeletesTime;
                }

                // Push created

                if (!initialSync)
                {
                    // Runs after both fetches, so rows flipped to RemotelyCreated by a 404 in the
                    // first step are included.
                    OnSyncActionStarted(AppResources.title_TimeRecording + " - " + AppResources.syncaction_pushcreated);
                    uri = UriHelper.CombineUri(baseUrl, "/" + _controllerTimeRecordings);

                    // Only rows created here that were not deleted locally before being sent.
                    var createdTimeRecordings = await _timeRecordingRepository.GetItemsByConditionAsync(t => t.Client == client && t.RemotelyCreated == true && t.RemotelyDeleted == false);
                    if (createdTimeRecordings?.Count > 0)
                    {
                        _loggingService.LogInfo(string.Format("Got {0} locally created TimeRecordings", createdTimeRecordings.Count));

                        foreach (var timeRecording in createdTimeRecordings)
                        {
                            // Same persons-for-tomorrow rule as the PUT step: an incomplete
                            // recording stays unsent until the value is entered.
                            if (_personsTomorrowEntryRequired && !timeRecording.PersonsNextDayManual.HasValue)
                            {
                                continue;
                            }

                            var dto = _mapper.Map<TimeRecordingDto>(timeRecording);
                            // The POST result is not read back; the local row is saved as it is
                            // after the request succeeds.
                            await _requestService.PostAsync<TimeRecordingDto>(uri, dto, token);
                            await _timeRecordingRepository.SaveItemAsync(timeRecording);
                        }
                    }
                }

                _loggingService.LogInfo("Finished syncing TimeRecordings");

                retVal.Update(true);
            }
            catch (Exception ex)
            {
                _loggingService.LogError(ex, nameof(SyncTimeRecordingsAsync));
                retVal.Update(ex);
            }
            finally
            {
                SyncingTimeRecordings = false;
                _syncSemaphore.Release();

                OnSyncActionFinished(typeof(TimeRecording));
            }

            return retVal;
        }

        /// <summary>
        /// Two-way sync of ticket items of time recordings, in the same four steps as
        /// SyncTimeRecordingsAsync but without the persons-for-tomorrow check.
        /// </summary>
        public async Task<Result> SyncTimeRecordingTicketItemsAsync(bool fetchAllRemoteChanges = true)
        {
            var retVal = new Result();
            string client = Client;
            string userId = Userid;
            string token = Token;

            try
            {
                await _syncSemaphore.WaitAsync();

                _loggingService.LogInfo("Started syncing TimeRecordingTickets");

                if (!IsConnected())
                {
                    _loggingService.LogWarn("Could not sync TimeRecordingTickets as there is no connection");
                    retVal.Update(false, AppResources.err_NoConnection);
                    return retVal;
                }

                // Status flag for this table only; cleared in the finally block.
                SyncingTimeRecodingTicketItems = true;
                DateTime lastFetchChangesTime = _settingsService.LastTimeRecordingTicketItemsFetchChanges;
                DateTime lastFetchDeletesTime = _settingsService.LastTimeRecordingTicketItemsFetchDeletes;
                DateTime currentFetchChangesTime = DateTime.MinValue;
                DateTime currentFetchDeletesTime = DateTime.MinValue;
                bool initialSync = !_settingsService.TimeRecordingTicketItemsSynced;

                string baseUrl = await EnsureBaseUrl(client);

                string uri;

                // Push additions and changes

                if (!initialSync)
                {
                    OnSyncActionStarted(AppResources.title_TimeRecording + " - " + AppResources.syncaction_pushchanges);

                    // Rows of this client changed locally that already exist on the server;
                    // locally created rows wait for the POST step.
                    var changedTimeRecordingTicketItems = await _timeRecordingTicketItemRepository.GetItemsByConditionAsync(e => e.Client.ToLower() == client && e.RemotelyChanged == true && e.RemotelyCreated == false); // don't push items that have been created on this client
                    if (changedTimeRecordingTicketItems?.Count > 0)
                    {
                        _loggingService.LogInfo($"Got {changedTimeRecordingTicketItems.Count} locally changed and deleted TimeRecordingTickets");

                        foreach (var ticketItem in changedTimeRecordingTicketItems)
                        {
                            var dto = _mapper.Map<TimeRecordingTicketItemDto>(ticketItem);
                            uri = UriHelper.CombineUri(baseUrl, "/" + _controllerTimeRecordingTicketItems + "/" + dto.Id);

                            if (ticketItem.RemotelyDeleted)
                            {
                                // Remote DELETE first, local delete second; if the DELETE throws,
                                // the local row is kept and the rest of the batch is abandoned for
                                // this run.
                                await _requestService.DeleteAsync<TimeRecordingTicketItemDto>(uri, token);
                                await _timeRecordingTicketItemRepository.DeleteItemAsync(ticketItem);
                            }
                            else
                            {
                                try
                                {
                                    // PUT with the item's own Id in the path; the local row is
                                    // saved with true only after the request succeeds.
                                    await _requestService.PutAsync<TimeRecordingTicketItemDto>(uri, dto, token);
                                    await _timeRecordingTicketItemRepository.SaveItemAsync(ticketItem, true);
                                }
                                catch (HttpRequestExceptionEx ex)
                                {
                                    // A 404 turns the item into a local creation so the POST step
                                    // at the end of this run sends it; any other HTTP error leaves
                                    // it flagged for the next sync.
                                    if (ex.HttpCode == HttpStatusCode.NotFound)
                                    {
                                        ticketItem.RemotelyCreated = true;
                                        await _timeRecordingTicketItemRepository.SaveItemAsync(ticketItem, false);
                                    }
                                }
                            }
                        }
                    }
                }

                // Fetch changes

                OnSyncActionStarted(AppResources.title_TimeRecording + " - " + AppResources.syncaction_fetchchanges);

                // SyncAsync passes false here, so a full run fetches only rows modified after the
                // watermark; a direct call with the default true fetches the full list for this
                // instructor.
                if (fetchAllRemoteChanges)
                {
                    uri = UriHelper.CombineUri(baseUrl, "/timerecordingticketitems/forInstructor/" + userId);
                }
                else
                {
                    uri = UriHelper.CombineUri(baseUrl, "/timerecordingticketitems/forInstructor/" + userId + "?modifiedAfter=" + lastFetchChangesTime.ToStringDate());
                }

                var timeRecordingTicketItemDtos = await _requestService.GetAsync<IList<TimeRecordingTicketItemDto>>(uri, token);
                if (timeRecordingTicketItemDtos != null && timeRecordingTicketItemDtos.Count > 0)
                {
                    _loggingService.LogInfo(string.Format("Got {0} remotely changed TimeRecordingTickets", timeRecordingTicketItemDtos.Count));
                    var changedTimeRecordingTicketItems = _mapper.Map<IList<TimeRecordingTicketItem>>(timeRecordingTicketItemDtos);

                    if (initialSync)
                    {
                        await _timeRecordingTicketItemRepository.TruncateAsync();
                        await _timeRecordingTicketItemRepository.InsertAllItems(changedTimeRecordingTicketItems);
                    }
                    else
                    {
                        await _timeRecordingTicketItemRepository.SaveItemsAsync(changedTimeRecordingTicketItems, true);
                    }

                    currentFetchChangesTime = changedTimeRecordingTicketItems.Max(x => x.SyncTime);
                }

                // Watermark guard as elsewhere: the newer of the fetched maximum and the stored
                // value is kept.
                _settingsService.LastTimeRecordingTicketItemsFetchChanges = currentFetchChangesTime > lastFetchChangesTime ? currentFetchChangesTime : lastFetchChangesTime;
                _settingsService.TimeRecordingTicketItemsSynced = true;

                // Fetch deletes

                if (!initialSync)
                {
                    OnSyncActionStarted(AppResources.title_TimeRecording + " - " + AppResources.syncaction_fetchdeletes);
                    // Deletes are fetched for all instructors' items, not only this user's.
                    uri = UriHelper.CombineUri(baseUrl, "/timerecordingticketitems?deletedAfter=" + lastFetchDeletesTime.ToStringDate());

                    timeRecordingTicketItemDtos = await _requestService.GetAsync<IList<TimeRecordingTicketItemDto>>(uri, token);
                    if (timeRecordingTicketItemDtos != null && timeRecordingTicketItemDtos.Count > 0)
                    {
                        _loggingService.LogInfo(string.Format("Got {0} remotely deleted TimeRecordingTickets", timeRecordingTicketItemDtos.Count));
                        var deletedTimeRecordingTicketItems = _mapper.Map<IList<TimeRecordingTicketItem>>(timeRecordingTicketItemDtos);

                        // deleting from db explicitly because the SaveItemAsync and SaveItemsAsync would convert deleted back to not deleted because the UUID is the same
                        foreach (var timeRecordingTicketItem in deletedTimeRecordingTicketItems)
                        {
                            await _timeRecordingTicketItemRepository.DeleteItemAsync(timeRecordingTicketItem);
                        }

                        currentFetchDeletesTime = deletedTimeRecordingTicketItems.Max(x => x.SyncTimeDeleted);
                    }

                    _settingsService.LastTimeRecordingTicketItemsFetchDeletes = currentFetchDeletesTime > lastFetchDeletesTime ? currentFetchDeletesTime : lastFetchDeletesTime;
                }

                // Push created

                if (!initialSync)
                {
                    OnSyncActionStarted(AppResources.title_TimeRecording + " - " + AppResources.syncaction_pushcreated);
                    uri = UriHelper.CombineUri(baseUrl, "/" + _controllerTimeRecordingTicketItems);

                    // Created on this device and not deleted locally; this includes rows marked
                    // RemotelyCreated by a 404 earlier in this run.
                    var createdTimeRecordingTicketItems = await _timeRecordingTicketItemRepository.GetItemsByConditionAsync(t => t.Client == client && t.RemotelyCreated == true && t.RemotelyDeleted == false);
                    if (createdTimeRecordingTicketItems?.Count > 0)
                    {
                        _loggingService.LogInfo(string.Format("Got {0} locally created TimeRecordingTickets", createdTimeRecordingTicketItems.Count));

                        foreach (var timeRecordingTicketItem in createdTimeRecordingTicketItems)
                        {
                            var dto = _mapper.Map<TimeRecordingTicketItemDto>(timeRecordingTicketItem);
                            var returnedDto = await _requestService.PostAsync<TimeRecordingTicketItemDto>(uri, dto, token);

                            // When the server answers with a DTO, the server-filled ticket details
                            // (type, state, customer name, notes and validity dates) are copied
                            // onto the local item before it is saved; a null answer saves the item
                            // unchanged.
                            if (returnedDto != null)
                            {
                                timeRecordingTicketItem.TicketType = returnedDto.TicketType;
                                timeRecordingTicketItem.State = returnedDto.State;
                                timeRecordingTicketItem.CustomerName = returnedDto.CustomerName;
                                timeRecordingTicketItem.Notes = returnedDto.Notes;
                                timeRecordingTicketItem.TicketValidFrom = returnedDto.TicketValidFrom;
                                timeRecordingTicketItem.TicketValidUntil = returnedDto.TicketValidUntil;
                            }

                            await _timeRecordingTicketItemRepository.SaveItemAsync(timeRecordingTicketItem, true);
                        }
                    }
                }

                _loggingService.LogInfo("Finished syncing TimeRecordingTickets");

                retVal.Update(true);
            }
            catch (Exception ex)
            {
                _loggingService.LogError(ex, nameof(SyncTimeRecordingTicketItemsAsync));
                retVal.Update(ex);
            }
            finally
            {
                SyncingTimeRecodingTicketItems = false;
                _syncSemaphore.Release();

                OnSyncActionFinished(typeof(TimeRecordingTicketItem));
            }

            return retVal;
        }

        /// <summary>
        /// Two-way sync of time items of time recordings, in the same four steps as the ticket-item
        /// method, and with no fields copied back after the POST.
        /// </summary>
        public async Task<Result> SyncTimeRecordingTimeItemsAsync(bool fetchAllRemoteChanges = true)
        {
            var retVal = new Result();
            string client = Client;
            string userId = Userid;
            string token = Token;

            try
            {
                await _syncSemaphore.WaitAsync();

                _loggingService.LogInfo("Started syncing TimeRecordingTimes");

                if (!IsConnected())
                {
                    _loggingService.LogWarn("Could not sync TimeRecordingTimes as there is no connection");
                    retVal.Update(false, AppResources.err_NoConnection);
                    return retVal;
                }

                SyncingTimeRecordingTimeItems = true;
                DateTime lastFetchChangesTime = _settingsService.LastTimeRecordingTimeItemsFetchChanges;
                DateTime lastFetchDeletesTime = _settingsService.LastTimeRecordingTimeItemsFetchDeletes;
                DateTime currentFetchChangesTime = DateTime.MinValue;
                DateTime currentFetchDeletesTime = DateTime.MinValue;
                bool initialSync = !_settingsService.TimeRecordingTimeItemsSynced;

                string baseUrl = await EnsureBaseUrl(client);

                string uri;

                // Push additions and changes

                if (!initialSync)
                {
                    OnSyncActionStarted(AppResources.title_TimeRecording + " - " + AppResources.syncaction_pushchanges);

                    // Only rows of this client with local edits that already exist remotely.
                    var changedTimeRecordingTimeItems = await _timeRecordingTimeItemRepository.GetItemsByConditionAsync(e => e.Client.ToLower() == client && e.RemotelyChanged == true && e.RemotelyCreated == false); // don't push items that have been created on this client
                    if (changedTimeRecordingTimeItems?.Count > 0)
                    {
                        _loggingService.LogInfo($"Got {changedTimeRecordingTimeItems.Count} locally changed and deleted TimeRecordingTimes");

                        foreach (var timeItem in changedTimeRecordingTimeItems)
                        {
                            var dto = _mapper.Map<TimeRecordingTimeItemDto>(timeItem);
                            uri = UriHelper.CombineUri(baseUrl, "/" + _controllerTimeRecordingTimeItems + "/" + dto.Id);

                            if (timeItem.RemotelyDeleted)
                            {
                                await _requestService.DeleteAsync<TimeRecordingTimeItemDto>(uri, token);
                                await _timeRecordingTimeItemRepository.DeleteItemAsync(timeItem);
                            }
                            else
                            {
                                try
                                {
                                    // Successful PUT first, then the local row is saved with true.
                                    await _requestService.PutAsync<TimeRecordingTimeItemDto>(uri, dto, token);
                                    await _timeRecordingTimeItemRepository.SaveItemAsync(timeItem, true);
                                }
                                catch (HttpRequestExceptionEx ex)
                                {
                                    // The item is re-queued for POST in the final step of this run
                                    // by marking it RemotelyCreated.
                                    if (ex.HttpCode == HttpStatusCode.NotFound)
                                    {
                                        timeItem.RemotelyCreated = true;
                                        await _timeRecordingTimeItemRepository.SaveItemAsync(timeItem, false);
                                    }
                                }
                            }
                        }
                    }
                }

                // Fetch changes

                OnSyncActionStarted(AppResources.title_TimeRecording + " - " + AppResources.syncaction_fetchchanges);

                // Full list for this instructor when true, incremental since the watermark when
                // false.
                if (fetchAllRemoteChanges)
                {
                    uri = UriHelper.CombineUri(baseUrl, "/timerecordingtimeitems/forInstructor/" + userId);
                }
                else
                {
                    uri = UriHelper.CombineUri(baseUrl, "/timerecordingtimeitems/forInstructor/" + userId + "?modifiedAfter=" + lastFetchChangesTime.ToStringDate());
                }

                var timeRecordingTimeItemDtos = await _requestService.GetAsync<IList<TimeRecordingTimeItemDto>>(uri, token);
                if (timeRecordingTimeItemDtos != null && timeRecordingTimeItemDtos.Count > 0)
                {
                    _loggingService.LogInfo(string.Format("Got {0} remotely changed TimeRecordingTimes", timeRecordingTimeItemDtos.Count));
                    var changedTimeRecordingTimeItems = _mapper.Map<IList<TimeRecordingTimeItem>>(timeRecordingTimeItemDtos);

                    if (initialSync)
                    {
                        await _timeRecordingTimeItemRepository.TruncateAsync();
                        await _timeRecordingTimeItemRepository.InsertAllItems(changedTimeRecordingTimeItems);
                    }
                    else
                    {
                        await _timeRecordingTimeItemRepository.SaveItemsAsync(changedTimeRecordingTimeItems, true);
                    }

                    currentFetchChangesTime = changedTimeRecordingTimeItems.Max(x => x.SyncTime);
                }

                _settingsService.LastTimeRecordingTimeItemsFetchChanges = currentFetchChangesTime > lastFetchChangesTime ? currentFetchChangesTime : lastFetchChangesTime;
                _settingsService.TimeRecordingTimeItemsSynced = true;

                // Fetch deletes

                if (!initialSync)
                {
                    OnSyncActionStarted(AppResources.title_TimeRecording + " - " + AppResources.syncaction_fetchdeletes);
                    // Deletes since the stored deletes watermark, not scoped to the instructor.
                    uri = UriHelper.CombineUri(baseUrl, "/timerecordingtimeitems?deletedAfter=" + lastFetchDeletesTime.ToStringDate());

                    timeRecordingTimeItemDtos = await _requestService.GetAsync<IList<TimeRecordingTimeItemDto>>(uri, token);
                    if (timeRecordingTimeItemDtos != null && timeRecordingTimeItemDtos.Count > 0)
                    {
                        _loggingService.LogInfo(string.Format("Got {0} remotely deleted TimeRecordingTimes", timeRecordingTimeItemDtos.Count));
                        var deletedTimeRecordingTimeItems = _mapper.Map<IList<TimeRecordingTimeItem>>(timeRecordingTimeItemDtos);

                        // deleting from db explicitly because the SaveItemAsync and SaveItemsAsync would convert deleted back to not deleted because the UUID is the same
                        foreach (var timeRecordingTimeItem in deletedTimeRecordingTimeItems)
                        {
                            await _timeRecordingTimeItemRepository.DeleteItemAsync(timeRecordingTimeItem);
                        }

                        currentFetchDeletesTime = deletedTimeRecordingTimeItems.Max(x => x.SyncTimeDeleted);
                    }

                    _settingsService.LastTimeRecordingTimeItemsFetchDeletes = currentFetchDeletesTime > lastFetchDeletesTime ? currentFetchDeletesTime : lastFetchDeletesTime;
                }

                // Push created

                if (!initialSync)
                {
                    OnSyncActionStarted(AppResources.title_TimeRecording + " - " + AppResources.syncaction_pushcreated);
                    uri = UriHelper.CombineUri(baseUrl, "/" + _controllerTimeRecordingTimeItems);

                    // Picks up locally created rows, including those turned into creations by a
                    // 404 above.
                    var createdTimeRecordingTimeItems = await _timeRecordingTimeItemRepository.GetItemsByConditionAsync(t => t.Client == client && t.RemotelyCreated == true && t.RemotelyDeleted == false);
                    if (createdTimeRecordingTimeItems?.Count > 0)
                    {
                        _loggingService.LogInfo(string.Format("Got {0} locally created TimeRecordingTimes", createdTimeRecordingTimeItems.Count));

                        foreach (var timeRecordingTimeItem in createdTimeRecordingTimeItems)
                        {
                            var dto = _mapper.Map<TimeRecordingTimeItemDto>(timeRecordingTimeItem);
                            // The response is not used; the row is saved after the POST returns
                            // without throwing.
                            await _requestService.PostAsync<TimeRecordingTimeItemDto>(uri, dto, token);
                            await _timeRecordingTimeItemRepository.SaveItemAsync(timeRecordingTimeItem, true);
                        }
                    }
                }

                _loggingService.LogInfo("Finished syncing TimeRecordingTimes");

                retVal.Update(true);
            }
            catch (Exception ex)
            {
                _loggingService.LogError(ex, nameof(SyncTimeRecordingTimeItemsAsync));
                retVal.Update(ex);
            }
            finally
            {
                SyncingTimeRecordingTimeItems = false;
                _syncSemaphore.Release();

                OnSyncActionFinished(typeof(TimeRecordingTimeItem));
            }

            return retVal;
        }

        /// <summary>
        /// Pull-only sync of external documents, like customers, with one extra rule: every fetched
        /// document is stored with LatestLocalFile set to false.
        /// </summary>
        public async Task<Result> SyncExternalDocumentsAsync()
        {
            var retVal = new Result();
            string client = Client;
            string token = Token;
            // Read before the semaphore is taken and read again once it is held, so the value used
            // is the one current after any run that held the slot meanwhile.
            var initialSync = !_settingsService.ExternalDocumentsSynced;

            try
            {
                await _syncSemaphore.WaitAsync();

                _loggingService.LogInfo("Started syncing ExternalDocuments");

                if (!IsConnected())
                {
                    _loggingService.LogWarn("Could not sync ExternalDocuments as there is no connection");
                    retVal.Update(false, AppResources.err_NoConnection);
                    return retVal;
                }

                SyncingExternalDocuments = true;
                DateTime lastFetchChangesTime = _settingsService.LastExternalDocumentsFetchChanges;
                DateTime lastFetchDeletesTime = _settingsService.LastExternalDocumentsFetchDeletes;
                DateTime currentFetchChangesTime = DateTime.MinValue;
                DateTime currentFetchDeletesTime = DateTime.MinValue;
                initialSync = !_settingsService.ExternalDocumentsSynced;

                string baseUrl = await EnsureBaseUrl(client);

                // Fetch changes
                
                OnSyncActionStarted(AppResources.title_ExternalDocuments + " - " + AppResources.syncaction_fetchchanges);

                // Documents changed after the watermark; MinValue after ResetSync returns all of
                // them.
                var externalDocuments = await _requestService.GetAsync<IList<ExternalDocumentDto>>(UriHelper.CombineUri(baseUrl, "/externaldocuments?modifiedAfter=" + lastFetchChangesTime.ToStringDate()), token);
                if (externalDocuments != null && externalDocuments.Count > 0)
                {
                    _loggingService.LogInfo(string.Format("Got {0} remotely changed ExternalDocuments", externalDocuments.Count));

                    IList<ExternalDocument> entities = _mapper.Map<IList<ExternalDocument>>(externalDocuments);

                    // Both branches clear LatestLocalFile on each fetched document before it is
                    // written, so a changed document is never stored with the flag set.
                    if (initialSync)
                    {
                        entities.ForEach(x => x.LatestLocalFile = false);
                        await _externalDocumentRepository.TruncateAsync();
                        await _externalDocumentRepository.InsertAllItems(entities);
                    }
                    else
                    {
                        foreach (var doc in entities)
                        {
                            doc.LatestLocalFile = false;
                        }
                        await _externalDocumentRepository.SaveItemsAsync(entities, true);
                    }

                    currentFetchChangesTime = entities.Max(x => x.SyncTime);
                }

                // The later of the fetched maximum and the stored watermark is kept.
                _settingsService.LastExternalDocumentsFetchChanges = currentFetchChangesTime > lastFetchChangesTime ? currentFetchChangesTime : lastFetchChangesTime;
                _settingsService.ExternalDocumentsSynced = true;

                // Fetch deletes

                if (!initialSync)
                {
                    OnSyncActionStarted(AppResources.title_ExternalDocuments + " - " + AppResources.syncaction_fetchdeletes);

                    // Fetched only after the first successful run.
                    externalDocuments = await _requestService.GetAsync<IList<ExternalDocumentDto>>(UriHelper.CombineUri(baseUrl, "/externaldocuments?deletedAfter=" + lastFetchDeletesTime.ToStringDate()), token);
                    if (externalDocuments != null && externalDocuments.Count > 0)
                    {
                        _loggingService.LogInfo(string.Format("Got {0} remotely deleted ExternalDocuments", externalDocuments.Count));
                        var entities = _mapper.Map<IList<ExternalDocument>>(externalDocuments);

                        // deleting from db explicitly because the SaveItemAsync and SaveItemsAsync would convert deleted back to not deleted because the UUID is the same
                        foreach (var externalDocument in entities)
                        {
                            await _externalDocumentRepository.DeleteItemAsync(externalDocument);
                        }

                        currentFetchDeletesTime = entities.Max(x => x.SyncTimeDeleted);
                    }

                    _settingsService.LastExternalDocumentsFetchDeletes = currentFetchDeletesTime > lastFetchDeletesTime ? currentFetchDeletesTime : lastFetchDeletesTime;
                }

                _loggingService.LogInfo("Finished syncing ExternalDocuments");

                retVal.Update(true);
            }
            catch (Exception ex)
            {
                _loggingService.LogError(ex, nameof(SyncExternalDocumentsAsync));
                retVal.Update(ex);
            }
            finally
            {
                SyncingExternalDocuments = false;
                _syncSemaphore.Release();

                OnSyncActionFinished(typeof(ExternalDocument));
            }

            return retVal;
        }

        /// <summary>
        /// Ticket sync by date window rather than watermark: push changed ticket levels, optionally
        /// empty the four ticket tables, then fetch this instructor's tickets in [startDate,
        /// endDate] and store the tickets with their dates, feedbacks and levels. There is no
        /// deletes step; rows disappear only through truncation.
        /// </summary>
        public async Task<Result> SyncTicketsAsync(DateTime startDate, DateTime endDate, bool clearData)
        {
            var retVal = new Result();
            string client = Client;
            string userId = Userid;
            string token = Token;

            try
            {
                await _syncSemaphore.WaitAsync();

                _loggingService.LogInfo("Started syncing Tickets");

                if (!IsConnected())
                {
                    _loggingService.LogWarn("Could not sync Tickets as there is no connection");
                    retVal.Update(false, AppResources.err_NoConnection);
                    return retVal;
                }

                // Tickets, dates, levels and feedbacks are written together here, so all four
                // flags are raised and cleared as a group.
                SyncingTickets = true;
                SyncingDates = true;
                SyncingTicketLevels = true;
                SyncingTicketFeedbacks = true;
                
                string baseUrl = await EnsureBaseUrl(client);

                // Controls whether levels are pushed and whether the fetched tickets replace the
                // tables or are merged.
                var initialSync = !_settingsService.TicketsSynced;

                // Push PTL change

                if (!initialSync)
                {
                    OnSyncActionStarted(AppResources.title_Tickets + " - " + AppResources.syncaction_pushchanges);

                    // Only levels get pushed for tickets. Each change goes through
                    // PostTicketLevelChange, which does not take the semaphore. This matters
                    // because the semaphore is held here.
                    // Levels come inside their tickets, whose DTO carries no client, so a level
                    // has none unless it was made here.
                    var changedLevels = await _levelRepository.GetItemsByConditionAsync(e => (e.Client == null || e.Client.ToLower() == client) && e.RemotelyChanged == true);
                    if (changedLevels?.Count > 0)
                    {
                        _loggingService.LogInfo($"Got {changedLevels.Count} locally changed TicketLevels");

                        foreach (var level in changedLevels)
                        {
                            // The Result is not examined, and PostTicketLevelChange catches its
                            // own errors, so a failed level push does not stop the ticket sync.
                            await PostTicketLevelChange(level.TicketId, level);
                        }
                    }
                }

                // clearData empties all four ticket-related tables once the changed levels are
                // pushed, before anything is fetched.
                if (clearData)
                {
                    _loggingService.LogInfo("Clearing existing Tickets");

                    await _ticketRepository.TruncateAsync();
                    await _dateRepository.TruncateAsync();
                    await _feedbackRepository.TruncateAsync();
                    await _levelRepository.TruncateAsync();
                }

                // Fetch changes
                
                OnSyncActionStarted(AppResources.title_Tickets + " - " + AppResources.syncaction_fetchchanges);

                // Range query for this instructor; both bounds go through ToStringDate.
                var uri = UriHelper.CombineUri(baseUrl, "/tickets/forInstructor/" + userId + "?startDate=" + startDate.ToStringDate() + "&endDate=" + endDate.ToStringDate());
                var fetchedTicketDtos = await _requestService.GetAsync<IList<TicketDto>>(uri, token);
                IList<Ticket> tickets = null;

                if (fetchedTicketDtos != null && fetchedTicketDtos.Count > 0)
                {
                    _loggingService.LogInfo($"Got {fetchedTicketDtos.Count} remotely changed Tickets");

                    tickets = _mapper.Map<IList<Ticket>>(fetchedTicketDtos);

                    // Replace path, used on the first run and whenever clearData is set.
                    if (initialSync || clearData)
                    {
                        await _ticketRepository.TruncateAsync();
                        await _ticketRepository.InsertAllItems(tickets);

                        // Child tables are emptied only when at least one fetched ticket brings
                        // rows for them. For example, three tickets with 2, 0 and null dates
                        // truncate the date table and insert 2 rows; if no ticket has feedbacks,
                        // the feedback table is not touched in this branch.
                        if(tickets.Any(x=>x.Dates?.Count > 0))
                        {
                            await _dateRepository.TruncateAsync();
                            // The child rows are taken from the mapped tickets' own collections
                            // and flattened into one sequence for a bulk insert.
                            var dates = tickets.Where(x => x.Dates?.Count > 0).SelectMany(x => x.Dates);
                            _loggingService.LogInfo($"Inserting {dates.Count()} new Dates");
                            await _dateRepository.InsertAllItems(dates);
                        }
                        
                        if (tickets.Any(x => x.Feedbacks?.Count > 0))
                        {
                            await _feedbackRepository.TruncateAsync();
                            var feedbacks = tickets.Where(x => x.Feedbacks?.Count > 0).SelectMany(x => x.Feedbacks);
                            _loggingService.LogInfo($"Inserting {feedbacks.Count()} new TicketFeedbacks");
                            await _feedbackRepository.InsertAllItems(feedbacks);
                        }
                        
                        if (tickets.Any(x => x.Levels?.Count > 0))
                        {
                            await _levelRepository.TruncateAsync();
                            var levels = tickets.Where(x => x.Levels?.Count > 0).SelectMany(x => x.Levels);
                            _loggingService.LogInfo($"Inserting {levels.Count()} new TicketLevels");
                            await _levelRepository.InsertAllItems(levels);
                        }
                    }
                    else
                    {
                        // Merge path: each ticket and its child rows are saved one by one; rows
                        // already stored but missing from this fetch remain.
                        foreach (var ticket in tickets)
                        {
                            await _ticketRepository.SaveItemAsync(ticket, true);

                            if (ticket.Dates?.Count > 0)
                            {
                                _loggingService.LogInfo($"Inserting {ticket.Dates.Count} Dates of Ticket {ticket.TicketId}");
                                await _dateRepository.SaveItemsAsync(ticket.Dates, true);
                            }

                            if (ticket.Feedbacks?.Count > 0)
                            {
                                _loggingService.LogInfo($"Inserting {ticket.Feedbacks.Count} TicketFeedbacks of Ticket {ticket.TicketId}");
                                await _feedbackRepository.SaveItemsAsync(ticket.Feedbacks, true);
                            }

                            if (ticket.Levels?.Count > 0)
                            {
                                _loggingService.LogInfo($"Inserting {ticket.Levels.Count} TicketLevels of Ticket {ticket.TicketId}");
                                await _levelRepository.SaveItemsAsync(ticket.Levels, true);
                            }
                        }
                    }
                }

                _loggingService.LogInfo("Finished syncing Tickets");

                // The synced flag and the window are stored even when the fetch returned nothing;
                // EnsureCurrentTickets compares today against this window.
                _settingsService.TicketsSynced = true;
                _settingsService.TicketsSyncStart = startDate;
                _settingsService.TicketsSyncEnd = endDate;

                retVal.Update(true);
            }
            catch (Exception ex)
            {
                _loggingService.LogError(ex, nameof(SyncTicketsAsync));
                retVal.Update(ex);
            }
            finally
            {
                SyncingTickets = false;
                SyncingDates = false;
                SyncingTicketLevels = false;
                SyncingTicketFeedbacks = false;
                _syncSemaphore.Release();

                OnSyncActionFinished(typeof(Ticket));
            }

            return retVal;
        }

        /// <summary>
        /// Looks up one ticket by its number directly from the server and returns it mapped,
        /// without storing it and without taking the semaphore. Returns null when offline, when the
        /// server returns nothing, or when any exception is caught and logged.
        /// </summary>
        public async Task<Ticket> GetTicketAsync(string ticketNumber)
        {
            Ticket retVal = null;
            string client = Client;
            string token = Token;

            try
            {
                _loggingService.LogInfo($"Started getting ticket for number {ticketNumber}");

                if (!IsConnected())
                {
                    _loggingService.LogWarn("Could not get ticket as there is no connection");
                    return retVal;
                }

                string baseUrl = await EnsureBaseUrl(client);

                // The ticket number is appended to the path as given, without encoding.
                var fetchedTicketDto = await _requestService.GetAsync<TicketDto>(UriHelper.CombineUri(baseUrl, "/tickets/byticketnumber/" + ticketNumber), token);
                if (fetchedTicketDto != null)
                {
                    _loggingService.LogInfo($"Got ticket for number {ticketNumber}");

                    retVal = _mapper.Map<Ticket>(fetchedTicketDto);
                }

                _loggingService.LogInfo($"Finished getting ticket for ticket number {ticketNumber}");
            }
            catch (Exception ex)
            {
                _loggingService.LogError(ex, nameof(GetTicketAsync));
            }

            return retVal;
        }

        /// <summary>
        /// Range-based fetch of this instructor's group assignments with no watermark and no
        /// deletes step; clearData empties the table before fetching.
        /// </summary>
        public async Task<Result> SyncGroupAssignmentsAsync(DateTime startDate, DateTime endDate, bool clearData)
        {
            var retVal = new Result();
            string client = Client;
            string userId = Userid;
            string token = Token;

            try
            {
                await _syncSemaphore.WaitAsync();

                _loggingService.LogInfo("Started syncing GroupAssignments");

                if (!IsConnected())
                {
                    _loggingService.LogWarn("Could not sync GroupAssignments as there is no connection");
                    retVal.Update(false, AppResources.err_NoConnection);
                    return retVal;
                }

                SyncingGroupAssignments = true;
                var initialSync = !_settingsService.GroupAssignmentsSynced;

                string baseUrl = await EnsureBaseUrl(client);

                // With clearData, the table is empty before the fetch, so a failing fetch leaves
                // it empty until the next successful run.
                if (clearData)
                {
                    _loggingService.LogInfo("Clearing GroupAssignments");
                    await _groupAssignmentRepository.TruncateAsync();
                }

                // Fetch changes

                OnSyncActionStarted(AppResources.title_GroupTickets + " - " + AppResources.syncaction_fetchchanges);

                // Assignments in [startDate, endDate] for this instructor.
                var groupDtos = await _requestService.GetAsync<IList<GroupAssignmentDto>>(UriHelper.CombineUri(baseUrl, "/groupassignments/forInstructor/" + userId + "?startDate=" + startDate.ToStringDate() + "&endDate=" + endDate.ToStringDate()), token);
                if (groupDtos != null && groupDtos.Count > 0)
                {
                    _loggingService.LogInfo(string.Format("Got {0} remotely changed GroupAssignments", groupDtos.Count));
                    IList<GroupAssignment> groups = _mapper.Map<IList<GroupAssignment>>(groupDtos);

                    // First run replaces the table; later runs merge with SaveItemsAsync.
                    if (initialSync)
                    {
                        await _groupAssignmentRepository.TruncateAsync();
                        await _groupAssignmentRepository.InsertAllItems(groups);
                    }
                    else
                    {
                        await _groupAssignmentRepository.SaveItemsAsync(groups, true);
                    }
                }

                _loggingService.LogInfo("Finished syncing GroupAssignments");

                // The synced flag and window are written even when nothing came back.
                _settingsService.GroupAssignmentsSynced = true;
                _settingsService.GroupAssignmentsSyncStart = startDate;
                _settingsService.GroupAssignmentsSyncEnd = endDate;

                retVal.Update(true);
            }
            catch (Exception ex)
            {
                _loggingService.LogError(ex, nameof(SyncGroupAssignmentsAsync));
                retVal.Update(ex);
            }
            finally
            {
                SyncingGroupAssignments = false;
                _syncSemaphore.Release();

                OnSyncActionFinished(typeof(GroupAssignment));
            }

            return retVal;
        }

        /// <summary>
        /// Dispositions use the same range-based, clear-then-fetch pattern as group assignments.
        /// </summary>
        public async Task<Result> SyncDispositionsAsync(DateTime startDate, DateTime endDate, bool clearData)
        {
            var retVal = new Result();
            string client = Client;
            string userId = Userid;
            string token = Token;

            try
            {
                await _syncSemaphore.WaitAsync();

                _loggingService.LogInfo("Started syncing Dispositions");

                if (!IsConnected())
                {
                    _loggingService.LogWarn("Could not sync Dispositions as there is no connection");
                    retVal.Update(false, AppResources.err_NoConnection);
                    return retVal;
                }

                SyncingDispositions = true;
                var initialSync = !_settingsService.DispositionsSynced;

                string baseUrl = await EnsureBaseUrl(client);

                // Empties the table before fetching when asked; SyncAsync always asks.
                if (clearData)
                {
                    _loggingService.LogInfo("Clearing Dispositions");
                    await _dispositionRepository.TruncateAsync();
                }

                // Fetch changes

                OnSyncActionStarted(AppResources.title_Disposition + " - " + AppResources.syncaction_fetchchanges);

                // Dispositions of this instructor in [startDate, endDate].
                var dispositionDtos = await _requestService.GetAsync<IList<DispositionDto>>(UriHelper.CombineUri(baseUrl, "/dispositions/forInstructor/" + userId + "?startDate=" + startDate.ToStringDate() + "&endDate=" + endDate.ToStringDate()), token);
                if (dispositionDtos != null && dispositionDtos.Count > 0)
                {
                    _loggingService.LogInfo(string.Format("Got {0} remotely changed Dispositions", dispositionDtos.Count));
                    var dispositions = _mapper.Map<IList<Disposition>>(dispositionDtos);

                    if (initialSync)
                    {
                        await _dispositionRepository.TruncateAsync();
                        await _dispositionRepository.InsertAllItems(dispositions);
                    }
                    else
                    {
                        await _dispositionRepository.SaveItemsAsync(dispositions, true);
                    }
                }

                _loggingService.LogInfo("Finished syncing Dispositions");

                // Stored window and synced flag; ResetSync sets the window back to MinValue.
                _settingsService.DispositionsSynced = true;
                _settingsService.DispositionsSyncStart = startDate;
                _settingsService.DispositionsSyncEnd = endDate;

                retVal.Update(true);
            }
            catch (Exception ex)
            {
                _loggingService.LogError(ex, nameof(SyncDispositionsAsync));
                retVal.Update(ex);
            }
            finally
            {
                SyncingDispositions = false;
                _syncSemaphore.Release();

                OnSyncActionFinished(typeof(Disposition));
            }

            return retVal;
        }

        /// <summary>
        /// Two-way sync of user requests in the four steps used for time recordings; the changes
        /// fetch is always incremental and scoped to this instructor.
        /// </summary>
        public async Task<Result> SyncUserRequestsAsync()
        {
            var retVal = new Result();
            string client = Client;
            string userId = Userid;
            string token = Token;

            try
            {
                await _syncSemaphore.WaitAsync();

                _loggingService.LogInfo("Started syncing UserRequests");

                if (!IsConnected())
                {
                    _loggingService.LogWarn("Could not sync UserRequests as there is no connection");
                    retVal.Update(false, AppResources.err_NoConnection);
                    return retVal;
                }

                SyncingUserRequests = true;
                DateTime lastFetchChangesTime = _settingsService.LastUserRequestsFetchChanges;
                DateTime lastFetchDeletesTime = _settingsService.LastUserRequestsFetchDeletes;
                DateTime currentFetchChangesTime = DateTime.MinValue;
                DateTime currentFetchDeletesTime = DateTime.MinValue;
                bool initialSync = !_settingsService.UserRequestsSynced;

                string baseUrl = await EnsureBaseUrl(client);

                string uri;

                // Push additions and changes

                if (!initialSync)
                {
                    OnSyncActionStarted(AppResources.title_UserRequests + " - " + AppResources.syncaction_pushchanges);

                    // Locally edited rows of this client that exist remotely; locally created rows
                    // are sent by the POST step.
                    var changedUserRequestItems = await _userRequestRepository.GetItemsByConditionAsync(e => e.Client.ToLower() == client && e.RemotelyChanged == true && e.RemotelyCreated == false); // don't push items that have been created on this client
                    if (changedUserRequestItems?.Count > 0)
                    {
                        _loggingService.LogInfo($"Got {changedUserRequestItems.Count} locally changed and deleted UserRequests");

                        foreach (var userRequestItem in changedUserRequestItems)
                        {
                            var dto = _mapper.Map<UserRequestDto>(userRequestItem);
                            uri = UriHelper.CombineUri(baseUrl, "/" + _controllerUserRequests + "/" + dto.Id);

                            if (userRequestItem.RemotelyDeleted)
                            {
                                await _requestService.DeleteAsync<UserRequestDto>(uri, token);
                                await _userRequestRepository.DeleteItemAsync(userRequestItem);
                            }
                            else
                            {
                                try
                                {
                                    // PUT then local save with true; a 404 below re-queues the row
                                    // as a creation, other HTTP errors leave it for the next run.
                                    await _requestService.PutAsync<UserRequestDto>(uri, dto, token);
                                    await _userRequestRepository.SaveItemAsync(userRequestItem, true);
                                }
                                catch (HttpRequestExceptionEx ex)
                                {
                                    if (ex.HttpCode == HttpStatusCode.NotFound)
                                    {
                                        userRequestItem.RemotelyCreated = true;
                                        await _userRequestRepository.SaveItemAsync(userRequestItem, false);
                                    }
                                }
                            }
                        }
                    }
                }

                // Fetch changes

                OnSyncActionStarted(AppResources.title_UserRequests + " - " + AppResources.syncaction_fetchchanges);

                // Always incremental: rows modified after the watermark, which after ResetSync is
                // MinValue and so returns everything.
                uri = UriHelper.CombineUri(baseUrl, "/userrequests/forInstructor/" + userId + "?modifiedAfter=" + lastFetchChangesTime.ToStringDate());

                var userRequestItemDtos = await _requestService.GetAsync<IList<UserRequestDto>>(uri, token);
                if (userRequestItemDtos != null && userRequestItemDtos.Count > 0)
                {
                    _loggingService.LogInfo(string.Format("Got {0} remotely changed UserRequests", userRequestItemDtos.Count));
                    var changedUserRequestItems = _mapper.Map<IList<UserRequest>>(userRequestItemDtos);

                    if (initialSync)
                    {
                        await _userRequestRepository.TruncateAsync();
                        await _userRequestRepository.InsertAllItems(changedUserRequestItems);
                    }
                    else
                    {
                        await _userRequestRepository.SaveItemsAsync(changedUserRequestItems, true);
                    }

                    currentFetchChangesTime = changedUserRequestItems.Max(x => x.SyncTime);
                }

                _settingsService.LastUserRequestsFetchChanges = currentFetchChangesTime > lastFetchChangesTime ? currentFetchChangesTime : lastFetchChangesTime;
                _settingsService.UserRequestsSynced = true;

                // Fetch deletes

                if (!initialSync)
                {
                    OnSyncActionStarted(AppResources.title_UserRequests + " - " + AppResources.syncaction_fetchdeletes);
                    // Deletes since the stored deletes watermark, across all instructors.
                    uri = UriHelper.CombineUri(baseUrl, "/userrequests?deletedAfter=" + lastFetchDeletesTime.ToStringDate());

                    userRequestItemDtos = await _requestService.GetAsync<IList<UserRequestDto>>(uri, token);
                    if (userRequestItemDtos != null && userRequestItemDtos.Count > 0)
                    {
                        _loggingService.LogInfo(string.Format("Got {0} remotely deleted UserRequests", userRequestItemDtos.Count));
                        var deletedUserRequestItems = _mapper.Map<IList<UserRequest>>(userRequestItemDtos);

                        // deleting from db explicitly because the SaveItemAsync and SaveItemsAsync would convert deleted back to not deleted because the UUID is the same
                        foreach (var timeRecordingTicketItem in deletedUserRequestItems)
                        {
                            await _userRequestRepository.DeleteItemAsync(timeRecordingTicketItem);
                        }

                        currentFetchDeletesTime = deletedUserRequestItems.Max(x => x.SyncTimeDeleted);
                    }

                    _settingsService.LastUserRequestsFetchDeletes = currentFetchDeletesTime > lastFetchDeletesTime ? currentFetchDeletesTime : lastFetchDeletesTime;
                }

                // Push created

                if (!initialSync)
                {
                    OnSyncActionStarted(AppResources.title_UserRequests + " - " + AppResources.syncaction_pushcreated);
                    uri = UriHelper.CombineUri(baseUrl, "/" + _controllerUserRequests);

                    // Rows created here and not deleted locally, including those re-queued by a
                    // 404 in this run.
                    var createdUserRequestItems = await _userRequestRepository.GetItemsByConditionAsync(t => t.Client == client && t.RemotelyCreated == true && t.RemotelyDeleted == false);
                    if (createdUserRequestItems?.Count > 0)
                    {
                        _loggingService.LogInfo(string.Format("Got {0} locally created UserRequests", createdUserRequestItems.Count));

                        foreach (var userRequestItem in createdUserRequestItems)
                        {
                            var dto = _mapper.Map<UserRequestDto>(userRequestItem);
                            await _requestService.PostAsync<UserRequestDto>(uri, dto, token);
                            await _userRequestRepository.SaveItemAsync(userRequestItem, true);
                        }
                    }
                }

                _loggingService.LogInfo("Finished syncing UserRequests");

                retVal.Update(true);
            }
            catch (Exception ex)
            {
                _loggingService.LogError(ex, nameof(SyncUserRequestsAsync));
                retVal.Update(ex);
            }
            finally
            {
                SyncingUserRequests = false;
                _syncSemaphore.Release();

                OnSyncActionFinished(typeof(UserRequest));
            }

            return retVal;
        }

        /// <summary>
        /// Two-way sync of team notifications, same four steps and rules as user requests.
        /// </summary>
        public async Task<Result> SyncTeamNotificationsAsync()
        {
            var retVal = new Result();
            string client = Client;
            string userId = Userid;
            string token = Token;

            try
            {
                await _syncSemaphore.WaitAsync();

                _loggingService.LogInfo("Started syncing TeamNotifications");

                if (!IsConnected())
                {
                    _loggingService.LogWarn("Could not sync TeamNotifications as there is no connection");
                    retVal.Update(false, AppResources.err_NoConnection);
                    return retVal;
                }

                SyncingTeamNotifications = true;
                DateTime lastFetchChangesTime = _settingsService.LastTeamNotificationsFetchChanges;
                DateTime lastFetchDeletesTime = _settingsService.LastTeamNotificationsFetchDeletes;
                DateTime currentFetchChangesTime = DateTime.MinValue;
                DateTime currentFetchDeletesTime = DateTime.MinValue;
                bool initialSync = !_settingsService.TeamNotificationsSynced;

                string baseUrl = await EnsureBaseUrl(client);

                string uri;

                // Push additions and changes

                if (!initialSync)
                {
                    OnSyncActionStarted(AppResources.title_TeamNotifications + " - " + AppResources.syncaction_pushchanges);

                    // Only this client's locally changed notifications that already exist on the
                    // server.
                    var changedTeamNotificationItems = await _teamNotificationRepository.GetItemsByConditionAsync(e => e.Client.ToLower() == client && e.RemotelyChanged == true && e.RemotelyCreated == false); // don't push items that have been created on this client
                    if (changedTeamNotificationItems?.Count > 0)
                    {
                        _loggingService.LogInfo($"Got {changedTeamNotificationItems.Count} locally changed and deleted TeamNotifications");

                        foreach (var teamNotificationItem in changedTeamNotificationItems)
                        {
                            var dto = _mapper.Map<TeamNotificationDto>(teamNotificationItem);
                            uri = UriHelper.CombineUri(baseUrl, "/" + _controllerTeamNotifications + "/" + dto.Id);

                            if (teamNotificationItem.RemotelyDeleted)
                            {
                                await _requestService.DeleteAsync<TeamNotificationDto>(uri, token);
                                await _teamNotificationRepository.DeleteItemAsync(teamNotificationItem);
                            }
                            else
                            {
                                try
                                {
                                    // The local row is saved with true only after the PUT
                                    // succeeds.
                                    await _requestService.PutAsync<TeamNotificationDto>(uri, dto, token);
                                    await _teamNotificationRepository.SaveItemAsync(teamNotificationItem, true);
                                }
                                catch (HttpRequestExceptionEx ex)
                                {
                                    // Turned into a pending creation so the POST step at the end
                                    // of this run sends it.
                                    if (ex.HttpCode == HttpStatusCode.NotFound)
                                    {
                                        teamNotificationItem.RemotelyCreated = true;
                                        await _teamNotificationRepository.SaveItemAsync(teamNotificationItem, false);
                                    }
                                }
                            }
                        }
                    }
                }

                // Fetch changes

                OnSyncActionStarted(AppResources.title_TeamNotifications + " - " + AppResources.syncaction_fetchchanges);

                // Incremental fetch for this instructor since the changes watermark.
                uri = UriHelper.CombineUri(baseUrl, "/teamnotifications/forInstructor/" + userId + "?modifiedAfter=" + lastFetchChangesTime.ToStringDate());

                var teamNotificationDtos = await _requestService.GetAsync<IList<TeamNotificationDto>>(uri, token);
                if (teamNotificationDtos != null && teamNotificationDtos.Count > 0)
                {
                    _loggingService.LogInfo(string.Format("Got {0} remotely changed TeamNotifications", teamNotificationDtos.Count));
                    var changedTeamNotificationItems = _mapper.Map<IList<TeamNotification>>(teamNotificationDtos);

                    if (initialSync)
                    {
                        await _teamNotificationRepository.TruncateAsync();
                        await _teamNotificationRepository.InsertAllItems(changedTeamNotificationItems);
                    }
                    else
                    {
                        await _teamNotificationRepository.SaveItemsAsync(changedTeamNotificationItems, true);
                    }

                    currentFetchChangesTime = changedTeamNotificationItems.Max(x => x.SyncTime);
                }

                _settingsService.LastTeamNotificationsFetchChanges = currentFetchChangesTime > lastFetchChangesTime ? currentFetchChangesTime : lastFetchChangesTime;
                _settingsService.TeamNotificationsSynced = true;

                // Fetch deletes

                if (!initialSync)
                {
                    OnSyncActionStarted(AppResources.title_TeamNotifications + " - " + AppResources.syncaction_fetchdeletes);
                    // Deletes since the deletes watermark, not scoped to the instructor.
                    uri = UriHelper.CombineUri(baseUrl, "/teamnotifications?deletedAfter=" + lastFetchDeletesTime.ToStringDate());

                    teamNotificationDtos = await _requestService.GetAsync<IList<TeamNotificationDto>>(uri, token);
                    if (teamNotificationDtos != null && teamNotificationDtos.Count > 0)
                    {
                        _loggingService.LogInfo(string.Format("Got {0} remotely deleted TeamNotifications", teamNotificationDtos.Count));
                        var deletedTeamNotificationItems = _mapper.Map<IList<TeamNotification>>(teamNotificationDtos);

                        // deleting from db explicitly because the SaveItemAsync and SaveItemsAsync would convert deleted back to not deleted because the UUID is the same
                        foreach (var teamNotificationItem in deletedTeamNotificationItems)
                        {
                            await _teamNotificationRepository.DeleteItemAsync(teamNotificationItem);
                        }

                        currentFetchDeletesTime = deletedTeamNotificationItems.Max(x => x.SyncTimeDeleted);
                    }

                    _settingsService.LastTeamNotificationsFetchDeletes = currentFetchDeletesTime > lastFetchDeletesTime ? currentFetchDeletesTime : lastFetchDeletesTime;
                }

                // Push created

                if (!initialSync)
                {
                    OnSyncActionStarted(AppResources.title_TeamNotifications + " - " + AppResources.syncaction_pushcreated);
                    uri = UriHelper.CombineUri(baseUrl, "/" + _controllerTeamNotifications);

                    // Pending creations of this client that were not deleted locally.
                    var createdTeamNotificationItems = await _teamNotificationRepository.GetItemsByConditionAsync(t => t.Client == client && t.RemotelyCreated == true && t.RemotelyDeleted == false);
                    if (createdTeamNotificationItems?.Count > 0)
                    {
                        _loggingService.LogInfo(string.Format("Got {0} locally created TeamNotifications", createdTeamNotificationItems.Count));

                        foreach (var teamNotificationItem in createdTeamNotificationItems)
                        {
                            var dto = _mapper.Map<TeamNotificationDto>(teamNotificationItem);
                            await _requestService.PostAsync<TeamNotificationDto>(uri, dto, token);
                            await _teamNotificationRepository.SaveItemAsync(teamNotificationItem, true);
                        }
                    }
                }

                _loggingService.LogInfo("Finished syncing TeamNotifications");

                retVal.Update(true);
            }
            catch (Exception ex)
            {
                _loggingService.LogError(ex, nameof(SyncTeamNotificationsAsync));
                retVal.Update(ex);
            }
            finally
            {
                SyncingTeamNotifications = false;
                _syncSemaphore.Release();

                OnSyncActionFinished(typeof(TeamNotification));
            }

            return retVal;
        }

        /// <summary>
        /// Pull-only sync of ski races; the changes fetch is scoped to this instructor, the deletes
        /// fetch is not.
        /// </summary>
        public async Task<Result> SyncSkiRacesAsync()
        {
            var retVal = new Result();
            string client = Client;
            string token = Token;
            string userId = Userid;


            try
            {
                await _syncSemaphore.WaitAsync();

                _loggingService.LogInfo("Started syncing SkiRaces");

                if (!IsConnected())
                {
                    _loggingService.LogWarn("Could not sync SkiRaces as there is no connection");
                    retVal.Update(false, AppResources.err_NoConnection);
                    return retVal;
                }

                SyncingSkiRaces = true;
                DateTime lastFetchChangesTime = _settingsService.LastSkiRacesFetchChanges;
                DateTime lastFetchDeletesTime = _settingsService.LastSkiRacesFetchDeletes;
                DateTime currentFetchChangesTime = DateTime.MinValue;
                DateTime currentFetchDeletesTime = DateTime.MinValue;
                bool initialSync = !_settingsService.SkiRacesSynced;

                string baseUrl = await EnsureBaseUrl(client);

                // Fetch changes

                OnSyncActionStarted(AppResources.title_SkiRaces + " - " + AppResources.syncaction_fetchchanges);

                // Races for this instructor changed after the watermark.
                var skiRaceList = await _requestService.GetAsync<IList<SkiRaceDto>>(UriHelper.CombineUri(baseUrl, "/skiraces/forInstructor/" + userId + "?modifiedAfter=" + lastFetchChangesTime.ToStringDate()), token);
                if (skiRaceList != null && skiRaceList.Count > 0)
                {
                    _loggingService.LogInfo(string.Format("Got {0} remotely changed SkiRaces", skiRaceList.Count));
                    var skiRaces = _mapper.Map<IList<SkiRace>>(skiRaceList);

                    if (initialSync)
                    {
                        await _skiRaceRepository.TruncateAsync();
                        await _skiRaceRepository.InsertAllItems(skiRaces);
                    }
                    else
                    {
                        await _skiRaceRepository.SaveItemsAsync(skiRaces, true);
                    }

                    currentFetchChangesTime = skiRaces.Max(x => x.SyncTime);
                }

                // Watermark guard: the later of the fetched maximum and the stored value.
                _settingsService.LastSkiRacesFetchChanges = currentFetchChangesTime > lastFetchChangesTime ? currentFetchChangesTime : lastFetchChangesTime;
                _settingsService.SkiRacesSynced = true;

                // Fetch deletes

                if (!initialSync)
                {
                    OnSyncActionStarted(AppResources.title_SkiRaces + " - " + AppResources.syncaction_fetchdeletes);

                    // Only after the first run, since the initial run skips deletes.
                    skiRaceList = await _requestService.GetAsync<IList<SkiRaceDto>>(UriHelper.CombineUri(baseUrl, "/skiraces?deletedAfter=" + lastFetchDeletesTime.ToStringDate()), token);
                    if (skiRaceList != null && skiRaceList.Count > 0)
                    {
                        _loggingService.LogInfo(string.Format("Got {0} remotely deleted SkiRaces", skiRaceList.Count));
                        var skiRaces = _mapper.Map<IList<SkiRace>>(skiRaceList);

                        // deleting from db explicitly because the SaveItemAsync and SaveItemsAsync would convert deleted back to not deleted because the UUID is the same
                        foreach (var skiRace in skiRaces)
                        {
                            await _skiRaceRepository.DeleteItemAsync(skiRace);
                        }

                        currentFetchDeletesTime = skiRaces.Max(x => x.SyncTimeDeleted);
                    }

                    _settingsService.LastSkiRacesFetchDeletes = currentFetchDeletesTime > lastFetchDeletesTime ? currentFetchDeletesTime : lastFetchDeletesTime;
                }

                _loggingService.LogInfo("Finished syncing SkiRaces");

                retVal.Update(true);
            }
            catch (Exception ex)
            {
                _loggingService.LogError(ex, nameof(SyncSkiRacesAsync));
                retVal.Update(ex);
            }
            finally
            {
                SyncingSkiRaces = false;
                _syncSemaphore.Release();

                OnSyncActionFinished(typeof(SkiRace));
            }

            return retVal;
        }

        /// <summary>
        /// Pull-only sync of ski race attendees, same shape as SyncSkiRacesAsync.
        /// </summary>
        public async Task<Result> SyncSkiRaceAttendeesAsync()
        {
            var retVal = new Result();
            string client = Client;
            string token = Token;
            string userId = Userid;

            try
            {
                await _syncSemaphore.WaitAsync();

                _loggingService.LogInfo("Started syncing SkiRaceAttendees");

                if (!IsConnected())
                {
                    _loggingService.LogWarn("Could not sync SkiRaceAttendees as there is no connection");
                    retVal.Update(false, AppResources.err_NoConnection);
                    return retVal;
                }

                SyncingSkiRaceAttendees = true;
                DateTime lastFetchChangesTime = _settingsService.LastSkiRaceAttendeesFetchChanges;
                DateTime lastFetchDeletesTime = _settingsService.LastSkiRaceAttendeesFetchDeletes;
                DateTime currentFetchChangesTime = DateTime.MinValue;
                DateTime currentFetchDeletesTime = DateTime.MinValue;
                bool initialSync = !_settingsService.SkiRaceAttendeesSynced;

                string baseUrl = await EnsureBaseUrl(client);

                // Fetch changes

                OnSyncActionStarted(AppResources.title_SkiRaceAttendees + " - " + AppResources.syncaction_fetchchanges);

                // Attendees for this instructor changed after the watermark.
                var skiRaceAttendeeList = await _requestService.GetAsync<IList<SkiRaceAttendeeDto>>(UriHelper.CombineUri(baseUrl, "/skiraceattendees/forInstructor/" + userId + "?modifiedAfter=" + lastFetchChangesTime.ToStringDate()), token);
                if (skiRaceAttendeeList != null && skiRaceAttendeeList.Count > 0)
                {
                    _loggingService.LogInfo(string.Format("Got {0} remotely changed SkiRaceAttendees", skiRaceAttendeeList.Count));
                    var skiRaces = _mapper.Map<IList<SkiRaceAttendee>>(skiRaceAttendeeList);

                    if (initialSync)
                    {
                        await _skiRaceAttendeeRepository.TruncateAsync();
                        await _skiRaceAttendeeRepository.InsertAllItems(skiRaces);
                    }
                    else
                    {
                        await _skiRaceAttendeeRepository.SaveItemsAsync(skiRaces, true);
                    }

                    currentFetchChangesTime = skiRaces.Max(x => x.SyncTime);
                }

                // The stored value never moves back when the fetch is empty or older.
                _settingsService.LastSkiRaceAttendeesFetchChanges = currentFetchChangesTime > lastFetchChangesTime ? currentFetchChangesTime : lastFetchChangesTime;
                _settingsService.SkiRaceAttendeesSynced = true;

                // Fetch deletes

                if (!initialSync)
                {
                    OnSyncActionStarted(AppResources.title_SkiRaceAttendees + " - " + AppResources.syncaction_fetchdeletes);

                    // Deletes since the stored deletes watermark.
                    skiRaceAttendeeList = await _requestService.GetAsync<IList<SkiRaceAttendeeDto>>(UriHelper.CombineUri(baseUrl, "/skiraceattendees?deletedAfter=" + lastFetchDeletesTime.ToStringDate()), token);
                    if (skiRaceAttendeeList != null && skiRaceAttendeeList.Count > 0)
                    {
                        _loggingService.LogInfo(string.Format("Got {0} remotely deleted SkiRaceAttendees", skiRaceAttendeeList.Count));
                        var skiRaces = _mapper.Map<IList<SkiRaceAttendee>>(skiRaceAttendeeList);

                        // deleting from db explicitly because the SaveItemAsync and SaveItemsAsync would convert deleted back to not deleted because the UUID is the same
                        foreach (var skiRace in skiRaces)
                        {
                            await _skiRaceAttendeeRepository.DeleteItemAsync(skiRace);
                        }

                        currentFetchDeletesTime = skiRaces.Max(x => x.SyncTimeDeleted);
                    }

                    _settingsService.LastSkiRaceAttendeesFetchDeletes = currentFetchDeletesTime > lastFetchDeletesTime ? currentFetchDeletesTime : lastFetchDeletesTime;
                }

                _loggingService.LogInfo("Finished syncing SkiRaceAttendees");

                retVal.Update(true);
            }
            catch (Exception ex)
            {
                _loggingService.LogError(ex, nameof(SyncSkiRaceAttendeesAsync));
                retVal.Update(ex);
            }
            finally
            {
                SyncingSkiRaceAttendees = false;
                _syncSemaphore.Release();

                OnSyncActionFinished(typeof(SkiRaceAttendee));
            }

            return retVal;
        }

        /// <summary>
        /// Sends one ticket level change to the server with PUT and then saves the level locally.
        /// It does not take the semaphore, so SyncTicketsAsync can call it while holding the slot;
        /// errors are caught and returned as a failed Result rather than thrown.
        /// </summary>
        public async Task<Result> PostTicketLevelChange(string ticketId, TicketLevel entity)
        {
            var retVal = new Result();
            string client = Client;
            string token = Token;

            try
            {
                _loggingService.LogInfo($"Sending TicketLevel change for ticket {ticketId}");

                // Offline returns a failed Result without touching the local row, so the level
                // keeps whatever change flag it had.
                if (!IsConnected())
                {
                    _loggingService.LogWarn("Could not send TicketLevel change as there is no connection");
                    retVal.Update(false, AppResources.err_NoConnection);
                    return retVal;
                }

                string baseUrl = await EnsureBaseUrl(client);

                // Only the level's id, completion date, rating and state are sent, together with
                // the ticket id passed in; a null Rating is sent as the default value of its type.
                var post = new TicketLevelChangeDto
                {
                    TicketId = ticketId,
                    LevelId = entity.LevelId,
                    CompletionDate = entity.CompletionDate,
                    Rating = entity.Rating ?? default,
                    State = entity.State
                };

                // Fixed action path under the levels segment; the ticket id travels in the body,
                // not the URL.
                var url = UriHelper.CombineUri(baseUrl, "/" + _controllerLevels + "/UpdateTicketLevel");
                await _requestService.PutAsync(url, post, token);
                // Saved only after the PUT returns without throwing.
                await _levelRepository.SaveItemAsync(entity);

                _loggingService.LogInfo("Finished sending TicketLevel change");

                retVal.Update(true);
            }
            catch (Exception ex)
            {
                _loggingService.LogError(ex, nameof(PostTicketLevelChange));
                retVal.Update(ex);
            }

            return retVal;
        }

        /// <summary>
        /// Resyncs tickets, clearing the ticket tables, only when the stored window does not cover
        /// all of today. For example, with TicketsDayRange 3 and a sync at 10:00 on day D, the
        /// window ends at D+3 10:00: on D+2 nothing happens, on D+3 the window ends before 23:59:59
        /// and tickets are refetched.
        /// </summary>
        public async Task EnsureCurrentTickets()
        {
            DateTime from = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0);
            DateTime until = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 23, 59, 59);

            var start = _settingsService.TicketsSyncStart;
            var end = _settingsService.TicketsSyncEnd;

            // MinValue in either bound means the window was never set or was cleared by ResetSync;
            // start > from catches a window that begins after midnight today.
            if (start == DateTime.MinValue || end == DateTime.MinValue || start > from || end < until)
            {
                // The new window is centred on now, not on today's midnight, and the result of the
                // sync is not checked here.
                await SyncTicketsAsync(DateTime.Now.AddDays(_settingsService.TicketsDayRange * (-1)), DateTime.Now.AddDays(_settingsService.TicketsDayRange), true);
            }
        }
            
        /// <summary>
        /// Counts private tickets that have a date spanning today assigned to the current user.
        /// With fromSyncResult false the stored ticket window is checked first and tickets may be
        /// refetched; any exception is logged and 0 returned.
        /// </summary>
        public async Task<int> CalculatePrivateTicketsAsync(bool fromSyncResult)
        {
            int retVal = 0;

            try
            {
                // Callers that already synced pass true to skip the window check.
                if (!fromSyncResult)
                {
                    await EnsureCurrentTickets();
                }

                var tickets = await _ticketRepository.GetItemsByConditionAsync(x => x.IsPrivate > 0, true);
                if (tickets?.Count > 0)
                {
                    // A ticket counts when at least one date has both bounds, spans today by
                    // calendar date, and names the current user as instructor, compared
                    // case-insensitively. A ticket with two matching dates still counts once.
                    tickets = tickets.Where(x=> x.Dates.Any(d => d.Start.HasValue && d.End.HasValue && d.Start.Value.Date <= DateTime.Now.Date && d.End.Value.Date >= DateTime.Now.Date && d.InstructorId != null && d.InstructorId.Equals(_settingsService.UserId, StringComparison.OrdinalIgnoreCase))).ToList();
                }

                retVal = tickets?.Count ?? 0;
            }
            catch (Exception ex)
            {
                _loggingService.LogError(ex, nameof(CalculatePrivateTicketsAsync));
            }

            return retVal;
        }

        /// <summary>
        /// Counts today's group tickets in one of two ways, chosen by the
        /// ShowGroupTicketsInsteadOfGroups app setting; any exception is logged and 0 returned.
        /// </summary>
        public async Task<int> CalculateGroupTicketsAsync(bool fromSyncResult)
        {
            int retVal = 0;

            try
            {
                if (!fromSyncResult)
                {
                    await EnsureCurrentTickets();
                }

                var now = DateTime.Now.Date;

                // Mode one: group tickets having a date whose start and end days include today.
                if (_showGroupTicketsInsteadOfGroups)
                {
                    var tickets = await _ticketRepository.GetItemsByConditionAsync(x => x.IsGroup > 0, true);
                    if (tickets?.Count > 0)
                    {
                        tickets = tickets.Where(x=>x.Dates.Any(d=>d.Start.HasValue && d.End.HasValue && d.Start.Value.Date <= now && d.End.Value.Date >= now)).ToList();
                    }

                    retVal = tickets?.Count ?? 0;
                }
                else
                {
                    // Mode two: start from all stored group assignments and keep only those dated
                    // today.
                    var groups = await _groupAssignmentRepository.GetItemsAsync();
                    if (groups?.Count > 0)
                    {
                        groups = groups.Where(x => x.Date.HasValue && x.Date.Value.Date == DateTime.Now.Date).ToList();
                    }

                    if (groups?.Count > 0)
                    {
                        var tickets = await _ticketRepository.GetItemsByConditionAsync(t => t.IsGroup > 0);
                        if (tickets?.Count > 0)
                        {
                            foreach (var ticket in tickets)
                            {
                                // Each ticket is counted once if any of today's assignments has
                                // its ItemGroupId. For example, assignments for groups A and B and
                                // tickets with groups A, A and C give 2.
                                if (groups.Any(x => x.ItemGroupId == ticket.ItemGroupId))
                                {
                                    retVal++;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _loggingService.LogError(ex, nameof(CalculateGroupTicketsAsync));
            }

            return retVal;
        }

        /// <summary>
        /// Counts ticket items plus time items of today's time recording; 0 when no recording is
        /// dated today or an exception is caught.
        /// </summary>
        public async Task<int> CalculateTimeRecordingsAsync(bool fromSyncResult)
        {
            int retVal = 0;

            try
            {
                // Today from 00:00:00 to 23:59:59 on the device clock, matched against the
                // recording's Date.
                DateTime from = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0);
                DateTime until = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 23, 59, 59);

                // Recordings with DeletedAt set are left out.
                var timeRecording = await _timeRecordingRepository.GetItemsByConditionAsync(x => x.DeletedAt == null && x.Date >= from && x.Date <= until);
                if (timeRecording?.Count > 0)
                {
                    // Only the first of today's recordings is used; the items belonging to any
                    // further recording dated today are not counted.
                    var ticketItems = await _timeRecordingTicketItemRepository.GetItemsByConditionAsync(x => x.DeletedAt == null && x.TimeRecordingId == timeRecording.First().UUID);
                    var timeItems = await _timeRecordingTimeItemRepository.GetItemsByConditionAsync(x => x.DeletedAt == null && x.TimeRecordingId == timeRecording.First().UUID);

                    // Missing lists count as zero, so one null query does not hide the other's
                    // count.
                    retVal = (ticketItems?.Count ?? 0) + (timeItems?.Count ?? 0);
                }
            }
            catch (Exception ex)
            {
                _loggingService.LogError(ex, nameof(CalculateTimeRecordingsAsync));
            }

            return retVal;
        }

        /// <summary>
        /// Counts stored team notifications whose Unread is true; 0 on an empty table or on a
        /// caught exception.
        /// </summary>
        public async Task<int> CalculateUnreadTeamNotifications(bool fromSyncResult)
        {
            int retVal = 0;

            try
            {
                var teamNotifications = await _teamNotificationRepository.GetItemsAsync();
                if (teamNotifications?.Count > 0)
                {
                    retVal = teamNotifications.Where(x => x.Unread == true).Count();
                }
            }
            catch (Exception ex)
            {
                _loggingService.LogError(ex, nameof(CalculateUnreadTeamNotifications));
            }

            return retVal;
        }

        /// <summary>
        /// Clears every synced flag, fetch watermark and stored date window, so the next run of
        /// each Sync method takes its initial path (replace the table, no pushes) and fetches from
        /// MinValue. Local tables are not touched here; ClearDataAsync empties them.
        /// </summary>
        public void ResetSync()
        {
            _settingsService.ValueListsSynced = false;
            _settingsService.CustomersSynced = false;
            _settingsService.StaffSynced = false;
            _settingsService.TimeRecordingsSynced = false;
            _settingsService.TimeRecordingTicketItemsSynced = false;
            _settingsService.TimeRecordingTimeItemsSynced = false;
            _settingsService.ExternalDocumentsSynced = false;
            _settingsService.TicketsSynced = false;
            _settingsService.GroupAssignmentsSynced = false;
            _settingsService.UserRequestsSynced = false;
            _settingsService.DispositionsSynced = false;
            _settingsService.TeamNotificationsSynced = false;
            _settingsService.SkiRacesSynced = false;
            _settingsService.SkiRaceAttendeesSynced = false;

            // MinValue is the value EnsureCurrentTickets and the watermark guards treat as never
            // synced.
            _settingsService.LastCustomersFetchChanges = DateTime.MinValue;
            _settingsService.LastCustomersFetchDeletes = DateTime.MinValue;
            _settingsService.LastStaffFetchChanges = DateTime.MinValue;
            _settingsService.LastStaffFetchDeletes = DateTime.MinValue;
            _settingsService.LastTimeRecordingsFetchChanges = DateTime.MinValue;
            _settingsService.LastTimeRecordingsFetchDeletes = DateTime.MinValue;
            _settingsService.LastTimeRecordingTicketItemsFetchChanges = DateTime.MinValue;
            _settingsService.LastTimeRecordingTicketItemsFetchDeletes = DateTime.MinValue;
            _settingsService.LastTimeRecordingTimeItemsFetchChanges = DateTime.MinValue;
            _settingsService.LastTimeRecordingTimeItemsFetchDeletes = DateTime.MinValue;
            _settingsService.LastExternalDocumentsFetchChanges = DateTime.MinValue;
            _settingsService.LastExternalDocumentsFetchDeletes = DateTime.MinValue;
            _settingsService.TicketsSyncStart = DateTime.MinValue;
            _settingsService.TicketsSyncEnd = DateTime.MinValue;
            _settingsService.GroupAssignmentsSyncStart = DateTime.MinValue;
            _settingsService.GroupAssignmentsSyncEnd = DateTime.MinValue;
            _settingsService.LastValueListsFetchChanges = DateTime.MinValue;
            _settingsService.LastValueListsFetchDeletes = DateTime.MinValue;
            _settingsService.LastUserRequestsFetchChanges = DateTime.MinValue;
            _settingsService.LastUserRequestsFetchDeletes = DateTime.MinValue;
            _settingsService.DispositionsSyncStart = DateTime.MinValue;
            _settingsService.DispositionsSyncEnd = DateTime.MinValue;
            _settingsService.LastTeamNotificationsFetchChanges = DateTime.MinValue;
            _settingsService.LastTeamNotificationsFetchDeletes = DateTime.MinValue;
            _settingsService.LastSkiRacesFetchChanges = DateTime.MinValue;
            _settingsService.LastSkiRacesFetchDeletes = DateTime.MinValue;
            _settingsService.LastSkiRaceAttendeesFetchChanges = DateTime.MinValue;
            _settingsService.LastSkiRaceAttendeesFetchDeletes = DateTime.MinValue;
        }

        /// <summary>
        /// Wipes every local table and resyncs from scratch, but only when a connection is present,
        /// so the tables are not emptied when SyncAsync could not refill them.
        /// </summary>
        public async Task ClearDataAsync()
        {
            // Offline, the method returns without resetting anything.
            if (!IsConnected())
            {
                return;
            }

            try
            {
                // Settings are reset before the tables are emptied, so the following SyncAsync
                // sees every table as initial.
                ResetSync();

                await _valueListRepository.TruncateAsync();
                await _customerRepository.TruncateAsync();
                await _staffRepository.TruncateAsync();
                await _timeRecordingRepository.TruncateAsync();
                await _timeRecordingTicketItemRepository.TruncateAsync();
                await _timeRecordingTimeItemRepository.TruncateAsync();
                await _externalDocumentRepository.TruncateAsync();
                await _ticketRepository.TruncateAsync();
                await _groupAssignmentRepository.TruncateAsync();
                await _dateRepository.TruncateAsync();
                await _feedbackRepository.TruncateAsync();
                await _levelRepository.TruncateAsync();
                await _skiRaceRepository.TruncateAsync();
                await _skiRaceAttendeeRepository.TruncateAsync();
                await _userRequestRepository.TruncateAsync();
                await _dispositionRepository.TruncateAsync();
                await _teamNotificationRepository.TruncateAsync();

                // SyncAsync's Result is not returned, so callers learn nothing of a partial
                // failure; its errors are only logged.
                await SyncAsync();
            }
            catch (Exception ex)
            {
                _loggingService.LogError(ex, nameof(ClearDataAsync));
            }
        }

        /// <summary>
        /// Wraps the Plugin.Connectivity check; a true value says there is a network connection,
        /// not that the backend answers.
        /// </summary>
        private bool IsConnected()
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Null-conditional invoke, so raising is a no-op when nobody subscribed.
        /// </summary>
        void OnSyncActionStarted(string action)
        {
            SyncActionStarted?.Invoke(this, action);
        }

        /// <summary>
        /// Carries the entity type that finished, letting listeners refresh only the affected
        /// views.
        /// </summary>
        void OnSyncActionFinished(Type entityType)
        {
            SyncActionFinished?.Invoke(this, entityType);
        }

        /// <summary>
        /// Resolves the base URL for the client through the request service. A
        /// ServiceAuthenticationException is logged with its content and an empty string returned;
        /// any other exception is passed on to the calling method's catch.
        /// </summary>
        async Task<string> EnsureBaseUrl(string client)
        {
            string retVal = string.Empty;

            try
            {
                retVal = await _requestService.EnsureBaseUrl(client);
            }
            catch (ServiceAuthenticationException ex)
            {
                // The exception's Content is passed as the log message alongside the exception
                // itself.
                _loggingService.LogError(ex, ex.Content);
            }

            return retVal;
        }
    }
}
