/*
 * Lists ski races from the local repository, latest start first, and opens the details page for a
 * chosen race. Appearing reads the store only; a refresh first syncs races and then attendees with
 * the server, showing an alert when a sync reports failure, and then reads the store. The
 * _loadingData flag keeps loads from overlapping, and IsRefreshing or IsBusy shows which kind of
 * load runs. Changes to SkiRaces are posted to the main thread through the Dispatcher.
 * InitializeAsync can also fill the list from a List<SkiRace> passed as navigation data.
 */
using BelleVex.SA.Common.Entities;
using BelleVex.SA.Exceptions;
using BelleVex.SA.Localization;
using BelleVex.SA.Services.Logging;
using BelleVex.SA.Services.Settings;
using BelleVex.SA.Services.Store;
using BelleVex.SA.Services.Sync;
using BelleVex.SA.ViewModels.Base;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace BelleVex.SA.ViewModels
{
    public class SkiRacesViewModel : ViewModelBase
    {
        #region Private fields

        private readonly SkiRaceRepository _skiRaceRepository;
        private readonly ISettingsService _settingsService;
        private readonly ISyncService _syncService;
        private readonly ILoggingService _loggingService;
        /// <summary>
        /// Bound to the pull-to-refresh indicator; set only for loads started with refresh = true.
        /// </summary>
        private bool _isRefreshing;
        private bool _loadingData;

        #endregion Private fields

        #region Commands

        /// <summary>
        /// Refreh command
        /// </summary>
        public ICommand RefreshCommand { get; private set; }

        /// <summary>
        /// Command to execute when the view is appearing
        /// </summary>
        public ICommand AppearingCommand { get; private set; }

        /// <summary>
        /// Command to execute the left app bar command
        /// </summary>
        public ICommand AppBarLeftButtonCommand { get; private set; }

        /// <summary>
        /// Command to navigate next
        /// </summary>
        public ICommand GoCommand { get; private set; }

        #endregion

        #region Public fields

        /// <summary>
        /// Flag to determind if a refresh is in progress
        /// </summary>
        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                _isRefreshing = value;
                OnPropertyChanged("IsRefreshing");
            }
        }

        #endregion

        #region Collections

        /// <summary>
        /// List of loaded ski races
        /// </summary>
        public ObservableCollection<SkiRace> SkiRaces { get; private set; }

        #endregion Public fields

        #region Constructor

        public SkiRacesViewModel(SkiRaceRepository skiRaceRepository, ISettingsService settingsService, ISyncService syncService, ILoggingService loggingService)
        {
            _skiRaceRepository = skiRaceRepository;
            _settingsService = settingsService;
            _syncService = syncService;
            _loggingService = loggingService;

            // true makes LoadData sync with the server before reading the store and shows the
            // refresh indicator.
            RefreshCommand = new Command(async () => await LoadData(true));
            // false reads only the local store and shows the busy indicator.
            AppearingCommand = new Command(async () => await LoadData(false));
            AppBarLeftButtonCommand = new Command(async () => await NavigateBackAsync());
            GoCommand = new Command(async (c) => await GoAsync(c));
            SkiRaces = new ObservableCollection<SkiRace>();

        }

        #endregion Constructor

        #region Overridden methods

        public override async Task InitializeAsync(object navigationData)
        {
            // Only a List<SkiRace> is accepted; any other navigation data leaves the list
            // untouched.
            if (navigationData is List<SkiRace> skiRaces)
            {
                await Task.Run(() =>
                {
                    // The bound collection is changed on the main thread; the Task.Run only posts
                    // this work.
                    Dispatcher.BeginInvokeOnMainThread(() =>
                    {
                        SkiRaces.Clear();
                        foreach (var skiRace in skiRaces)
                            SkiRaces.Add(skiRace);
                    });
                });
            }
        }

        #endregion Overridden methods

        #region Private methods

        /// <summary>Go to the ski race details page</summary>
        private async Task GoAsync(object parameter)
        {
            // A parameter that is not a SkiRace is ignored and no navigation happens.
            if (parameter is SkiRace skiRace)
            {
                await NavigationService.NavigateToAsync<SkiRaceDetailsViewModel>(skiRace);
            }
        }

        /// <summary>
        /// Navigates back to the previous page asynchronously.
        /// </summary>
        private async Task NavigateBackAsync()
        {
            await NavigationService.NavigateBackAsync();
        }

        /// <summary>
        /// Follows the same path as RefreshCommand, so code outside the view can start a sync and
        /// reload; it returns at once if a load is running.
        /// </summary>
        public async Task Refresh()
        {
            await LoadData(true);
        }

        /// <summary>
        /// Loads the data into the view model asynchronously.
        /// </summary>
        private async Task LoadData(bool refresh)
        {
            // A load already running keeps its guard and indicators: this call does nothing.
            if (_loadingData)
            {
                return;
            }

            // Picks the indicator that matches the kind of load.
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
                if (_loadingData == false)
                {
                    _loadingData = true;
                    await GetSkiRacesAsync(refresh);
                }
            }
            finally
            {
                // Clears both indicators and the guard whichever was set, even when
                // GetSkiRacesAsync throws.
                IsRefreshing = false;
                IsBusy = false;
                _loadingData = false;
            }
        }

        /// <summary>
        /// Gets the ski races asynchronously.
        /// </summary>
        private async Task GetSkiRacesAsync(bool reload)
        {
            // Stays null if the store read fails, and then nothing is added.
            IList<SkiRace> skiRaces = null;

            // Posted before any await, so the list empties at the start of each load.
            Dispatcher.BeginInvokeOnMainThread(() =>
            {
                SkiRaces.Clear();
            });

            try
            {
                // Without reload no server call is made and only the store is read.
                if (reload)
                {
                    var result = await _syncService.SyncSkiRacesAsync();
                    // Attendees are synced only after the race sync succeeds; a failed race sync
                    // shows one alert and skips them.
                    if (result.Success == false)
                    {
                        // The error text is built from the err_SyncError format and the sync
                        // result's message.
                        await DialogService.ShowAlertAsync(string.Format(AppResources.err_SyncError, result.Message), AppResources.err_Title, AppResources.glo_Ok);
                    }
                    else
                    {
                        var resultAttendees = await _syncService.SyncSkiRaceAttendeesAsync();
                        if (resultAttendees.Success == false)
                        {
                            await DialogService.ShowAlertAsync(string.Format(AppResources.err_SyncError, resultAttendees.Message),
                                AppResources.err_Title, AppResources.glo_Ok);
                        }
                    }
                }
            }
            catch (ConnectionException connectionException)
            {
                // Offline....
                _loggingService.LogInfo(connectionException.Message, true);
                skiRaces = await _skiRaceRepository.GetItemsAsync();
            }
            catch (Exception exception)
            {
                // Other exceptions are logged as errors and do not stop the store read below.
                _loggingService.LogError(exception, true);
            }

            try
            {
                // Runs whatever the sync did, so the list shows locally stored races even when the
                // server could not be reached.
                skiRaces = await _skiRaceRepository.GetItemsAsync();
            }
            catch (Exception exception)
            {
                _loggingService.LogError(exception, true);
            }
            // A null or empty result leaves the list cleared.
            if (skiRaces?.Count > 0)
            {
                // A race with a later StartTimestamp comes before one that starts earlier.
                skiRaces = skiRaces.OrderByDescending(x => x.StartTimestamp).ToList();

                Dispatcher.BeginInvokeOnMainThread(() =>
                {
                    foreach (var skiRace in skiRaces)
                    {
                        SkiRaces.Add(skiRace);
                    }
                });
            }
        }

        #endregion Private methods
    }
}
