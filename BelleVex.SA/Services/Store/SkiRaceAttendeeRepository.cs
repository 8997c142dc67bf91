/*
 * Stores SkiRaceAttendee entities with no members of its own, handing the data context and
 * settings service straight to the generic Repository base.
 */
using BelleVex.SA.Common.Entities;
using BelleVex.SA.Services.Settings;
using BelleVex.SA.ViewModels;
using Microsoft.EntityFrameworkCore;

namespace BelleVex.SA.Services.Store
{
    public class SkiRaceAttendeeRepository : Repository<SkiRaceAttendee>
    {
        public SkiRaceAttendeeRepository(DataContext dataContext, ISettingsService settingsService) : base(dataContext, settingsService)
        {
        }
    }
}
