/*
 * Serves UserRequest entities solely through the inherited Repository members, passing the data
 * context and settings service to the base constructor.
 */
using BelleVex.SA.Common.Entities;
using BelleVex.SA.Services.Settings;
using BelleVex.SA.ViewModels;
using Microsoft.EntityFrameworkCore;

namespace BelleVex.SA.Services.Store
{
    public class UserRequestRepository : Repository<UserRequest>
    {
        public UserRequestRepository(DataContext dataContext, ISettingsService settingsService) : base(dataContext, settingsService)
        {
        }
    }
}
