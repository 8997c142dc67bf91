/*
 * Loads one day's work for the current user and shows it in observable collections bound to the
 * view: private tickets, group tickets and, unless the app configuration says otherwise, group
 * assignments. The appearing, refresh and day-change commands all go through LoadData. LoadData
 * runs the ticket load and then the assignment load under one guard flag, and sets the busy or
 * refreshing indicators for the duration. Each load syncs from the server when a refresh is asked
 * for or the current date lies outside the stored sync window. On a connection error it falls back
 * to the local repository, then narrows the data to the current date. GoCommand opens ticket
 * details or group tickets, depending on the tapped item.
 */
using BelleVex.SA.Common.Entities;
using BelleVex.SA.Exceptions;
using BelleVex.SA.Helpers;
using BelleVex.SA.Localization;
using BelleVex.SA.Services.Logging;
using BelleVex.SA.Services.Settings;
using BelleVex.SA.Services.Store;
using BelleVex.SA.Services.Sync;
using BelleVex.SA.ViewModels.Base;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace BelleVex.SA.ViewModels
{
    public class TicketsViewModel : ViewModelBase
    {
        #region Fields

        private readonly TicketRepository _ticketRepository;
        private readonly GroupAssignmentRepository _groupAssignmentRepository;
        private readonly ISyncService _syncService;
        private readonly ILoggingService _loggingService;
        private readonly ISettingsService _settingsService;

        private bool _isRefreshing;
        private GroupAssignment _selectedGroupAssignment;
        private DateTime _currentDate;
        /// <summary>
        /// Read once from the app configuration in the constructor. When true, group assignments
        /// are not loaded at all, and the group ticket list takes the place of the group list.
        /// </summary>
        private bool _showGroupTicketsInsteadOfGroups;
        private bool _showGroupList;
        private bool _showGroupTicketList;

        /// <summary>
        /// Guard held for the whole of LoadData, so that an overlapping command returns at once.
        /// Without it, two loads could interleave their Clear and Add calls on the same
        /// collections.
        /// </summary>
        private bool _loadingData;

        #endregion Fields

        #region Commands

        public ICommand RefreshCommand { get; private set; }

        public ICommand AppearingCommand { get; private set; }

        public ICommand AppBarLeftButtonCommand { get; private set; }

        public ICommand GoCommand { get; private set; }

        public ICommand NextDayCommand { get; private set; }

        public ICommand PreviousDayCommand { get; private set; }

        #endregion Commands

        #region Properties

        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set
            {
                _isRefreshing = value;
                OnPropertyChanged("IsRefreshing");
            }
        }

        public DateTime CurrentDate
        {
            get => _currentDate;
            private set
            {
                _currentDate = value;
                OnPropertyChanged(nameof(CurrentDate));
            }
        }

        public string CurrentUserId { get; set; }

        public GroupAssignment SelectedGroupAssignment
        {
            get => _selectedGroupAssignment;
            set
            {
                _selectedGroupAssignment = value;
                OnPropertyChanged(nameof(SelectedGroupAssignment));
            }
        }

        public bool ShowGroupTicketsInsteadOfGroups
        {
            get => _showGroupTicketsInsteadOfGroups;
            private set
            {
                _showGroupTicketsInsteadOfGroups = value;
                OnPropertyChanged(nameof(ShowGroupTicketsInsteadOfGroups));
            }
        }

        public bool ShowGroupList
        {
            get => _showGroupList;
            private set
            {
                _showGroupList = value;
                OnPropertyChanged(nameof(ShowGroupList));
            }
        }

        public bool ShowGroupTicketList
        {
            get => _showGroupTicketList;
            private set
            {
                _showGroupTicketList = value;
                OnPropertyChanged(nameof(ShowGroupTicketList));
            }
        }

        /// <summary>
        /// Hides the base property so that every set also recomputes list visibility. The group
        /// list shows only when the view model is idle and the config flag is off; the ticket list
        /// shows in every other case. For example, IsBusy true gives ShowGroupList false and
        /// ShowGroupTicketList true. Both flags stay false until IsBusy is first set.
        /// </summary>
        public new bool IsBusy
        {
            get => base.IsBusy;
            set
            {
                base.IsBusy = value;
                ShowGroupList = !base.IsBusy && !ShowGroupTicketsInsteadOfGroups;
                ShowGroupTicketList = !ShowGroupList;
            }
        }

        public ObservableCollection<Ticket> PrivateTickets { get; private set; }
        public ObservableCollection<Ticket> GroupTickets { get; private set; }

        public ObservableCollection<GroupAssignment> GroupAssignments { get; private set; }

        #endregion Properties

        public TicketsViewModel(TicketRepository ticketRepository,
            GroupAssignmentRepository groupAssignmentRepository,
            ISyncService syncService, ISettingsService settingsService,
            ILoggingService loggingService)
        {
            _ticketRepository = ticketRepository;
            _groupAssignmentRepository = groupAssignmentRepository;
            _syncService = syncService;
            _settingsService = settingsService;
            _loggingService = loggingService;

            // Refresh always forces a server sync. Appearing and the day buttons sync only when
            // the date leaves the stored sync window.
            RefreshCommand = new Command(async () => await LoadData(true));
            AppearingCommand = new Command(async () => await LoadData(false));
            AppBarLeftButtonCommand = new Command(async () => await NavigateBackAsync());
            NextDayCommand = new Command(async () => await ChangeDate(true));
            PreviousDayCommand = new Command(async () => await ChangeDate(false));
            GoCommand = new Command<object>(async (c) => await GoAsync(c));

            PrivateTickets = new ObservableCollection<Ticket>();
            GroupTickets = new ObservableCollection<Ticket>();
            GroupAssignments = new ObservableCollection<GroupAssignment>();

            // The value is applied only when the key is found; otherwise the flag keeps its
            // default of false.
            if (_settingsService.GetAppConfiguration(AppConfigurationKey.ShowGroupTicketsInsteadOfGroups, out bool show))
            {
                ShowGroupTicketsInsteadOfGroups = show;
            }

            CurrentUserId = _settingsService.UserId;
            // Kept as a date with no time part, so the comparisons against d.Start.Value.Date and
            // x.Date.Value.Date match whole days.
            CurrentDate = DateTime.Now.Date;
        }

        #region Methods

        /// <summary>
        /// Navigation data is not used; loading starts from AppearingCommand instead.
        /// </summary>
        public override async Task InitializeAsync(object navigationData)
        {
        }

        private async Task ChangeDate(bool next)
        {
            // Moves one calendar day and reloads without forcing a sync, so a server call happens
            // only if the new day falls outside the stored window.
            CurrentDate = next ? CurrentDate.AddDays(1).Date : CurrentDate.AddDays(-1).Date;
            await LoadData(false);
        }

        private async Task GoAsync(object parameter)
        {
            if (parameter is Ticket item)
            {
                await NavigationService.NavigateToAsync<TicketDetailsViewModel>(item);
            }
            else if (parameter is GroupAssignment group)
            {
                await NavigationService.NavigateToAsync<GroupTicketsViewModel>(group);
            }
        }

        private async Task NavigateBackAsync()
        {
            await NavigationService.NavigateBackAsync();
        }

        /// <summary>
        /// The refresh argument decides which indicator is shown and whether a sync is forced. The
        /// finally block resets every indicator and the guard.
        /// </summary>
        private async Task LoadData(bool refresh)
        {
            // A load already running keeps its guard and indicators: this call does nothing.
            if (_loadingData)
            {
                return;
            }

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
                    // Set before the first await, so a second call that arrives while the loads
                    // are awaited sees the flag and returns.
                    _loadingData = true;
                    await GetPrivateTicketsAsync(refresh);
                    await GetGroupAssignmentsAsync(refresh);
                }
            }
            finally
            {
                // Both indicators are cleared whichever one was set. The guard is released even if
                // a load throws, so later commands are not blocked.
                IsRefreshing = false;
                IsBusy = false;
                _loadingData = false;
            }
        }

        private async Task GetPrivateTicketsAsync(bool reload)
        {
            IList<Ticket> items = null;
            // A null stored bound converts to DateTime.MinValue. With no stored window, any date
            // is then later than syncEnd, and the load syncs.
            var syncStart = Convert.ToDateTime(_settingsService.TicketsSyncStart);
            var syncEnd = Convert.ToDateTime(_settingsService.TicketsSyncEnd);
            // The sync range is centred on the current date. With a range of 3, it runs from three
            // days before to three days after, seven days in all.
            var tempStart = CurrentDate.AddDays(_settingsService.TicketsDayRange * -1);
            var tempEnd = CurrentDate.AddDays(_settingsService.TicketsDayRange);

            // Cleared before any await, so the view shows empty lists while the load runs, and
            // also after a failure.
            PrivateTickets.Clear();
            GroupTickets.Clear();

            try
            {
                if (!reload && (CurrentDate < syncStart || CurrentDate > syncEnd))
                {
                    reload = true;
                }

                if (reload)
                {
                    // A failed sync shows an alert but does not stop the method; the local data is
                    // still read below.
                    var result = await _syncService.SyncTicketsAsync(tempStart, tempEnd, true);
                    if (!result.Success)
                    {
                        await DialogService.ShowAlertAsync(
                            string.Format(AppResources.err_SyncError, result.Message),
                            AppResources.err_Title,
                            AppResources.glo_Ok
                        );
                    }
                }

                items = await _ticketRepository.GetItemsByConditionAsync(
                    x => (x.IsPrivate > 0 || x.IsGroup > 0) && x.DeletedAt == null, true
                );
            }
            catch (ConnectionException cex)
            {
                _loggingService.LogInfo(cex.Message, true);
                // This fallback read applies no private, group or deletion condition. Only the
                // date and instructor filter and the private/group branch below narrow it.
                items = await _ticketRepository.GetItemsAsync(true);
            }
            catch (Exception ex)
            {
                // Any other error leaves items null, so both ticket lists stay empty.
                _loggingService.LogError(ex, true);
            }

            try
            {
                // Tickets read after a failed connection are filtered the same way.
                if (items?.Count > 0)
                {
                    // Keeps a ticket when at least one of its date entries covers the current
                    // calendar day and names the current user as instructor, compared
                    // case-insensitively. An entry from Monday 22:00 to Tuesday 01:00 matches on
                    // both days.
                    items = items.Where(
                        x => x.Dates.Any(d =>
                            d.Start != null && d.End != null &&
                            d.Start.Value.Date <= CurrentDate && d.End.Value.Date >= CurrentDate &&
                            d.InstructorId != null && d.InstructorId.Equals(CurrentUserId, StringComparison.OrdinalIgnoreCase)
                        )
                    ).ToList();
                }

                // Setting the time and date for a day the list have to be displayed for
                // Used for sorting and then displaying the list
                if (items?.Count > 0)
                {
                    foreach (var item in items)
                    {
                        SetCurrentTimes(item);
                    }

                    // Sorted by the CurrentStart that SetCurrentTimes has just set. A ticket
                    // flagged as both private and group goes only to PrivateTickets.
                    foreach (var item in items.OrderBy(x => x.CurrentStart))
                    {
                        if (item.IsPrivate > 0)
                        {
                            PrivateTickets.Add(item);
                        }
                        else if (item.IsGroup > 0)
                        {
                            GroupTickets.Add(item);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _loggingService.LogError(ex, true);
            }
        }

        /// <summary>
        /// Follows the same sync-or-fallback pattern as the ticket load, but uses the assignment
        /// sync window and the same day range. It does nothing beyond clearing the list when group
        /// tickets replace groups.
        /// </summary>
        private async Task GetGroupAssignmentsAsync(bool reload)
        {
            IList<GroupAssignment> items = null;
            var syncStart = Convert.ToDateTime(_settingsService.GroupAssignmentsSyncStart);
            var syncEnd = Convert.ToDateTime(_settingsService.GroupAssignmentsSyncEnd);
            var tempStart = CurrentDate.AddDays(_settingsService.TicketsDayRange * -1);
            var tempEnd = CurrentDate.AddDays(_settingsService.TicketsDayRange);

            GroupAssignments.Clear();

            // Not needed if merged and faked ones are used
            if (!ShowGroupTicketsInsteadOfGroups)
            {
                try
                {
                    if (!reload && (CurrentDate < syncStart || CurrentDate > syncEnd))
                    {
                        reload = true;
                    }

                    if (reload)
                    {
                        var result = await _syncService.SyncGroupAssignmentsAsync(tempStart, tempEnd, true);
                        if (!result.Success)
                        {
                            await DialogService.ShowAlertAsync(
                                string.Format(AppResources.err_SyncError, result.Message),
                                AppResources.err_Title,
                                AppResources.glo_Ok
                            );
                        }
                    }

                    // The repository read is not filtered; the narrowing to the current date
                    // happens below.
                    items = await _groupAssignmentRepository.GetItemsAsync();
                }
                catch (ConnectionException cex)
                {
                    _loggingService.LogInfo(cex.Message, true);
                    items = await _groupAssignmentRepository.GetItemsAsync();
                }
                catch (Exception ex)
                {
                    _loggingService.LogError(ex, true);
                }

                // Assignments read after a failed connection are shown the same way.
                if (items != null && items.Count > 0)
                {
                    // An assignment is kept only when its date falls on exactly the current
                    // calendar day. Assignments with no date are dropped.
                    items = items.Where(x => x.Date.HasValue && (x.Date.Value.Date == CurrentDate))?.ToList();
                }

                if (items != null && items.Count > 0)
                {
                    // Duplicates are removed by UUID. Because the items are walked in TimeStart
                    // order, the earliest-starting copy is the one kept.
                    foreach (var item in items.OrderBy(x => x.TimeStart))
                    {
                        if (!GroupAssignments.Any(x => x.UUID == item.UUID))
                        {
                            GroupAssignments.Add(item);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the ticket's displayed times for the current day. CurrentStart becomes the earliest
        /// start, and CurrentEnd the latest end, among the entries that cover that day. Entries at
        /// 08:00–10:00 and 14:00–16:00 on the same day give 08:00–16:00.
        /// </summary>
        private void SetCurrentTimes(Ticket ticket)
        {
            if (ticket.Dates != null && ticket.Dates.Count > 0)
            {
                // We set times and dates according to the current day
                var dates = ticket.Dates.Where(
                    d => d.Start != null && d.End != null &&
                    d.Start.Value.Date <= CurrentDate && d.End.Value.Date >= CurrentDate
                );
                if (dates != null && dates.Count() > 0)
                {
                    // Value is safe here, because the filter above admits only entries with both
                    // Start and End set.
                    ticket.CurrentStart = dates.Min(x => x.Start).Value;
                    ticket.CurrentEnd = dates.Max(x => x.End).Value;
                }

                // Called even when no entry covers the day. In that case CurrentStart and
                // CurrentEnd keep their earlier values.
                ticket.PropertiesUpdated();
            }
        }

        #endregion Methods
    }
}
