/*
 * Sync contract covering every data area. Each area has a Syncing flag and a Sync method that
 * returns a Result, and SyncAsync covers all of them together. Start and finish events let the UI
 * follow progress. The Calculate methods return counts as ints, and ClearDataAsync and ResetSync
 * return the service to an unsynced state.
 */
using BelleVex.SA.Common.Entities;
using System;
using System.Threading.Tasks;

namespace BelleVex.SA.Services.Sync
{
    public interface ISyncService
    {
        /// <summary>
        /// Settable from outside, unlike the Syncing flags below.
        /// </summary>
        public bool InitiallySynced { get; set; }

        /// <summary>
        /// Read-only progress flags, one per area; dates, ticket feedbacks and ticket levels have
        /// flags here but no Sync method of their own.
        /// </summary>
        public bool SyncingCustomers { get; }
        public bool SyncingStaff { get; }
        public bool SyncingTimeRecordings { get; }
        public bool SyncingTimeRecodingTicketItems { get; }
        public bool SyncingTimeRecordingTimeItems { get; }
        public bool SyncingExternalDocuments { get; }
        public bool SyncingTickets { get; }
        public bool SyncingGroupAssignments { get; }
        public bool SyncingDates { get; }
        public bool SyncingTicketFeedbacks { get; }
        public bool SyncingTicketLevels { get; }
        public bool SyncingSkiRaces { get; }
        public bool SyncingSkiRaceAttendees { get; }
        public bool SyncingValueLists { get; }
        public bool SyncingUserRequests { get; }
        public bool SyncingDispositions { get; }
        public bool SyncingTeamNotifications { get; }

        /// <summary>
        /// The start event carries a string, while the finish event carries a Type.
        /// </summary>
        event EventHandler<string> SyncActionStarted;
        event EventHandler<Type> SyncActionFinished;

        Task<Result> SyncAsync();
        Task<Result> SyncValueListsAsync();
        Task<Result> SyncCustomersAsync();
        Task<Result> SyncStaffAsync();
        /// <summary>
        /// These three time-recording syncs default fetchAllRemoteChanges to true.
        /// </summary>
        Task<Result> SyncTimeRecordingsAsync(bool fetchAllRemoteChanges = true);
        Task<Result> SyncTimeRecordingTimeItemsAsync(bool fetchAllRemoteChanges = true);
        Task<Result> SyncTimeRecordingTicketItemsAsync(bool fetchAllRemoteChanges = true);
        Task<Result> SyncExternalDocumentsAsync();
        /// <summary>
        /// Range-based syncs take a start and end date, matching the start and end settings in
        /// ISettingsService; clearData defaults to false.
        /// </summary>
        Task<Result> SyncTicketsAsync(DateTime startDate, DateTime endDate, bool clearData = false);
        /// <summary>
        /// Returns a single Ticket rather than a Result.
        /// </summary>
        Task<Ticket> GetTicketAsync(string ticketNumber);
        Task<Result> SyncGroupAssignmentsAsync(DateTime startDate, DateTime endDate, bool clearData = false);
        Task<Result> SyncUserRequestsAsync();
        Task<Result> SyncDispositionsAsync(DateTime startDate, DateTime endDate, bool clearData = false);
        Task<Result> SyncTeamNotificationsAsync();
        Task<Result> SyncSkiRacesAsync();
        Task<Result> SyncSkiRaceAttendeesAsync();
        /// <summary>
        /// Sends a TicketLevel for the given ticket id and reports the outcome as a Result.
        /// </summary>
        Task<Result> PostTicketLevelChange(string ticketId, TicketLevel entity);

        /// <summary>
        /// Each returns an int count and takes fromSyncResult.
        /// </summary>
        Task<int> CalculatePrivateTicketsAsync(bool fromSyncResult);
        Task<int> CalculateGroupTicketsAsync(bool fromSyncResult);
        Task<int> CalculateTimeRecordingsAsync(bool fromSyncResult);
        Task<int> CalculateUnreadTeamNotifications(bool fromSyncResult);
        Task ClearDataAsync();
        Task EnsureCurrentTickets();
        void ResetSync();
    }
}
