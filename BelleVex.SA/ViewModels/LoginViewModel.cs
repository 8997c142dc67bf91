/*
 * Signs a staff user in, either online through the request service or offline against stored
 * credentials, and stores the session in settings before opening the home view. The login button
 * and a silent re-login on appearing both go through Authenticate. Online, it fetches a token,
 * checks its claims, clears local data when the client or user changed, then saves the token,
 * expiration, server time offset and user profile. Each caught failure goes through ClearLogin,
 * and only an authenticated run resets InitiallySynced and navigates home.
 */
namespace BelleVex.SA.ViewModels
{
    using Acr.UserDialogs;
    using BelleVex.SA.Exceptions;
    using BelleVex.SA.Localization;
    using BelleVex.SA.Services.JwtService;
    using Plugin.Connectivity;
    using System;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Xamarin.Forms;
    using BelleVex.SA.Common.Dtos;
    using BelleVex.SA.Helpers;
    using BelleVex.SA.Models;
    using BelleVex.SA.Services;
    using BelleVex.SA.Services.Logging;
    using BelleVex.SA.Services.Request;
    using BelleVex.SA.Services.Settings;
    using BelleVex.SA.Services.Sync;
    using BelleVex.SA.ViewModels.Base;

    public class LoginViewModel : ViewModelBase
    {
        #region Services

        private ISettingsService _settingsService;

        private ILoggingService _loggingService;

        private ISyncService _syncService;

        private IRequestService _requestService;

        private IJwtSecurityService _jwtSecurityService;


        #endregion

        #region Properties

        public Xamarin.Forms.Command ShowSettingsCommand { get; private set; }

        public Xamarin.Forms.Command CancelLoginCommand { get; private set; }

        private bool _settingsVisible;

        public bool SettingsVisible
        {
            get { return this._settingsVisible; }
            private set
            {
                this._settingsVisible = value;
                this.OnPropertyChanged(nameof(this.SettingsVisible));
            }
        }

        private string _client;
        /// <summary>
        /// Prefilled from the stored client; Authenticate compares it with the stored value before
        /// any network call.
        /// </summary>
        public string Client
        {
            get { return this._client; }
            set
            {
                this._client = value;
                this.OnPropertyChanged(nameof(this.Client));
            }
        }

        private string _user;
        public string User
        {
            get { return this._user; }
            set
            {
                this._user = value;
                this.OnPropertyChanged(nameof(this.User));
            }
        }

        private string _password;
        public string Password
        {
            get { return this._password; }
            set
            {
                this._password = value;
                this.OnPropertyChanged(nameof(this.Password));
            }
        }

        private string _message;
        public string Message
        {
            get { return this._message; }
            set
            {
                this._message = value;
                this.OnPropertyChanged(nameof(this.Message));
            }
        }

        public bool _loginFailed;
        public bool LoginFailed
        {
            get { return this._loginFailed; }
            set
            {
                this._loginFailed = value;
                this.OnPropertyChanged(nameof(this.LoginFailed));
            }
        }

        public ICommand LoginCommand { get; private set; }

        public ICommand SignupCommand { get; private set; }

        public ICommand AppearingCommand { get; private set; }

        #endregion

        public LoginViewModel(
            ISettingsService settingsService, 
            ILoggingService loggingService, 
            ISyncService syncService,
            IRequestService requestService,
            IJwtSecurityService jwtSecurityService)
        {
            this._settingsService = settingsService;
            this._loggingService = loggingService;
            this._syncService = syncService;
            this._requestService = requestService;
            this._jwtSecurityService = jwtSecurityService;

            this.LoginCommand = new Command(async c => await this.OnLoginAsync());
            this.SignupCommand = new Command(async c => await this.OnSignUpAsync());
            this.AppearingCommand = new Command(async () => await this.Init());
            this.ShowSettingsCommand = new Command(async () => await this.ShowSettings());
            this.CancelLoginCommand = new Command(() => this.CancelLogin());
            this.Client = this._settingsService.Client;
            this.SettingsVisible = true;
        }

        /// <summary>
        /// Runs on each appearance. The stored session is dropped first, so the home view is
        /// reached again only through Authenticate. When a session existed, the stored user name,
        /// password and client are replayed with checkOfflineAccess false; offline, that path
        /// accepts any three non-empty values.
        /// </summary>
        private async Task Init()
        {
            var wasAuthenticated = this._settingsService.IsAuthenticated;
            this._settingsService.IsAuthenticated = false;
            this._settingsService.Token = string.Empty;
            if (wasAuthenticated)
            {
                var user = new UserDto()
                {
                    Username = this._settingsService.User,
                    Password = this._settingsService.Password,
                    Client = this._settingsService.Client
                };
                await this.Authenticate(user, false);
            }
        }

        /// <summary>
        /// Cancels the operation in progress through the request service.
        /// </summary>
        private void CancelLogin()
        {
            this._requestService.CancelOperation();
        }

        //Event for Signup button
        private async Task OnSignUpAsync()
        {
            await this.NavigationService.NavigateToAsync<HomeViewModel>();
        }

        //Event for Login button clicked
        private async Task OnLoginAsync()
        {
            var user = new UserDto()
            {
                Username = this.User,
                Password = this.Password,
                Client = this.Client
            };
            this.Message = string.Empty;

            await this.Authenticate(user, true);
        }

        private async Task Authenticate(UserDto user, bool checkOfflineAccess)
        {
            bool offline = false;
            // Cleared first so any exception leaves the user unauthenticated and skips the
            // navigation at the end.
            this._settingsService.IsAuthenticated = false;
            try
            {
                this.IsBusy = true;

                // A client different from the stored one resets sync state before any network
                // call. This comparison is case-sensitive, unlike the later check against the
                // token claim.
                if (this._settingsService.Client != user.Client)
                {
                    this._syncService.ResetSync();
                }

                if (CrossConnectivity.Current.IsConnected)
                {

                    var auth = await this._requestService.Authenticate(user, this._settingsService.ClientId, this._settingsService.ClientSecret);
                    // A missing response or empty token becomes ServiceAuthenticationException, so
                    // it shows the same invalid-credentials message below.
                    if ((auth == null) || string.IsNullOrEmpty(auth.Token))
                    {
                        throw new ServiceAuthenticationException("An authentication problem occurred.");
                    }

                    var userId = this._jwtSecurityService.GetUserId(auth.Token);
                    var client = this._jwtSecurityService.GetClient(auth.Token);
                    var role = this._jwtSecurityService.GetRole(auth.Token);
                    var expiration = this._jwtSecurityService.GetExpiration(auth.Token);

                    // Bad claims throw before anything is stored and end in ClearLogin.
                    this.ValidateToken(userId, client, expiration, role);

                    // Local data is cleared when the token's client differs from the stored one,
                    // or, for the same client, when the user id differs. Both comparisons ignore
                    // case, and nothing is cleared when the stored values are empty.
                    if (!string.IsNullOrEmpty(this._settingsService.Client) && !this._settingsService.Client.Equals(client, StringComparison.OrdinalIgnoreCase))
                    {
                        await this._syncService.ClearDataAsync();
                    }
                    else if (!string.IsNullOrEmpty(this._settingsService.UserId) && !this._settingsService.UserId.Equals(userId, StringComparison.OrdinalIgnoreCase))
                    {
                        await this._syncService.ClearDataAsync();
                    }

                    // Kept because user is replaced below by the server profile, and the stored
                    // password must be the one just entered.
                    var usedPassword = user.Password;

                    this._settingsService.Expiration = expiration.ToString();
                    this._settingsService.Token = auth.Token;
                    // Offset of the server clock from the device clock: a server time of 10:00:05
                    // against a device time of 10:00:00 stores +5 seconds.
                    this._settingsService.ServerTimeOffset = auth.Time.Subtract(DateTime.Now);
                    this._settingsService.AppConfiguration = auth.AppConfiguration;
                    this._settingsService.UserConfiguration = auth.UserConfiguration;
                    this._settingsService.UserId = userId;
                    // Stored in lower case, so the case-sensitive check at the start treats a
                    // typed "ABC" as a different client from a stored "abc".
                    this._settingsService.Client = client.ToLower();
                    // The base URL for this client is resolved before the profile request, and the
                    // profile path is placed under it.
                    var newBaseUrl = await this._requestService.EnsureBaseUrl(client);
                    var requestUrl = UriHelper.CombineUri(new[] { newBaseUrl, $"/users/{client}/{userId}" });

                    user = await this._requestService.GetAsync<UserDto>(requestUrl, this._settingsService.Token);
                    this._settingsService.UserLastName = user.LastName;
                    this._settingsService.UserFirstName = user.FirstName;
                    this._settingsService.Role = user.Role;
                    this._settingsService.User = user.Username;
                    this._settingsService.Password = usedPassword;
                    // Carriage returns become CR-LF for display; a null message stays null.
                    this._settingsService.LastUserMessage = user.Message?.Replace("\r", "\r\n");
                    // Set last, so a failure while loading the profile leaves the session
                    // unauthenticated.
                    this._settingsService.IsAuthenticated = true;
                }
                else
                {
                    // Selects the offline wording if authentication fails below.
                    offline = true;
                    // Error because no internet connection
                    if (!checkOfflineAccess && (!string.IsNullOrEmpty(user.Username) && !string.IsNullOrEmpty(user.Password) && !string.IsNullOrEmpty(user.Client)))
                    {
                        // Silent re-login from Init: the stored values only need to be non-empty.
                        this._settingsService.IsAuthenticated = true;
                    }
                    else if (checkOfflineAccess && user.Username.Equals(this._settingsService.User) && user.Password.Equals(this._settingsService.Password) && user.Client.Equals(this._settingsService.Client))
                    {
                        // Manual login offline: the typed user, password and client must equal the
                        // stored ones exactly, including case.
                        this._settingsService.IsAuthenticated = true;
                    }
                    else
                    {
                        throw new ServiceAuthenticationException(AppResources.glo_InvalidCredentialsOffline);
                    }
                }
            }
            catch (ServiceAuthenticationException ex)
            {
                this._loggingService.LogInfo(ex.Message, true);
                // Offline failures get the offline-specific text, online ones the general
                // invalid-credentials text.
                this.ClearLogin(offline ? AppResources.glo_InvalidCredentialsOffline : AppResources.glo_InvalidCredentials);
            }
            catch (HttpRequestExceptionEx ex)
            {
                this._loggingService.LogInfo(ex.Message, true);
                this.ClearLogin(AppResources.glo_LoginFailed);
            }
            catch (ConnectionException ex)
            {
                this._loggingService.LogInfo(ex.Message, true);
                // Shows the connection error's own content as the message.
                this.ClearLogin(ex.Content);
            }
            catch (Exception ex)
            {
                this._loggingService.LogError(ex, true);
                this.ClearLogin(AppResources.glo_LoginFailed);
            }
            finally
            {
                this.IsBusy = false;
            }

            // Checked after the finally block, so IsBusy is already off. Resetting InitiallySynced
            // makes HomeViewModel run a full sync on its first appearance.
            if (this._settingsService.IsAuthenticated)
            {
                this._syncService.InitiallySynced = false;
                await this.NavigationService.NavigateToAsync<HomeViewModel>();
            }
        }

        /// <summary>
        /// Checks if all the parameters are present and the user is a staff member.
        /// </summary>
        private void ValidateToken(string userId, string client, DateTime expiration, string role)
        {
            if (string.IsNullOrEmpty(userId))
            {
                throw new ServiceAuthenticationException("The user Id is not valid.");
            }
            if (string.IsNullOrEmpty(client))
            {
                throw new ServiceAuthenticationException("The client is not valid.");
            }

            if (expiration == DateTime.MinValue)
            {
                throw new ServiceAuthenticationException("The expiration date is not valid.");
            }

            // A null role makes the conditional call yield null, which is not true, so it is
            // rejected like any role other than Staff; the match ignores case.
            if (role?.Equals("Staff", StringComparison.InvariantCultureIgnoreCase) != true)
            {
                throw new ServiceAuthenticationException("This user has no permission to use the App.");
            }
        }

        /// <summary>
        /// Drops the session, expiration and stored user name and empties the password field. The
        /// stored password, client and user id stay in settings. HomeViewModel treats the emptied
        /// expiration as an expired session.
        /// </summary>
        private void ClearLogin(string message)
        {
            this._settingsService.IsAuthenticated = false;
            this._settingsService.Expiration = string.Empty;
            this._settingsService.Token = string.Empty;
            this._settingsService.User = string.Empty;
            this.Message = message;
            this.Password = string.Empty;
        }

        /// <summary>
        /// Opens settings in its login mode.
        /// </summary>
        private async Task ShowSettings()
        {
            await this.NavigationService.NavigateToAsync<SettingsViewModel>(SettingsViewModel.ShowMode.Login);
        }
    }
}
