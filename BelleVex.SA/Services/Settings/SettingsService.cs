/*
 * Wraps Xamarin.Essentials Preferences. Each property reads and writes one preference whose key is
 * the property's own name, with a fixed default when nothing is stored. Nothing is cached in the
 * object, so every read goes to the store. GetValueOrDefault and AddOrUpdateValue reach the same
 * store by any key. The configuration getters parse the stored JSON text anew on each call through
 * Read, and the PushToken setter raises NewTokenReceived when the value changes.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BelleVex.SA.Helpers;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace BelleVex.SA.Services.Settings
{
    /// <summary>
    /// Every setting is kept in the device's preferences, so it survives a restart. The app's and
    /// the user's configuration are the JSON objects of key/value text the back end sends at login.
    /// </summary>
    public class SettingsService : ISettingsService
    {
        /// <summary>
        /// Keys come from nameof, so renaming a property also renames its key, and a value stored
        /// under the old name is no longer read. Sync flags read false until set.
        /// </summary>
        public bool CustomersSynced { get => Preferences.Get(nameof(CustomersSynced), false); set => Preferences.Set(nameof(CustomersSynced), value); }
        public bool StaffSynced { get => Preferences.Get(nameof(StaffSynced), false); set => Preferences.Set(nameof(StaffSynced), value); }
        public bool TimeRecordingsSynced { get => Preferences.Get(nameof(TimeRecordingsSynced), false); set => Preferences.Set(nameof(TimeRecordingsSynced), value); }
        public bool TimeRecordingTicketItemsSynced { get => Preferences.Get(nameof(TimeRecordingTicketItemsSynced), false); set => Preferences.Set(nameof(TimeRecordingTicketItemsSynced), value); }
        public bool TimeRecordingTimeItemsSynced { get => Preferences.Get(nameof(TimeRecordingTimeItemsSynced), false); set => Preferences.Set(nameof(TimeRecordingTimeItemsSynced), value); }
        public bool TicketsSynced { get => Preferences.Get(nameof(TicketsSynced), false); set => Preferences.Set(nameof(TicketsSynced), value); }
        public bool GroupAssignmentsSynced { get => Preferences.Get(nameof(GroupAssignmentsSynced), false); set => Preferences.Set(nameof(GroupAssignmentsSynced), value); }
        public bool ExternalDocumentsSynced { get => Preferences.Get(nameof(ExternalDocumentsSynced), false); set => Preferences.Set(nameof(ExternalDocumentsSynced), value); }
        public bool UserRequestsSynced { get => Preferences.Get(nameof(UserRequestsSynced), false); set => Preferences.Set(nameof(UserRequestsSynced), value); }
        public bool ValueListsSynced { get => Preferences.Get(nameof(ValueListsSynced), false); set => Preferences.Set(nameof(ValueListsSynced), value); }
        public bool DispositionsSynced { get => Preferences.Get(nameof(DispositionsSynced), false); set => Preferences.Set(nameof(DispositionsSynced), value); }
        public bool TeamNotificationsSynced { get => Preferences.Get(nameof(TeamNotificationsSynced), false); set => Preferences.Set(nameof(TeamNotificationsSynced), value); }
        public bool SkiRacesSynced { get => Preferences.Get(nameof(SkiRacesSynced), false); set => Preferences.Set(nameof(SkiRacesSynced), value); }
        public bool SkiRaceAttendeesSynced { get => Preferences.Get(nameof(SkiRaceAttendeesSynced), false); set => Preferences.Set(nameof(SkiRaceAttendeesSynced), value); }

        public bool IsAuthenticated { get => Preferences.Get(nameof(IsAuthenticated), false); set => Preferences.Set(nameof(IsAuthenticated), value); }
        /// <summary>
        /// Empty until set; RequestService builds its login URL and base URL from this value.
        /// </summary>
        public string ServiceUrl { get => Preferences.Get(nameof(ServiceUrl), string.Empty); set => Preferences.Set(nameof(ServiceUrl), value); }
        /// <summary>
        /// Token, expiration and password are plain strings that read as empty until set; nothing
        /// here checks or parses the expiration.
        /// </summary>
        public string Token { get => Preferences.Get(nameof(Token), string.Empty); set => Preferences.Set(nameof(Token), value); }
        public string Expiration { get => Preferences.Get(nameof(Expiration), string.Empty); set => Preferences.Set(nameof(Expiration), value); }
        public string Password { get => Preferences.Get(nameof(Password), string.Empty); set => Preferences.Set(nameof(Password), value); }
        public string Client { get => Preferences.Get(nameof(Client), string.Empty); set => Preferences.Set(nameof(Client), value); }
        public string User { get => Preferences.Get(nameof(User), string.Empty); set => Preferences.Set(nameof(User), value); }

        /// <summary>
        /// Fetch times read DateTime.MinValue until first set, which is earlier than any real time.
        /// </summary>
        public DateTime LastCustomersFetchChanges { get => Preferences.Get(nameof(LastCustomersFetchChanges), DateTime.MinValue); set => Preferences.Set(nameof(LastCustomersFetchChanges), value); }
        public DateTime LastCustomersFetchDeletes { get => Preferences.Get(nameof(LastCustomersFetchDeletes), DateTime.MinValue); set => Preferences.Set(nameof(LastCustomersFetchDeletes), value); }
        public DateTime LastStaffFetchChanges { get => Preferences.Get(nameof(LastStaffFetchChanges), DateTime.MinValue); set => Preferences.Set(nameof(LastStaffFetchChanges), value); }
        public DateTime LastStaffFetchDeletes { get => Preferences.Get(nameof(LastStaffFetchDeletes), DateTime.MinValue); set => Preferences.Set(nameof(LastStaffFetchDeletes), value); }
        public DateTime LastTimeRecordingsFetchChanges { get => Preferences.Get(nameof(LastTimeRecordingsFetchChanges), DateTime.MinValue); set => Preferences.Set(nameof(LastTimeRecordingsFetchChanges), value); }
        public DateTime LastTimeRecordingsFetchDeletes { get => Preferences.Get(nameof(LastTimeRecordingsFetchDeletes), DateTime.MinValue); set => Preferences.Set(nameof(LastTimeRecordingsFetchDeletes), value); }
        public DateTime LastTimeRecordingTicketItemsFetchChanges { get => Preferences.Get(nameof(LastTimeRecordingTicketItemsFetchChanges), DateTime.MinValue); set => Preferences.Set(nameof(LastTimeRecordingTicketItemsFetchChanges), value); }
        public DateTime LastTimeRecordingTicketItemsFetchDeletes { get => Preferences.Get(nameof(LastTimeRecordingTicketItemsFetchDeletes), DateTime.MinValue); set => Preferences.Set(nameof(LastTimeRecordingTicketItemsFetchDeletes), value); }
        public DateTime LastTimeRecordingTimeItemsFetchChanges { get => Preferences.Get(nameof(LastTimeRecordingTimeItemsFetchChanges), DateTime.MinValue); set => Preferences.Set(nameof(LastTimeRecordingTimeItemsFetchChanges), value); }
        public DateTime LastTimeRecordingTimeItemsFetchDeletes { get => Preferences.Get(nameof(LastTimeRecordingTimeItemsFetchDeletes), DateTime.MinValue); set => Preferences.Set(nameof(LastTimeRecordingTimeItemsFetchDeletes), value); }
        public DateTime LastExternalDocumentsFetchChanges { get => Preferences.Get(nameof(LastExternalDocumentsFetchChanges), DateTime.MinValue); set => Preferences.Set(nameof(LastExternalDocumentsFetchChanges), value); }
        public DateTime LastExternalDocumentsFetchDeletes { get => Preferences.Get(nameof(LastExternalDocumentsFetchDeletes), DateTime.MinValue); set => Preferences.Set(nameof(LastExternalDocumentsFetchDeletes), value); }
        public DateTime LastValueListsFetchChanges { get => Preferences.Get(nameof(LastValueListsFetchChanges), DateTime.MinValue); set => Preferences.Set(nameof(LastValueListsFetchChanges), value); }
        public DateTime LastValueListsFetchDeletes { get => Preferences.Get(nameof(LastValueListsFetchDeletes), DateTime.MinValue); set => Preferences.Set(nameof(LastValueListsFetchDeletes), value); }

        /// <summary>
        /// Start and end times for the ranged syncs of tickets, group assignments and dispositions;
        /// both read DateTime.MinValue when never stored.
        /// </summary>
        public DateTime TicketsSyncStart { get => Preferences.Get(nameof(TicketsSyncStart), DateTime.MinValue); set => Preferences.Set(nameof(TicketsSyncStart), value); }
        public DateTime TicketsSyncEnd { get => Preferences.Get(nameof(TicketsSyncEnd), DateTime.MinValue); set => Preferences.Set(nameof(TicketsSyncEnd), value); }
        public DateTime GroupAssignmentsSyncStart { get => Preferences.Get(nameof(GroupAssignmentsSyncStart), DateTime.MinValue); set => Preferences.Set(nameof(GroupAssignmentsSyncStart), value); }
        public DateTime GroupAssignmentsSyncEnd { get => Preferences.Get(nameof(GroupAssignmentsSyncEnd), DateTime.MinValue); set => Preferences.Set(nameof(GroupAssignmentsSyncEnd), value); }
        public DateTime DispositionsSyncStart { get => Preferences.Get(nameof(DispositionsSyncStart), DateTime.MinValue); set => Preferences.Set(nameof(DispositionsSyncStart), value); }
        public DateTime DispositionsSyncEnd { get => Preferences.Get(nameof(DispositionsSyncEnd), DateTime.MinValue); set => Preferences.Set(nameof(DispositionsSyncEnd), value); }

        public DateTime LastUserRequestsFetchChanges { get => Preferences.Get(nameof(LastUserRequestsFetchChanges), DateTime.MinValue); set => Preferences.Set(nameof(LastUserRequestsFetchChanges), value); }
        public DateTime LastUserRequestsFetchDeletes { get => Preferences.Get(nameof(LastUserRequestsFetchDeletes), DateTime.MinValue); set => Preferences.Set(nameof(LastUserRequestsFetchDeletes), value); }
        public DateTime LastTeamNotificationsFetchChanges { get => Preferences.Get(nameof(LastTeamNotificationsFetchChanges), DateTime.MinValue); set => Preferences.Set(nameof(LastTeamNotificationsFetchChanges), value); }
        public DateTime LastTeamNotificationsFetchDeletes { get => Preferences.Get(nameof(LastTeamNotificationsFetchDeletes), DateTime.MinValue); set => Preferences.Set(nameof(LastTeamNotificationsFetchDeletes), value); }
        public DateTime LastSkiRacesFetchChanges { get => Preferences.Get(nameof(LastSkiRacesFetchChanges), DateTime.MinValue); set => Preferences.Set(nameof(LastSkiRacesFetchChanges), value); }
        public DateTime LastSkiRacesFetchDeletes { get => Preferences.Get(nameof(LastSkiRacesFetchDeletes), DateTime.MinValue); set => Preferences.Set(nameof(LastSkiRacesFetchDeletes), value); }
        public DateTime LastSkiRaceAttendeesFetchChanges { get => Preferences.Get(nameof(LastSkiRaceAttendeesFetchChanges), DateTime.MinValue); set => Preferences.Set(nameof(LastSkiRaceAttendeesFetchChanges), value); }
        public DateTime LastSkiRaceAttendeesFetchDeletes { get => Preferences.Get(nameof(LastSkiRaceAttendeesFetchDeletes), DateTime.MinValue); set => Preferences.Set(nameof(LastSkiRaceAttendeesFetchDeletes), value); }

        /// <summary>
        /// The user fields read as empty strings, not null, before they are set.
        /// </summary>
        public string UserFirstName { get => Preferences.Get(nameof(UserFirstName), string.Empty); set => Preferences.Set(nameof(UserFirstName), value); }
        public string UserLastName { get => Preferences.Get(nameof(UserLastName), string.Empty); set => Preferences.Set(nameof(UserLastName), value); }
        public string UserId { get => Preferences.Get(nameof(UserId), string.Empty); set => Preferences.Set(nameof(UserId), value); }
        public string Role { get => Preferences.Get(nameof(Role), string.Empty); set => Preferences.Set(nameof(Role), value); }
        public string LastUserMessage { get => Preferences.Get(nameof(LastUserMessage), string.Empty); set => Preferences.Set(nameof(LastUserMessage), value); }
        public string LastTimeRecordingMessage { get => Preferences.Get(nameof(LastTimeRecordingMessage), string.Empty); set => Preferences.Set(nameof(LastTimeRecordingMessage), value); }

        /// <summary>
        /// How many days before and after today the tickets, group assignments and dispositions
        /// are synced.
        /// </summary>
        public int TicketsDayRange { get => Preferences.Get(nameof(TicketsDayRange), 7); set => Preferences.Set(nameof(TicketsDayRange), value); }

        /// <summary>
        /// The empty default is what RequestService's Basic overloads treat as no client id: if
        /// passed there, no Authorization header is sent.
        /// </summary>
        public string ClientId { get => Preferences.Get(nameof(ClientId), string.Empty); set => Preferences.Set(nameof(ClientId), value); }
        public string ClientSecret { get => Preferences.Get(nameof(ClientSecret), string.Empty); set => Preferences.Set(nameof(ClientSecret), value); }

        /// <summary>
        /// Preferences has no TimeSpan overload, so the offset is stored as its tick count. For
        /// example, 90 seconds is kept as 900000000 ticks, and the default 0 reads back as
        /// TimeSpan.Zero. Negative offsets round-trip the same way.
        /// </summary>
        public TimeSpan ServerTimeOffset { get => TimeSpan.FromTicks(Preferences.Get(nameof(ServerTimeOffset), 0L)); set => Preferences.Set(nameof(ServerTimeOffset), value.Ticks); }

        /// <summary>
        /// Raw JSON text as it arrived. Empty or whitespace text means no configuration, and Read
        /// parses the text on every Get call.
        /// </summary>
        public string AppConfiguration { get => Preferences.Get(nameof(AppConfiguration), string.Empty); set => Preferences.Set(nameof(AppConfiguration), value); }
        public string UserConfiguration { get => Preferences.Get(nameof(UserConfiguration), string.Empty); set => Preferences.Set(nameof(UserConfiguration), value); }

        /// <summary>
        /// Reads false until a registration sets it.
        /// </summary>
        public bool PushEnabled { get => Preferences.Get(nameof(PushEnabled), false); set => Preferences.Set(nameof(PushEnabled), value); }

        /// <summary>
        /// A token that differs from the stored one is announced through NewTokenReceived.
        /// </summary>
        public string PushToken
        {
            get => Preferences.Get(nameof(PushToken), string.Empty);
            set
            {
                // The stored token must be read before the write below; afterwards it would always
                // match. With "a" stored, setting "b" raises the event once, and setting "b" again
                // raises nothing. Setting an empty token while none is stored also raises nothing,
                // because the default is empty too.
                bool changed = value != PushToken;
                Preferences.Set(nameof(PushToken), value);
                if (changed)
                {
                    // Raised after the write and synchronously on the setter's thread, so handlers
                    // already read the new token from PushToken.
                    NewTokenReceived?.Invoke(this, value);
                }
            }
        }

        /// <summary>
        /// Carries the new token as its argument; only the PushToken setter raises it.
        /// </summary>
        public event EventHandler<string> NewTokenReceived;

        /// <summary>
        /// These reach the same preferences as the properties, so a key equal to a property name,
        /// such as "Token", reads or replaces that property's value.
        /// </summary>
        public bool GetValueOrDefault(string key, bool defaultValue) => Preferences.Get(key, defaultValue);

        public string GetValueOrDefault(string key, string defaultValue) => Preferences.Get(key, defaultValue);

        /// <summary>
        /// The write is done before returning, so the task is always already completed.
        /// </summary>
        public Task AddOrUpdateValue(string key, bool value)
        {
            Preferences.Set(key, value);
            return Task.CompletedTask;
        }

        public Task AddOrUpdateValue(string key, string value)
        {
            Preferences.Set(key, value);
            return Task.CompletedTask;
        }

        /// <summary>
        /// The JSON key is the enum member's name from ToString, and the dictionary matches it
        /// case-sensitively: a member named X finds only the key "X", not "x".
        /// </summary>
        public bool GetAppConfiguration(AppConfigurationKey key, out string value) => Read(AppConfiguration, key.ToString(), out value);

        public bool GetAppConfiguration(AppConfigurationKey key, out bool value)
        {
            // Reset first, so a false return leaves value false. bool.TryParse accepts "true" or
            // "False" in any case, but "1" or "yes" make the method return false even though the
            // key is set.
            value = false;
            return Read(AppConfiguration, key.ToString(), out string text) && bool.TryParse(text, out value);
        }

        /// <summary>
        /// Same lookup against the user's configuration instead of the app's; a key set in both is
        /// read only from the one whose method is called, with no fallback between them.
        /// </summary>
        public bool GetUserConfiguration(UserConfigurationKey key, out string value) => Read(UserConfiguration, key.ToString(), out value);

        public bool GetUserConfiguration(UserConfigurationKey key, out bool value)
        {
            value = false;
            return Read(UserConfiguration, key.ToString(), out string text) && bool.TryParse(text, out value);
        }

        /// <summary>
        /// A key that is missing or empty, like an empty configuration, reads as not set.
        /// </summary>
        private static bool Read(string configuration, string key, out string value)
        {
            value = null;
            // Empty or whitespace text gives no dictionary without parsing, and so does the JSON
            // text "null". Invalid JSON makes DeserializeObject throw, and that exception reaches
            // the caller of the Get method.
            var values = string.IsNullOrWhiteSpace(configuration) ? null : JsonConvert.DeserializeObject<Dictionary<string, string>>(configuration);
            // A missing key and an empty value both return false, but for {"X":""} the out value
            // is the empty string rather than null.
            return values != null && values.TryGetValue(key, out value) && !string.IsNullOrEmpty(value);
        }
    }
}
