/*
 * Backs a searchable staff list: staff records are read from the local StaffRepository, optionally
 * after a staff sync, and pushed into the bound Staff collection on the main thread, while a
 * Telerik list view narrows them with a delegate filter and sorts them by name. LoadData is the
 * single loading path for the refresh and appearing commands and for Refresh, and _loadingData
 * stops loads from overlapping. Which rows are visible is decided by Filter, which reads
 * SearchText, SelectedStaffType and the allowed staff types taken from user configuration at
 * construction. Changing the selected type or running a search swaps in a fresh filter descriptor.
 * A staff list passed as navigation data replaces the shown rows, and choosing an employee clears
 * the list and the search before opening its details.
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
using Telerik.XamarinForms.DataControls.ListView;
using Xamarin.Forms;

namespace BelleVex.SA.ViewModels
{
    public class StaffViewModel : ViewModelBase
    {
        #region fields

        private readonly StaffRepository _staffRepository;
        private readonly ISyncService _syncService;
        private readonly ISettingsService _settingsService;
        private readonly ILoggingService _loggingService;

        private ObservableCollection<SortDescriptorBase> _sortDescriptors;
        private ObservableCollection<FilterDescriptorBase> _filterDescriptors;

        private bool _isRefreshing;
        private bool _isSearching;
        private bool _isPerson;
        private string _searchText;
        private ObservableCollection<Staff> _staff;
        private bool _loadingData;
        private string _selectedStaffType;
        /// <summary>
        /// Holds the list last passed as navigation data; InitializeAsync assigns it and copies it
        /// into Staff.
        /// </summary>
        private List<Staff> _filteredStaff = new List<Staff>();

        /// <summary>
        /// True only when user configuration supplies allowed staff types; then Filter, with the
        /// all-types entry selected, hides employees whose type is not in AvailableStaffTypes.
        /// </summary>
        private readonly bool _limitedStaffTypes;
        /// <summary>
        /// Localized label that is both the first picker entry and the marker for no type
        /// restriction; Filter compares SelectedStaffType to it by ordinary string equality.
        /// </summary>
        private readonly string _staffTypeAll = AppResources.label_AllStaffTypes;

        public ICommand RefreshCommand { get; private set; }
        public ICommand AppearingCommand { get; private set; }
        public ICommand AppBarLeftButtonCommand { get; private set; }
        public ICommand SearchCommand { get; private set; }
        public ICommand GoCommand { get; private set; }

        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set
            {
                _isRefreshing = value;
                OnPropertyChanged("IsRefreshing");
            }
        }

        public bool IsSearching
        {
            get { return _isSearching; }
            set
            {
                _isSearching = value;
                OnPropertyChanged("IsSearching");
            }
        }

        public bool IsPerson
        {
            get { return _isPerson; }
            set
            {
                _isPerson = value;
                OnPropertyChanged("IsPerson");
            }
        }

        public string SearchText
        {
            get { return _searchText; }
            set
            {
                _searchText = value;
                OnPropertyChanged("SearchText");
            }
        }

        public ObservableCollection<Staff> Staff
        {
            get { return _staff; }
            set
            {
                if (_staff != value)
                {
                    _staff = value;
                    OnPropertyChanged("Staff");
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

        /// <summary>
        /// Always starts with the all-types label, followed by any configured types in their
        /// configured order; Filter also uses it as the allow list, and that list includes the
        /// label itself.
        /// </summary>
        public ObservableCollection<string> AvailableStaffTypes { get; private set; }

        public string SelectedStaffType
        {
            get { return _selectedStaffType; }
            set
            {
                _selectedStaffType = value;

                OnPropertyChanged("SelectedStaffType");

                // The filter delegate reads the selection each time it runs, so replacing the
                // descriptor is what makes the list apply the new type.
                UpdateFilterDescriptor();
            }
        }

        #endregion

        public StaffViewModel(StaffRepository staffRepository, ISyncService syncService, ISettingsService settingsService, ILoggingService loggingService)
        {
            _staffRepository = staffRepository;
            _syncService = syncService;
            _settingsService = settingsService;
            _loggingService = loggingService;

            // Refresh syncs with the server before reading; appearing reads only the local store.
            // See GetStaffAsync.
            RefreshCommand = new Command(async () => await LoadData(true));
            AppearingCommand = new Command(async () => await LoadData(false));
            AppBarLeftButtonCommand = new Command(async () => await NavigateBackAsync());
            SearchCommand = new Command(() => Search());
            GoCommand = new Command<object>(async c => await GoAsync(c));

            Staff = new ObservableCollection<Staff>();

            AvailableStaffTypes = new ObservableCollection<string> { _staffTypeAll };
            if (_settingsService.GetUserConfiguration(UserConfigurationKey.AllowedStaffTypes, out string availableStaffTypes))
            {
                _limitedStaffTypes = true;
                // The configured value is pipe-separated. For example, "A|B" gives
                // AvailableStaffTypes of the all label, A and B, while "A||B" also adds an empty
                // entry between them.
                var staffTypes = availableStaffTypes.Split('|');
                if (staffTypes != null)
                {
                    foreach (var staffType in staffTypes)
                    {
                        AvailableStaffTypes.Add(staffType);
                    }
                }
            }
            // Assigned to the field rather than the property, because the setter calls
            // UpdateFilterDescriptor and FilterDescriptors stays null until the lines below run.
            _selectedStaffType = _staffTypeAll;

            _sortDescriptors = new ObservableCollection<SortDescriptorBase>();
            _filterDescriptors = new ObservableCollection<FilterDescriptorBase>();
        }

        #region methods

        public override async Task InitializeAsync(object navigationData)
        {
            // Only a List<Staff> is accepted; any other navigation data leaves the list untouched.
            // The given list is kept by reference and copied into Staff on the main thread,
            // replacing the rows shown.
            if (navigationData is List<Staff> staff)
            {
                await Task.Run(() =>
                {
                    _filteredStaff = staff;

                    Dispatcher.BeginInvokeOnMainThread(() =>
                    {
                        Staff.Clear();

                        foreach (var employee in _filteredStaff)
                            Staff.Add(employee);
                    });
                });
            }
        }

        private async Task GoAsync(object parameter)
        {
            if (parameter is Staff employee)
            {
                // Queued on the main thread and not awaited, so navigation starts without waiting
                // for the list and search text to be cleared.
                Dispatcher.BeginInvokeOnMainThread(() =>
                {
                    Staff?.Clear();
                    SearchText = string.Empty;
                });

                await NavigationService.NavigateToAsync<StaffDetailsViewModel>(employee);
            }
        }

        private void Search()
        {
            // Filter reads SearchText when it runs, so a search only needs the descriptor to be
            // replaced.
            UpdateFilterDescriptor();
        }

        private async Task NavigateBackAsync()
        {
            await NavigationService.NavigateBackAsync();
        }

        private void UpdateFilterDescriptor()
        {
            // Exactly one delegate descriptor is kept; clearing first stops filters from piling up
            // with each new search or type change.
            FilterDescriptors.Clear();
            FilterDescriptors.Add(new DelegateFilterDescriptor { Filter = Filter });
        }

        /// <summary>
        /// Returns true when the item passes both the name search and the type rule. For example,
        /// SearchText "an" matches Name "Anna" through lowercase containment; with
        /// SelectedStaffType "Nurse", a StaffType of "nurse" also passes because the type check
        /// ignores case, while an empty type fails.
        /// </summary>
        private bool Filter(object arg)
        {
            bool returnValue;

            var employee = (Staff)arg;
            string employeeName;
            string employeeStaffType;

            employeeName = employee.Name.ToLower();
            employeeStaffType = employee.StaffType;

            // An empty or null search matches every name.
            returnValue = (string.IsNullOrEmpty(SearchText) || employeeName.Contains(SearchText.ToLower()));

            // filter by staff types
            if (returnValue && !string.IsNullOrEmpty(SelectedStaffType) && SelectedStaffType != _staffTypeAll)
            {
                // A specific type is selected, so the employee's type must equal it, ignoring
                // case.
                returnValue &= !string.IsNullOrEmpty(employeeStaffType) && employeeStaffType.Equals(SelectedStaffType, StringComparison.InvariantCultureIgnoreCase);
            }
            else if (returnValue && _limitedStaffTypes)
            {
                // No specific type is selected but an allow list is configured, so the type must
                // match some entry of AvailableStaffTypes, ignoring case. Without configuration
                // every type passes, even an empty one.
                returnValue &= !string.IsNullOrEmpty(employeeStaffType) && AvailableStaffTypes.Count(x => x.Equals(employeeStaffType, StringComparison.InvariantCultureIgnoreCase)) > 0;
            }

            return returnValue;
        }

        private void UpdateSortDescriptor()
        {
            // Added on the main thread because the list view observes SortDescriptors.
            Dispatcher.BeginInvokeOnMainThread(() =>
            {
                if (SortDescriptors != null)
                {
                    SortDescriptors.Add(new PropertySortDescriptor { PropertyName = "Name", SortOrder = Telerik.XamarinForms.Common.SortOrder.Ascending });
                }
            });
        }

        public async Task Refresh()
        {
            await LoadData(true);
        }

        /// <summary>
        /// refresh decides both which indicator is shown and whether GetStaffAsync syncs before
        /// reading.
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

                    await GetStaffAsync(refresh);

                    UpdateSortDescriptor();
                }
            }
            finally
            {
                // The indicators and the guard are reset even when loading throws, so a failed
                // load does not block later ones; exceptions not caught inside GetStaffAsync still
                // reach the command.
                IsRefreshing = false;
                IsBusy = false;
                _loadingData = false;
            }
        }

        /// <summary>
        /// Clears the shown list, syncs staff when reload is set, then reads all staff from the
        /// repository and appends them on the main thread. Sync failures are reported or logged but
        /// never stop the local read, so the list shows whatever the store holds.
        /// </summary>
        private async Task GetStaffAsync(bool reload)
        {
            IList<Staff> staff = null;

            // Queued before the appends below, so the main thread clears the old rows before the
            // new ones arrive.
            Dispatcher.BeginInvokeOnMainThread(() => { Staff?.Clear(); });

            try
            {
                if (reload)
                {
                    var syncResult = await _syncService.SyncStaffAsync();

                    // An unsuccessful sync result shows its message in an alert, and loading
                    // continues afterwards.
                    if (!syncResult.Success)
                    {
                        await DialogService.ShowAlertAsync(string.Format(AppResources.err_SyncError, syncResult.Message), AppResources.err_Title, AppResources.glo_Ok);
                    }
                }
            }
            catch (ConnectionException cex)
            {
                // A connection failure is logged at info level rather than as an error, and the
                // local store is read instead.
                _loggingService.LogInfo(cex.Message);

                staff = await _staffRepository.GetItemsAsync();
            }
            catch (Exception ex)
            {
                _loggingService.LogError(ex);
            }

            try
            {
                // Runs whether the sync succeeded, threw or was skipped, and replaces any result
                // read in the connection handler.
                staff = await _staffRepository.GetItemsAsync();
            }
            catch (Exception ex)
            {
                _loggingService.LogError(ex);
            }

            // A null or empty result adds nothing, so the list stays cleared.
            if (staff?.Count > 0)
            {
                Dispatcher.BeginInvokeOnMainThread(() =>
                {
                    foreach (var employee in staff)
                    {
                        Staff.Add(employee);
                    }
                });
            }
        }

        #endregion
    }
}
