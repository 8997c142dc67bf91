/*
 * Lets the user rate a single level of a ticket through a star or smiley popup, then stores the
 * result locally and posts it through the sync service. InitializeAsync takes the Ticket from
 * navigation and loads its customer. ShowPopup keeps the tapped level in SelectedLevel, makes
 * EditLevel a separate copy of its Type and StrictRating, and opens the popup that matches the
 * level's rating kind; SelectFace edits that copy. CommitLevelChanges writes the copy's rating
 * back, marks the level, saves and posts it, and closes both popups. CancelPopup closes them and
 * drops the copy, leaving the level unchanged.
 */
namespace BelleVex.SA.ViewModels
{
    #region Using

    using System;
    using System.Threading.Tasks;
    using System.Windows.Input;

    using BelleVex.SA.Common.Entities;
    using BelleVex.SA.Localization;
    using BelleVex.SA.Services.Logging;
    using BelleVex.SA.Services.Settings;
    using BelleVex.SA.Services.Store;
    using BelleVex.SA.Services.Sync;
    using BelleVex.SA.ViewModels.Base;
    using Xamarin.Forms;

    #endregion Using

    public class TicketLevelsViewModel : ViewModelBase
    {
        #region Attributes

        private readonly TicketLevelRepository _ticketLevelRepository;
        private readonly CustomerRepository _customerRepository;
        private readonly ILoggingService _loggingService;
        private readonly ISettingsService _settingsService;
        private readonly ISyncService _syncService;
        private Ticket _selectedTicket;
        private bool _starPopupOpen;
        private bool _smileyPopupOpen;
        /// <summary>
        /// SelectedLevel and EditLevel are set together in ShowPopup and cleared together by
        /// CancelPopup and by a commit that gets past the post. Within this class, one is null
        /// exactly when the other is.
        /// </summary>
        private TicketLevel _selectedLevel;
        private TicketLevel _editLevel;
        private Customer _selectedCustomer;

        #endregion Attributes

        #region Properties

        public ICommand AppBarLeftButtonCommand { get; private set; }
        public ICommand ShowPopupCommand { get; private set; }
        public ICommand CommitLevelChangesCommand { get; private set; }
        public ICommand CancelPopupCommand { get; private set; }
        public ICommand SelectSadFaceCommand { get; private set; }
        public ICommand SelectHappyFaceCommand { get; private set; }

        public Ticket SelectedTicket
        {
            get { return _selectedTicket; }
            set
            {
                _selectedTicket = value;
                OnPropertyChanged(nameof(SelectedTicket));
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

        /// <summary>
        /// Ausgewählte Stufe im Star-Popup bearbeiten
        /// </summary>
        public TicketLevel SelectedLevel
        {
            get { return _selectedLevel; }
            private set
            {
                _selectedLevel = value;
                OnPropertyChanged(nameof(SelectedLevel));
            }
        }

        /// <summary>
        /// Editierte Stufe im SmileyPopup
        /// </summary>
        public TicketLevel EditLevel
        {
            get { return _editLevel; }
            private set
            {
                _editLevel = value;
                OnPropertyChanged(nameof(EditLevel));
            }
        }

        public bool StarPopupOpen
        {
            get { return _starPopupOpen; }
            set
            {
                _starPopupOpen = value;
                OnPropertyChanged(nameof(StarPopupOpen));
            }
        }

        public bool SmileyPopupOpen
        {
            get { return _smileyPopupOpen; }
            set
            {
                _smileyPopupOpen = value;
                OnPropertyChanged(nameof(SmileyPopupOpen));
            }
        }

        #endregion Properties

        #region Constructor

        public TicketLevelsViewModel(TicketLevelRepository ticketLevelRepository, CustomerRepository customerRepository, ISyncService syncService,
   ISettingsService settingsService, ILoggingService loggingService)
        {
            _ticketLevelRepository = ticketLevelRepository;
            _customerRepository = customerRepository;
            _syncService = syncService;
            _settingsService = settingsService;
            _loggingService = loggingService;

            AppBarLeftButtonCommand = new Command(async () => await NavigateBackAsync());
            // The command parameter is handed to ShowPopup unchanged; only a TicketLevel has any
            // effect.
            ShowPopupCommand = new Command(x => ShowPopup(x));
            CommitLevelChangesCommand = new Command(async () => await CommitLevelChanges());
            CancelPopupCommand = new Command(() => CancelPopup());
            SelectHappyFaceCommand = new Command(() => SelectFace(true));
            SelectSadFaceCommand = new Command(() => SelectFace(false));
        }

        #endregion Constructor

        #region Override

        /// <summary>
        /// CommitLevelChanges uses SelectedTicket for the ticket UUID, so this must run with a
        /// Ticket before any level is committed.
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
        /// Handle the back press in the app bar
        /// </summary>
        /// <returns></returns>
        private async Task NavigateBackAsync()
        {
            await NavigationService.NavigateBackAsync();
        }

        /// <summary>
        /// Stern-Popup und entsprechende Stufen für die Bearbeitung anzeigen
        /// </summary>
        /// <param name="parameter"></param>
        private void ShowPopup(object parameter)
        {
            // Anything but a TicketLevel, or a level with neither rating kind, opens nothing. Star
            // rating is tested first, so a level flagged for both kinds gets the star popup.
            if (parameter is TicketLevel level)
            {
               if (level.IsStarRating)
                {
                    SelectedLevel = level;
                    // Only Type and StrictRating are copied. Popup edits therefore touch only the
                    // copy, and the shown level changes only when the rating is committed.
                    EditLevel = new TicketLevel { Type = SelectedLevel.Type, StrictRating = SelectedLevel.StrictRating };
                    StarPopupOpen = true;
                }
                else if(level.IsSmileyRating)
                {
                    SelectedLevel = level;
                    EditLevel = new TicketLevel { Type = SelectedLevel.Type, StrictRating = SelectedLevel.StrictRating };
                    SmileyPopupOpen = true;
                }
            }
        }

        /// <summary>
        /// Stufen-Änderung überträgen
        /// </summary>
        private async Task CommitLevelChanges()
        {
            try
            {
                // Does nothing when no popup selection exists, for example after CancelPopup.
                if (SelectedLevel != null)
                {
                    // The rating is copied from the edit copy, which is cleared only once the
                    // change is saved and sent, so a failed commit can be done again.
                    SelectedLevel.StrictRating = EditLevel.StrictRating;
                    // Sets the State value that TicketDetailsViewModel.LevelInformation counts as
                    // done.
                    SelectedLevel.State = "Abgeschlossen";
                    // The completion date from the first commit is kept. Rating the level again
                    // changes only its rating and state.
                    if (SelectedLevel.CompletionDate is null)
                    {
                        SelectedLevel.CompletionDate = DateTime.Now;
                    }
                    // The local save comes before the server post, so the level is stored even
                    // when the post reports failure.
                    await _ticketLevelRepository.SaveItemAsync(SelectedLevel, false);
                    var result = await _syncService.PostTicketLevelChange(SelectedTicket.UUID, SelectedLevel);
                    // An unsuccessful post only shows its message with the sync-error text. The
                    // steps below still run, closing the popups and dropping the selection.
                    if (!result.Success)
                    {
                        await DialogService.ShowAlertAsync(string.Format(AppResources.err_SyncError, result.Message), AppResources.err_Title, AppResources.glo_Ok);
                    }
                    StarPopupOpen = false;
                    SmileyPopupOpen = false;
                    SelectedLevel.StrictRating = SelectedLevel.StrictRating;
                    SelectedLevel = null;
                    EditLevel = null;
                }
            }
            catch (Exception ex)
            {
                // Reached when the save, the post or a missing SelectedTicket throws. The reset
                // steps are skipped, so the popup and the selection stay as they were, and the
                // alert carries the exception message.
                await DialogService.ShowAlertAsync(string.Format(AppResources.err_SyncError, ex.Message), AppResources.err_Title, AppResources.glo_Ok);
            }
        }

        /// <summary>
        /// Stern-Popup abbrechen
        /// </summary>
        private void CancelPopup()
        {
            // Discards the copy without writing back, so the level keeps its earlier rating and
            // state.
            StarPopupOpen = false;
            SmileyPopupOpen = false;
            SelectedLevel = null;
            EditLevel = null;
        }

        /// <summary>
        /// Klick im Smiley-Popup
        /// </summary>
        /// <param name="happy"></param>
        private void SelectFace(bool happy)
        {
            if (EditLevel != null)
            {
                // Happy stores rating 1 and sad stores rating 2, on the copy only. With no popup
                // open, EditLevel is null and the click is ignored.
                EditLevel.StrictRating = happy ? 1 : 2;
            }
        }

        #endregion Methods
    }
}
