/*
 * Drives the main menu screen after sign-in. It builds the menu entries, turns a chosen entry into
 * a navigation call, and shows counters and messages taken from settings and the sync service. The
 * sync service feeds it through two events, each marshalled onto the main thread. A started action
 * updates CurrentSyncAction and disables the entries whose data is being synced. A finished entity
 * type re-evaluates the entries and recomputes the matching counter. On appearing it either runs a
 * first full sync or reads all four counters directly, and the constructor starts a session check
 * that signs the user out when the stored expiration is missing or past.
 */
namespace BelleVex.SA.ViewModels
{
    using BelleVex.SA.Common.Dtos;
    using BelleVex.SA.Common.Entities;
    using BelleVex.SA.Common.Enums;
    using BelleVex.SA.Exceptions;
    using BelleVex.SA.Localization;
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Plugin.Connectivity;
    using Xamarin.Forms;
    using BelleVex.SA.Enums;
    using BelleVex.SA.Helpers;
    using BelleVex.SA.Models;
    using BelleVex.SA.Services;
    using BelleVex.SA.Services.Logging;
    using BelleVex.SA.Services.Request;
    using BelleVex.SA.Services.Store;
    using BelleVex.SA.Services.Sync;
    using BelleVex.SA.ViewModels.Base;
    using MenuItem = BelleVex.SA.Models.MenuItem;

    public class HomeViewModel : ViewModelBase
    {
        #region Current and Staff

        #region Current

        private string _message;

        /// <summary>
        /// Bound user message, copied once from the stored last user message in the constructor;
        /// nothing in this class sets it again.
        /// </summary>
        public string Message
        {
            get => this._message;
            set
            {
                this._message = value;
                this.OnPropertyChanged(nameof(this.Message));
            }
        }

        private string _timeRecordingMessage;

        /// <summary>
        /// Starts from the stored time-recording message and is refreshed by GetStaff after a Staff
        /// sync finishes.
        /// </summary>
        public string TimeRecordingMessage
        {
            get => this._timeRecordingMessage;
            set
            {
                this._timeRecordingMessage = value;
                this.OnPropertyChanged(nameof(this.TimeRecordingMessage));
            }
        }

        private ISyncService _syncService;

        private ILoggingService _loggingService;

        private StaffRepository _staffRepository;

        private string _currentSyncAction;

        /// <summary>
        /// Label of the sync step in progress, taken from the SyncActionStarted event argument;
        /// finishing an action does not clear it.
        /// </summary>
        public string CurrentSyncAction
        {
            get => this._currentSyncAction;
            private set
            {
                this._currentSyncAction = value;
                this.OnPropertyChanged(nameof(this.CurrentSyncAction));
            }
        }

        /// <summary>
        /// Keeps the session-check task started by the constructor, since a constructor cannot
        /// await it.
        /// </summary>
        private Task Validation { get; set; }

        /// <summary>
        /// Keeps the latest navigation task started by the SelectedCategory setter, since a
        /// property setter cannot await it.
        /// </summary>
        private Task Change { get; set; }

        #endregion

        #region Staff

        private MenuItem _selectedCategory;

        /// <summary>
        /// Selecting an entry starts navigation. An equal value is ignored, and a non-null entry
        /// whose Enabled flag is off is also ignored, so choosing an entry greyed out during sync
        /// keeps the previous selection. Null is always accepted, so OnCategoryChangedAsync can
        /// clear the selection after navigating.
        /// </summary>
        public MenuItem SelectedCategory
        {
            get => this._selectedCategory;
            set
            {
                if (this._selectedCategory != value)
                {
                    if ((value == null || value.Enabled))
                    {
                        this._selectedCategory = value;
                        this.OnPropertyChanged(nameof(this.SelectedCategory));
                        // Navigation starts without waiting. OnCategoryChangedAsync later sets
                        // this property back to null, which re-enters this setter once and stops
                        // at that method's null check.
                        this.Change = this.OnCategoryChangedAsync();
                    }
                }
            }
        }

        private string _user;

        public string User
        {
            get => this._user;
            set
            {
                if (this._user != value)
                {
                    this._user = value;
                    this.OnPropertyChanged(nameof(this.User));
                }
            }
        }

        private string _userImage;

        public string UserImage
        {
            get => this._userImage;
            set
            {
                if (this._userImage != value)
                {
                    this._userImage = value;
                    this.OnPropertyChanged(nameof(this.UserImage));
                }
            }
        }

        private int _privateBookingsCount;

        /// <summary>
        /// Recomputed from the sync service on later appearances and after each finished Ticket
        /// sync.
        /// </summary>
        public int PrivateBookingsCount
        {
            get => this._privateBookingsCount;
            set
            {
                this._privateBookingsCount = value;
                this.OnPropertyChanged(nameof(this.PrivateBookingsCount));
            }
        }

        private int _groupBookingsCount;

        /// <summary>
        /// Recomputed on later appearances and after each finished GroupAssignment sync.
        /// </summary>
        public int GroupBookingsCount
        {
            get => this._groupBookingsCount;
            set
            {
                this._groupBookingsCount = value;
                this.OnPropertyChanged(nameof(this.GroupBookingsCount));
            }
        }

        private int _unreadNotificationsCount;

        /// <summary>
        /// Recomputed on later appearances and after each finished TeamNotification sync.
        /// </summary>
        public int UnreadNotificationsCount
        {
            get => this._unreadNotificationsCount;
            set
            {
                this._unreadNotificationsCount = value;
                this.OnPropertyChanged(nameof(this.UnreadNotificationsCount));
            }
        }

        private int _checkoutsCount;

        /// <summary>
        /// Recomputed on later appearances and after either time-recording item type finishes
        /// syncing.
        /// </summary>
        public int CheckoutsCount
        {
            get => this._checkoutsCount;
            set
            {
                this._checkoutsCount = value;
                this.OnPropertyChanged(nameof(this.CheckoutsCount));
            }
        }

        private CustomerRepository _customerRepository;

        private bool _isOpen;

        /// <summary>
        /// Open state of the side menu; the left app-bar button toggles it and every category
        /// change closes it.
        /// </summary>
        public bool IsOpen
        {
            get => this._isOpen;
            set
            {
                if (this._isOpen != value)
                {
                    this._isOpen = value;
                    this.OnPropertyChanged(nameof(this.IsOpen));
                }
            }
        }

        private bool _isRefreshing;

        public bool IsRefreshing
        {
            get => this._isRefreshing;
            set
            {
                this._isRefreshing = value;
                this.OnPropertyChanged(nameof(this.IsRefreshing));
            }
        }

        /// <summary>
        /// Menu entries in display order. UpdateMenuState switches the Enabled flag of every entry
        /// except Dashboard and Custom.
        /// </summary>
        public ObservableCollection<MenuItem> Categories { get; private set; }

        public ICommand AppearingCommand { get; private set; }

        public ICommand AppBarLeftButtonCommand { get; private set; }

        public ICommand AppBarRightButtonCommand { get; private set; }

        public ICommand ShowTicketsCommand { get; private set; }

        public ICommand ShowTimeRecordingsCommand { get; private set; }

        public ICommand ShowTeamNotificationsCommand { get; private set; }

        public ICommand ShowSettingsCommand { get; private set; }

        public ICommand ShowAboutCommand { get; private set; }

        public ICommand LogoffCommand { get; private set; }

        /// <summary>
        /// The sync service, repositories and logger are held for the lifetime of the view. The
        /// event handlers below subscribe to the sync service and are not removed here.
        /// </summary>
        public HomeViewModel(ISyncService syncService, CustomerRepository customerRepository, StaffRepository staffRepository, ILoggingService loggingService)
        {
            this._syncService = syncService;
            this._customerRepository = customerRepository;
            this._staffRepository = staffRepository;
            this._loggingService = loggingService;
            this.AppearingCommand = new Command(async () => await this.OnAppearingAsync());
            this.AppBarLeftButtonCommand = new Command(() => this.OnMenuClick());
            this.AppBarRightButtonCommand = new Command(async () => await this.Sync());
            // Tickets, time recordings and team notifications can also be opened by these commands
            // directly, without going through SelectedCategory and its Enabled check.
            this.ShowTicketsCommand = new Command(async () => await this.NavigationService.NavigateToAsync<TicketsViewModel>());
            this.ShowTimeRecordingsCommand = new Command(async () => await this.NavigationService.NavigateToAsync<TimeRecordingViewModel>());
            this.ShowTeamNotificationsCommand = new Command(async () => await this.NavigationService.NavigateToAsync<TeamNotificationsViewModel>());
            this.ShowSettingsCommand = new Command(async () => await this.ShowSettings());
            this.ShowAboutCommand = new Command(async () => await this.ShowAbout());
            this.LogoffCommand = new Command(async () => await this.Logoff());
            // Dashboard comes first and has no case in OnCategoryChangedAsync, so selecting it
            // navigates nowhere.
            this.Categories = new ObservableCollection<MenuItem>()
            {
                new MenuItem() { Title = AppResources.mni_Dashboard, IconSource = "\uF80A", Type = Enums.Menu.Dashboard, Enabled = true },
                new MenuItem() { Title = AppResources.mni_Tickets, IconSource = "\uF3FF", Type = Enums.Menu.Tickets, Enabled = true },
                new MenuItem() { Title = AppResources.mni_TimeTracking, IconSource = "\uF4FD", Type = Enums.Menu.TimeTracking, Enabled = true },
                new MenuItem() { Title = AppResources.mni_Calendar, IconSource = "\uF133", Type = Enums.Menu.Calendar, Enabled = true },
                new MenuItem() { Title = AppResources.mni_SkiRace, IconSource = "\uF091", Type = Enums.Menu.SkiRaces, Enabled = true },
                new MenuItem() { Title = AppResources.mni_Staff, IconSource = "\uF007", Type = Enums.Menu.Staff, Enabled = true },
                new MenuItem() { Title = AppResources.mni_Customers, IconSource = "\uF6A4", Type = Enums.Menu.Customers, Enabled = true },
                new MenuItem() { Title = AppResources.mni_UserRequests, IconSource = "\uF0AE", Type = Enums.Menu.UserRequests, Enabled = true },
                new MenuItem() { Title = AppResources.mni_TeamNotifications, IconSource = "\uF4B6", Type = Enums.Menu.TeamNotifications, Enabled = true },
                new MenuItem() { Title = AppResources.mni_ExternalDocuments, IconSource = "\uF15C", Type = Enums.Menu.ExternalDocuments, Enabled = true },
            };
            // The Custom entry is appended last, and only when a custom URL is configured; the URL
            // value itself is not used here.
            if (this.SettingsService.GetUserConfiguration(UserConfigurationKey.CustomUrl, out string _))
            {
                this.Categories.Add(new MenuItem() { Title = AppResources.mni_Custom, IconSource = "\uF12E", Type = Enums.Menu.Custom, Enabled = true });
            }
            // Runs OnCategoryChangedAsync synchronously. The menu is closed and Dashboard matches
            // no case, so no await is reached, and the selection is reset to null before the
            // constructor continues.
            this.SelectedCategory = this.Categories.FirstOrDefault();
            // String concatenation turns a null part into an empty one, so a missing first name
            // still leaves a leading space before the last name.
            this.User = this.SettingsService.UserFirstName + " " + this.SettingsService.UserLastName;
            this.Message = this.SettingsService.LastUserMessage;
            this.TimeRecordingMessage = this.SettingsService.LastTimeRecordingMessage;
            // Handled through the dispatcher so that bound properties and menu entries change on
            // the main thread, whichever thread raises the event.
            this._syncService.SyncActionStarted += (s, e) => Dispatcher.BeginInvokeOnMainThread((Action)(() =>
            {
                this.CurrentSyncAction = e;
                this.UpdateMenuState();
            }));
            // Entries are re-evaluated first, then AfterSyncActions refreshes the one value tied
            // to the finished entity type.
            this._syncService.SyncActionFinished += (s, e) => Dispatcher.BeginInvokeOnMainThread(async () =>
            {
                this.UpdateMenuState();
                await this.AfterSyncActions(e);
            });
            // Started last, after the menu is built; it may show an alert and sign out before the
            // page is used.
            this.Validation = this.ValidateAsync();
        }

        #endregion

        #region Methods

        private void OnMenuClick()
        {
            this.IsOpen = !this.IsOpen;
        }

        /// <summary>
        /// Enables each entry only while none of the sync flags its data depends on is set. For
        /// example, Calendar is disabled while tickets, dates or group assignments sync, and
        /// Tickets additionally waits on ticket levels and feedbacks. A missing entry is skipped
        /// through the null-conditional call, and exceptions are logged rather than thrown.
        /// </summary>
        private void UpdateMenuState()
        {
            try
            {
                this.Categories.FirstOrDefault(x => x.Type == Enums.Menu.Tickets)?.Enable(!this._syncService.SyncingTickets && !this._syncService.SyncingDates && !this._syncService.SyncingTicketLevels && !this._syncService.SyncingTicketFeedbacks && !this._syncService.SyncingGroupAssignments);
                this.Categories.FirstOrDefault(x => x.Type == Enums.Menu.TimeTracking)?.Enable(!this._syncService.SyncingTimeRecordings && !this._syncService.SyncingTimeRecodingTicketItems && !this._syncService.SyncingTimeRecordingTimeItems);
                this.Categories.FirstOrDefault(x => x.Type == Enums.Menu.Calendar)?.Enable(!this._syncService.SyncingTickets && !this._syncService.SyncingDates && !this._syncService.SyncingGroupAssignments);
                this.Categories.FirstOrDefault(x => x.Type == Enums.Menu.SkiRaces)?.Enable(!this._syncService.SyncingSkiRaces);
                this.Categories.FirstOrDefault(x => x.Type == Enums.Menu.Staff)?.Enable(!this._syncService.SyncingStaff);
                this.Categories.FirstOrDefault(x => x.Type == Enums.Menu.Customers)?.Enable(!this._syncService.SyncingCustomers);
                this.Categories.FirstOrDefault(x => x.Type == Enums.Menu.ExternalDocuments)?.Enable(!this._syncService.SyncingExternalDocuments);
                this.Categories.FirstOrDefault(x => x.Type == Enums.Menu.UserRequests)?.Enable(!this._syncService.SyncingUserRequests);
                this.Categories.FirstOrDefault(x => x.Type == Enums.Menu.TeamNotifications)?.Enable(!this._syncService.SyncingTeamNotifications);
            }
            catch (Exception ex)
            {
                this._loggingService.LogError(ex, false);
            }
        }

        /// <summary>
        /// Maps the entity type reported by a finished sync action to the single value it affects
        /// and recomputes only that one. Both time-recording item types refresh CheckoutsCount, a
        /// Staff sync reloads the time-recording message, and other types change nothing. These
        /// calls pass true, whereas OnAppearingAsync passes false.
        /// </summary>
        private async Task AfterSyncActions(Type syncedEntity)
        {
            try
            {
                if (syncedEntity == typeof(Ticket))
                {
                    this.PrivateBookingsCount = await this._syncService.CalculatePrivateTicketsAsync(true);
                }
                else if (syncedEntity == typeof(GroupAssignment))
                {
                    this.GroupBookingsCount = await this._syncService.CalculateGroupTicketsAsync(true);
                }
                else if (syncedEntity == typeof(TimeRecordingTimeItem) || syncedEntity == typeof(TimeRecordingTicketItem))
                {
                    this.CheckoutsCount = await this._syncService.CalculateTimeRecordingsAsync(true);
                }
                else if (syncedEntity == typeof(TeamNotification))
                {
                    this.UnreadNotificationsCount = await this._syncService.CalculateUnreadTeamNotifications(true);
                }
                else if (syncedEntity == typeof(Staff))
                {
                    await this.GetStaff();
                }
            }
            catch (Exception ex)
            {
                this._loggingService.LogError(ex, false);
            }
        }

        /// <summary>
        /// Runs each time the page appears. A ConnectionException is logged as info and any other
        /// exception as an error, so neither escapes the appearing command.
        /// </summary>
        private async Task OnAppearingAsync()
        {
            try
            {
                await this.LoadUserImage();
                // A full sync runs until the sync service reports an initial sync; LoginViewModel
                // resets that flag after each successful login, so the first appearance after
                // login always syncs.
                if (!this._syncService.InitiallySynced)
                {
                    await this.Sync();
                }
                else
                {
                    // Counters are read directly only on later appearances; after a first sync
                    // they arrive through AfterSyncActions.
                    this.PrivateBookingsCount = await this._syncService.CalculatePrivateTicketsAsync(false);
                    this.CheckoutsCount = await this._syncService.CalculateTimeRecordingsAsync(false);
                    this.GroupBookingsCount = await this._syncService.CalculateGroupTicketsAsync(false);
                    this.UnreadNotificationsCount = await this._syncService.CalculateUnreadTeamNotifications(false);
                }
                // Retried because the first load leaves the image empty when no customer record is
                // found or the lookup throws.
                if (string.IsNullOrEmpty(this.UserImage))
                {
                    await this.LoadUserImage();
                }
            }
            catch (ConnectionException ex)
            {
                this._loggingService.LogInfo(ex.Message, true);
            }
            catch (Exception ex)
            {
                this._loggingService.LogError(ex, true);
            }
        }

        /// <summary>
        /// Looks up the signed-in user as a customer by the stored user id and shows that record's
        /// image URL. A missing record leaves the current image unchanged, while a failed lookup
        /// clears it to empty.
        /// </summary>
        private async Task LoadUserImage()
        {
            try
            {
                var customer = await this._customerRepository.GetItemAsync(this.SettingsService.UserId);
                if (customer != null)
                {
                    this.UserImage = customer.ImageUrl;
                }
            }
            catch (Exception)
            {
                this.UserImage = string.Empty;
            }
        }

        /// <summary>
        /// Marks the view busy for the whole sync. The finally block logs completion and clears the
        /// busy flag even when SyncAsync throws, and the exception still reaches the caller.
        /// </summary>
        private async Task Sync()
        {
            try
            {
                this.IsBusy = true;
                this.LoggingService.LogInfo("Started sync", false);
                await this._syncService.SyncAsync();
            }
            finally
            {
                this.LoggingService.LogInfo("Finished sync", false);
                this.IsBusy = false;
            }
        }

        /// <summary>
        /// Reads the signed-in user's staff record and stores its time-recording message both in
        /// settings and on the view. A missing record or message stores an empty string, and
        /// failures are logged with null returned.
        /// </summary>
        private async Task<Staff> GetStaff()
        {
            Staff retVal = null;
            try
            {
                retVal = await this._staffRepository.GetItemAsync(this.SettingsService.UserId);
                // Carriage returns become CR-LF, so "a\rb" is saved as "a\r\nb".
                this.SettingsService.LastTimeRecordingMessage = retVal?.TimeRecordingMessage?.Replace("\r", "\r\n") ?? string.Empty;
                this.TimeRecordingMessage = this.SettingsService.LastTimeRecordingMessage;
            }
            catch (Exception ex)
            {
                this._loggingService.LogError(ex, "Unable to get staff for user.", true);
            }
            return retVal;
        }

        /// <summary>
        /// LoginViewModel writes the expiration as a DateTime string and empties it in ClearLogin,
        /// so an empty value is handled as an expired session. Otherwise the parsed value is
        /// compared with the local clock once: with an expiration of 10:00, a view built at 10:00
        /// or later signs the user out.
        /// </summary>
        private async Task ValidateAsync()
        {
            if (string.IsNullOrEmpty(this.SettingsService.Expiration))
            {
                await this.DialogService.ShowAlertAsync(AppResources.glo_SessionExpired, AppResources.glo_Info, AppResources.glo_Ok);
                await this.NavigationService.SignOutAsync();
                // Returns so an empty value never reaches Convert.ToDateTime.
                return;
            }
            if (Convert.ToDateTime(this.SettingsService.Expiration) <= DateTime.Now)
            {
                await this.DialogService.ShowAlertAsync(AppResources.glo_SessionExpired, AppResources.glo_Info, AppResources.glo_Ok);
                await this.NavigationService.SignOutAsync();
            }
        }

        /// <summary>
        /// Signs out only when the user confirms the dialog; cancelling leaves the session as it
        /// is.
        /// </summary>
        private async Task Logoff()
        {
            if (await this.DialogService.ConfirmAsync(AppResources.dia_Logoff, AppResources.mni_Logoff, AppResources.glo_Ok, AppResources.btt_Cancel))
            {
                await this.NavigationService.SignOutAsync();
            }
        }

        private async Task ShowSettings()
        {
            await this.NavigationService.NavigateToAsync<SettingsViewModel>();
        }

        private async Task ShowAbout()
        {
            await this.NavigationService.NavigateToAsync<AboutViewModel>();
        }

        /// <summary>
        /// Closes the side menu, navigates to the page of the selected entry, then clears the
        /// selection so the same entry can be chosen again. The setter ignores an equal value, so
        /// without the reset a second tap on the same entry would do nothing.
        /// </summary>
        private async Task OnCategoryChangedAsync()
        {
            if (this.IsOpen)
            {
                this.IsOpen = false;
            }

            // Reached when the reset at the end re-enters the setter; the menu is already closed,
            // so nothing else is needed.
            if (this.SelectedCategory == null)
            {
                return;
            }

            switch (this.SelectedCategory.Type)
            {
                case Enums.Menu.Customers:
                    await this.NavigationService.NavigateToAsync<CustomersViewModel>();
                    break;
                case Enums.Menu.Staff:
                    await this.NavigationService.NavigateToAsync<StaffViewModel>();
                    break;
                case Enums.Menu.TimeTracking:
                    await this.NavigationService.NavigateToAsync<TimeRecordingViewModel>();
                    break;
                case Enums.Menu.Calendar:
                    await this.NavigationService.NavigateToAsync<CalendarViewModel>();
                    break;
                case Enums.Menu.ExternalDocuments:
                    await this.NavigationService.NavigateToAsync<ExternalDocumentsViewModel>();
                    break;
                case Enums.Menu.Tickets:
                    await this.NavigationService.NavigateToAsync<TicketsViewModel>();
                    break;
                case Enums.Menu.SkiRaces:
                    await this.NavigationService.NavigateToAsync<SkiRacesViewModel>();
                    break;
                case Enums.Menu.UserRequests:
                    await this.NavigationService.NavigateToAsync<UserRequestsViewModel>();
                    break;
                case Enums.Menu.Custom:
                    await this.NavigationService.NavigateToAsync<CustomViewModel>();
                    break;
                case Enums.Menu.TeamNotifications:
                    await this.NavigationService.NavigateToAsync<TeamNotificationsViewModel>();
                    break;
            }
            // Setting null re-enters the setter, which runs this method once more and stops at the
            // null check.
            this.SelectedCategory = null;
        }

        #endregion

        #endregion
    }
}
