/*
 * Loads tickets through the generic base repository and, on request, fills each ticket's Dates,
 * Levels and Feedbacks by asking three other repositories for rows whose TicketId equals the
 * ticket's UUID. The overridden base signatures forward with includeChildren set to false, so any
 * caller using them gets tickets without these collections filled; only the overloads taking the
 * flag can load children. Children are loaded one ticket at a time with three awaited queries
 * each, so a list of n tickets costs 3n further queries after the first.
 */
using BelleVex.SA.Common.Entities;
using BelleVex.SA.Services.Settings;
using BelleVex.SA.ViewModels;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace BelleVex.SA.Services.Store
{
    public class TicketRepository : Repository<Ticket>
    {
        /// <summary>
        /// Source for the Dates collection; the three child repositories are used only by
        /// AddChildren.
        /// </summary>
        private DateRepository _dateRepository;
        private TicketLevelRepository _ticketLevelRepository;
        private TicketFeedbackRepository _ticketFeedbackRepository;
        public TicketRepository(DataContext dataContext, ISettingsService settingsService, DateRepository dateRepository, 
                                TicketLevelRepository ticketLevelRepository, TicketFeedbackRepository ticketFeedbackRepository) 
                                : base(dataContext, settingsService)
        {
            _dateRepository = dateRepository;
            _ticketLevelRepository = ticketLevelRepository;
            _ticketFeedbackRepository = ticketFeedbackRepository;

        }

        /// <summary>
        /// Overriding keeps base-typed callers on the plain path, since false means no child
        /// queries run.
        /// </summary>
        public override async Task<List<Ticket>> GetItemsByConditionAsync(Expression<Func<Ticket, bool>> expression)
        {
            return await GetItemsByConditionAsync(expression, false);
        }

        public async Task<List<Ticket>> GetItemsByConditionAsync(Expression<Func<Ticket, bool>> expression, bool includeChildren)
        {
            List<Ticket> tickets = await base.GetItemsByConditionAsync(expression);

            // The null-conditional check skips child loading when the base returns null or an
            // empty list, and either is returned unchanged.
            if (tickets?.Count > 0 && includeChildren)
            {
                foreach (Ticket item in tickets)
                {
                    await AddChildren(item);
                }
            }

            return tickets;
        }

        public override async Task<Ticket> GetItemAsync(string uuid)
        {
            return await GetItemAsync(uuid, false);
        }

        public async Task<Ticket> GetItemAsync(string uuid, bool includeChildren)
        {
            Ticket ticket = await base.GetItemAsync(uuid);

            // An unknown UUID yields null with no child queries made.
            if (ticket != null && includeChildren)
            {
                await AddChildren(ticket);
            }

            return ticket;
        }

        public override async Task<List<Ticket>> GetItemsAsync()
        {
            return await GetItemsAsync(false);
        }

        public async Task<List<Ticket>> GetItemsAsync(bool includeChildren)
        {
            List<Ticket> tickets = await base.GetItemsAsync();

            if (tickets?.Count > 0 && includeChildren)
            {
                foreach (Ticket item in tickets)
                {
                    await AddChildren(item);
                }
            }

            return tickets;
        }

        private async Task AddChildren(Ticket ticket)
        {
            // Each assignment replaces whatever the ticket already held for that collection; the
            // three queries run one after another, not in parallel.
            ticket.Dates = await _dateRepository.GetItemsByConditionAsync(x => x.TicketId == ticket.UUID);
            ticket.Levels = await _ticketLevelRepository.GetItemsByConditionAsync(x => x.TicketId == ticket.UUID);
            ticket.Feedbacks = await _ticketFeedbackRepository.GetItemsByConditionAsync(x => x.TicketId == ticket.UUID);
        }
    }
}
