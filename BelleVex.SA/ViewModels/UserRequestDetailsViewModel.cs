/*
 * A Xamarin.Forms view model that shows one UserRequest and decides from its status and flag
 * fields which sections are visible and which can be edited. It saves the request back through the
 * repository. The request arrives through InitializeAsync. Each time the page appears, the level
 * list is reloaded and the request is re-read by its UUID. The Save command stores the request,
 * syncs it and, if the sync succeeds, leaves the page. Leaving the page stores the request again
 * without syncing, and only if it already has a UUID. Every assignment to UserRequest recomputes
 * all visibility flags and raises change notifications.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using BelleVex.SA.Common.Entities;
using BelleVex.SA.Common.Enums;
using BelleVex.SA.Localization;
using BelleVex.SA.Services.Logging;
using BelleVex.SA.Services.Settings;
using BelleVex.SA.Services.Store;
using BelleVex.SA.Services.Sync;
using BelleVex.SA.ViewModels.Base;
using Microsoft.EntityFrameworkCore;
using Xamarin.Forms;

namespace BelleVex.SA.ViewModels
{
    public class UserRequestDetailsViewModel : ViewModelBase
    {
        private UserRequest _userRequest;

        public UserRequest UserRequest
        {
            get => _userRequest;
            set
            {
                _userRequest = value;
                // Editing is allowed only while the status is InProgress, and a null request
                // disables it.
                AllowEdit = _userRequest != null && _userRequest.Status == UserRequestStatus.InProgress;

                // The record flags are numbers compared with exactly 1.0, so a value of 0.0 or 2.0
                // hides the section.
                ShowAbsenceRecord = _userRequest != null && _userRequest.IsAbsenceRecord == 1.0;
                ShowTicketExtensionRecord = _userRequest != null && _userRequest.IsTicketExtensionRecord == 1.0;
                ShowTicketDataRecord = _userRequest != null && _userRequest.IsTicketDataRecord == 1.0;
                ShowCustomerDataRecord = _userRequest != null && _userRequest.IsCustomerDataRecord == 1.0;
                ShowSkiRaceRecord = _userRequest != null && _userRequest.IsSkiRaceChange == 1.0;
                // The add and remove sections depend on ListType alone, not on IsSkiRaceChange.
                ShowSkiRaceAdd = _userRequest != null && _userRequest.ListType == UserRequestType.Abuchung;
                ShowSkiRaceRemove = _userRequest != null && _userRequest.ListType == UserRequestType.WListe;
                // Only the raw flag is stored here; the getter also requires AllowEdit.
                AllowEditCustomerName = ShowSkiRaceAdd;

                OnPropertyChanged(nameof(UserRequest));
                // SelectedLevelInfo is recomputed from the new request's level id, so bound
                // pickers are told to re-read it.
                OnPropertyChanged(nameof(SelectedLevelInfo));
            }
        }

        private readonly UserRequestRepository _userRequestRepository;
        private readonly ValueListRepository _valueListRepository;
        private readonly ILoggingService _loggingService;
        private readonly ISettingsService _settingsService;
        private readonly ISyncService _syncService;

        private bool _allowEdit;

        public bool AllowEdit
        {
            get => _allowEdit;
            private set
            {
                _allowEdit = value;
                OnPropertyChanged(nameof(AllowEdit));
                // AllowEditCustomerName's getter reads _allowEdit, so its bindings must refresh
                // whenever this changes.
                OnPropertyChanged(nameof(AllowEditCustomerName));
            }
        }

        private bool _showAbsenceRecord;

        public bool ShowAbsenceRecord
        {
            get => _showAbsenceRecord;
            private set
            {
                _showAbsenceRecord = value;
                OnPropertyChanged(nameof(ShowAbsenceRecord));
            }
        }

        private bool _showTicketExtensionRecord;

        public bool ShowTicketExtensionRecord
        {
            get => _showTicketExtensionRecord;
            private set
            {
                _showTicketExtensionRecord = value;
                OnPropertyChanged(nameof(ShowTicketExtensionRecord));
            }
        }

        private bool _showTicketDataRecord;

        public bool ShowTicketDataRecord
        {
            get => _showTicketDataRecord;
            private set
            {
                _showTicketDataRecord = value;
                OnPropertyChanged(nameof(ShowTicketDataRecord));
            }
        }

        private bool _showCustomerDataRecord;

        public bool ShowCustomerDataRecord
        {
            get => _showCustomerDataRecord;
            private set
            {
                _showCustomerDataRecord = value;
                OnPropertyChanged(nameof(ShowCustomerDataRecord));
            }
        }

        private bool _showSkiRaceRecord;

        public bool ShowSkiRaceRecord
        {
            get => _showSkiRaceRecord;
            private set
            {
                _showSkiRaceRecord = value;
                OnPropertyChanged(nameof(ShowSkiRaceRecord));
            }
        }

        private bool _showSkiRaceAdd;

        public bool ShowSkiRaceAdd
        {
            get => _showSkiRaceAdd;
            private set
            {
                _showSkiRaceAdd = value;
                OnPropertyChanged(nameof(ShowSkiRaceAdd));
            }
        }

        private bool _showSkiRaceRemove;

        public bool ShowSkiRaceRemove
        {
            get => _showSkiRaceRemove;
            private set
            {
                _showSkiRaceRemove = value;
                OnPropertyChanged(nameof(ShowSkiRaceRemove));
            }
        }

        private bool _allowEditCustomerName;

        public bool AllowEditCustomerName
        {
            // Returns the stored flag only while AllowEdit is true. For example, an Abuchung
            // request that is not InProgress yields false.
            get => _allowEdit ? _allowEditCustomerName : _allowEdit;
            private set
            {
                _allowEditCustomerName = value;
                OnPropertyChanged(nameof(AllowEditCustomerName));
            }
        }

        public List<string> AllTimesOfDay { get; }

        /// <summary>
        /// Pairs a value-list UUID with its display text, and ToString falls back to the id when
        /// the text is null.
        /// </summary>
        public class LevelInfo
        {
            public string LevelId { get; }
            public string LevelName { get; }

            public LevelInfo(string levelId, string levelName)
            {
                LevelId = levelId;
                LevelName = levelName;
            }

            public override string ToString()
            {
                return LevelName ?? LevelId;
            }
        }

        public ObservableCollection<LevelInfo> AllLevelInfos { get; }

        public LevelInfo SelectedLevelInfo
        {
            get
            {
                LevelInfo selectedItem = null;

                // Returns null when no id is set, when the levels have not been loaded yet, or
                // when no loaded level matches the id.
                if (!string.IsNullOrEmpty(UserRequest?.CustomerDataLeveldId))
                    selectedItem = AllLevelInfos.FirstOrDefault(x => x.LevelId == UserRequest.CustomerDataLeveldId);

                return selectedItem;
            }
            set
            {
                // With no request loaded, the choice is dropped. Clearing the selection stores an
                // empty string rather than null.
                if (UserRequest != null)
                    UserRequest.CustomerDataLeveldId = value?.LevelId ?? "";

                OnPropertyChanged(nameof(SelectedLevelInfo));
            }
        }

        public ICommand AppBarLeftButtonCommand { get; private set; }
        public ICommand AppearingCommand { get; private set; }
        public ICommand SaveCommand { get; private set; }

        public UserRequestDetailsViewModel(UserRequestRepository userRequestRepository, ValueListRepository valueListRepository, ISyncService syncService, ISettingsService settingsService, ILoggingService loggingService)
        {
            _userRequestRepository = userRequestRepository;
            _valueListRepository = valueListRepository;
            _syncService = syncService;
            _settingsService = settingsService;
            _loggingService = loggingService;

            AllLevelInfos = new ObservableCollection<LevelInfo>();

            AllTimesOfDay = new List<string>
            {
                "Ganztags",
                "Vormittag",
                "Nachmittag"
            };

            AppBarLeftButtonCommand = new Command(async () => await NavigateBackAsync());
            AppearingCommand = new Command(async () => await OnAppearingAsync());

            // An explicit save both inserts a request that has no UUID yet and runs a sync.
            SaveCommand = new Command(async () => await SaveChanges(true, true));
        }

        public override async Task InitializeAsync(object navigationData)
        {
            if (navigationData is UserRequest userRequest)
            {
                // The setter runs on a thread-pool thread, so its property-change notifications
                // are raised from that thread.
                await Task.Run(() =>
                {
                    UserRequest = userRequest;
                });
            }
        }

        private async Task OnAppearingAsync()
        {
            // Levels are loaded first so that SelectedLevelInfo, notified by the reassignment
            // below, can find its matching item.
            await LoadLevels();

            // Replaces the bound request with the stored copy, which discards unsaved edits held
            // only in memory.
            if (UserRequest != null && !string.IsNullOrEmpty(UserRequest.UUID))
                UserRequest = await _userRequestRepository.GetItemAsync(UserRequest.UUID);
        }

        private async Task NavigateBackAsync()
        {
            // No sync and no insert, so a request without a UUID is not stored when leaving the
            // page.
            await SaveChanges(false, false);

            IsBusy = false;

            await NavigationService.NavigateBackAsync();
        }

        private async Task LoadLevels()
        {
            try
            {
                // Clearing first keeps repeated appearances from duplicating entries. If loading
                // fails, the error is only logged and the list stays empty or partly filled.
                AllLevelInfos.Clear();

                // Only value-list entries whose FlagLevel is exactly 1.0 count as levels, and they
                // are ordered by their Level text.
                var levels = await _valueListRepository.GetItemsByConditionAsync(x => x.FlagLevel == 1.0);

                if (levels?.Count > 0)
                {
                    foreach (var level in levels.OrderBy(x => x.Level))
                    {
                        AllLevelInfos.Add(new LevelInfo(level.UUID, level.Level));
                    }
                }
            }
            catch (Exception ex)
            {
                _loggingService.LogError(ex);
            }
        }

        /// <summary>
        /// Saves the current request and can optionally sync afterward. Editing is locked for the
        /// whole operation and then restored from the status in the finally block.
        /// </summary>
        private async Task SaveChanges(bool sync, bool insertIfNotExists)
        {
            try
            {
                IsBusy = true;
                // Locks the bound inputs so the request cannot change while it is being written.
                AllowEdit = false;

                // Requests without a UUID are written only when insertIfNotExists is true.
                if (UserRequest != null && (!string.IsNullOrEmpty(UserRequest.UUID) || insertIfNotExists))
                {
                    var rowsAffected = await _userRequestRepository.SaveItemAsync(UserRequest);

                    // A result of zero rows or fewer shows the save-error alert and skips the
                    // sync.
                    if (rowsAffected >= 1)
                    {
                        if (sync)
                        {
                            Result syncResult = await _syncService.SyncUserRequestsAsync();

                            // On success the page is left through NavigateBackAsync, which runs
                            // SaveChanges(false, false) and so saves the request a second time
                            // without syncing.
                            if (syncResult.Success)
                                await NavigateBackAsync();
                            else
                                await DialogService.ShowAlertAsync(string.Format(AppResources.err_SyncError, syncResult.Message), AppResources.err_Title, AppResources.glo_Ok);
                        }
                    }
                    else
                        await DialogService.ShowAlertAsync(AppResources.err_SaveRecord, AppResources.err_Title, AppResources.glo_Ok);
                }
            }
            catch (Exception ex)
            {
                // Any exception is reported with the sync-error text, including one raised by the
                // save or by the navigation.
                await DialogService.ShowAlertAsync(string.Format(AppResources.err_SyncError, ex.Message), AppResources.err_Title, AppResources.glo_Ok);
            }
            finally
            {
                IsBusy = false;
                // Applies the same status rule as the UserRequest setter, so a request that left
                // InProgress stays read-only.
                AllowEdit = _userRequest != null && _userRequest.Status == UserRequestStatus.InProgress;
            }
        }
    }
}
