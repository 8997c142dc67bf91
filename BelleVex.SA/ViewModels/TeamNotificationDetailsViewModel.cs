/*
 * Shows one team notification, marks it read when it opens, and writes edits back to the
 * TeamNotificationRepository. SaveCommand stores the record, inserting it if it has no UUID, then
 * syncs team notifications and goes back on success. The back button stores only an existing
 * record, without syncing, before leaving. On appearing, the record is reloaded by UUID so the
 * page shows the stored version.
 */
using BelleVex.SA.Common.Entities;
using BelleVex.SA.Localization;
using BelleVex.SA.Services.Logging;
using BelleVex.SA.Services.Settings;
using BelleVex.SA.Services.Store;
using BelleVex.SA.Services.Sync;
using BelleVex.SA.ViewModels.Base;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace BelleVex.SA.ViewModels
{
    public class TeamNotificationDetailsViewModel : ViewModelBase
    {
        #region fields

        private TeamNotification _teamNotification;

        private readonly TeamNotificationRepository _teamNotificationRepository;
        private readonly ILoggingService _loggingService;
        private readonly ISettingsService _settingsService;
        private readonly ISyncService _syncService;

        public TeamNotification TeamNotification
        {
            get { return _teamNotification; }
            set
            {
                _teamNotification = value;
                OnPropertyChanged("TeamNotification");
            }
        }

        public ICommand AppBarLeftButtonCommand { get; private set; }
        public ICommand AppearingCommand { get; private set; }
        public ICommand SaveCommand { get; private set; }
        #endregion

        public TeamNotificationDetailsViewModel(TeamNotificationRepository teamNotificationRepository, ValueListRepository valueListRepository, ISyncService syncService, ISettingsService settingsService, ILoggingService loggingService)
        {
            _teamNotificationRepository = teamNotificationRepository;
            _syncService = syncService;
            _settingsService = settingsService;
            _loggingService = loggingService;

            AppBarLeftButtonCommand = new Command(async () => await NavigateBackAsync());
            AppearingCommand = new Command(async () => await OnAppearingAsync());
            SaveCommand = new Command(async () => await SaveChanges(sync: true, insertIfNotExists: true));
        }

        #region methods

        public override async Task InitializeAsync(object navigationData)
        {
            if (navigationData is TeamNotification notification)
            {
                TeamNotification = notification;

                // An unread notification gets its Status string set and is saved at once, before
                // any edits, so the opening is recorded even if the user leaves without saving.
                if (TeamNotification?.Unread == true)
                {
                    TeamNotification.Status = "Gelesen";
                    await _teamNotificationRepository.SaveItemAsync(TeamNotification);
                }
            }
        }

        private async Task OnAppearingAsync()
        {
            // Records without a UUID are not looked up; otherwise the property is replaced by the
            // repository's copy of the record.
            if (TeamNotification != null && !string.IsNullOrEmpty(TeamNotification.UUID))
            {
                TeamNotification = await _teamNotificationRepository.GetItemAsync(TeamNotification.UUID);
            }
        }

        private async Task NavigateBackAsync()
        {
            // Saves only an existing record and does not sync. Because SaveChanges reports its own
            // failures in alerts and returns normally, the page still navigates back after a
            // failed save.
            await SaveChanges(sync: false, insertIfNotExists: false);

            IsBusy = false;
            await NavigationService.NavigateBackAsync();
        }

        /// <summary>
        /// With sync set, it also pushes team notifications and, on success, leaves through
        /// NavigateBackAsync, which saves the record once more without syncing. With
        /// insertIfNotExists false, a record with no UUID is skipped entirely.
        /// </summary>
        private async Task SaveChanges(bool sync, bool insertIfNotExists)
        {
            try
            {
                IsBusy = true;

                if (TeamNotification != null && (!string.IsNullOrEmpty(TeamNotification.UUID) || insertIfNotExists))
                {
                    // A non-empty Answer replaces the status string with the answered value before
                    // saving.
                    if (!string.IsNullOrEmpty(TeamNotification.Answer))
                    {
                        TeamNotification.Status = "Antwort";
                    }

                    var result = await _teamNotificationRepository.SaveItemAsync(TeamNotification);

                    // A save result of 1 or more counts as success; 0 shows the save error alert
                    // instead.
                    if (result >= 1)
                    {
                        if (sync)
                        {
                            var syncResult = await _syncService.SyncTeamNotificationsAsync();

                            if (!syncResult.Success)
                            {
                                await DialogService.ShowAlertAsync(string.Format(AppResources.err_SyncError, syncResult.Message), AppResources.err_Title, AppResources.glo_Ok);
                            }
                            else
                            {
                                await NavigateBackAsync();
                            }
                        }
                    }
                    else
                    {
                        await DialogService.ShowAlertAsync(AppResources.err_SaveRecord, AppResources.err_Title, AppResources.glo_Ok);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, whether from saving or syncing, is reported with the sync error
                // text.
                await DialogService.ShowAlertAsync(string.Format(AppResources.err_SyncError, ex.Message), AppResources.err_Title, AppResources.glo_Ok);
            }
            finally
            {
                IsBusy = false;
            }
        }

        #endregion
    }
}
