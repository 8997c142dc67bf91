/*
 * Backs a customer detail page: it holds one customer, shows that customer's geocoded address as a
 * map pin, and offers phone, SMS, email, copy and edit actions for it. Navigation data sets
 * Customer, and each Customer assignment starts a background geocode that rewrites MyPosition and
 * the pin collection. The appearing command reloads the customer by UUID from the repository,
 * which starts another geocode. Each contact action first checks that a value exists, then checks
 * that the device can perform the action, and shows an alert when either check fails. Map
 * visibility is read once from app configuration in the constructor.
 */
using BelleVex.SA.Common.Entities;
using BelleVex.SA.Helpers;
using BelleVex.SA.Localization;
using BelleVex.SA.Services.Info;
using BelleVex.SA.Services.Store;
using BelleVex.SA.ViewModels.Base;
using BelleVex.SA.Views;
using Plugin.Messaging;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace BelleVex.SA.ViewModels
{
    public class CustomerDetailsViewModel : ViewModelBase
    {
        /// <summary>
        /// Last geocoded position; only GetLocationAsync assigns it, and it keeps its old value
        /// when geocoding fails.
        /// </summary>
        private Position _myPosition;
        private Customer _customer;

        private readonly CustomerRepository _customerRepository;
        private readonly Services.Logging.ILoggingService _loggingService;
        private readonly Services.Settings.ISettingsService _settingsService;
        /// <summary>
        /// Starts empty. GetLocationAsync clears it before adding its pin on each successful
        /// geocode, so the same instance stays bound.
        /// </summary>
        private ObservableCollection<Pin> _pinCollection = new ObservableCollection<Pin>();

        private bool _showMap;

        #region View Properties

        public Position MyPosition
        {
            get => _myPosition;
            set
            {
                _myPosition = value;
                OnPropertyChanged();
            }
        }

        public Customer Customer
        {
            get { return _customer; }
            set
            {
                _customer = value;
                OnPropertyChanged("Customer");
                // Every assignment starts a new geocode in the background, so reloading the
                // customer on appearing geocodes again and replaces the pin.
                Task.Run(async () => await GetLocationAsync());
            }
        }

        /// <summary>
        /// Asked of the platform info service on every read with no caching, and no change
        /// notification is raised when the permission changes.
        /// </summary>
        public bool IsShowingUser => DependencyService.Get<IInfoService>().IsLocationGranted();

        public ObservableCollection<Pin> PinCollection
        {
            get { return _pinCollection; }
            set
            {
                _pinCollection = value;
                OnPropertyChanged("PinCollection");
            }
        }

        public bool ShowMap
        {
            get { return _showMap; }
            set
            {
                _showMap = value;
                OnPropertyChanged();
            }
        }

        #endregion

        #region Commands

        public ICommand AppBarLeftButtonCommand { get; private set; }
        public ICommand CallPhoneCommand { get; private set; }
        public ICommand SendEmailCommand { get; private set; }
        public ICommand SendSmsCommand { get; private set; }
        public ICommand CopyCommand { get; private set; }
        public ICommand AppearingCommand { get; private set; }
        public ICommand EditCustomerCommand { get; private set; }

        #endregion

        #region Constructor

        public CustomerDetailsViewModel(CustomerRepository customerRepository, 
            Services.Settings.ISettingsService settingsService, 
            Services.Logging.ILoggingService loggingService)
        {
            this._customerRepository = customerRepository;
            this._settingsService = settingsService;
            this._loggingService = loggingService;

            #region Commands

            AppBarLeftButtonCommand = new Command(async () => await NavigateBackAsync());
            AppearingCommand = new Command(async () => await OnAppearingAsync());
            CallPhoneCommand = new Command(CallPhone);
            SendEmailCommand = new Command(SendEmail);
            SendSmsCommand = new Command(SendSms);
            CopyCommand = new Command(async (c) => await CopyAsync(c));

            #endregion

            #region Extended View Properties

            EditCustomerCommand = new Command(async () => await EditCustomerData());
            // The map shows by default. Only a found HideMapInCustomers setting can hide it, and
            // only when that setting is true.
            ShowMap = true;
            if (_settingsService.GetAppConfiguration(AppConfigurationKey.HideMapInCustomers, out bool hideMap))
            {
                ShowMap = !hideMap;
            }

            #endregion
        }

        #endregion

        public override async Task InitializeAsync(object navigationData)
        {
            // Any other navigation data, null included, leaves Customer unset, so no geocode runs
            // and OnAppearingAsync skips its reload.
            if (navigationData is Customer customer)
            {
                await Task.Run(() =>
                {
                    Customer = customer;
                });
            }
        }

        private async Task OnAppearingAsync()
        {
            // A customer without a UUID keeps the instance passed in; otherwise the repository's
            // copy replaces it, which also restarts the geocode through the setter.
            if (Customer != null && !string.IsNullOrEmpty(Customer.UUID))
            {
                Customer = await _customerRepository.GetItemAsync(Customer.UUID);
            }
        }

        /// <summary>
        /// Geocodes the address block and shows one pin for the first match. Any failure,
        /// including no match or a null customer, is swallowed, leaving the map without a pin and
        /// MyPosition unchanged.
        /// </summary>
        private async Task GetLocationAsync()
        {
            try
            {
                // Xamarin.Essentials turns the free-text address block into candidate locations,
                // and only the first candidate is used.
                var locations = await Geocoding.GetLocationsAsync(Customer.AddressBlock);
                Location location = locations?.FirstOrDefault();
                MyPosition = new Position(location.Latitude, location.Longitude);
                // The old pin is removed before the new one is added, so the map follows the most
                // recently geocoded address.
                PinCollection.Clear();
                PinCollection.Add(
                    new Pin
                    {
                        Position = MyPosition,
                        Type = PinType.Place,
                        Label = Customer.Name,
                        Address = Customer.AddressBlock,
                    }
                );
            }
            catch (Exception)
            {
            }
        }

        private void SendSms()
        {
            // SMS uses only the mobile number, so a customer with only a landline phone gets the
            // no-mobile alert.
            if (!string.IsNullOrEmpty(Customer.Mobile))
            {
                var messenger = CrossMessaging.Current.SmsMessenger;
                // When the device cannot send SMS, the user sees an alert and no send is
                // attempted.
                if (messenger.CanSendSms)
                {
                    messenger.SendSms(Customer.Mobile);
                }
                else
                {
                    DialogService.ShowAlertAsync(AppResources.dia_NoSmsContract, AppResources.err_Title, AppResources.glo_Ok);
                }
            }
            else
            {
                DialogService.ShowAlertAsync(AppResources.dia_NoMobile, AppResources.err_Title, AppResources.glo_Ok);
            }
        }

        private async Task CopyAsync(object obj)
        {
            if (obj is string str)
            {
                // Null, empty and non-string parameters do nothing. A non-empty string is copied,
                // then shown back as the alert message under a copied-to-clipboard title.
                if (!string.IsNullOrEmpty(str))
                {
                    Plugin.Clipboard.CrossClipboard.Current.SetText(str);
                    await DialogService.ShowAlertAsync(str, AppResources.msg_CopiedToClipboard, AppResources.glo_Ok);
                }
            }
        }

        private void SendEmail()
        {
            // An empty address shows the no-email alert before device capability is checked.
            if (!string.IsNullOrEmpty(Customer.Email))
            {
                var messenger = CrossMessaging.Current.EmailMessenger;
                if (messenger.CanSendEmail)
                {
                    messenger.SendEmail(Customer.Email);
                }
                else
                {
                    DialogService.ShowAlertAsync(AppResources.dia_NoEmailContract, AppResources.err_Title, AppResources.glo_Ok);
                }
            }
            else
            {
                DialogService.ShowAlertAsync(AppResources.dia_NoEmail, AppResources.err_Title, AppResources.glo_Ok);
            }
        }

        private void CallPhone()
        {
            // Either number is enough to try a call, and the mobile number wins when both exist:
            // Mobile "A" with Phone "B" dials "A", while an empty Mobile falls back to "B".
            if (!string.IsNullOrEmpty(Customer.Phone) || !string.IsNullOrEmpty(Customer.Mobile))
            {
                var phoneCallTask = CrossMessaging.Current.PhoneDialer;
                if (phoneCallTask.CanMakePhoneCall)
                {
                    string phone = string.IsNullOrEmpty(Customer.Mobile) ? Customer.Phone : Customer.Mobile;
                    phoneCallTask.MakePhoneCall(phone);
                }
                else
                {
                    DialogService.ShowAlertAsync(AppResources.dia_NoPhoneContract, AppResources.err_Title, AppResources.glo_Ok);
                }
            }
            else
            {
                DialogService.ShowAlertAsync(AppResources.dia_NoPhone, AppResources.err_Title, AppResources.glo_Ok);
            }
        }

        private async Task NavigateBackAsync()
        {
            await NavigationService.NavigateBackAsync();
        }

        private async Task EditCustomerData()
        {
            // Without a loaded customer the command does nothing.
            if (Customer != null)
            {
                // The request carries the customer's client and UUID and the user id from
                // settings, and is passed as navigation data to the request details page.
                var ur = new UserRequest
                {
                    Client = Customer.Client,
                    IsCustomerDataRecord = 1,
                    CustomerId = Customer.UUID,
                    UserId = _settingsService.UserId,
                };

                await NavigationService.NavigateToAsync<UserRequestDetailsViewModel>(ur);
            }
        }
    }
}
