/*
 * Shows one ticket with its customer, turns the ticket's fields into display flags and offers
 * actions on them. InitializeAsync takes the Ticket from navigation and assigns SelectedTicket,
 * whose setter recomputes ShowTicketInfo, HasLevels, IsPrivate and IsInstructorRequest; it then
 * loads the customer by the ticket's CustomerId. The call, email and SMS actions read that loaded
 * customer and either open the device messenger or show an alert. The extend and edit actions
 * build a UserRequest from the ticket or customer plus the user id from settings and navigate to
 * the request page with it, while level editing passes the ticket itself.
 */
#region Using

using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using BelleVex.SA.Common.Entities;
using BelleVex.SA.Helpers;
using BelleVex.SA.Localization;
using BelleVex.SA.Services.Logging;
using BelleVex.SA.Services.Settings;
using BelleVex.SA.Services.Store;
using BelleVex.SA.ViewModels.Base;
using BelleVex.SA.Views;
using Plugin.Messaging;
using Xamarin.Forms;

#endregion Using

namespace BelleVex.SA.ViewModels
{
    public class TicketDetailsViewModel : ViewModelBase
    {
        #region Attributes

        private readonly ILoggingService _loggingService;
        private readonly ISettingsService _settingsService;
        private Ticket _selectedTicket;
        private Customer _selectedCustomer;
        private bool _showTicketInfo;
        private bool _hasLevels;
        /// <summary>
        /// Stays false unless the app configuration holds a value for it, which the constructor
        /// reads.
        /// </summary>
        private bool _showGroupTicketsInsteadOfGroups = false;
        private readonly CustomerRepository _customerRepository;
        private bool _isPrivate;
        private bool _isInstructorRequest;

        #endregion Attributes

        #region Properties

        public ICommand AppBarLeftButtonCommand { get; private set; }
        public ICommand CallPhoneCommand { get; private set; }
        public ICommand SendEmailCommand { get; private set; }
        public ICommand SendSmsCommand { get; private set; }
        public ICommand EditLevelsCommand { get; private set; }
        public ICommand AppearingCommand { get; private set; }
        public ICommand ExtendTicketCommand { get; private set; }
        public ICommand EditTicketDataCommand { get; private set; }
        public ICommand EditCustomerDataCommand { get; private set; }

        public Ticket SelectedTicket
        {
            get { return _selectedTicket; }
            set
            {
                _selectedTicket = value;
                // Ticket info is shown when the configuration asks for it or when IsPrivate is
                // above zero. For example, IsPrivate 2 shows the info, while the IsPrivate
                // property below, which needs exactly 1, stays false.
                ShowTicketInfo = ShowGroupTicketsInsteadOfGroups;
                if (!ShowTicketInfo) { ShowTicketInfo = _selectedTicket?.IsPrivate > 0; }
                HasLevels = _selectedTicket?.GermanLevels?.Count > 0;
                IsPrivate = _selectedTicket?.IsPrivate == 1;
                // The comparison with the logged-in user id ignores case. A missing ticket or a
                // missing request id gives false.
                IsInstructorRequest = _selectedTicket?.InstructorRequestId?.Equals(_settingsService.UserId, StringComparison.OrdinalIgnoreCase) ?? false;
                OnPropertyChanged(nameof(SelectedTicket));
                // LevelInformation is computed on each read, so its change has to be raised by
                // hand whenever the ticket changes.
                OnPropertyChanged(nameof(LevelInformation));
            }
        }

        public bool IsPrivate
        {
            get { return _isPrivate; }
            private set
            {
                _isPrivate = value;
                OnPropertyChanged(nameof(IsPrivate));
            }
        }

        public Customer SelectedCustomer
        {
            get { return _selectedCustomer; }
            set
            {
                _selectedCustomer = value;
                OnPropertyChanged(nameof(SelectedCustomer));
            }
        }

        public bool ShowTicketInfo
        {
            get { return _showTicketInfo; }
            private set
            {
                _showTicketInfo = value;
                OnPropertyChanged(nameof(ShowTicketInfo));
            }
        }

        public bool HasLevels
        {
            get { return _hasLevels; }
            private set
            {
                _hasLevels = value;
                OnPropertyChanged(nameof(HasLevels));
            }
        }

        /// <summary>
        /// Gives the done count over the total count of the ticket's levels. It counts levels whose
        /// State equals the value that TicketLevelsViewModel.CommitLevelChanges sets, so 5 levels
        /// with 3 so marked give "3 / 5". Without levels it is an empty string.
        /// </summary>
        public string LevelInformation
        {
            get
            {
                var result = "";
                if (HasLevels)
                {
                    result = string.Format("{0} / {1}", SelectedTicket.GermanLevels?.Count(x => x.State == "Abgeschlossen") ?? 0, SelectedTicket.GermanLevels?.Count ?? 0);
                }
                return result;
            }
        }

        public bool ShowGroupTicketsInsteadOfGroups
        {
            get { return _showGroupTicketsInsteadOfGroups; }
            private set
            {
                _showGroupTicketsInsteadOfGroups = value;
                OnPropertyChanged(nameof(ShowGroupTicketsInsteadOfGroups));
            }
        }

        /// <summary>
        /// Ist der angemeldete Benutzer der angefragte Lehrer?
        /// </summary>
        public bool IsInstructorRequest
        {
            get { return _isInstructorRequest; }
            private set
            {
                _isInstructorRequest = value;
                OnPropertyChanged(nameof(IsInstructorRequest));
            }
        }

        #endregion Properties

        #region Constructor

        public TicketDetailsViewModel(CustomerRepository customerRepository, ISettingsService settingsService, ILoggingService loggingService)
        {
            _customerRepository = customerRepository;
            _settingsService = settingsService;
            _loggingService = loggingService;

            AppBarLeftButtonCommand = new Command(async () => await NavigateBackAsync());
            CallPhoneCommand = new Command(() => CallPhone());
            SendEmailCommand = new Command(() => SendEmail());
            SendSmsCommand = new Command(() => SendSms());
            EditLevelsCommand = new Command(async () => await EditLevels());
            AppearingCommand = new Command(async () => await OnAppearingAsync());
            ExtendTicketCommand = new Command(async () => await ExtendTicket());
            EditTicketDataCommand = new Command(async () => await EditTicketData());
            EditCustomerDataCommand = new Command(async () => await EditCustomerData());

            // This is read here, before any ticket is set, so the SelectedTicket setter already
            // sees the configured value. When the key is absent, the field keeps its false
            // default.
            if (_settingsService.GetAppConfiguration(AppConfigurationKey.ShowGroupTicketsInsteadOfGroups, out bool result))
            {
                ShowGroupTicketsInsteadOfGroups = result;
            }
        }

        #endregion Constructor

        #region Override

        /// <summary>
        /// Anything but a Ticket is ignored and leaves the page empty. The customer is loaded only
        /// after SelectedTicket is set, so until the await finishes SelectedCustomer is null and
        /// the contact actions show their missing-data alerts.
        /// </summary>
        public override async Task InitializeAsync(object navigationData)
        {
            var navigationObject = navigationData as Ticket;
            if (navigationObject != null)
            {
                SelectedTicket = navigationObject;
                if (SelectedTicket != null)
                {
                    // Alle notwendigen Daten abfragen
                    SelectedCustomer = await _customerRepository.GetItemAsync(SelectedTicket.CustomerId);
                }
            }
        }

        #endregion Override

        #region Methods

        /// <summary>
        /// Wird aufgerufen, wenn sich diese Seite anzeigt, um die Stufen-Information zu aktualisieren
        /// </summary>
        /// <returns></returns>
        private async Task OnAppearingAsync()
        {
            // No value is stored for LevelInformation, so raising its change makes a bound view
            // re-read the current count of the ticket's levels each time the page shows.
            OnPropertyChanged(nameof(LevelInformation));
        }

        /// <summary>
        /// Handle the back press in the app bar
        /// </summary>
        /// <returns></returns>
        private async Task NavigateBackAsync()
        {
            await NavigationService.NavigateBackAsync();
        }

        /// <summary>
        /// Stufen bearbeiten
        /// </summary>
        private async Task EditLevels()
        {
            // Passes the ticket itself, which is the only navigation data
            // TicketLevelsViewModel.InitializeAsync accepts.
            await NavigationService.NavigateToAsync<TicketLevelsViewModel>(SelectedTicket);
        }

        /// <summary>
        /// Senden einer SMS
        /// </summary>
        private void SendSms()
        {
            // First checks that the customer has a mobile number, then that the device can send
            // SMS at all. Each failed check shows its own alert and sends nothing.
            if (!string.IsNullOrEmpty(SelectedCustomer?.Mobile))
            {
                var messengerHub = CrossMessaging.Current.SmsMessenger;
                if (messengerHub.CanSendSms)
                {
                    messengerHub.SendSms(SelectedCustomer.Mobile);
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

        /// <summary>
        /// Senden einer E-Mail
        /// </summary>
        private void SendEmail()
        {
            // Runs the same two checks as SendSms: an address must exist, and the device must be
            // able to send mail.
            if (!string.IsNullOrEmpty(SelectedCustomer?.Email))
            {
                var messengerHub = CrossMessaging.Current.EmailMessenger;
                if (messengerHub.CanSendEmail)
                {
                    messengerHub.SendEmail(to: SelectedCustomer.Email);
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

        /// <summary>
        /// Anrufen
        /// </summary>
        private void CallPhone()
        {
            // Either number is enough to go on. When both exist, the mobile number is dialed; the
            // phone number is used only when the mobile one is null or empty.
            if (!string.IsNullOrEmpty(SelectedCustomer?.Phone) || !string.IsNullOrEmpty(SelectedCustomer?.Mobile))
            {
                var messengerHub = CrossMessaging.Current.PhoneDialer;
                if (messengerHub.CanMakePhoneCall)
                {
                    var callTarget = string.IsNullOrEmpty(SelectedCustomer.Mobile)
                        ? SelectedCustomer.Phone
                        : SelectedCustomer.Mobile;
                    messengerHub.MakePhoneCall(callTarget);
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

        /// <summary>
        /// Antrag zur Verlängerung des Schülerscheins anlegen
        /// </summary>
        private async Task ExtendTicket()
        {
            // Only tickets with IsPrivate exactly 1 can be extended. For any other ticket, or with
            // no ticket, the command does nothing and shows no alert.
            if (_selectedTicket != null && _selectedTicket.IsPrivate == 1)
            {
                // Begin and end are both set to one day after the ticket's EndDate. Without an
                // EndDate they fall back to one day after now, which keeps the current time of
                // day. Each of the three request builders in this class sets a different record
                // flag to 1.
                var requestRecord = new UserRequest
                {
                    Client = _selectedTicket.Client,
                    IsTicketExtensionRecord = 1,
                    TicketId = _selectedTicket.UUID,
                    UserId = _settingsService.UserId,
                    TicketExtensionBegin = _selectedTicket.EndDate?.AddDays(1) ?? DateTime.Now.AddDays(1),
                    TicketExtensionEnd = _selectedTicket.EndDate?.AddDays(1) ?? DateTime.Now.AddDays(1),
                };
                var navigationData = requestRecord;
                await NavigationService.NavigateToAsync<UserRequestDetailsViewModel>(navigationData);
            }
        }

        /// <summary>
        /// Antrag zur Anpassung der Ausweisdaten anlegen
        /// </summary>
        private async Task EditTicketData()
        {
            // Does nothing without a ticket. The request carries only the client, the ticket UUID,
            // the user id and the ticket-data flag.
            if (_selectedTicket != null)
            {
                var userRequest = new UserRequest
                {
                    Client = SelectedTicket.Client,
                    IsTicketDataRecord = 1,
                    TicketId = SelectedTicket.UUID,
                    UserId = _settingsService.UserId
                };
                var navigationData = userRequest;
                await NavigationService.NavigateToAsync<UserRequestDetailsViewModel>(navigationData);
            }
        }

        /// <summary>
        /// Antrag zur Anpassung der Kundendaten anlegen
        /// </summary>
        private async Task EditCustomerData()
        {
            // Depends on the customer loaded in InitializeAsync rather than on the ticket.
            // TicketId is filled in when a ticket exists and stays null otherwise.
            if (_selectedCustomer != null)
            {
                var userRequest = new UserRequest
                {
                    Client = SelectedCustomer.Client,
                    IsCustomerDataRecord = 1,
                    CustomerId = SelectedCustomer.UUID,
                    UserId = _settingsService.UserId,
                    TicketId = _selectedTicket?.UUID,
                };
                var navigationData = userRequest;
                await NavigationService.NavigateToAsync<UserRequestDetailsViewModel>(navigationData);
            }
        }

        #endregion Methods
    }
}
