/*
 * Settings contract holding synced flags and fetch timestamps for each data set, authentication
 * and user identity, push settings, raw app and user configuration strings with typed lookups, and
 * generic key-value access. NewTokenReceived lets listeners react when a token arrives.
 */
using BelleVex.SA.Helpers;
using System;
using System.Threading.Tasks;

namespace BelleVex.SA.Services.Settings
{
    public interface ISettingsService
    {
        /// <summary>
        /// One synced flag per data set; each of these fourteen sets has a matching Sync...Async
        /// method in ISyncService.
        /// </summary>
        bool CustomersSynced { get; set; }
        bool StaffSynced { get; set; }
        bool TimeRecordingsSynced { get; set; }
        bool TimeRecordingTicketItemsSynced { get; set; }
        bool TimeRecordingTimeItemsSynced { get; set; }
        bool TicketsSynced { get; set; }
        bool GroupAssignmentsSynced { get; set; }
        bool ExternalDocumentsSynced { get; set; }
        bool UserRequestsSynced { get; set; }
        bool ValueListsSynced { get; set; }
        bool DispositionsSynced { get; set; }
        bool TeamNotificationsSynced { get; set; }
        bool SkiRacesSynced { get; set; }
        bool SkiRaceAttendeesSynced { get; set; }

        /// <summary>
        /// Session state: the server URL, the token and its expiration, and the credentials of the
        /// signed-in client and user. Expiration is stored as a string, while
        /// IJwtSecurityService.GetExpiration returns a DateTime, so callers convert between the
        /// two.
        /// </summary>
        bool IsAuthenticated { get; set; }
        string ServiceUrl { get; set; }
        string Token { get; set; }
        string Expiration { get; set; }
        string Password { get; set; }

        string Client { get; set; }
        string User { get; set; }

        /// <summary>
        /// For each incrementally synced data set there are two separate timestamps, one for the
        /// last fetch of changes and one for the last fetch of deletes, so the two fetches can
        /// advance independently.
        /// </summary>
        DateTime LastCustomersFetchChanges { get; set; }
        DateTime LastCustomersFetchDeletes { get; set; }
        DateTime LastStaffFetchChanges { get; set; }
        DateTime LastStaffFetchDeletes { get; set; }
        DateTime LastTimeRecordingsFetchChanges { get; set; }
        DateTime LastTimeRecordingsFetchDeletes { get; set; }
        DateTime LastTimeRecordingTicketItemsFetchChanges { get; set; }
        DateTime LastTimeRecordingTicketItemsFetchDeletes { get; set; }
        DateTime LastTimeRecordingTimeItemsFetchChanges { get; set; }
        DateTime LastTimeRecordingTimeItemsFetchDeletes { get; set; }
        DateTime LastExternalDocumentsFetchChanges { get; set; }
        DateTime LastExternalDocumentsFetchDeletes { get; set; }
        DateTime LastValueListsFetchChanges { get; set; }
        DateTime LastValueListsFetchDeletes { get; set; }

        /// <summary>
        /// Tickets, group assignments and dispositions store a start and end date instead of fetch
        /// timestamps; these pair with the startDate and endDate parameters of the matching
        /// range-based sync methods in ISyncService.
        /// </summary>
        DateTime TicketsSyncStart { get; set; }
        DateTime TicketsSyncEnd { get; set; }
        DateTime GroupAssignmentsSyncStart { get; set; }
        DateTime GroupAssignmentsSyncEnd { get; set; }
        DateTime DispositionsSyncStart { get; set; }
        DateTime DispositionsSyncEnd { get; set; }

        /// <summary>
        /// User requests, team notifications, ski races and ski race attendees follow the same
        /// changes-and-deletes timestamp pattern as the sets above.
        /// </summary>
        DateTime LastUserRequestsFetchChanges { get; set; }
        DateTime LastUserRequestsFetchDeletes { get; set; }

        DateTime LastTeamNotificationsFetchChanges { get; set; }

        DateTime LastTeamNotificationsFetchDeletes { get; set; }
        DateTime LastSkiRacesFetchChanges { get; set; }

        DateTime LastSkiRacesFetchDeletes { get; set; }

        DateTime LastSkiRaceAttendeesFetchChanges { get; set; }

        DateTime LastSkiRaceAttendeesFetchDeletes { get; set; }

        /// <summary>
        /// Identity of the signed-in user; Role and UserId correspond to what IJwtSecurityService
        /// can read from a token.
        /// </summary>
        string UserFirstName { get; set; }
        string UserLastName { get; set; }
        string UserId { get; set; }
        string Role { get; set; }

        string LastUserMessage { get; set; }
        string LastTimeRecordingMessage { get; set; }

        /// <summary>
        /// Number of days for the ticket range, held as an int.
        /// </summary>
        int TicketsDayRange { get; set; }

        /// <summary>
        /// Client credentials, which pair with the clientId and clientSecret overloads of
        /// IRequestService.
        /// </summary>
        string ClientId { get; set; }
        string ClientSecret { get; set; }

        /// <summary>
        /// Offset between server time and device time, kept as a TimeSpan.
        /// </summary>
        TimeSpan ServerTimeOffset { get; set; }

        /// <summary>
        /// Raw app and user configuration, each held as a single string; the typed lookups further
        /// down read individual values from it by enum key.
        /// </summary>
        string AppConfiguration { get; set; }
        string UserConfiguration { get; set; }

        public bool PushEnabled { get; set; }

        public string PushToken { get; set; }

        /// <summary>
        /// Generic key-value access; reads are synchronous and take a default, while writes return
        /// a Task.
        /// </summary>
        bool GetValueOrDefault(string key, bool defaultValue);

        string GetValueOrDefault(string key, string defaultValue);

        Task AddOrUpdateValue(string key, bool value);

        Task AddOrUpdateValue(string key, string value);

        /// <summary>
        /// Each lookup returns a bool alongside the out value, in the manner of a Try method, and
        /// comes in a string and a bool form.
        /// </summary>
        bool GetAppConfiguration(AppConfigurationKey key, out string value);

        bool GetAppConfiguration(AppConfigurationKey key, out bool value);
        
        bool GetUserConfiguration(UserConfigurationKey key, out string value);

        bool GetUserConfiguration(UserConfigurationKey key, out bool value);

        /// <summary>
        /// Raised with the new token string as its argument.
        /// </summary>
        event EventHandler<string> NewTokenReceived;
    }
}
