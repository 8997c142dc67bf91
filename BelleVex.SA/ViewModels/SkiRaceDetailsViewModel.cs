/*
 * Shows one ski race with its attendees and turns an attendee removal, or the app bar's right
 * button, into a user request that opens the request detail page. Navigation passes the race to
 * InitializeAsync, which stores it and loads the attendees for that race id from the local
 * repository. The list is ordered by rank when any attendee has a positive rank, otherwise by
 * start number. Both request paths read SkiRace.RaceId, so they need InitializeAsync to have set
 * the race first.
 */
using BelleVex.SA.Common.Entities;
using BelleVex.SA.Services.Settings;
using BelleVex.SA.Services.Store;
using BelleVex.SA.ViewModels.Base;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace BelleVex.SA.ViewModels
{
    public class SkiRaceDetailsViewModel : ViewModelBase
    {
        #region Private fields

        private readonly ISettingsService _settingsService;
        private readonly SkiRaceAttendeeRepository _skiRaceAttendeeRepository;
        private SkiRace _skiRace;
        /// <summary>
        /// Set while attendees are loading; LoadData skips a second load while it is true.
        /// </summary>
        private bool _loadingData;

        #endregion Private fields

        #region Public fields

        /// <summary>
        /// The ski race to display
        /// </summary>
        public SkiRace SkiRace
        {
            get => _skiRace;
            set
            {
                _skiRace = value;
                // Raised again by GetAttendeesAsync after loading, so bindings on the race refresh
                // as well.
                OnPropertyChanged("SkiRace");
            }
        }

        #endregion Public fields

        #region Commands

        /// <summary>
        /// App bar left button command
        /// </summary>
        public ICommand AppBarLeftButtonCommand { get; private set; }

        /// <summary>
        /// App bar right button command
        /// </summary>
        public ICommand AppBarRightButtonCommand { get; private set; }

        /// <summary>
        /// Command to remove an attendee
        /// </summary>
        public ICommand RemoveAttendeeCommand { get; private set; }

        #endregion

        #region Collections

        /// <summary>
        /// The list of attendees
        /// </summary>
        public ObservableCollection<SkiRaceAttendee> Attendees { get; } = new ObservableCollection<SkiRaceAttendee>();

        #endregion

        #region Constructor


        public SkiRaceDetailsViewModel(SkiRaceAttendeeRepository skiRaceAttendeeRepository, ISettingsService settingsService)
        {
            _skiRaceAttendeeRepository = skiRaceAttendeeRepository;
            _settingsService = settingsService;
            AppBarLeftButtonCommand = new Command(async () => await NavigateBackAsync());
            // Passing null sends CreateUserRequest down its no-attendee branch, which builds a
            // request without customer fields.
            AppBarRightButtonCommand = new Command(async () => await CreateUserRequest(null));
            // The parameter is whatever the view binds, expected to be the SkiRaceAttendee to
            // remove.
            RemoveAttendeeCommand = new Command(async (x) => await CreateUserRequest(x));
        }

        #endregion Constructor

        #region Overridden methods

        public override async Task InitializeAsync(object navigationData)
        {
            // Navigation data of any other type leaves SkiRace unset and the attendee list empty.
            if (navigationData is SkiRace race)
            {
                SkiRace = race;
                await LoadData();
            }
        }

        #endregion Overridden methods

        #region Private methods

        /// <summary>Create request</summary>
        private async Task CreateUserRequest(object attendee)
        {
            // The argument's type picks the kind of request; anything that is not a
            // SkiRaceAttendee, including null, gives the request without a customer.
            UserRequest userRequest;
            if (attendee is SkiRaceAttendee sa)
            {
                // Carries the attendee's customer id and name so the request names who is
                // affected; IsSkiRaceChange = 1 marks it as a ski race change.
                userRequest = new UserRequest
                {
                    Client = _settingsService.Client,
                    UserId = _settingsService.UserId,
                    CustomerId = sa.CustomerId,
                    CustomerName = sa.CustomerName,
                    IsSkiRaceChange = 1,
                    SkiRaceChangeType = "Abmeldung",
                    SkiRaceId = SkiRace.RaceId
                };
            }
            else
            {
                userRequest = new UserRequest
                {
                    Client = _settingsService.Client,
                    UserId = _settingsService.UserId,
                    IsSkiRaceChange = 1,
                    SkiRaceChangeType = "Nachmeldung",
                    SkiRaceId = SkiRace.RaceId,
                };
            }

            // The built request is the navigation data for the request detail page; it is not
            // saved here.
            await NavigationService.NavigateToAsync<UserRequestDetailsViewModel>(userRequest);
        }

        /// <summary>
        /// Loads the data into the view model asynchronously.
        /// </summary>
        private async Task LoadData()
        {
            IsBusy = true;
            try
            {
                // The finally block clears both flags even when loading throws, so a failed load
                // does not block later ones.
                if (_loadingData == false)
                {
                    _loadingData = true;
                    await GetAttendeesAsync();
                }
            }
            finally
            {
                IsBusy = false;
                _loadingData = false;
            }
        }

        /// <summary>
        /// Gets the attendees asynchronously.
        /// </summary>
        private async Task GetAttendeesAsync()
        {
            // Cleared first so attendees of a previously shown race never remain; an empty or null
            // result leaves the list empty.
            Attendees.Clear();

            var customers = await _skiRaceAttendeeRepository.GetItemsByConditionAsync(x => x.RaceId == SkiRace.RaceId);
            if (customers?.Count > 0)
            {
                IOrderedEnumerable<SkiRaceAttendee> orderedCustomers;
                // Example: ranks 0, 2 and 1 contain a positive rank, so the order is 0, 1, 2,
                // which puts the unranked attendee first.
                if (customers.Any(x => x.Rank > 0))
                {
                    orderedCustomers = customers.OrderBy(x => x.Rank);
                }
                else
                {
                    // Reached when no rank is above zero, so attendees appear by start number.
                    orderedCustomers = customers.OrderBy(x => x.StartNumber);
                }

                foreach (var skiRaceAttendee in orderedCustomers)
                    Attendees.Add(skiRaceAttendee);
            }

            OnPropertyChanged("SkiRace");
        }

        /// <summary>
        /// Navigates back to the previous page asynchronously.
        /// </summary>
        private async Task NavigateBackAsync()
        {
            await NavigationService.NavigateBackAsync();
        }
        #endregion Private methods
    }
}
