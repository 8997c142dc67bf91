/*
 * Repository for Staff entities that adds nothing to the generic base, whose constructor receives
 * the data context and settings service as given.
 */
using BelleVex.SA.Common.Entities;
using BelleVex.SA.Services.Settings;
using BelleVex.SA.ViewModels;
using Microsoft.EntityFrameworkCore;

namespace BelleVex.SA.Services.Store
{
    public class StaffRepository : Repository<Staff>
    {
        public StaffRepository(DataContext dataContext, ISettingsService settingsService) : base(dataContext, settingsService)
        {
        }
    }
}
