/*
 * Backs a searchable customer list. It fills an observable collection from the local repository
 * after trying a server sync, and narrows what the Telerik list shows through filter and sort
 * descriptors rather than by removing items. Appearing and pull-to-refresh both run LoadData,
 * which a flag limits to one load at a time, and each turns on its own indicator. The search text
 * and the selected list type feed one delegate filter, rebuilt on the main thread when the search
 * command runs or the list type changes. Choosing a customer clears the list and search text, then
 * opens the details page with that customer.
 */
using BelleVex.SA.Common.Entities;
using BelleVex.SA.Common.Enums;
using BelleVex.SA.Exceptions;
using BelleVex.SA.Localization;
using BelleVex.SA.Services.Logging;
using BelleVex.SA.Services.Store;
using BelleVex.SA.Services.Sync;
using BelleVex.SA.ViewModels.Base;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Telerik.XamarinForms.DataControls.ListView;
using Xamarin.Forms;

namespace BelleVex.SA.ViewModels
{
    public class CustomersViewModel : ViewModelBase
    {
        private bool _isRefreshing;
        private bool _isSearching;
        private bool _isPerson;
        private string _searchText;
        private ObservableCollection<Customer> _customers;
        /// <summary>
        /// Holds only the list passed as navigation data; repository loads do not update it.
        /// </summary>
        private List<Customer> _filteredContacts = new List<Customer>();

        private readonly CustomerRepository _customerRepository;
        private readonly ISyncService _syncService;
        private readonly ILoggingService _loggingService;
        private readonly SemaphoreSlim _loadingSemaphore = new SemaphoreSlim(1, 1);
        private ObservableCollection<SortDescriptorBase> _sortDescriptors;
        private ObservableCollection<FilterDescriptorBase> _filterDescriptors;
        private ListTypeAssignment _selectedListType;
        /// <summary>
        /// Set for the whole of a load and cleared in LoadData's finally block, so a failed load
        /// does not block the next one.
        /// </summary>
        private bool _loadingData;


        #region View Properties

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

        public ObservableCollection<Customer> Customers
        {
            get { return _customers; }
            set
            {
                // Assigning the same instance raises no change notification.
                if (_customers != value)
                {
                    _customers = value;
                    OnPropertyChanged("Customers");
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

        public ObservableCollection<ListTypeAssignment> AvailableListTypes { get; private set; }

        public ListTypeAssignment SelectedListType
        {
            get { return _selectedListType; }
            set
            {
                _selectedListType = value;
                OnPropertyChanged();
                // Every assignment rebuilds the filter, even one that reassigns the current item,
                // so the list re-evaluates against the new type.
                UpdateFilterDescriptor();
            }
        }

        #endregion

        #region Commands

        public ICommand RefreshCommand { get; private set; }
        public ICommand AppearingCommand { get; private set; }
        public ICommand AppBarLeftButtonCommand { get; private set; }
        public ICommand SearchCommand { get; private set; }
        public ICommand GoCommand { get; private set; }

        #endregion

        /// <summary>
        /// Pairs a customer list type with its localized label, as listed in AvailableListTypes.
        /// </summary>
        public class ListTypeAssignment
        {
            public string DisplayName { get; private set; }
            public CustomerListType ListType { get; private set; }

            public ListTypeAssignment(CustomerListType listType, string displayName)
            {
                this.ListType = listType;
                this.DisplayName = displayName;
            }

            public override string ToString()
            {
                // Falls back to the enum name when the label is null, e.g. a null label for All
                // shows "All".
                return this.DisplayName ?? this.ListType.ToString();
            }
        }

        #region Constructor

        public CustomersViewModel(CustomerRepository customerRepository, 
            ISyncService syncService, 
            ILoggingService loggingService)
        {
            this._customerRepository = customerRepository;
            this._syncService = syncService;
            this._loggingService = loggingService;

            #region Commands

            RefreshCommand = new Command(async () => await LoadData(true));
            AppearingCommand = new Command(async () => await LoadData(false));
            AppBarLeftButtonCommand = new Command(async () => await NavigateBackAsync());
            SearchCommand = new Command(Search);
            GoCommand = new Command(async (c) => await GoAsync(c));

            #endregion

            // This class only clears and refills this instance and never replaces it, so bindings
            // keep the same collection.
            Customers = new ObservableCollection<Customer>();

            AvailableListTypes = new ObservableCollection<ListTypeAssignment>();
            AvailableListTypes.Add(new ListTypeAssignment(CustomerListType.All, AppResources.filter_AllCustomers));
            AvailableListTypes.Add(new ListTypeAssignment(CustomerListType.PartnerCustomer, AppResources.filter_PartnerCustomers));
            AvailableListTypes.Add(new ListTypeAssignment(CustomerListType.EmergencyCustomer, AppResources.filter_EmergencyCustomers));

            // Set through the field, so no filter descriptor is built here; the first filter
            // appears on a search or a list type change.
            _selectedListType = AvailableListTypes[0];

            _sortDescriptors = new ObservableCollection<SortDescriptorBase>();
            _filterDescriptors = new ObservableCollection<FilterDescriptorBase>();
        }

        #endregion

        public override async Task InitializeAsync(object navigationData)
        {
            // Only a List<Customer> seeds the view, and its items are copied into the bound
            // collection on the main thread.
            if (navigationData is List<Customer> customers)
            {
                await Task.Run(() =>
                {
                    _filteredContacts = customers;

                    Dispatcher.BeginInvokeOnMainThread(() =>
                    {
                        Customers.Clear();
                        foreach (var item in _filteredContacts)
                        {
                            Customers.Add(item);
                        }
                    });
                });
            }
        }

        private async Task GoAsync(object parameter)
        {
            if (parameter is Customer customer)
            {
                // The clear is queued on the main thread and not awaited, so navigation starts
                // without waiting for it.
                Dispatcher.BeginInvokeOnMainThread(() => {
                    //  Clear contact list
                    Customers?.Clear();
                    SearchText = string.Empty;
                });

                //  Navigate to details
                await NavigationService.NavigateToAsync<CustomerDetailsViewModel>(customer);
            }
        }

        private void Search()
        {
            UpdateFilterDescriptor();
        }

        private async Task NavigateBackAsync()
        {
            await NavigationService.NavigateBackAsync();
        }

        private void UpdateFilterDescriptor()
        {
            Dispatcher.BeginInvokeOnMainThread(() =>
            {
                // Replacing the single descriptor makes the list run Filter again over every item
                // with the current search text and list type.
                FilterDescriptors.Clear();
                FilterDescriptors.Add(new DelegateFilterDescriptor()
                {
                    Filter = new Func<object, bool>(Filter)
                });
            });
        }

        private bool Filter(object arg)
        {
            // Each item is cast to Customer. The name test ignores case: search text "ANN" and
            // name "Joanna" lower to "ann" and "joanna", so the customer passes.
            Customer customer = (Customer)arg;
            var customerName = customer.Name.ToLower();
            var listType = (CustomerListType)customer.ListTypes;
            bool result = string.IsNullOrEmpty(this.SearchText) || customerName.Contains(this.SearchText.ToLower());
            // For any type other than All, the customer's ListTypes value is ANDed with the
            // selected type and passes when any bit is shared; with All, or no selection, no type
            // test is made.
            if (result && this.SelectedListType != null && this.SelectedListType.ListType != CustomerListType.All)
            {
                result &= (listType & this.SelectedListType.ListType) != 0;
            }
            return result;
        }

        private void UpdateSortDescriptor()
        {
            if (this.SortDescriptors != null)
            {
                // Adds a name-ascending descriptor on each call; the list control sorts by it,
                // whatever order items were added in.
                this.SortDescriptors.Add(new PropertySortDescriptor() { PropertyName = "Name", SortOrder = Telerik.XamarinForms.Common.SortOrder.Ascending, });
            }
        }

        /// <summary>
        /// Goes through the same guarded load as the refresh command, so it also returns at once
        /// while a load is running.
        /// </summary>
        public async Task Refresh()
        {
            await LoadData(true);
        }

        /// <summary>
        /// A refresh drives the pull-to-refresh spinner, and an appearing load drives IsBusy. A
        /// call arriving while a load is running returns at once.
        /// </summary>
        private async Task LoadData(bool refresh)
        {
            // A load already running keeps its guard and indicators: this call does nothing.
            if (_loadingData)
            {
                return;
            }

            // The caller decides which indicator turns on, and the finally block clears both, so
            // neither stays on after an error.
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
                if (!this._loadingData)
                {
                    _loadingData = true;

                    await GetCustomersAsync();

                    UpdateSortDescriptor();
                }
            }
            catch (Exception ex)
            {
                // Load errors are logged and not rethrown, so the command that started the load
                // never sees them.
                _loggingService.LogError(ex, true);
            }
            finally
            {
                IsRefreshing = false;
                IsBusy = false;
                _loadingData = false;
            }
        }

        private async Task GetCustomersAsync()
        {
            IList<Customer> customers = null;

            // The clear is queued before the sync starts, so the list shows empty while loading.
            Dispatcher.BeginInvokeOnMainThread(() => Customers.Clear());

            try
            {
                // A failed sync does not end the load. A ConnectionException is logged as info and
                // reads cached rows, and any other error is logged; in both cases the query below
                // still runs.
                await _syncService.SyncCustomersAsync();
            }
            catch (ConnectionException ex)
            {
                _loggingService.LogInfo(ex.Message, true);

                //  We are loading cached results if any
                customers = await _customerRepository.GetItemsAsync();
            }
            catch (Exception ex)
            {
                _loggingService.LogError(ex, true);
            }

            try
            {
                // Whatever the sync outcome, the shown list comes from this query, which keeps
                // only customers whose AddressTypeContact is above zero; a null value fails the
                // comparison and is left out.
                customers = await _customerRepository.GetItemsByConditionAsync(x => x.AddressTypeContact > (double?)(double)0);
            }
            catch (Exception ex)
            {
                _loggingService.LogError(ex, true);
            }

            // A null or empty result adds nothing, so the list stays cleared.
            if (customers?.Count > 0)
            {
                // Thread safety
                Dispatcher.BeginInvokeOnMainThread(() => {

                    // Items are added one at a time on the main thread, raising one collection
                    // change per customer.
                    foreach (Customer customer in customers)
                    {
                        Customers.Add(customer);
                    }

                });
            }
        }
    }
}
