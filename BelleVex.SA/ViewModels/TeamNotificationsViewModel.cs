/*
 * Lists team notifications newest first: each load runs a silent team-notification sync, then
 * reads the local repository and adds the results on the main thread, skipping repeated UUIDs. The
 * refresh and appearing commands and Refresh all share LoadData, which differs only in whether
 * IsRefreshing or IsBusy is shown. _loadingData stops loads from overlapping. A list passed as
 * navigation data replaces the shown rows, and choosing a notification clears the list and opens
 * TeamNotificationDetailsViewModel with it.
 */
using BelleVex.SA.Common.Entities;
using BelleVex.SA.Exceptions;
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
using Telerik.XamarinForms.DataControls.ListView;
using Xamarin.Forms;

namespace BelleVex.SA.ViewModels
{
    public class TeamNotificationsViewModel : ViewModelBase
    {
        #region fields

        private readonly TeamNotificationRepository _teamNotificationRepository;
        private readonly ISyncService _syncService;
        private readonly ILoggingService _loggingService;
        private readonly ISettingsService _settingsService;

        private bool _isRefreshing;
        private bool _isSearching;
        private ObservableCollection<TeamNotification> _teamNotifications;
        private ObservableCollection<SortDescriptorBase> _sortDescriptors;
        private ObservableCollection<FilterDescriptorBase> _filterDescriptors;
        private bool _loadingData;

        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set
            {
                _isRefreshing = value;
                OnPropertyChanged("IsRefreshing");
            }
        }

        public ObservableCollection<TeamNotification> TeamNotifications
        {
            get { return _teamNotifications; }
            set
            {
                if (_teamNotifications != value)
                {
                    _teamNotifications = value;
                    OnPropertyChanged("TeamNotifications");
                }
            }
        }

        public ObservableCollection<SortDescriptorBase> SortDescriptors
        {
            get { return _sortDescriptors; }
            set
            {
                if (_sortDescriptors != value)
                {
                    _sortDescriptors = value;
                    OnPropertyChanged("SortDescriptors");
                }
            }
        }

        public ObservableCollection<FilterDescriptorBase> FilterDescriptors
        {
            get { return _filterDescriptors; }
            set
            {
                if (_filterDescriptors != value)
                {
                    _filterDescriptors = value;
                    OnPropertyChanged("FilterDescriptors");
                }
            }
        }

        public ICommand RefreshCommand { get; private set; }
        public ICommand AppearingCommand { get; private set; }
        public ICommand AppBarLeftButtonCommand { get; private set; }
        public ICommand GoCommand { get; private set; }

        /// <summary>
        /// Holds the list last passed as navigation data; only InitializeAsync assigns and reads
        /// it.
        /// </summary>
        List<TeamNotification> _filteredTeamNotifications = new List<TeamNotification>();

        #endregion

        public TeamNotificationsViewModel(TeamNotificationRepository teamNotificationRepository, ISyncService syncService, ISettingsService settingsService, ILoggingService loggingService)
        {
            _teamNotificationRepository = teamNotificationRepository;
            _syncService = syncService;
            _settingsService = settingsService;
            _loggingService = loggingService;

            // Both commands sync before reading; the flag only chooses which indicator is shown.
            RefreshCommand = new Command(async () => await LoadData(true));
            AppearingCommand = new Command(async () => await LoadData(false));
            AppBarLeftButtonCommand = new Command(async () => await NavigateBackAsync());
            GoCommand = new Command<object>(async c => await GoAsync(c));

            TeamNotifications = new ObservableCollection<TeamNotification>();

            _sortDescriptors = new ObservableCollection<SortDescriptorBase>();
            _filterDescriptors = new ObservableCollection<FilterDescriptorBase>();
        }

        #region methods

        public override async Task InitializeAsync(object navigationData)
        {
            // Other navigation data is ignored. The rows are replaced on the main thread with the
            // given list, in its own order.
            if (navigationData is List<TeamNotification> teamNotifications)
            {
                await Task.Run(() =>
                {
                    _filteredTeamNotifications = teamNotifications;

                    Dispatcher.BeginInvokeOnMainThread(() =>
                    {
                        TeamNotifications.Clear();

                        foreach (var notification in _filteredTeamNotifications)
                            TeamNotifications.Add(notification);
                    });
                });
            }
        }

        private async Task GoAsync(object parameter)
        {
            if (parameter is TeamNotification observation)
            {
                // Queued on the main thread and not awaited, so navigation to the details page
                // begins without waiting for the clear.
                Dispatcher.BeginInvokeOnMainThread(() =>
                {
                    TeamNotifications?.Clear();
                });

                await NavigationService.NavigateToAsync<TeamNotificationDetailsViewModel>(observation);
            }
        }

        private async Task NavigateBackAsync()
        {
            await NavigationService.NavigateBackAsync();
        }

        private void UpdateSortDescriptor()
        {
            if (SortDescriptors != null)
            {
                // Newest CreatedAt first. This runs on the calling thread after
                // GetTeamNotificationsAsync returns, unlike the row updates, which are dispatched.
                SortDescriptors.Add(new PropertySortDescriptor { PropertyName = "CreatedAt", SortOrder = Telerik.XamarinForms.Common.SortOrder.Descending });
            }
        }

        public async Task Refresh()
        {
            await LoadData(true);
        }

        /// <summary>
        /// refresh only chooses between IsRefreshing and IsBusy; the loading itself is the same
        /// either way.
        /// </summary>
        private async Task LoadData(bool refresh)
        {
            // A load already running keeps its guard and indicators: this call does nothing.
            if (_loadingData)
                return;

            if (refresh)
                IsRefreshing = true;
            else
                IsBusy = true;

            try
            {
                if (!_loadingData)
                {
                    _loadingData = true;

                    await GetTeamNotificationsAsync();

                    UpdateSortDescriptor();
                }
            }
            catch (Exception ex)
            {
                // Errors that escape the load are logged, so a failed load ends quietly with the
                // indicators reset below.
                _loggingService.LogError(ex);
            }
            finally
            {
                // Reset in finally so a failure never leaves _loadingData set and blocks later
                // loads.
                IsRefreshing = false;
                IsBusy = false;
                _loadingData = false;
            }
        }

        /// <summary>
        /// Clears the list, syncs, reads and appends. A failed sync or read is logged, and the list
        /// then shows whatever the store returned, or nothing.
        /// </summary>
        private async Task GetTeamNotificationsAsync()
        {
            IList<TeamNotification> notifications = null;

            // Queued before the append below, so the old rows are removed first on the main
            // thread.
            Dispatcher.BeginInvokeOnMainThread(() => { TeamNotifications.Clear(); });

            try
            {
                // sync silently
                await _syncService.SyncTeamNotificationsAsync();
            }
            catch (ConnectionException cex)
            {
                // Connection failures are logged as info, and the local read below still runs.
                _loggingService.LogInfo(cex.Message);
            }
            catch (Exception ex)
            {
                _loggingService.LogError(ex);
            }

            try
            {
                // Reads every stored notification, including any that were just synced.
                notifications = await _teamNotificationRepository.GetItemsAsync();
            }
            catch (Exception ex)
            {
                _loggingService.LogError(ex);
            }

            if (notifications?.Count > 0)
            {
                Dispatcher.BeginInvokeOnMainThread(() =>
                {
                    foreach (var note in notifications)
                    {
                        // Each UUID is checked against the rows already in the collection, so a
                        // notification repeated in the result, or already present, is added only
                        // once. For example, two results with UUID "a" yield one row.
                        if (!TeamNotifications.Any(x => x.UUID == note.UUID))
                        {
                            TeamNotifications.Add(note);
                        }
                    }
                });
            }
        }

        #endregion
    }
}
