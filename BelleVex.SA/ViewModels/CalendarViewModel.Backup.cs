/*
 * Builds the calendar screen's list of appointments from locally stored tickets, group assignments
 * and dispositions, and opens the matching ticket or group page when one is tapped. Every load
 * goes through LoadData, which lets only one load run at a time and sets the refresh, busy and
 * navigation flags around GetAppointmentsAsync. A reload works out the Sunday-to-Saturday week
 * around CurrentDate, syncs that range, then reads the repositories and rebuilds Appointments.
 * Moving by one day changes CurrentDate and reloads only when the new date falls outside the week
 * that was last synced.
 */
using BelleVex.SA.Helpers;
using BelleVex.SA.Models;
using BelleVex.SA.Services.Sync;
using BelleVex.SA.Services.Settings;
using BelleVex.SA.ViewModels.Base;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using BelleVex.SA.Localization;
using BelleVex.SA.Services.Store;
using System.Windows.Input;
using BelleVex.SA.Services.Logging;
using BelleVex.SA.Exceptions;
using BelleVex.SA.Common.Entities;
using System.Collections;

namespace BelleVex.SA.ViewModels
{
    public class CalendarViewModel_Backup : ViewModelBase
    {
        private readonly TicketRepository _ticketRepository;
        private readonly GroupAssignmentRepository _groupAssignmentRepository;
        private readonly DispositionRepository _dispositionRepository;
        private readonly ISyncService _syncService;
        private readonly ILoggingService _loggingService;
        private readonly ISettingsService _settingsService;
        private bool _isRefreshing;
        private DateTime _currentDate;
        private Appointment _selectedAppointment;
        private bool _selectedAppointmentVisible;
        private DateTime _maxDate;
        private DateTime _minDate;
        /// <summary>
        /// Lets only one LoadData run at a time; a second caller waits until the first has reset
        /// its flags and released.
        /// </summary>
        private readonly SemaphoreSlim _loadingSemaphore = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Runs EnsureCurrentDate checks one after another, so a queued check sees the CurrentStart
        /// and CurrentEnd written by the reload before it and does not reload the same week again.
        /// </summary>
        private readonly SemaphoreSlim _ensureCurrentDateSemaphore = new SemaphoreSlim(1, 1);
        private bool _loadingData;
        private bool _selectedAppointmentAllowNavigate;
        private bool _navigationEnabled = true;

        public ICommand AppearingCommand { get; private set; }
        public ICommand AppBarLeftButtonCommand { get; private set; }
        public ICommand AppBarRightButtonCommand { get; private set; }
        public ICommand ShowTicketButtonCommand { get; private set; }
        public ICommand NextDayCommand { get; private set; }
        public ICommand PreviousDayCommand { get; private set; }
        public ICommand HidePopupCommand { get; private set; }

        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set
            {
                _isRefreshing = value;
                OnPropertyChanged(nameof(IsRefreshing));
            }
        }

        public ObservableCollection<Appointment> Appointments { get; private set; }

        public DateTime CurrentDate
        {
            get { return _currentDate; }
            set
            {
                // Raises a change only when the value differs; the guard below also catches the
                // DateTime.MinValue that the field starts with.
                if (_currentDate != value)
                {
                    // do not set date before 2000
                    // ViewModel is initialized with DateTime.MinValue, which caused problems, because it tries to get the items before 01-Jan-0001
                    if (value < new DateTime(2000, 1, 1)) _currentDate = DateTime.Now;
                    else _currentDate = value;
                    OnPropertyChanged(nameof(CurrentDate));
                }
            }
        }

        /// <summary>
        /// Bounds of the week last synced, written only on reload; until then both are
        /// DateTime.MinValue, so the first EnsureCurrentDate always finds CurrentDate outside and
        /// reloads.
        /// </summary>
        public DateTime CurrentStart { get; private set; }
        public DateTime CurrentEnd { get; private set; }

        public Appointment SelectedAppointment
        {
            get { return _selectedAppointment; }
            set
            {
                _selectedAppointment = value;
                // Reads ItemType from the new value, so the setter expects a non-null appointment;
                // only ticket appointments set SelectedAppointmentAllowNavigate to true.
                SelectedAppointmentAllowNavigate = _selectedAppointment.ItemType == Appointment.AppointmentType.Ticket;
                OnPropertyChanged(nameof(SelectedAppointment));
            }
        }

        public bool SelectedAppointmentVisible
        {
            get { return _selectedAppointmentVisible; }
            set
            {
                _selectedAppointmentVisible = value;
                OnPropertyChanged(nameof(SelectedAppointmentVisible));
            }
        }

        public DateTime MaxDate
        {
            get { return _maxDate; }
            private set
            {
                _maxDate = value;
                OnPropertyChanged(nameof(MaxDate));
            }
        }

        public DateTime MinDate
        {
            get { return _minDate; }
            private set
            {
                _minDate = value;
                OnPropertyChanged(nameof(MinDate));
            }
        }

        public bool SelectedAppointmentAllowNavigate
        {
            get { return _selectedAppointmentAllowNavigate; }
            set
            {
                _selectedAppointmentAllowNavigate = value;
                OnPropertyChanged(nameof(SelectedAppointmentAllowNavigate));
            }
        }

        public bool NavigationEnabled
        {
            get { return _navigationEnabled; }
            set
            {
                _navigationEnabled = value;
                OnPropertyChanged(nameof(NavigationEnabled));
            }
        }

        /// <summary>
        /// Raised after a reload has rebuilt Appointments, even when syncing or reading failed and
        /// the list is partial or empty.
        /// </summary>
        public event EventHandler OnReloaded;

        public CalendarViewModel_Backup(TicketRepository ticketRepository, GroupAssignmentRepository groupAssignmentRepository, DispositionRepository dispositionRepository, ISyncService syncService, ISettingsService settingsService, ILoggingService loggingService)
        {
            _ticketRepository = ticketRepository;
            _groupAssignmentRepository = groupAssignmentRepository;
            _dispositionRepository = dispositionRepository;
            _syncService = syncService;
            _settingsService = settingsService;
            _loggingService = loggingService;

            // Appearing and the right app bar button both run a full reload, which includes
            // syncing.
            AppearingCommand = new Command(async () => await LoadData(true));
            AppBarLeftButtonCommand = new Command(async () => await NavigateBackAsync());
            AppBarRightButtonCommand = new Command(async () => await LoadData(true));
            NextDayCommand = new Command(async () => await ChangeDate(true));
            PreviousDayCommand = new Command(async () => await ChangeDate(false));
            // Only hides the popup; SelectedAppointment keeps its value.
            HidePopupCommand = new Command(() => { SelectedAppointmentVisible = false; });
            ShowTicketButtonCommand = new Command<object>(async (x) => await ShowTicket(x));
            Appointments = new ObservableCollection<Appointment>();
            CurrentDate = DateTime.Now;

            // Both directions start at TicketsDayRange and are overridden by app configuration.
            // int.TryParse writes 0 on failure, so a present but non-numeric value gives 0. With a
            // range of 30: a TicketDaysBack of "14" gives MinDate = now − 14 days, and "abc" gives
            // MinDate = now.
            int back = _settingsService.TicketsDayRange;
            int forward = _settingsService.TicketsDayRange;
            var daysBack = string.Empty;
            var daysForward = string.Empty;
            if (SettingsService.GetAppConfiguration(AppConfigurationKey.TicketDaysBack, out daysBack))
                int.TryParse(daysBack, out back);
            if (SettingsService.GetAppConfiguration(AppConfigurationKey.TicketDaysForward, out daysForward))
                int.TryParse(daysForward, out forward);
            // Computed once, at construction, from the clock at that moment; they do not move as
            // time passes.
            MaxDate = DateTime.Now.AddDays(forward);
            MinDate = DateTime.Now.AddDays(back * -1);
        }

        /// <summary>
        /// A ticket uuid takes precedence over a group assignment uuid, and appointments that are
        /// not tickets are ignored. The popup closes only when the record is found, and failures
        /// are logged rather than shown.
        /// </summary>
        private async Task ShowTicket(object item)
        {
            try
            {
                var a = item as Appointment;
                if (a != null && a.ItemType == Appointment.AppointmentType.Ticket)
                {
                    if (!string.IsNullOrEmpty(a.TicketUuid))
                    {
                        var ticket = await _ticketRepository.GetItemAsync(a.TicketUuid);
                        if (ticket != null)
                        {
                            // Narrows the ticket's current times to the tapped day before the
                            // details page receives the ticket.
                            SetCurrentTimes(ticket, a.StartDate);
                            SelectedAppointmentVisible = false;
                            await NavigationService.NavigateToAsync<TicketDetailsViewModel>(ticket);
                        }
                    }
                    else if (!string.IsNullOrEmpty(a.GroupAssignmentUuid))
                    {
                        var groupAssignment = await _groupAssignmentRepository.GetItemAsync(a.GroupAssignmentUuid);
                        if (groupAssignment != null)
                        {
                            SelectedAppointmentVisible = false;
                            await NavigationService.NavigateToAsync<GroupTicketsViewModel>(groupAssignment);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _loggingService.LogError(ex);
            }
        }

        /// <summary>
        /// Keeps the date entries whose day span covers startDate and uses the earliest start and
        /// latest end among them. Example: Mon 09–12 and Mon 14–17, tapped on Monday → 09 to 17.
        /// With no match the old values stay, but PropertiesUpdated still runs.
        /// </summary>
        private void SetCurrentTimes(Ticket ticket, DateTime startDate)
        {
            if (ticket.Dates != null && ticket.Dates.Count > 0)
            {
                var availableDates = ticket.Dates.Where(d => d.Start.HasValue && d.End.HasValue && d.Start.Value.Date <= startDate.Date && d.End.Value.Date >= startDate.Date);
                if (availableDates != null && availableDates.Count() > 0)
                {
                    ticket.CurrentStart = availableDates.Min(x => x.Start).Value;
                    ticket.CurrentEnd = availableDates.Max(x => x.End).Value;
                }

                ticket.PropertiesUpdated();
            }
        }

        private async Task NavigateBackAsync()
        {
            await NavigationService.NavigateBackAsync();
        }

        private async Task LoadData(bool refresh)
        {
            // The flags are set only after the semaphore is acquired, and the finally block resets
            // them before releasing, so a queued call never sees flags left by the running one.
            await _loadingSemaphore.WaitAsync();
            NavigationEnabled = false;

            // Every call in this class passes true, so IsRefreshing is the flag that is normally
            // shown.
            if (refresh) IsRefreshing = true;
            else IsBusy = true;

            try
            {
                if (!_loadingData)
                {
                    _loadingData = true;
                    await GetAppointmentsAsync(refresh);
                }
            }
            finally
            {
                IsRefreshing = false;
                IsBusy = false;
                NavigationEnabled = true;
                _loadingData = false;
                _loadingSemaphore.Release();
            }
        }

        private async Task GetAppointmentsAsync(bool reload)
        {
            IList<Ticket> availableTickets = null;
            IList<GroupAssignment> groupAssignments = null;
            IList<Disposition> disposition = null;
            // Cleared before anything is fetched, so a failure below leaves the list empty or
            // partly filled rather than stale.
            Appointments.Clear();
            try
            {
                if (reload)
                {
                    // DayOfWeek counts Sunday as 0. For a Wednesday (3), start = date − 3 (Sunday)
                    // and end = date + 3 (Saturday). Both keep CurrentDate's time of day, which
                    // ChangeDate's whole-day steps also keep, so the range check in
                    // EnsureCurrentDate stays consistent.
                    int day = (int)CurrentDate.DayOfWeek;
                    CurrentStart = day <= 0 ? CurrentDate : CurrentDate.AddDays(day * -1);
                    CurrentEnd = day >= 6 ? CurrentDate : CurrentDate.AddDays(6 - day);
                    List<Result> syncResults = new List<Result>();
                    // The three syncs run one after another and all of them run even if one fails.
                    // Only the first failure is reported, and loading then continues from local
                    // data.
                    syncResults.Add(await _syncService.SyncTicketsAsync(CurrentStart, CurrentEnd));
                    syncResults.Add(await _syncService.SyncGroupAssignmentsAsync(CurrentStart, CurrentEnd));
                    syncResults.Add(await _syncService.SyncDispositionsAsync(CurrentStart, CurrentEnd));

                    var error = syncResults.FirstOrDefault(x => !x.Success);
                    if (error != null)
                    {
                        await DialogService.ShowAlertAsync(string.Format(AppResources.err_SyncError, error.Message),
                            AppResources.err_Title, AppResources.glo_Ok);
                    }
                }
                else
                {
                    await _syncService.EnsureCurrentTickets();
                }

                // The two flags choose the query. With showTicket and hide, only private tickets
                // are read. With showTicket and not hide, private or group tickets are read.
                // Without showTicket, private tickets are read plus all group assignments as
                // separate entries.
                _settingsService.GetAppConfiguration(AppConfigurationKey.ShowGroupTicketsInsteadOfGroups, out bool showTicket);
                _settingsService.GetAppConfiguration(AppConfigurationKey.HideGroupTicketsInCalendar, out bool hide);
                //fill ticket with group tickets
                if (showTicket)
                {
                    if (hide)
                    {
                        // Comparing DeletedAt with default(DateTime?) keeps only records whose
                        // deletion time is null.
                        availableTickets = await _ticketRepository.GetItemsByConditionAsync(x => x.IsPrivate > 0 && x.DeletedAt == default(DateTime?));
                    }
                    else
                    {
                        availableTickets = await _ticketRepository.GetItemsByConditionAsync(x => (x.IsPrivate > 0
                    || x.IsGroup > 0) && x.DeletedAt == default(DateTime?));
                    }
                }
                else
                {
                    availableTickets = await _ticketRepository.GetItemsByConditionAsync(x => x.IsPrivate > 0 && x.DeletedAt == default(DateTime?));
                    groupAssignments = await _groupAssignmentRepository.GetItemsAsync();
                }

                // Rough dispositions that are not deleted are read in every branch.
                disposition = await _dispositionRepository.GetItemsByConditionAsync(x => x.IsRoughDispo > 0 && x.DeletedAt == default(DateTime?));
            }
            catch (ConnectionException e)
            {
                _loggingService.LogInfo(e.Message);
            }
            catch (Exception ex)
            {
                _loggingService.LogError(ex);
            }

            if (availableTickets?.Count > 0)
            {
                foreach (var t in availableTickets)
                {
                    if (t.Dates?.Count > 0)
                    {
                        foreach (Date d in t.Dates)
                        {
                            // Only dates whose instructor matches the user id exactly, case
                            // included, become appointments; a ticket with several matching dates
                            // yields one appointment for each.
                            if (d.InstructorId != null && d.InstructorId.Equals(_settingsService.UserId, StringComparison.InvariantCulture))
                            {
                                Appointments.Add(new Appointment(t, d, _settingsService.UserId));
                            }
                        }
                    }
                }
            }
            if (groupAssignments?.Count > 0)
            {
                foreach (var g in groupAssignments)
                {

                    // Group assignments and dispositions are added without filtering by user or
                    // date.
                    Appointments.Add(new Appointment(g));

                }
            }
            if (disposition?.Count > 0)
            {
                foreach (var d in disposition)
                {
                    Appointments.Add(new BelleVex.SA.Models.Appointment(d));
                }
            }
            // Raised only on reload, never on the EnsureCurrentTickets path.
            if (reload)
            {
                OnReloaded?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Moves one day and leaves the reload decision to EnsureCurrentDate. Example: from
        /// Saturday, next gives Sunday, which is past CurrentEnd, so the following week is synced.
        /// </summary>
        private async Task ChangeDate(bool next)
        {
            CurrentDate = next ? CurrentDate.AddDays(1) : CurrentDate.AddDays(-1);

            await EnsureCurrentDate();
        }

        public async Task EnsureCurrentDate()
        {
            try
            {
                await _ensureCurrentDateSemaphore.WaitAsync();
                // A date inside the loaded week needs no sync, because Appointments already holds
                // that week.
                if (CurrentDate < CurrentStart || CurrentDate > CurrentEnd)
                {
                    await LoadData(true);
                }
            }
            finally
            {
                _ensureCurrentDateSemaphore.Release();
            }
        }
    }
}
