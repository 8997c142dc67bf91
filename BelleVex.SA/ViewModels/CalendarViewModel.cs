/*
 * Backs a calendar screen by gathering the current user's appointments from locally stored
 * tickets, group assignments and dispositions into one observable list, with an optional server
 * sync first. View commands drive it. Appearing and the right app-bar button call LoadData, which
 * lets one load run at a time and hands off to GetAppointmentsAsync. That method clears the list,
 * syncs or checks tickets, reads two app configuration switches to choose which tickets and group
 * assignments to include, and refills the list. The day commands shift CurrentDate, and ShowTicket
 * opens the matching details page for a tapped appointment.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using BelleVex.SA.Common.Entities;
using BelleVex.SA.Exceptions;
using BelleVex.SA.Helpers;
using BelleVex.SA.Localization;
using BelleVex.SA.Models;
using BelleVex.SA.Services.Logging;
using BelleVex.SA.Services.Settings;
using BelleVex.SA.Services.Store;
using BelleVex.SA.Services.Sync;
using BelleVex.SA.ViewModels.Base;
using Xamarin.Forms;

namespace BelleVex.SA.ViewModels
{
    public class CalendarViewModel : ViewModelBase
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
        /// Set only while GetAppointmentsAsync runs inside LoadData, and reset in LoadData's
        /// finally block.
        /// </summary>
        private bool _loadingData;
        private bool _selectedAppointmentAllowNavigate;
        /// <summary>
        /// Holds LoadData to one caller at a time, so a second appearing or refresh waits for the
        /// first load to release it.
        /// </summary>
        private readonly SemaphoreSlim _loadingSemaphore = new SemaphoreSlim(1, 1);

        public ICommand AppearingCommand { get; private set; }
        public ICommand AppBarLeftButtonCommand { get; private set; }
        public ICommand AppBarRightButtonCommand { get; private set; }
        public ICommand ShowTicketButtonCommand { get; private set; }
        public ICommand NextDayCommand { get; private set; }
        public ICommand PreviousDayCommand { get; private set; }
        public ICommand HidePopupCommand { get; private set; }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                _isRefreshing = value;
                OnPropertyChanged(nameof(IsRefreshing));
            }
        }

        /// <summary>
        /// Assigned once in the constructor and then cleared and refilled in place, so views bound
        /// to this instance keep working across reloads.
        /// </summary>
        public ObservableCollection<Appointment> Appointments { get; private set; }

        public DateTime CurrentDate
        {
            get => _currentDate;
            set
            {
                // Setting the same value raises no change notification.
                if (_currentDate == value) return;
                // Any date before 1 January 2000, such as DateTime.MinValue, is replaced by the
                // current time, and the notification reports that replacement.
                if (value < new DateTime(2000, 1, 1))
                {
                    _currentDate = DateTime.Now;
                }
                else
                {
                    _currentDate = value;
                }
                OnPropertyChanged(nameof(CurrentDate));
            }
        }

        public Appointment SelectedAppointment
        {
            get => _selectedAppointment;
            set
            {
                _selectedAppointment = value;
                // Only Ticket appointments allow navigation. A null selection gives null from the
                // ?. operator, which is not equal to Ticket, so the flag becomes false.
                SelectedAppointmentAllowNavigate = _selectedAppointment?.ItemType == Appointment.AppointmentType.Ticket;
                OnPropertyChanged(nameof(SelectedAppointment));
            }
        }

        public bool SelectedAppointmentVisible
        {
            get => _selectedAppointmentVisible;
            set
            {
                _selectedAppointmentVisible = value;
                OnPropertyChanged(nameof(SelectedAppointmentVisible));
            }
        }

        /// <summary>
        /// Set once in the constructor. With a TicketsDayRange of 14, MaxDate is now plus 14 days
        /// and MinDate is now minus 14 days. This is the same window the sync uses.
        /// </summary>
        public DateTime MaxDate
        {
            get => _maxDate;
            private set
            {
                _maxDate = value;
                OnPropertyChanged(nameof(MaxDate));
            }
        }

        public DateTime MinDate
        {
            get => _minDate;
            private set
            {
                _minDate = value;
                OnPropertyChanged(nameof(MinDate));
            }
        }

        public bool SelectedAppointmentAllowNavigate
        {
            get => _selectedAppointmentAllowNavigate;
            set
            {
                _selectedAppointmentAllowNavigate = value;
                OnPropertyChanged(nameof(SelectedAppointmentAllowNavigate));
            }
        }

        /// <summary>
        /// Raised only after a load that synced with the server finishes without an exception.
        /// </summary>
        public event EventHandler OnReloaded;

        public CalendarViewModel(TicketRepository ticketRepository, GroupAssignmentRepository groupAssignmentRepository,
            DispositionRepository dispositionRepository, ISyncService syncService, ISettingsService settingsService, ILoggingService loggingService)
        {
            _ticketRepository = ticketRepository;
            _groupAssignmentRepository = groupAssignmentRepository;
            _dispositionRepository = dispositionRepository;
            _syncService = syncService;
            _settingsService = settingsService;
            _loggingService = loggingService;
            // Both this command and the right app-bar button pass true, so each one runs a full
            // sync rather than EnsureCurrentTickets.
            AppearingCommand = new Command(async () => await LoadData(true));
            AppBarLeftButtonCommand = new Command(async () => await NavigateBackAsync());
            AppBarRightButtonCommand = new Command(async () => await LoadData(true));
            NextDayCommand = new Command(() => { ChangeDate(true); });
            PreviousDayCommand = new Command(() => { ChangeDate(false); });
            HidePopupCommand = new Command(() => { SelectedAppointmentVisible = false; });
            // The command parameter is passed through unchanged. ShowTicket ignores it unless it
            // is an Appointment.
            ShowTicketButtonCommand = new Command(async x => await ShowTicket(x));
            Appointments = new ObservableCollection<Appointment>();
            CurrentDate = DateTime.Now;
            MaxDate = DateTime.Now.AddDays(_settingsService.TicketsDayRange);
            MinDate = DateTime.Now.AddDays(_settingsService.TicketsDayRange * -1);
        }

        /// <summary>
        /// Only Ticket-type appointments pass the first check. The group assignment branch
        /// therefore runs only for a Ticket-type appointment with no TicketUuid. If the record is
        /// not found, nothing happens and the popup stays open. Exceptions are logged and not
        /// rethrown.
        /// </summary>
        private async Task ShowTicket(object item)
        {
            try
            {
                if (item is Appointment app)
                {
                    if (app.ItemType != Appointment.AppointmentType.Ticket) return;
                    if (!string.IsNullOrEmpty(app.TicketUuid))
                    {
                        var ticket = await _ticketRepository.GetItemAsync(app.TicketUuid);
                        if (ticket != null)
                        {
                            // Narrows the ticket's current start and end to the tapped day before
                            // the details page receives the ticket.
                            SetCurrentTimes(ticket, app.StartDate);
                            SelectedAppointmentVisible = false;
                            await NavigationService.NavigateToAsync<TicketDetailsViewModel>(ticket);
                        }
                    }
                    else if (!string.IsNullOrEmpty(app.GroupAssignmentUuid))
                    {
                        var assignment = await _groupAssignmentRepository.GetItemAsync(app.GroupAssignmentUuid);
                        if (assignment != null)
                        {
                            SelectedAppointmentVisible = false;
                            await NavigationService.NavigateToAsync<GroupTicketsViewModel>(assignment);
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
        /// Among dates that have both a start and an end and cover the day of startDate, takes the
        /// earliest start and the latest end. For example, 09:00–12:00 and 13:00–17:00 on the
        /// tapped day give CurrentStart 09:00 and CurrentEnd 17:00. If no date matches, the current
        /// times stay unchanged, but PropertiesUpdated is still called.
        /// </summary>
        private void SetCurrentTimes(Ticket ticket, DateTime startDate)
        {
            if (ticket.Dates != null && ticket.Dates.Count > 0)
            {
                // Compares dates only, so a multi-day date range matches each day it spans.
                var dates = ticket.Dates.Where(d => d.Start.HasValue && d.End.HasValue && (d.Start.Value.Date <= startDate.Date && d.End.Value.Date >= startDate.Date));
                if (dates != null && dates.Count() > 0)
                {
                    ticket.CurrentStart = dates.Min(x => x.Start).Value;
                    ticket.CurrentEnd = dates.Max(x => x.End).Value;
                }
                ticket.PropertiesUpdated();
            }
        }

        private async Task NavigateBackAsync()
        {
            await NavigationService.NavigateBackAsync();
        }

        /// <summary>
        /// The refresh argument chooses which indicator is shown, IsRefreshing or IsBusy. The
        /// finally block clears both and releases the semaphore even if the load throws, so later
        /// loads are not blocked.
        /// </summary>
        private async Task LoadData(bool refresh)
        {
            await _loadingSemaphore.WaitAsync();
            if (refresh)
            {
                IsRefreshing = true;
            }
            else
            {
                IsBusy = true;
            }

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
                _loadingData = false;
                _loadingSemaphore.Release();
            }
        }

        private async Task GetAppointmentsAsync(bool reload)
        {
            IList<Ticket> tickets = null;
            IList<GroupAssignment> groupAssignments = null;
            IList<Disposition> dispositions = null;
            var results = new List<Result>();

            // The list is cleared before anything loads. An exception partway through leaves it
            // empty or partly filled.
            Appointments.Clear();
            try
            {
                // Syncs the three sources one after another over now plus or minus
                // TicketsDayRange. A sync that returns a failed result does not stop the next
                // sync.
                if (reload)
                {
                    var startDate = DateTime.Now.AddDays(_settingsService.TicketsDayRange * -1);
                    var endDate = DateTime.Now.AddDays(_settingsService.TicketsDayRange);

                    results.Add(await _syncService.SyncTicketsAsync(startDate, endDate));
                    results.Add(await _syncService.SyncGroupAssignmentsAsync(startDate, endDate));
                    results.Add(await _syncService.SyncDispositionsAsync(startDate, endDate));
                    
                    // Only the first failure is shown. Loading from the local store continues
                    // after the alert.
                    var firstError = results.FirstOrDefault(x => !x.Success);
                    if (firstError != null)
                    {
                        await DialogService.ShowAlertAsync(string.Format(AppResources.err_SyncError, firstError.Message), AppResources.err_Title, AppResources.glo_Ok);
                    }
                }
                else
                {
                    await _syncService.EnsureCurrentTickets();
                }
                
                // Both switches are read fresh on each load, so a configuration change takes
                // effect on the next refresh.
                _settingsService.GetAppConfiguration(AppConfigurationKey.ShowGroupTicketsInsteadOfGroups, out bool showGroupTicketInsteadOfGroup);
                _settingsService.GetAppConfiguration(AppConfigurationKey.HideGroupTicketsInCalendar, out bool hideGroupTicketsInCalendar);

                // When group tickets replace groups, groupAssignments stays null and no group
                // assignment appointments are added. When HideGroupTicketsInCalendar is also set,
                // only private tickets remain.
                if (showGroupTicketInsteadOfGroup)
                {
                    if (hideGroupTicketsInCalendar)
                    {
                        tickets = await _ticketRepository.GetItemsByConditionAsync(x => x.IsPrivate > 0 && x.DeletedAt == null, true);
                    }
                    else
                    {
                        // Group tickets show beside the private ones.
                        tickets = await _ticketRepository.GetItemsByConditionAsync(x => (x.IsPrivate > 0 || x.IsGroup > 0) && x.DeletedAt == null, true);
                    }
                    
                }
                else
                {
                    // Without the switch, only private tickets are loaded, together with every
                    // stored group assignment.
                    tickets = await _ticketRepository.GetItemsByConditionAsync(x => x.IsPrivate > 0 && x.DeletedAt == null, true);
                    groupAssignments = await _groupAssignmentRepository.GetItemsAsync();
                }
                
                // Rough dispositions and deleted ones are excluded.
                dispositions = await _dispositionRepository.GetItemsByConditionAsync(x => !(x.IsRoughDispo > 0) && x.DeletedAt == null);

                if (tickets?.Count > 0)
                {
                    foreach (var item in tickets)
                    {
                        if (item.Dates?.Count > 0)
                        {
                            foreach (var date in item.Dates)
                            {
                                // One appointment is created per ticket date whose InstructorId
                                // equals the current UserId under a case-sensitive invariant
                                // comparison. A ticket with three such dates yields three
                                // appointments. A date with a null InstructorId is skipped.
                                if (date.InstructorId != null && date.InstructorId.Equals(_settingsService.UserId, StringComparison.InvariantCulture))
                                {
                                    Appointments.Add(new Appointment(item, date, _settingsService.UserId));
                                }
                            }
                        }
                    }
                }

                if (groupAssignments?.Count > 0)
                {
                    foreach (var item in groupAssignments)
                    {
                        // Group assignments and dispositions are added without filtering by user
                        // or date.
                        Appointments.Add(new Appointment(item));
                    }
                }

                if (dispositions != null && dispositions.Count > 0)
                {
                    foreach (var item in dispositions)
                    {
                        Appointments.Add(new Appointment(item));
                    }
                }

                if (reload)
                {
                    // This point is reached only when no exception occurred, so listeners never
                    // see a reload that failed partway.
                    OnReloaded?.Invoke(this, EventArgs.Empty);
                }
            }
            catch (ConnectionException e)
            {
                // A ConnectionException is logged at info level. Other exceptions are logged as
                // errors. Both are swallowed, so LoadData's finally block still resets the flags.
                _loggingService.LogInfo(e.Message);
            }
            catch (Exception e)
            {
                _loggingService.LogError(e);
            }
        }

        private void ChangeDate(bool next)
        {
            // Moves by exactly one day through the CurrentDate setter, which raises the change
            // notification.
            CurrentDate = next ? CurrentDate.AddDays(1) : CurrentDate.AddDays(-1);
        }
    }
}
