/*
 * Drives a day-by-day time-recording screen. For the selected date it holds one TimeRecording plus
 * its ticket items and time items, read from local repositories and optionally synced through the
 * sync service. Data comes in through LoadData, which fills the value lists and all recordings.
 * EnsureCurrentDate then picks the recording for the displayed day, and UpdateCurrentDay reloads
 * that day's items into the bound collections. Commands that add, scan, copy, edit or soft-delete
 * items save each change locally, then reload the day or notify the view. Settings read in the
 * constructor set access rights, a daily cut-off, a required persons entry and display options.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using BelleVex.SA.Common.Entities;
using BelleVex.SA.Exceptions;
using BelleVex.SA.Helpers;
using BelleVex.SA.Localization;
using BelleVex.SA.Services.Logging;
using BelleVex.SA.Services.Settings;
using BelleVex.SA.Services.Store;
using BelleVex.SA.Services.Sync;
using BelleVex.SA.ViewModels.Base;
using Xamarin.Forms;

namespace BelleVex.SA.ViewModels
{
    public class TimeRecordingViewModel : ViewModelBase
    {
        private readonly TimeRecordingRepository _timeRecordingRepository;
        private readonly TimeRecordingTimeItemRepository _timeRecordingTimeItemRepository;
        private readonly TimeRecordingTicketItemRepository _timeRecordingTicketItemRepository;
        private readonly ValueListRepository _valueListRepository;
        private readonly TicketRepository _ticketRepository;
        private readonly DateRepository _dateRepository;
        private readonly CustomerRepository _customerRepository;
        private readonly ISyncService _syncService;
        private readonly ILoggingService _loggingService;
        private readonly ISettingsService _settingsService;

        /// <summary>
        /// Raised by ChangeTicketViewMode after CurrentTicketViewMode is updated, so a listening
        /// view can switch its ticket layout.
        /// </summary>
        public event EventHandler<TicketViewMode> TicketViewModeChanged;

        private bool _isRefreshing;
        private bool _isRefreshingMeals;
        /// <summary>
        /// Fallback day that CurrentDate reports whenever no recording with a date is selected; it
        /// starts at the moment the view model is created.
        /// </summary>
        private DateTime _currentDate = DateTime.Now;
        private TimeRecording _currentTimeRecording;
        private bool _ticketPopupOpen;
        private bool _timePopupOpen;
        private string _newTicketNumber;
        private TimeRecordingTimeItem _temporaryTimeItem;
        private TimeRecordingTicketItem _temporaryTicketItem;
        private bool _isScanning;
        /// <summary>
        /// Selectable time types; NewTimeItem gives the first entry to every new time item as its
        /// default type.
        /// </summary>
        private readonly ObservableCollection<string> _allTimeTypes = new ObservableCollection<string>()
        {
            "Arbeit",
            "Spezialarbeit",
            "Feiertag",
            "Krank",
            "Zeitausgleich",
            "Urlaub"
        };
        private bool _timeItemEditMode;
        /// <summary>
        /// Re-entrancy guard for LoadData: while it is set, further refresh or appearing calls
        /// return without doing anything.
        /// </summary>
        private bool _loadingData;
        private bool _showTime;
        private Dictionary<string, string> _ticketNotes = new Dictionary<string, string>();
        private string _scanResult;
        private bool _showScanSuccess;
        private bool _hasTimeRecordingMessage;
        private string _timeRecordingMessage;
        private bool _timeRecodingMessageOpen;
        private bool _personsNextDayOpen;
        /// <summary>
        /// Access flags parsed from settings in the constructor; the public Allow properties also
        /// require a selected recording that is not disabled.
        /// </summary>
        private bool _allowCreateTime;
        private bool _allowDeleteTime;
        private bool _allowUpdateTime;
        private bool _isSaving;
        private bool _showCalculatedMealsOnly;
        /// <summary>
        /// When true, SaveTimeRecording refuses to save a recording whose PersonsNextDayManual has
        /// no value and shows an alert instead.
        /// </summary>
        private bool _personsTomorrowEntryRequired;
        private TicketViewMode _currentTicketViewMode;

        public ICommand RefreshCommand { get; private set; }
        public ICommand AppearingCommand { get; private set; }
        public ICommand AppBarLeftButtonCommand { get; private set; }
        public ICommand AppBarMiddleButtonCommand { get; private set; }
        public ICommand GoCommand { get; private set; }
        public ICommand ShowTicketPopupCommand { get; private set; }
        public ICommand HideTicketPopupCommand { get; private set; }
        public ICommand ShowTimePopupCommand { get; private set; }
        public ICommand HideTimePopupCommand { get; private set; }
        public ICommand ShowPersonsNextDayCommand { get; private set; }
        public ICommand HidePersonsNextDayCommand { get; private set; }
        public ICommand RemoveTicketCommand { get; private set; }
        public ICommand AddTicketCommand { get; private set; }
        public ICommand AddMissingTicketCommand { get; private set; }
        public ICommand RemoveTimeCommand { get; private set; }
        public ICommand SaveTimeRecordingCommand { get; private set; }
        public ICommand TicketScannedCommand { get; private set; }
        public ICommand NextDayCommand { get; private set; }
        public ICommand PreviousDayCommand { get; private set; }
        public ICommand CopyFromPreviousDayCommand { get; private set; }
        public ICommand CopyFromCalendarCommand { get; private set; }
        public ICommand EditTimeItemCommand { get; private set; }
        public ICommand EditCustomerDataCommand { get; private set; }
        public ICommand CreateTimeRecordingCommand { get; private set; }
        public ICommand ShowTicketsDefault { get; private set; }
        public ICommand ShowTicketsNotes { get; private set; }
        public ICommand ShowTicketsValidity { get; private set; }
        /// <summary>
        /// Time of day from which an open recording becomes read-only. The default of 23:59:59
        /// locks only the last second of the day unless the DisableAfter user setting replaces it.
        /// </summary>
        public TimeSpan DisableAfter { get; private set; } = new TimeSpan(23, 59, 59);
        /// <summary>
        /// Meal counts read through to the current recording and read 0 when none is selected. The
        /// setters clamp negatives, so entering -2 stores 0. They always raise the change, so the
        /// field re-reads the stored value even when nothing was written.
        /// </summary>
        public double MealsTotal
        {
            get => _currentTimeRecording?.MealsTotal ?? 0;
            set
            {
                if (_currentTimeRecording != null)
                {
                    _currentTimeRecording.MealsTotal = value < 0 ? 0 : value;
                }
                OnPropertyChanged(nameof(MealsTotal));
            }
        }
        public double MealsGlutenfree
        {
            get => _currentTimeRecording?.MealsGlutenfree ?? 0;
            set
            {
                if (_currentTimeRecording != null)
                {
                    _currentTimeRecording.MealsGlutenfree = value < 0 ? 0 : value;
                }
                OnPropertyChanged(nameof(MealsGlutenfree));
            }
        }
        public double MealsLactosefree
        {
            get => _currentTimeRecording?.MealsLactosefree ?? 0;
            set
            {
                if (_currentTimeRecording != null)
                {
                    _currentTimeRecording.MealsLactosefree = value < 0 ? 0 : value;
                }
                OnPropertyChanged(nameof(MealsLactosefree));
            }
        }
        public double MealsVegetarian
        {
            get => _currentTimeRecording?.MealsVegetarian ?? 0;
            set
            {
                if (_currentTimeRecording != null)
                {
                    _currentTimeRecording.MealsVegetarian = value < 0 ? 0 : value;
                }
                OnPropertyChanged(nameof(MealsVegetarian));
            }
        }
        public bool IsScanning
        {
            get => _isScanning;
            set
            {
                _isScanning = value;
                OnPropertyChanged(nameof(IsScanning));
            }
        }

        public TicketViewMode CurrentTicketViewMode
        {
            get => _currentTicketViewMode;
            private set
            {
                _currentTicketViewMode = value;
                OnPropertyChanged(nameof(CurrentTicketViewMode));
            }
        }

        public bool ShowTime
        {
            get => _showTime;
            set
            {
                _showTime = value;
                OnPropertyChanged(nameof(ShowTime));
            }
        }
        public bool TimeItemEditMode
        {
            get => _timeItemEditMode;
            set
            {
                _timeItemEditMode = value;
                OnPropertyChanged(nameof(TimeItemEditMode));
            }
        }
        public bool TicketPopupOpen
        {
            get => _ticketPopupOpen;
            set
            {
                _ticketPopupOpen = value;
                OnPropertyChanged(nameof(TicketPopupOpen));
            }
        }
        public bool TimePopupOpen
        {
            get => _timePopupOpen;
            set
            {
                _timePopupOpen = value;
                OnPropertyChanged(nameof(TimePopupOpen));
            }
        }
        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                _isRefreshing = value;
                OnPropertyChanged(nameof(IsRefreshing));
            }
        }
        public bool IsRefreshingMeals
        {
            get => _isRefreshingMeals;
            set
            {
                _isRefreshingMeals = value;
                OnPropertyChanged(nameof(IsRefreshingMeals));
            }
        }
        public string NewTicketNumber
        {
            get => _newTicketNumber;
            set
            {
                _newTicketNumber = value;
                OnPropertyChanged(nameof(NewTicketNumber));
            }
        }
        public TimeRecordingTimeItem TemporaryTimeItem
        {
            get => _temporaryTimeItem;
            set
            {
                _temporaryTimeItem = value;
                OnPropertyChanged(nameof(TemporaryTimeItem));
            }
        }
        public TimeRecordingTicketItem TemporaryTicketItem
        {
            get => _temporaryTicketItem;
            set
            {
                _temporaryTicketItem = value;
                OnPropertyChanged(nameof(TemporaryTicketItem));
            }
        }
        /// <summary>
        /// Replacing the recording raises changes for every property derived from it, because
        /// CurrentDate, IsDisabled, IsTimeRecordingAvailable and the Allow flags raise no changes
        /// of their own.
        /// </summary>
        public TimeRecording CurrentTimeRecording
        {
            get => _currentTimeRecording;
            set
            {
                _currentTimeRecording = value;
                OnPropertyChanged(nameof(CurrentTimeRecording));
                OnPropertyChanged(nameof(AllowCreateTime));
                OnPropertyChanged(nameof(AllowDeleteTime));
                OnPropertyChanged(nameof(AllowUpdateTime));
                OnPropertyChanged(nameof(CurrentDate));
                OnPropertyChanged(nameof(IsTimeRecordingAvailable));
                OnPropertyChanged(nameof(IsDisabled));
            }
        }
        /// <summary>
        /// Returns the selected recording's date when it has one, otherwise the stored day. Setting
        /// it therefore only shows once no dated recording is selected, which is why
        /// EnsureCurrentDate sets it before replacing CurrentTimeRecording.
        /// </summary>
        public DateTime CurrentDate
        {
            get => CurrentTimeRecording?.Date ?? _currentDate;
            private set
            {
                _currentDate = value;
                OnPropertyChanged(nameof(CurrentDate));
            }
        }
        public bool IsTimeRecordingAvailable => CurrentTimeRecording != null;
        public string ScanResult
        {
            get => _scanResult;
            set
            {
                _scanResult = value;
                OnPropertyChanged(nameof(ScanResult));
            }
        }
        public bool ShowScanSuccess
        {
            get => _showScanSuccess;
            private set
            {
                _showScanSuccess = value;
                OnPropertyChanged(nameof(ShowScanSuccess));
            }
        }

        public ObservableCollection<TimeRecording> TimeRecordings { get; private set; }
        public ObservableCollection<TimeRecordingTicketItem> TicketItems { get; private set; }
        public ObservableCollection<TimeRecordingTimeItem> TimeItems { get; private set; }
        public ObservableCollection<string> AllMealRestaurants { get; private set; }
        public ObservableCollection<string> AllMealTimes { get; private set; }
        public ObservableCollection<string> AllTimeTypes => _allTimeTypes;

        public bool HasTimeRecordingMessage
        {
            get => _hasTimeRecordingMessage;
            private set
            {
                _hasTimeRecordingMessage = value;
                OnPropertyChanged(nameof(HasTimeRecordingMessage));
            }
        }

        /// <summary>
        /// Setting the message also sets HasTimeRecordingMessage: null or an empty string hides the
        /// indicator, and any other text shows it.
        /// </summary>
        public string TimeRecordingMessage
        {
            get => _timeRecordingMessage;
            private set
            {
                _timeRecordingMessage = value;
                HasTimeRecordingMessage = !string.IsNullOrEmpty(_timeRecordingMessage);
                OnPropertyChanged(nameof(TimeRecordingMessage));
            }
        }
        public bool TimeRecordingMessageOpen
        {
            get => _timeRecodingMessageOpen;
            set
            {
                _timeRecodingMessageOpen = value;
                OnPropertyChanged(nameof(TimeRecordingMessageOpen));
            }
        }
        public bool PersonsNextDayOpen
        {
            get => _personsNextDayOpen;
            set
            {
                _personsNextDayOpen = value;
                OnPropertyChanged(nameof(PersonsNextDayOpen));
            }
        }
        /// <summary>
        /// Computed on each read, but the view only re-reads it when a change is raised. The
        /// CurrentTimeRecording setter, UpdateCurrentDay and closing the persons-next-day panel
        /// raise it. With DisableAfter at 18:00, an open recording is editable at 17:59:59 and
        /// locked from 18:00:00.
        /// </summary>
        public bool IsDisabled
        {
            get
            {
                if (CurrentTimeRecording == null || CurrentTimeRecording.IsCompleted)
                {
                    // Always disable
                    return true;
                }
                else
                {
                    // Open recordings lock only once the clock reaches the configured cut-off.
                    return DateTime.Now.TimeOfDay >= DisableAfter;
                }
            }
        }
        public bool IsSaving
        {
            get => _isSaving;
            private set
            {
                _isSaving = value;
                OnPropertyChanged(nameof(IsSaving));
            }
        }
        /// <summary>
        /// Each permission needs the access flag from settings, a selected recording and that
        /// recording not being disabled, so a completed recording denies create, delete and update
        /// whatever the rights say.
        /// </summary>
        public bool AllowCreateTime
        {
            get => _allowCreateTime && CurrentTimeRecording != null && !IsDisabled;
        }
        public bool AllowDeleteTime
        {
            get => _allowDeleteTime && CurrentTimeRecording != null && !IsDisabled;
        }
        public bool AllowUpdateTime
        {
            get => _allowUpdateTime && CurrentTimeRecording != null && !IsDisabled;
        }
        public bool ShowCalculatedMealsOnly
        {
            get => _showCalculatedMealsOnly;
            set
            {
                _showCalculatedMealsOnly = value;
                OnPropertyChanged(nameof(ShowCalculatedMealsOnly));
            }
        }
        /// <summary>
        /// Ticket counts per type, computed from TicketItems on each read. Because they raise no
        /// changes themselves, code that changes TicketItems calls OnTicketItemsChange.
        /// </summary>
        public int CountTicketsPrivate => CountTickets("Privat");
        public int CountTicketsGroup => CountTickets("Gruppe");
        public int CountTicketsMeals => CountTickets("Essen");
        /// <summary>
        /// Stores the services, wires every command to its handler, creates the bound collections
        /// and then reads the app and user settings that shape the screen.
        /// </summary>
        public TimeRecordingViewModel(
            TimeRecordingRepository timeRecordingRepository,
            TimeRecordingTimeItemRepository timeRecordingTimeItemRepository,
            TimeRecordingTicketItemRepository timeRecordingTicketItemRepository,
            TicketRepository ticketRepository,
            ValueListRepository valueListRepository,
            DateRepository dateRepository,
            CustomerRepository customerRepository,
            ISyncService syncService,
            ISettingsService settingsService,
            ILoggingService loggingService
        )
        {
            _timeRecordingRepository = timeRecordingRepository;
            _timeRecordingTimeItemRepository = timeRecordingTimeItemRepository;
            _timeRecordingTicketItemRepository = timeRecordingTicketItemRepository;
            _ticketRepository = ticketRepository;
            _valueListRepository = valueListRepository;
            _dateRepository = dateRepository;
            _customerRepository = customerRepository;
            _syncService = syncService;
            _settingsService = settingsService;
            _loggingService = loggingService;

            RefreshCommand = new Command(async x =>
                await LoadData(true, x));
            AppearingCommand = new Command(async x =>
                await LoadData(false, x));
            AppBarLeftButtonCommand = new Command(async () =>
                await NavigateBackAsync());
            AppBarMiddleButtonCommand = new Command(() =>
                ShowTimeRecordingMessage());
            ShowTicketPopupCommand = new Command(() =>
                ShowTicketPopup());
            HideTicketPopupCommand = new Command(async () =>
                await HideTicketPopup());
            AddTicketCommand = new Command(async () =>
                await AddTicket());
            AddMissingTicketCommand = new Command(async () =>
                await AddMissingTicket());
            ShowTimePopupCommand = new Command(() =>
                ShowTimePopup());
            HideTimePopupCommand = new Command(async () =>
                await HideTimePopup());
            ShowPersonsNextDayCommand = new Command(() =>
                ShowPersonsNextDay(true));
            HidePersonsNextDayCommand = new Command(() =>
                ShowPersonsNextDay(false));
            RemoveTicketCommand = new Command(async x =>
               await RemoveTicketItem(x));
            RemoveTimeCommand = new Command(async x =>
                await RemoveTimeItem(x));
            // The can-execute check here and the IsSaving test inside SaveTimeRecording both keep
            // a second save from starting while one is running.
            SaveTimeRecordingCommand = new Command(async x =>
                await SaveTimeRecording(CurrentTimeRecording, true), x => !IsSaving);
            TicketScannedCommand = new Command(async x =>
                await TicketScanned(x));
            NextDayCommand = new Command(async () =>
                await ChangeDate(true));
            PreviousDayCommand = new Command(async () =>
                await ChangeDate(false));
            CopyFromPreviousDayCommand = new Command(async () =>
                await CopyTicketsFromPreviousDay());
            CopyFromCalendarCommand = new Command(async () =>
                await CopyTicketsFromCalendar());
            EditTimeItemCommand = new Command(x =>
                EditTimeItem(x));
            GoCommand = new Command(async c =>
                await GoAsync(c));
            EditCustomerDataCommand = new Command(async x =>
                await EditCustomerData(x));
            // Creates a recording for the displayed day when none exists, then loads that day's
            // items.
            CreateTimeRecordingCommand = new Command(async (x) =>
                await EnsureCurrentDate(CurrentDate, true));
            ShowTicketsDefault = new Command((x) =>
                ChangeTicketViewMode(TicketViewMode.Default));
            ShowTicketsNotes = new Command((x) =>
                ChangeTicketViewMode(TicketViewMode.Notes));
            ShowTicketsValidity = new Command((x) =>
                ChangeTicketViewMode(TicketViewMode.Validity));

            TimeRecordings = new ObservableCollection<TimeRecording>();
            TicketItems = new ObservableCollection<TimeRecordingTicketItem>();
            TimeItems = new ObservableCollection<TimeRecordingTimeItem>();
            AllMealRestaurants = new ObservableCollection<string>();
            AllMealTimes = new ObservableCollection<string>();
            // Time entries are shown unless the HideTimeRecordingByTime app setting exists and is
            // true.
            ShowTime = true;

            if (_settingsService.GetAppConfiguration(AppConfigurationKey.HideTimeRecordingByTime, out bool hidingByTime))
            {
                ShowTime = !hidingByTime;
            }
            if (_settingsService.GetAppConfiguration(AppConfigurationKey.ShowCalculatedMealsOnly, out bool showCalculatedMealsOnly))
            {
                ShowCalculatedMealsOnly = showCalculatedMealsOnly;
            }
            // The cut-off is replaced only when the user setting exists and parses as a TimeSpan,
            // so "18:00" becomes 18 hours; a string that fails to parse keeps the 23:59:59
            // default.
            if (_settingsService.GetUserConfiguration(UserConfigurationKey.DisableTimeRecordingAfter, out string disableAfterStr) && TimeSpan.TryParse(disableAfterStr, out TimeSpan disableAfter))
            {
                DisableAfter = disableAfter;
            }
            _ = _settingsService.GetUserConfiguration(UserConfigurationKey.PersonsTomorrowEntryRequired, out _personsTomorrowEntryRequired);
            _ = _settingsService.GetUserConfiguration(UserConfigurationKey.TimeRecordingTimeAccess, out string accessRights);
            // Missing or empty access rights grant create, delete and update. Otherwise each right
            // needs its letter anywhere in the string, ignoring case, so "cu" allows create and
            // update but not delete.
            _allowCreateTime = string.IsNullOrEmpty(accessRights) || accessRights.Contains("C", StringComparison.OrdinalIgnoreCase);
            _allowDeleteTime = string.IsNullOrEmpty(accessRights) || accessRights.Contains("D", StringComparison.OrdinalIgnoreCase);
            _allowUpdateTime = string.IsNullOrEmpty(accessRights) || accessRights.Contains("U", StringComparison.OrdinalIgnoreCase);

            // The last message kept by the settings service is shown as soon as the screen opens.
            TimeRecordingMessage = _settingsService.LastTimeRecordingMessage;
        }

        /// <summary>
        /// Only the value lists are loaded here, from local storage without syncing; recordings
        /// arrive later through the appearing or refresh command.
        /// </summary>
        public override async Task InitializeAsync(object navigationData)
        {
            await GetValueLists(false);
        }
        public void Log(Exception ex, string message)
        {
            _loggingService.LogError(ex, message, true);
        }
        private void ChangeTicketViewMode(TicketViewMode newMode)
        {
            CurrentTicketViewMode = newMode;
            TicketViewModeChanged?.Invoke(this, CurrentTicketViewMode);
        }
        /// <summary>
        /// Ignored while the recording is disabled. Closing the panel refreshes the recording's
        /// bindings and the disabled state, since the values just entered may have changed them.
        /// </summary>
        private void ShowPersonsNextDay(bool show)
        {
            if (!IsDisabled)
            {
                PersonsNextDayOpen = show;
                if (!show)
                {
                    CurrentTimeRecording?.PropertiesUpdated();
                    OnPropertyChanged(nameof(IsDisabled));
                }
            }
        }
        /// <summary>
        /// After confirmation, adds a placeholder ticket item with number 0 flagged as missing.
        /// There is no duplicate check here, so confirming twice adds two placeholders.
        /// </summary>
        private async Task AddMissingTicket()
        {
            try
            {
                if (await DialogService.ConfirmAsync(AppResources.dia_AddMissingTicket, AppResources.glo_Info, AppResources.glo_Ok, AppResources.glo_Cancel))
                {
                    var newItem = NewTicketItem("0", null);
                    newItem.TicketMissing = 1;

                    await SaveTimeRecordingTicketItem(newItem, false);
                    TicketItems.Add(newItem);
                    OnTicketItemsChange();
                }
            }
            catch (Exception ex)
            {
                _loggingService.LogError(ex, true);
            }
        }
        /// <summary>
        /// Copies tickets from the previous day's recording into the current day. It skips tickets
        /// already present by number, and tickets the sync service returns that have no date
        /// starting or ending on the current day.
        /// </summary>
        private async Task CopyTicketsFromPreviousDay()
        {
            try
            {
                bool ticketsCopied = false;

                if (CurrentTimeRecording != null)
                {
                    DateTime previousDate = CurrentTimeRecording?.Date?.AddDays(-1) ?? DateTime.Now.AddDays(-1);
                    // The previous day's recording must already be among the loaded
                    // TimeRecordings; nothing is fetched for it.
                    var previousTimeRecording = TimeRecordings.FirstOrDefault(x => x.Date.HasValue && x.Date.Value.Date == previousDate.Date);

                    if (previousTimeRecording != null)
                    {
                        var previousTickets = await _timeRecordingTicketItemRepository.GetItemsByConditionAsync(x => x.TimeRecordingId == previousTimeRecording.UUID && x.DeletedAt == null);

                        if (previousTickets?.Count > 0)
                        {
                            // Items flagged as remotely deleted are left out even when their
                            // DeletedAt is still null.
                            var currentTickets = previousTickets.Where(x => !x.RemotelyDeleted);

                            foreach (var item in currentTickets)
                            {
                                if (item.TicketNumber.HasValue)
                                {
                                    // Only items with a number are checked. A ticket found through
                                    // the sync service with no date on the current day is skipped;
                                    // a ticket that is not found is still copied.
                                    var ticket = await _syncService.GetTicketAsync(item.TicketNumber.ToString());

                                    // && binds tighter than ||, so this reads as start on the day
                                    // or end on the day. A date running from the day before to the
                                    // day after matches neither, so that ticket is skipped.
                                    if (ticket != null && ticket.Dates.FirstOrDefault(x => x.Start.HasValue && x.Start.Value.Date == CurrentDate.Date || x.End.HasValue && x.End.Value.Date == CurrentDate.Date) == null)
                                    {
                                        continue;
                                    }
                                }

                                // Duplicates are checked by number against the items already on
                                // the current day, so a second copy run adds nothing that was
                                // copied before.
                                if (!TicketItems.Any(x => x.TicketNumber == item.TicketNumber))
                                {
                                    var newItem = NewTicketItem(item.TicketNumber.ToString(), null);

                                    if (newItem != null)
                                    {
                                        // The copy keeps the customer name and validity range of
                                        // the previous day's item rather than looking the ticket
                                        // up again.
                                        newItem.CustomerName = item.CustomerName;
                                        newItem.TicketValidFrom = item.TicketValidFrom;
                                        newItem.TicketValidUntil = item.TicketValidUntil;

                                        await SaveTimeRecordingTicketItem(newItem, false);
                                        TicketItems.Add(newItem);
                                    }
                                    ticketsCopied = true;
                                }
                            }
                            OnTicketItemsChange();
                        }
                    }

                    // The alert also appears when the previous day has no recording or no items;
                    // with no current recording the method does nothing at all.
                    if (!ticketsCopied)
                    {
                        await DialogService.ShowAlertAsync(AppResources.dia_NoTicketsFromPreviousDay, AppResources.err_Title, AppResources.glo_Ok);
                    }
                }
            }
            catch (Exception ex)
            {
                _loggingService.LogError(ex, true);
            }
        }
        /// <summary>
        /// Adds every ticket whose calendar date overlaps the current recording's day, then alerts
        /// if none was new.
        /// </summary>
        private async Task CopyTicketsFromCalendar()
        {
            bool ticketsTaken = false;

            if (CurrentTimeRecording?.Date != null)
            {
                // The window spans the whole day from 00:00:00 to 23:59:59. A date is taken when
                // it starts before the window ends and ends after it starts, so 22:00 on the
                // previous day to 02:00 on this day overlaps.
                DateTime from = new DateTime(CurrentTimeRecording.Date.Value.Year, CurrentTimeRecording.Date.Value.Month, CurrentTimeRecording.Date.Value.Day, 0, 0, 0);
                DateTime until = new DateTime(CurrentTimeRecording.Date.Value.Year, CurrentTimeRecording.Date.Value.Month, CurrentTimeRecording.Date.Value.Day, 23, 59, 59);
                var dates = await _dateRepository.GetItemsByConditionAsync(x => x.Start <= until && x.End >= from);

                if (dates?.Count > 0)
                {
                    foreach (var item in dates)
                    {
                        var ticket = await _ticketRepository.GetItemAsync(item.TicketId);

                        if (ticket != null)
                        {
                            // Ticket ids are parsed as numbers. Ids that fail to parse are
                            // skipped, and parsed numbers already on the day are not added again.
                            if (double.TryParse(ticket.TicketId, out double ticketNumber))
                            {
                                if (!TicketItems.Any(x => x.TicketNumber == ticketNumber))
                                {
                                    var newItem = NewTicketItem(ticketNumber.ToString(), ticket);
                                    await SaveTimeRecordingTicketItem(newItem, false);
                                    TicketItems.Add(newItem);
                                    OnTicketItemsChange();
                                    ticketsTaken = true;
                                }
                            }
                        }
                    }
                }
                if (!ticketsTaken)
                {
                    await DialogService.ShowAlertAsync(AppResources.dia_NoTicketsFromCalendar, AppResources.err_Title, AppResources.glo_Ok);
                }
            }
        }
        /// <summary>
        /// Moves one day forward or back without creating a recording. If the target day has none,
        /// CurrentTimeRecording becomes null and CurrentDate falls back to the stored day, so the
        /// next step continues from there.
        /// </summary>
        private async Task ChangeDate(bool next)
        {
            DateTime newDate = next ? CurrentDate.AddDays(1) : CurrentDate.AddDays(-1);
            await EnsureCurrentDate(newDate, false);
        }
        /// <summary>
        /// Selects the loaded recording for the given day, optionally creating and saving one
        /// stamped at midnight, and then reloads that day's items.
        /// </summary>
        private async Task EnsureCurrentDate(DateTime date, bool createIfNotAvailable = false)
        {
            // Set first because CurrentDate returns the recording's date while one is selected;
            // once the lookup below yields null, this stored day is what CurrentDate reports.
            CurrentDate = date;
            CurrentTimeRecording = TimeRecordings.FirstOrDefault(x => x.Date.HasValue && x.Date.Value.Date == date.Date);

            if (CurrentTimeRecording == null & createIfNotAvailable)
            {
                CurrentTimeRecording = NewTimeRecording(new DateTime(date.Year, date.Month, date.Day, 0, 0, 0));
                // The new recording is also added to TimeRecordings, so later lookups for this
                // day, such as from ChangeDate, find it instead of leaving the day empty.
                await _timeRecordingRepository.SaveItemAsync(CurrentTimeRecording, false);
                TimeRecordings.Add(CurrentTimeRecording);
            }

            // The items of the day are loaded once the recording is chosen.
            await UpdateCurrentDay();
        }
        /// <summary>
        /// Reads the scanned text from a ZXing result when one is passed, otherwise from
        /// ScanResult. It adds the text as a ticket when no existing item has the same number. The
        /// work runs on the main thread because it changes bound collections.
        /// </summary>
        private async Task TicketScanned(object parameter)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                var newTicket = parameter is ZXing.Result result ? result.Text : ScanResult;

                // The match uses the stored number's default string form, so a scan of "4711" is
                // ignored when an item with number 4711 already exists.
                if (TicketItems?.Count(x => x.TicketNumber.HasValue && x.TicketNumber.ToString() == newTicket) == 0)
                {
                    // The success indicator stays visible for 1.5 seconds after the ticket is
                    // added.
                    ShowScanSuccess = true;
                    NewTicketNumber = newTicket;
                    await AddTicket();
                    await Task.Delay(1500);
                    ShowScanSuccess = false;
                }
            });
        }
        /// <summary>
        /// Saves the recording plus any ticket notes that differ from storage, optionally syncs
        /// recordings, ticket items and time items, then refreshes item bindings. IsSaving prevents
        /// overlapping runs.
        /// </summary>
        private async Task SaveTimeRecording(TimeRecording toSave, bool sync)
        {
            IsBusy = true;
            var ticketsToSave = new List<TimeRecordingTicketItem>();

            if (!IsSaving)
            {
                IsSaving = true;

                try
                {
                    // Blocks saving only when tomorrow's persons entry is required and missing. A
                    // null recording passes this check, but then nothing is saved.
                    if (toSave == null || !_personsTomorrowEntryRequired || toSave.PersonsNextDayManual.HasValue)
                    {
                        if (toSave != null)
                        {
                            await _timeRecordingRepository.SaveItemAsync(toSave, false);

                            if (TicketItems?.Any() == true)
                            {
                                foreach (var ticketItem in TicketItems)
                                {
                                    // The stored copy is read without tracking so its Notes can be
                                    // compared with the edited in-memory item. Only items whose
                                    // notes differ are saved, in one batch.
                                    var existingItem = await _timeRecordingTicketItemRepository.GetItemAsNoTrackingAsync(ticketItem.UUID);

                                    if (existingItem != null && existingItem.Notes != ticketItem.Notes)
                                    {
                                        ticketsToSave.Add(ticketItem);
                                    }
                                }

                                if (ticketsToSave.Any())
                                {
                                    await _timeRecordingTicketItemRepository.SaveItemsAsync(ticketsToSave, false);
                                }
                            }

                            if (sync)
                            {
                                // Recordings, ticket items and time items are synced in that
                                // order. Each failure's message is joined with " / ", so a failing
                                // ticket sync alone with message "timeout" yields "timeout / ".
                                var timeRecordingResult = await _syncService.SyncTimeRecordingsAsync(false);
                                var ticketItemResult = await _syncService.SyncTimeRecordingTicketItemsAsync(false);
                                var timeItemResult = await _syncService.SyncTimeRecordingTimeItemsAsync(false);

                                if (!timeRecordingResult.Success || !ticketItemResult.Success || !timeItemResult.Success)
                                {
                                    string message =
                                        (!timeRecordingResult.Success ? timeRecordingResult.Message + " / " : "") +
                                        (!ticketItemResult.Success ? ticketItemResult.Message + " / " : "") +
                                        (!timeItemResult.Success ? timeItemResult.Message + " / " : "");

                                    await DialogService.ShowAlertAsync(
                                       string.Format(AppResources.err_SyncError, message),
                                       AppResources.err_Title,
                                       AppResources.glo_Ok);
                                }
                                // After syncing, the day's items are reloaded from storage so the
                                // lists show what the sync produced.
                                await UpdateCurrentDay();
                            }
                            // PropertiesUpdated on each item makes the view re-read its fields,
                            // and the ticket counts are re-notified as well.
                            if (TicketItems?.Count > 0)
                            {
                                TicketItems.ForEach(x => x.PropertiesUpdated());
                                OnTicketItemsChange();
                            }
                            if (TimeItems?.Count > 0)
                            {
                                TimeItems.ForEach(x => x.PropertiesUpdated());
                            }

                        }
                    }
                    else
                    {
                        await DialogService.ShowAlertAsync(AppResources.err_PersonsTomorrowRequired, AppResources.err_Title, AppResources.glo_Ok);
                    }
                }
                finally
                {
                    // The busy and saving flags are reset even when a save or sync throws, so
                    // later saves are not blocked.
                    IsBusy = false;
                    IsSaving = false;
                }
            }
        }
        /// <summary>
        /// Links the time item to the selected recording's user and id, saves it, and optionally
        /// syncs time items, showing the sync message on failure. A recording must be selected
        /// before this is called.
        /// </summary>
        private async Task SaveTimeRecordingTimeItem(TimeRecordingTimeItem toSave, bool sync)
        {
            IsBusy = true;

            try
            {
                if (toSave != null)
                {
                    toSave.UserId = CurrentTimeRecording.UserId;
                    toSave.TimeRecordingId = CurrentTimeRecording.UUID;
                    await _timeRecordingTimeItemRepository.SaveItemAsync(toSave, false);

                    if (sync)
                    {
                        var timeItemResult = await _syncService.SyncTimeRecordingTimeItemsAsync(false);

                        if (!timeItemResult.Success)
                        {
                            await DialogService.ShowAlertAsync(
                               string.Format(AppResources.err_SyncError, timeItemResult.Message),
                               AppResources.err_Title,
                               AppResources.glo_Ok);
                        }
                    }
                    toSave.PropertiesUpdated();
                }
            }
            finally
            {
                IsBusy = false;
            }
        }
        /// <summary>
        /// Same steps as SaveTimeRecordingTimeItem, applied to ticket items and syncing only ticket
        /// items.
        /// </summary>
        private async Task SaveTimeRecordingTicketItem(TimeRecordingTicketItem toSave, bool sync)
        {
            IsBusy = true;
            try
            {
                if (toSave != null)
                {
                    toSave.UserId = CurrentTimeRecording.UserId;
                    toSave.TimeRecordingId = CurrentTimeRecording.UUID;
                    await _timeRecordingTicketItemRepository.SaveItemAsync(toSave, false);

                    if (sync)
                    {
                        var ticketResult = await _syncService.SyncTimeRecordingTicketItemsAsync(false);

                        if (!ticketResult.Success)
                        {
                            await DialogService.ShowAlertAsync(
                               string.Format(AppResources.err_SyncError, ticketResult.Message),
                               AppResources.err_Title,
                               AppResources.glo_Ok);
                        }
                    }
                    toSave.PropertiesUpdated();
                }
            }
            finally
            {
                IsBusy = false;
            }
        }
        /// <summary>
        /// Soft-deletes after confirmation: the item gets a deletion time and the remote-deleted
        /// flag and is saved. The reload drops it because UpdateCurrentDay only loads items with no
        /// DeletedAt.
        /// </summary>
        private async Task RemoveTicketItem(object parameter)
        {
            if (parameter is TimeRecordingTicketItem item)
            {
                if (await DialogService.ConfirmAsync(AppResources.dia_DeleteTimeRecordingItem, AppResources.glo_Info, AppResources.glo_Ok, AppResources.glo_Cancel))
                {
                    item.DeletedAt = DateTime.Now;
                    item.RemotelyDeleted = true;
                    await SaveTimeRecordingTicketItem(item, false);
                    await UpdateCurrentDay();
                }
            }
        }
        /// <summary>
        /// Same soft delete as RemoveTicketItem, applied to a time item.
        /// </summary>
        private async Task RemoveTimeItem(object parameter)
        {
            if (parameter is TimeRecordingTimeItem item)
            {
                if (await DialogService.ConfirmAsync(AppResources.dia_DeleteTimeRecordingItem, AppResources.glo_Info, AppResources.glo_Ok, AppResources.glo_Cancel))
                {
                    item.DeletedAt = DateTime.Now;
                    item.RemotelyDeleted = true;
                    await SaveTimeRecordingTimeItem(item, false);
                    await UpdateCurrentDay();
                }
            }
        }
        /// <summary>
        /// Clears the number, opens the ticket popup and starts scanning on the main thread;
        /// failures here are logged as warnings rather than thrown.
        /// </summary>
        private void ShowTicketPopup()
        {
            Dispatcher.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    NewTicketNumber = "";
                    TicketPopupOpen = true;
                    IsScanning = true;
                }
                catch (Exception ex)
                {
                    _loggingService.LogWarn(ex.Message, true);
                }
            });
        }
        /// <summary>
        /// Proposes a new time item that starts at the latest end among the day's items, or at
        /// 08:00 when there are none, and lasts four hours.
        /// </summary>
        private void ShowTimePopup()
        {
            // Ordering by End descending picks the item that ends last, whatever order the items
            // were added in.
            TimeSpan startTime = TimeItems?.Count > 0 ? TimeItems.OrderByDescending(x => x.End).First().End.Value : new TimeSpan(8, 0, 0);
            TimeSpan endTime = startTime.Add(TimeSpan.FromHours(4));

            // Any proposed end above 23 hours is clamped to 23:59:59. A start of 19:00 keeps its
            // 23:00 end, while 19:30 would end at 23:30 and is set to 23:59:59.
            if (endTime.TotalHours > 23)
            {
                endTime = new TimeSpan(23, 59, 59);
            }

            TemporaryTimeItem = NewTimeItem(startTime, endTime);
            TimePopupOpen = true;
            TemporaryTimeItem.PropertiesUpdated();
        }
        /// <summary>
        /// Works only when updating is allowed. The popup edits the same item instance that sits in
        /// TimeItems, not a copy, and edit mode tells HideTimePopup to update rather than add.
        /// </summary>
        private void EditTimeItem(object parameter)
        {
            if (AllowUpdateTime)
            {
                if (parameter is TimeRecordingTimeItem timeItem)
                {
                    TimeItemEditMode = true;
                    TimePopupOpen = true;
                    TemporaryTimeItem = timeItem;
                    TemporaryTimeItem.PropertiesUpdated();
                }
            }
        }
        /// <summary>
        /// Looks up a non-deleted ticket with the entered id to fill in the customer name, then
        /// saves and adds a new ticket item. An entry with no digits yields no item and is dropped.
        /// </summary>
        private async Task AddTicket()
        {
            try
            {
                if (!string.IsNullOrEmpty(NewTicketNumber))
                {
                    var tickets = await _ticketRepository.GetItemsByConditionAsync(x => x.TicketId == NewTicketNumber && x.DeletedAt == null);
                    var newItem = NewTicketItem(NewTicketNumber, tickets?.Count > 0 ? tickets.FirstOrDefault() : null);

                    if (newItem != null)
                    {
                        await SaveTimeRecordingTicketItem(newItem, false);
                        TicketItems.Add(newItem);
                        OnTicketItemsChange();
                    }
                }
            }
            finally
            {
                // The entry is cleared whether or not a ticket was added, including when saving
                // throws.
                NewTicketNumber = "";
            }
        }
        /// <summary>
        /// Closing the popup first adds any number still typed in. It then stops scanning and
        /// closes the popup on the main thread, even if adding failed.
        /// </summary>
        private async Task HideTicketPopup()
        {
            try
            {
                if (!string.IsNullOrEmpty(NewTicketNumber))
                {
                    await AddTicket();
                }
            }
            finally
            {
                Dispatcher.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        IsScanning = false;
                        TicketPopupOpen = false;
                        NewTicketNumber = "";
                    }
                    catch (Exception ex)
                    {
                        _loggingService.LogWarn(ex.Message, true);
                    }
                });
            }
        }
        /// <summary>
        /// Refuses to close until a time type is chosen. Otherwise it either adds the new item, or
        /// copies type, start and end onto the list entry with the same UUID; both paths save.
        /// </summary>
        private async Task HideTimePopup()
        {
            if (string.IsNullOrEmpty(TemporaryTimeItem.ItemTypeString))
            {
                await DialogService.ShowAlertAsync(AppResources.err_SelectTimeType, AppResources.err_Title, AppResources.glo_Ok);
            }
            else
            {
                try
                {
                    // Marks the item as changed locally before either save path runs.
                    TemporaryTimeItem.RemotelyChanged = true;

                    if (!TimeItemEditMode)
                    {
                        await SaveTimeRecordingTimeItem(TemporaryTimeItem, false);
                        TimeItems.Add(TemporaryTimeItem);
                    }
                    else
                    {
                        var existing = TimeItems.FirstOrDefault(x => x.UUID == TemporaryTimeItem.UUID);
                        if (existing != null)
                        {
                            existing.RemotelyChanged = true;
                            existing.ItemTypeString = TemporaryTimeItem.ItemTypeString;
                            existing.Start = TemporaryTimeItem.Start;
                            existing.End = TemporaryTimeItem.End;
                            await SaveTimeRecordingTimeItem(existing, false);
                            existing.PropertiesUpdated();
                        }
                    }
                }
                finally
                {
                    // The popup closes and the edit state resets after either path, including when
                    // a save throws.
                    TimePopupOpen = false;
                    TemporaryTimeItem = null;
                    TimeItemEditMode = false;
                }
            }
        }
        private async Task GoAsync(object parameter)
        {
        }
        /// <summary>
        /// Navigating back is ignored while a save or load keeps the screen busy.
        /// </summary>
        private async Task NavigateBackAsync()
        {
            if (!IsBusy)
            {
                await NavigationService.NavigateBackAsync();
            }
        }
        /// <summary>
        /// Loads value lists and recordings. A refresh shows the pull-to-refresh indicator and
        /// syncs with the server first; appearing shows the busy state and reads local data only.
        /// </summary>
        private async Task LoadData(bool refresh, object source)
        {
            if (!_loadingData)
            {
                _loadingData = true;

                if (refresh)
                {
                    IsRefreshing = true;
                    Trace.WriteLine("TimeRecordingRefresh");
                }
                else
                {
                    IsBusy = true;
                }

                try
                {
                    await GetValueLists(refresh);
                    await GetTimeRecordingsAsync(refresh);
                }
                finally
                {
                    // All indicators and the guard are cleared even when loading throws, so the
                    // screen does not stay in a loading state.
                    IsRefreshing = false;
                    IsRefreshingMeals = false;
                    IsBusy = false;
                    _loadingData = false;
                }
            }
        }
        /// <summary>
        /// Fills the restaurant and meal-time choices from the value-list store, syncing the value
        /// lists first when reloading. A failed sync is shown in an alert, but loading continues
        /// from local data.
        /// </summary>
        private async Task GetValueLists(bool reload)
        {
            try
            {
                if (reload)
                {
                    var syncResult = await _syncService.SyncValueListsAsync();

                    if (!syncResult.Success)
                    {
                        await DialogService.ShowAlertAsync(
                           string.Format(AppResources.err_SyncError, syncResult.Message),
                           AppResources.err_Title,
                           AppResources.glo_Ok);
                    }
                }

                // Each list is filled when empty or on reload. The Contains checks keep entries
                // unique, and because the lists are not cleared here, a reload only appends values
                // not yet present.
                if (AllMealRestaurants.Count == 0 | reload)
                {
                    // Restaurants and meal times come from value-list rows whose flag for that
                    // kind is positive.
                    var restaurants = await _valueListRepository.GetItemsByConditionAsync(x => x.FlagMealRestaurant > 0);

                    if (restaurants?.Count > 0)
                    {
                        foreach (var item in restaurants)
                        {
                            if (!AllMealRestaurants.Contains(item.MealRestaurant))
                            {
                                AllMealRestaurants.Add(item.MealRestaurant);
                            }
                        }
                    }
                }

                if (AllMealTimes.Count == 0 | reload)
                {
                    var mealtimes = await _valueListRepository.GetItemsByConditionAsync(x => x.FlagMealTime > 0);

                    if (mealtimes?.Count > 0)
                    {
                        foreach (var item in mealtimes)
                        {
                            if (!AllMealTimes.Contains(item.MealTime))
                            {
                                AllMealTimes.Add(item.MealTime);
                            }
                        }
                    }
                }
            }
            catch (ConnectionException ex)
            {
                // Connection problems are logged at info level; any other error is logged as an
                // error.
                _loggingService.LogInfo(ex.Message, true);
            }
            catch (Exception ex)
            {
                _loggingService.LogError(ex, true);
            }
        }
        /// <summary>
        /// Clears all bound collections, optionally syncs recordings and items, reloads every
        /// recording from storage and finally reselects the displayed day.
        /// </summary>
        private async Task GetTimeRecordingsAsync(bool reload)
        {
            IList<TimeRecording> timeRecordings = null;

            TimeRecordings.Clear();
            TicketItems.Clear();
            TimeItems.Clear();

            try
            {
                if (reload)
                {
                    // Only the recording sync gets true as its argument. Any failures are reported
                    // in one alert, built the same way as in SaveTimeRecording.
                    var timeRecordingResult = await _syncService.SyncTimeRecordingsAsync(true);
                    var ticketItemResult = await _syncService.SyncTimeRecordingTicketItemsAsync(false);
                    var timeItemResult = await _syncService.SyncTimeRecordingTimeItemsAsync(false);

                    if (!timeRecordingResult.Success || !ticketItemResult.Success || !timeItemResult.Success)
                    {
                        string message =
                            (!timeRecordingResult.Success ? timeRecordingResult.Message + " / " : "") +
                            (!ticketItemResult.Success ? ticketItemResult.Message + " / " : "") +
                            (!timeItemResult.Success ? timeItemResult.Message + " / " : "");

                        await DialogService.ShowAlertAsync(
                           string.Format(AppResources.err_SyncError, message),
                           AppResources.err_Title,
                           AppResources.glo_Ok);
                    }
                }
                // Recordings are read from storage whether or not a sync ran, so a refresh shows
                // synced data and appearing shows local data.
                timeRecordings = await _timeRecordingRepository.GetItemsAsync();
                await UpdateCurrentDay();
            }
            catch (ConnectionException ex)
            {
                _loggingService.LogInfo(ex.Message, true);
                // When the connection fails, the recordings are still read from local storage so
                // the screen keeps working; other errors leave the list empty.
                timeRecordings = await _timeRecordingRepository.GetItemsAsync();
            }
            catch (Exception ex)
            {
                _loggingService.LogError(ex, true);
            }

            if (timeRecordings?.Count > 0)
            {
                foreach (var item in timeRecordings)
                {
                    TimeRecordings.Add(item);
                }
            }

            // Reselecting by CurrentDate keeps the user on the same day after a refresh and
            // reloads that day's items.
            await EnsureCurrentDate(CurrentDate, false);
        }
        /// <summary>
        /// Replaces the displayed items with the current recording's stored items that have no
        /// DeletedAt; with no recording selected, both lists stay empty.
        /// </summary>
        private async Task UpdateCurrentDay()
        {
            TicketItems.Clear();
            TimeItems.Clear();

            if (CurrentTimeRecording != null)
            {
                // Refreshes the recording's bindings and its disabled state before the item
                // queries run.
                CurrentTimeRecording.PropertiesUpdated();
                OnPropertyChanged(nameof(IsDisabled));
                var timeItems = await _timeRecordingTimeItemRepository.GetItemsByConditionAsync(x => x.TimeRecordingId == CurrentTimeRecording.UUID && x.DeletedAt == null);
                var ticketItems = await _timeRecordingTicketItemRepository.GetItemsByConditionAsync(x => x.TimeRecordingId == CurrentTimeRecording.UUID && x.DeletedAt == null);

                if (timeItems?.Count > 0)
                {
                    foreach (var item in timeItems)
                    {
                        TimeItems.Add(item);
                    }
                }

                if (ticketItems?.Count > 0)
                {
                    foreach (var item in ticketItems)
                    {
                        TicketItems.Add(item);
                    }
                    OnTicketItemsChange();
                }

            }

        }
        /// <summary>
        /// The id joins the user id, an underscore and the day as two-digit day, month and year.
        /// The same user and day therefore always yield the same id, such as "u7_" followed by
        /// those six digits.
        /// </summary>
        private TimeRecording NewTimeRecording(DateTime date)
        {
            string uuid = _settingsService.UserId + "_" + date.ToString("ddMMyy");

            return new TimeRecording()
            {
                UUID = uuid,
                Date = date,
                UserId = _settingsService.UserId,
                RemotelyCreated = true
            };
        }
        /// <summary>
        /// Keeps only the digits of the entered number and returns null when none remain, so "T-12
        /// 34" becomes ticket 1234 and "abc" gives null. New items start in state "Offen" and take
        /// the customer name of the passed ticket, if there is one.
        /// </summary>
        private TimeRecordingTicketItem NewTicketItem(string ticketNumber, Ticket existingTicket)
        {
            TimeRecordingTicketItem result = null;
            ticketNumber = Regex.Replace(ticketNumber, "[^0-9]", ""); // Remove non-digit characters

            if (double.TryParse(ticketNumber, out double ticketNr))
            {
                result = new TimeRecordingTicketItem()
                {
                    Client = _settingsService.Client,
                    TicketNumber = ticketNr,
                    CustomerName = existingTicket?.CustomerName,
                    State = "Offen",
                    RemotelyCreated = true,
                    CreatedAt = DateTime.Now
                };
            }
            return result;
        }
        /// <summary>
        /// New time items take the first time type and the given start and end, and are flagged as
        /// created locally.
        /// </summary>
        private TimeRecordingTimeItem NewTimeItem(TimeSpan start, TimeSpan end)
        {
            var result = new TimeRecordingTimeItem()
            {
                Client = _settingsService.Client,
                ItemTypeString = AllTimeTypes.First(),
                Start = start,
                End = end,
                RemotelyCreated = true,
                CreatedAt = DateTime.Now
            };

            return result;
        }
        /// <summary>
        /// Toggles the message panel each time the app bar's middle button is pressed.
        /// </summary>
        private void ShowTimeRecordingMessage()
        {
            TimeRecordingMessageOpen = !TimeRecordingMessageOpen;
        }
        /// <summary>
        /// Follows a ticket item's number to its ticket and then to that ticket's customer, and
        /// opens the customer data request screen for that customer. If any step finds nothing or
        /// throws, an alert says no customer was found.
        /// </summary>
        private async Task EditCustomerData(object args)
        {
            bool found = false;
            try
            {
                if (args is TimeRecordingTicketItem ticketItem)
                {
                    if (ticketItem?.TicketNumber > 0)
                    {
                        var tickets = await _ticketRepository.GetItemsByConditionAsync(x => x.TicketId == ticketItem.TicketNumber.ToString());

                        if (tickets?.Count > 0 && !string.IsNullOrEmpty(tickets[0].CustomerId))
                        {
                            var customer = await _customerRepository.GetItemAsync(tickets[0].CustomerId);

                            if (customer != null)
                            {
                                var newParameter = new UserRequest()
                                {
                                    Client = customer.Client,
                                    IsCustomerDataRecord = 1,
                                    CustomerId = customer.UUID,
                                    UserId = _settingsService.UserId
                                };
                                found = true;
                                await NavigationService.NavigateToAsync<UserRequestDetailsViewModel>(newParameter);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _loggingService.LogError(ex, true);
            }
            if (!found)
            {
                await DialogService.ShowAlertAsync(AppResources.err_NoCustomerForTimeRecordingTicket, AppResources.err_Title, AppResources.glo_Ok);
            }
        }
        /// <summary>
        /// Raises changes for the three ticket counts; call it after any change to TicketItems.
        /// </summary>
        void OnTicketItemsChange()
        {
            OnPropertyChanged(nameof(CountTicketsPrivate));
            OnPropertyChanged(nameof(CountTicketsGroup));
            OnPropertyChanged(nameof(CountTicketsMeals));
        }
        /// <summary>
        /// Counts items whose TicketType equals the given type, ignoring case, so "privat" counts
        /// as "Privat"; items without a type are skipped.
        /// </summary>
        int CountTickets(string ticketType) => TicketItems?.Count(x =>
            x.TicketType != null &&
            x.TicketType.Equals(ticketType, StringComparison.OrdinalIgnoreCase)) ?? 0;
    }
}
