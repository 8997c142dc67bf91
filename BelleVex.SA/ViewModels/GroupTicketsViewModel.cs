/*
 * Shows the tickets that belong to one group assignment, sorted by customer name, and opens a
 * ticket's details when one is chosen. The assignment arrives as navigation data and triggers the
 * first load with the busy indicator, and the refresh command reloads with the refresh indicator.
 * LoadData keeps loads from overlapping through _loadingData. GetGroupTicketsAsync reads group
 * tickets from the repository, filters them by the assignment's ItemGroupId and posts each one to
 * GroupTickets on the main thread.
 */
using BelleVex.SA.Common.Entities;
using BelleVex.SA.Services.Logging;
using BelleVex.SA.Services.Store;
using BelleVex.SA.ViewModels.Base;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace BelleVex.SA.ViewModels
{
    public class GroupTicketsViewModel : ViewModelBase
    {
        private readonly TicketRepository _ticketRepository;
        private readonly ILoggingService _loggingService;

        public ICommand RefreshCommand { get; private set; }

        public ICommand AppBarLeftButtonCommand { get; private set; }

        public ICommand GoCommand { get; private set; }

        private GroupAssignment _selectedGroupAssignment = null;
        public GroupAssignment SelectedGroupAssignment
        {
            get => _selectedGroupAssignment;
            private set
            {
                _selectedGroupAssignment = value;
                OnPropertyChanged(nameof(SelectedGroupAssignment));
            }
        }

        private bool _isRefreshing = false;
        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                _isRefreshing = value;
                OnPropertyChanged(nameof(IsRefreshing));
            }
        }

        public ObservableCollection<Ticket> GroupTickets { get; private set; }

        public GroupTicketsViewModel(TicketRepository ticketRepository,
            ILoggingService loggingService)
        {
            _ticketRepository = ticketRepository;
            _loggingService = loggingService;

            RefreshCommand = new Command(async () => await LoadData(true));
            AppBarLeftButtonCommand = new Command(async () => await NavigateBackAsync());
            GoCommand = new Command<object>(async (c) => await GoAsync(c));

            GroupTickets = new ObservableCollection<Ticket>();
        }

        public override async Task InitializeAsync(object navigationData)
        {
            // Any other navigation data sets nothing and loads nothing.
            if (navigationData is GroupAssignment groupAssignment)
            {
                SelectedGroupAssignment = groupAssignment;
                // The first load passes refresh as false, so IsBusy shows instead of IsRefreshing.
                await LoadData(false);
            }
        }

        private async Task GoAsync(object parameter)
        {
            if (parameter is Ticket ticket)
            {
                await NavigationService.NavigateToAsync<TicketDetailsViewModel>(ticket);
            }
        }

        private async Task NavigateBackAsync()
        {
            await NavigationService.NavigateBackAsync();
        }

        private async Task LoadData(bool refresh)
        {
            // A load already running keeps its guard and indicators: this call does nothing.
            if (_loadingData)
            {
                return;
            }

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
                if (_loadingData == false)
                {
                    _loadingData = true;

                    await GetGroupTicketsAsync();
                }
            }
            finally
            {
                // These resets sit in finally, so the end of a load, or an error during it, always
                // clears both indicators and frees the guard.
                IsRefreshing = false;
                IsBusy = false;

                _loadingData = false;
            }
        }

        private bool _loadingData = false;
        private async Task GetGroupTicketsAsync()
        {
            List<Ticket> tickets = null;

            Dispatcher.BeginInvokeOnMainThread(() =>
            {
                GroupTickets.Clear();
            });

            try
            {
                // Without a selected assignment no query runs, and the list is only cleared.
                if (SelectedGroupAssignment != null)
                {
                    // The repository returns every ticket that is not deleted and has IsGroup
                    // above zero; the match to the group is done afterwards, in memory.
                    tickets = await _ticketRepository.GetItemsByConditionAsync(x => x.IsGroup > 0 &&
                        x.DeletedAt == null, true);

                    if (tickets != null && tickets.Count > 0)
                    {
                        // Only tickets whose ItemGroupId equals the assignment's are kept. For an
                        // assignment with group A, tickets from groups A, A and B leave two.
                        tickets = tickets.Where(x => x.ItemGroupId.Equals(SelectedGroupAssignment.ItemGroupId)).ToList();
                    }
                }

                if (tickets != null && tickets.Count > 0)
                {
                    foreach (var ticket in tickets.OrderBy(x => x.CustomerName))
                    {
                        // Each ticket is posted separately. The foreach variable is fresh on each
                        // iteration, so every queued action adds its own ticket, in customer-name
                        // order.
                        Dispatcher.BeginInvokeOnMainThread(() =>
                        {
                            GroupTickets.Add(ticket);
                        });
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are logged, and the list keeps whatever had been queued before the
                // failure.
                _loggingService.LogError(e, true);
            }
        }
    }
}
