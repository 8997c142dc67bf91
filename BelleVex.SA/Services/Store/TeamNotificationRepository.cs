/*
 * Serves TeamNotification entities solely through the inherited Repository members, forwarding the
 * data context and settings service to the base constructor.
 */
using BelleVex.SA.Common.Entities;
using BelleVex.SA.Services.Settings;
using BelleVex.SA.ViewModels;
using Microsoft.EntityFrameworkCore;

namespace BelleVex.SA.Services.Store
{
    public class TeamNotificationRepository : Repository<TeamNotification>
    {
        public TeamNotificationRepository(DataContext dataContext, ISettingsService settingsService) : base(dataContext, settingsService)
        {
        }
    }
}
