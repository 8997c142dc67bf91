using BelleVex.SA.Exceptions;
using BelleVex.SA.Localization;
using BelleVex.SA.Services.Logging;
using BelleVex.SA.Services.Notification;
using BelleVex.SA.Services.Request;
using BelleVex.SA.Services.Settings;
using BelleVex.SA.Services.Sync;
using BelleVex.SA.ViewModels.Base;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace BelleVex.SA.ViewModels
{
    public class SettingsViewModel : ViewModelBase
    {
        #region Private Fields
        private bool _serviceUrlVisible;
        private bool _generalSettingsVisible;
        private ISyncService _syncService;
        private ISettingsService _settingsService;
        private IRequestService _requestService;
        private readonly INotificationService _notificationService;
        private bool _urlPanelOpen;
        private bool _pushInitialState;
        private ShowMode _mode;
        #endregion

        #region Public Enums

        /// <summary>
        /// Modes of the display settings view
        /// </summary>
        public enum ShowMode
        {
            Full,
            Login
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// The mode of the display settings view
        /// </summary>
        public ShowMode Mode
        {
            get => _mode;
            private set
            {
                _mode = value;
                // Only Full shows the general settings; Login mode hides them but keeps the
                // service URL section.
                GeneralSettingsVisible = _mode == ShowMode.Full;
                // The service URL section is visible in both modes.
                ServiceUrlVisible = true;
                OnPropertyChanged("Mode");
            }
        }

        /// <summary>
        /// Indiacte if the General Settings section is visible
        /// </summary>
        public bool GeneralSettingsVisible
        {
            get => _generalSettingsVisible;
            private set
            {
                _generalSettingsVisible = value;
                OnPropertyChanged("GeneralSettingsVisible");
            }
        }

        /// <summary>
        /// Indicates if the Service Url section is visible
        /// </summary>
        public bool ServiceUrlVisible
        {
            get => _serviceUrlVisible;
            private set
            {
                _serviceUrlVisible = value;
                OnPropertyChanged("ServiceUrlVisible");
            }
        }

        /// <summary>
        /// Indicates if url panel section is open
        /// </summary>
        public bool UrlPanelOpen
        {
            get => _urlPanelOpen;
            set
            {
                _urlPanelOpen = value;
                OnPropertyChanged("UrlPanelOpen");
            }
        }

        /// <summary>
        /// The service url
        /// </summary>
        public string ServiceUrl
        {
            get => _settingsService.ServiceUrl;
            set
            {
                // The value goes straight to the settings service; the request service keeps using
                // its old base URL until ResetBaseUrl runs when the panel closes.
                _settingsService.ServiceUrl = value;
                OnPropertyChanged("ServiceUrl");
            }
        }

        /// <summary>
        /// Indicates if push notification is enabled
        /// </summary>
        public bool PushEnabled
        {
            get => _settingsService.PushEnabled;
            set
            {
                _settingsService.PushEnabled = value;
                OnPropertyChanged("PushEnabled");
            }
        }

        /// <summary>
        /// A command that will be executed when the view disapears
        /// </summary>
        public ICommand DisappearingCommand { get; private set; }

        /// <summary>
        /// Command to send logs
        /// </summary>
        public ICommand SendLogsCommand { get; private set; }

        /// <summary>
        /// Command to execute the left app bar command
        /// </summary>
        public ICommand AppBarLeftButtonCommand { get; private set; }

        /// <summary>
        /// Command to clear the stored data
        /// </summary>
        public ICommand ClearDataCommand { get; private set; }

        /// <summary>
        /// Command to open the service url panel
        /// </summary>
        public ICommand ShowServiceUrlCommand { get; private set; }

        /// <summary>
        /// Command to close the service url panel
        /// </summary>
        public ICommand HideServiceUrlCommand { get; private set; }

        #endregion

        #region Constructor

        public SettingsViewModel(ISyncService syncService, ISettingsService settingsService, 
            INotificationService notificationService, IRequestService requestService)
        {
            _syncService = syncService;
            _settingsService = settingsService;
            _notificationService = notificationService;
            _requestService = requestService;
            // The push setting at construction is the baseline; SavePush only re-registers when
            // the current value differs from it.
            _pushInitialState = _settingsService.PushEnabled;
            AppBarLeftButtonCommand = new Command(async () => await NavigateBackAsync());
            // Leaving the page by any route still saves the push choice, so a change is not lost
            // when the back button is not used.
            DisappearingCommand = new Command(async () => await SavePush());
            ClearDataCommand = new Command(async () => await ClearDataAsync());
            ShowServiceUrlCommand = new Command(() => UrlPanelOpen = true);
            HideServiceUrlCommand = new Command(() => ServiceUrlChanged());
            SendLogsCommand = new Command(async () => await SendLogs());
            // Full is the default until InitializeAsync receives a ShowMode; the setter also
            // recomputes section visibility.
            Mode = ShowMode.Full;
        }
        #endregion

        #region Overridden NavigationInterface Methods

        public override async Task InitializeAsync(object navigationData)
        {
            // Any other navigation data leaves the mode as set in the constructor.
            if (navigationData is ShowMode displayMode)
                Mode = displayMode;
        }

        #endregion

        #region Private Helpers

        /// <summary>Send logs to support</summary>
        private async Task SendLogs()
        {
            try
            {
                // Failures are logged rather than rethrown, so the command never faults the page.
                await LocalLogService.SendLogs(_settingsService.Client, _settingsService.User);
            }
            catch (Exception exception)
            {
                // Logging
                LoggingService.LogError(exception, true);
            }
        }

        private void ServiceUrlChanged()
        {
            UrlPanelOpen = false;
            // Closing the panel is the point where an edited service URL takes effect for later
            // requests.
            _requestService.ResetBaseUrl();
        }

        /// <summary>
        /// Clears the stored data asynchronously.
        /// </summary>
        private async Task ClearDataAsync()
        {
            IsBusy = true;
            // The five-second pause keeps the busy indicator up before clearing starts; IsBusy
            // stays true if ClearDataAsync throws, since there is no finally.
            await Task.Delay(5000);
            await _syncService.ClearDataAsync();
            IsBusy = false;
        }

        /// <summary>
        /// Navigates back to the previous page asynchronously.
        /// </summary>
        private async Task NavigateBackAsync()
        {
            // Saving first makes sure the registration runs before this page is popped.
            await SavePush();
            await NavigationService.NavigateBackAsync();
        }

        private async Task SavePush()
        {
            // Registration runs only on a real change, so toggling on and back off before leaving
            // sends nothing.
            if (_pushInitialState != PushEnabled)
            {
                await _notificationService.RegisterPush(PushEnabled, _settingsService.PushToken);
                // The baseline moves only after RegisterPush returns, so if it throws the next
                // save tries again.
                _pushInitialState = PushEnabled;
            }
        }
        #endregion
    }
}
