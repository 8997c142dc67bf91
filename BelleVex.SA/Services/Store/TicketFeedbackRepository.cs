/*
 * Holds TicketFeedback entities through the generic base alone; TicketRepository queries it by
 * TicketId when it fills a ticket's Feedbacks list.
 */
using BelleVex.SA.Common.Entities;
using BelleVex.SA.Services.Settings;
using BelleVex.SA.ViewModels;
using Microsoft.EntityFrameworkCore;

namespace BelleVex.SA.Services.Store
{
    public class TicketFeedbackRepository : Repository<TicketFeedback>
    {
        public TicketFeedbackRepository(DataContext dataContext, ISettingsService settingsService) : base(dataContext, settingsService)
        {
        }
    }
}
