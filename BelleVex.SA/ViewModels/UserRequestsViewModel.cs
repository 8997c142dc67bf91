/*
 * Drives a list of user requests that can be filtered by request type and is sorted newest first.
 * Appearing and pull-to-refresh both go through LoadData, which guards against overlapping loads,
 * syncs with the server, reads the local repository and fills UserRequests on the main thread.
 * Choosing a list type replaces the list view's filter descriptor. Selecting an item or creating a
 * new one clears the list and navigates to the details view model. InitializeAsync can instead
 * fill the list directly from a list passed in as navigation data.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using BelleVex.SA.Common.Entities;
using BelleVex.SA.Common.Enums;
using BelleVex.SA.Exceptions;
using BelleVex.SA.Localization;
using BelleVex.SA.Services.Logging;
using BelleVex.SA.Services.Settings;
using BelleVex.SA.Services.Store;
using BelleVex.SA.Services.Sync;
using BelleVex.SA.ViewModels.Base;
using Telerik.XamarinForms.Common;
using Telerik.XamarinForms.DataControls.ListView;
using Xamarin.Forms;

namespace BelleVex.SA.ViewModels
{
    public class UserRequestsViewModel : ViewModelBase
    {
        /// <summary>
        /// Bound to the pull-to-refresh spinner; LoadData sets it only for refresh loads and always
        /// clears it when finished.
        /// </summary>
        private bool _isRefreshing;
        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                _isRefreshing = value;
                OnPropertyChanged(nameof(IsRefreshing));
            }
        }

        private bool _isSearching;

        private ObservableCollection<UserRequest> _userRequests;
        public ObservableCollection<UserRequest> UserRequests
        {
            get => _userRequests;
            set
            {
                if (_userRequests != value)
                {
                    _userRequests = value;
                    OnPropertyChanged(nameof(UserRequests));
                }
            }
        }

        private readonly UserRequestRepository _userRequestRepository;
        private readonly ISyncService _syncService;
        private readonly ILoggingService _loggingService;
        private readonly ISettingsService _settingsService;

        /// <summary>
        /// LoadData adds a descending CreatedAt descriptor here after each load.
        /// </summary>
        private ObservableCollection<SortDescriptorBase> _sortDescriptors;
        public ObservableCollection<SortDescriptorBase> SortDescriptors
        {
            get => _sortDescriptors;
            set
            {
                if (_sortDescriptors != value)
                {
                    _sortDescriptors = value;
                    OnPropertyChanged(nameof(SortDescriptors));
                }
            }
        }

        /// <summary>
        /// Holds at most one delegate filter, which UpdateFilterDescriptor rebuilds whenever
        /// SelectedListType is set.
        /// </summary>
        private ObservableCollection<FilterDescriptorBase> _filterDescriptors;
        public ObservableCollection<FilterDescriptorBase> FilterDescriptors
        {
            get => _filterDescriptors;
            set
            {
                if (_filterDescriptors != value)
                {
                    _filterDescriptors = value;
                    OnPropertyChanged(nameof(FilterDescriptors));
                }
            }
        }

        /// <summary>
        /// Filled once in the constructor; All comes first and is the initial selection.
        /// </summary>
        public ObservableCollection<ListTypeAssignment> AvailableListTypes { get; private set; }

        private ListTypeAssignment _selectedListType;
        public ListTypeAssignment SelectedListType
        {
            get => _selectedListType;
            set
            {
                _selectedListType = value;
                OnPropertyChanged(nameof(SelectedListType));
                // Every set, even to the same value, rebuilds the filter so the list view
                // re-evaluates all items.
                UpdateFilterDescriptor();
            }
        }

        public ICommand RefreshCommand { get; private set; }
        public ICommand AppearingCommand { get; private set; }
        public ICommand AppBarLeftButtonCommand { get; private set; }
        public ICommand AppBarRightButtonCommand { get; private set; }
        public ICommand GoCommand { get; private set; }

        /// <summary>
        /// Only written by InitializeAsync, as the source it copies into UserRequests.
        /// </summary>
        private List<UserRequest> _filteredUserRequests = new List<UserRequest>();
        /// <summary>
        /// Guard flag owned by LoadData and cleared in its finally block.
        /// </summary>
        private bool _loadingData;

        public class ListTypeAssignment
        {
            public string DisplayName { get; private set; }
            public UserRequestType ListType { get; private set; }

            public ListTypeAssignment(UserRequestType listType, string displayName)
            {
                ListType = listType;
                DisplayName = displayName;
            }

            /// <summary>
            /// Falls back to the enum name when no display label was given.
            /// </summary>
            public override string ToString() =>
                DisplayName ?? ListType.ToString();
        }

        public UserRequestsViewModel(
            UserRequestRepository userRequestRepository,
            ISyncService syncService,
            ISettingsService settingsService,
            ILoggingService loggingService)
        {
            _userRequestRepository = userRequestRepository;
            _syncService = syncService;
            _settingsService = settingsService;
            _loggingService = loggingService;

            this.RefreshCommand = new Command(async () =>
                await LoadData(refresh: true));

            this.AppearingCommand = new Command(async () =>
                await LoadData(refresh: false));

            this.AppBarLeftButtonCommand = new Command(async () =>
                await NavigateBackAsync());

            this.AppBarRightButtonCommand = new Command(async () =>
                await CreateRecord());

            this.GoCommand = new Command(async (object c) =>
                await GoAsync(c));

            this.UserRequests = new ObservableCollection<UserRequest>();
            this.AvailableListTypes = new ObservableCollection<ListTypeAssignment>();

            // Labels come from localized resources; the order here is the order of
            // AvailableListTypes, and index 0 (All) becomes the default.
            this.AvailableListTypes.Add(new ListTypeAssignment(UserRequestType.All, AppResources.label_UserRequestAll));
            this.AvailableListTypes.Add(new ListTypeAssignment(UserRequestType.Absence, AppResources.label_UserRequestAbsence));
            this.AvailableListTypes.Add(new ListTypeAssignment(UserRequestType.TicketExtension, AppResources.label_UserRequestTicketExtension));
            this.AvailableListTypes.Add(new ListTypeAssignment(UserRequestType.TicketData, AppResources.label_UserRequestTicketData));
            this.AvailableListTypes.Add(new ListTypeAssignment(UserRequestType.CustomerData, AppResources.label_UserRequestCustomerData));
            this.AvailableListTypes.Add(new ListTypeAssignment(UserRequestType.SkiRaceAdd, AppResources.label_UserRequestSkiRaceAdd));
            this.AvailableListTypes.Add(new ListTypeAssignment(UserRequestType.SkiRaceRemove, AppResources.label_UserRequestSkiRaceRemove));

            // The backing field is set directly, so no filter descriptor is created now and the
            // list stays unfiltered until a type is chosen.
            _selectedListType = this.AvailableListTypes[0];

            _sortDescriptors = new ObservableCollection<SortDescriptorBase>();
            _filterDescriptors = new ObservableCollection<FilterDescriptorBase>();
        }

        public override async Task InitializeAsync(object navigationData)
        {
            // Any other navigation data is ignored, leaving the list to LoadData.
            if (navigationData is List<UserRequest> userRequests)
            {
                // The assignment runs on a worker thread, but changes to the bound collection are
                // marshalled to the main thread because the list view observes it.
                await Task.Run(() =>
                {
                    _filteredUserRequests = userRequests;
                    // Add data to be used by ListView 
                    Dispatcher.BeginInvokeOnMainThread(() =>
                    {
                        this.UserRequests.Clear();

                        foreach (UserRequest s in _filteredUserRequests)
                        {
                            this.UserRequests.Add(s);
                        }
                    });
                });
            }
        }

        private async Task GoAsync(object parameter) 
        {
            // Parameters that are not a UserRequest do nothing. The list is cleared before
            // navigation, so returning to this page shows it empty until the next Appearing load.
            if (parameter is UserRequest userRequest)
            {
                Dispatcher.BeginInvokeOnMainThread(() =>
                {
                    UserRequests?.Clear();
                });
                await this.NavigationService.NavigateToAsync<UserRequestDetailsViewModel>(userRequest);
            }
        }

        private async Task NavigateBackAsync()
        {
            await this.NavigationService.NavigateBackAsync();
        }

        private void UpdateFilterDescriptor() 
        {
            // Collection changes go through the main thread because the list view is bound to
            // FilterDescriptors.
            Dispatcher.BeginInvokeOnMainThread(() =>
            {
                this.FilterDescriptors.Clear();

                this.FilterDescriptors.Add(new DelegateFilterDescriptor()
                {
                    Filter = Filter
                });
            });
        }

        private bool Filter(object arg)
        {
            bool result = true;
            // The cast expects only UserRequest items; anything else throws InvalidCastException.
            var item = (UserRequest)arg;

            //// Filter list type
            var itemType = item.ListType;
            // All, or no selection, lets every item through. Otherwise HasFlag keeps items whose
            // ListType contains every bit of the selected type, so an item carrying several type
            // flags appears under each of them.
            if (SelectedListType != null && SelectedListType.ListType != UserRequestType.All)
            {
                result &= itemType.HasFlag(SelectedListType.ListType);
            }

            return result;
        }

        private void UpdateSortDescriptor()
        {
            if (this.SortDescriptors != null)
            {
                // Newest first, by CreatedAt.
                this.SortDescriptors.Add(new PropertySortDescriptor()
                {
                    PropertyName = "CreatedAt",
                    SortOrder = SortOrder.Descending
                });

            }
        }

        /// <summary>
        /// Public entry point for a refresh, taking the same path as RefreshCommand.
        /// </summary>
        public async Task Refresh() =>
            await LoadData(refresh: true);

        /// <summary>
        /// Shows the pull-to-refresh spinner when refresh is true, otherwise the busy indicator.
        /// _loadingData makes a second call a no-op while one is running.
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
                    _loadingData = true;

                    await GetUserRequestsAsync();

                    // Sorting
                    this.UpdateSortDescriptor();
                }
            }
            catch (Exception exception)
            {
                // Errors are logged, not rethrown, so the async command never faults and the
                // finally block still resets the indicators.
                _loggingService.LogError(exception, true);
            }
            finally
            {
                // Both indicators and the guard are reset whatever happened, so the next Appearing
                // or Refresh can load again.
                IsRefreshing = false;
                IsBusy = false;
                _loadingData = false;
            }
        }

        private async Task GetUserRequestsAsync()
        {
            IList<UserRequest> userRequests = null;

            // The clear is queued on the main thread before the sync starts.
            Dispatcher.BeginInvokeOnMainThread(() =>
            {
                UserRequests.Clear();
            });

            // A failed sync does not stop the method. Connection failures are logged as
            // information and other errors as errors, and the locally stored items are still read
            // below.
            try
            {
                await _syncService.SyncUserRequestsAsync();
            }
            catch (ConnectionException ex)
            {
                _loggingService.LogInfo(ex.Message, true);
            }
            catch (Exception ex)
            {
                _loggingService.LogError(ex, true);
            }

            try
            {
                // If this read fails, userRequests stays null and the list is left empty.
                userRequests = await _userRequestRepository.GetItemsAsync();
            }
            catch (Exception ex)
            {
                _loggingService.LogError(ex, true);
            }

            if (userRequests?.Count > 0)
            {
                Dispatcher.BeginInvokeOnMainThread(() =>
                {
                    foreach (var userRequest in userRequests)
                    {
                        // Items whose UUID is already in the list are skipped, so a UUID repeated
                        // in the result appears once, with its first occurrence kept.
                        if (!this.UserRequests.Any(x => x.UUID == userRequest.UUID))
                        {
                            this.UserRequests.Add(userRequest);
                        }
                    }
                });
            }
        }

        private async Task CreateRecord()
        {
            // The new absence request is built in memory only and handed to GoAsync, which clears
            // the list and opens the details view model. Begin and end both fall on tomorrow at
            // the current time of day: called at 14:30 on the 10th, both are the 11th at 14:30.
            var item = new UserRequest
            {
                IsAbsenceRecord = 1,
                Client = _settingsService.Client,
                UserId = _settingsService.UserId,
                AbsenceBegin = DateTime.Now.AddDays(1),
                AbsenceEnd = DateTime.Now.AddDays(1),
                AbsenceTimeOfDay = "Ganztags",
            };

            await GoAsync(item);
        }
    }
}
