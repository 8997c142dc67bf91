/*
 * Gives SkiRace entities the generic Repository behaviour unchanged; the constructor only forwards
 * its data context and settings service to the base.
 */
using BelleVex.SA.Common.Entities;
using BelleVex.SA.Services.Settings;
using BelleVex.SA.ViewModels;
using Microsoft.EntityFrameworkCore;

namespace BelleVex.SA.Services.Store
{
    public class SkiRaceRepository : Repository<SkiRace>
    {
        public SkiRaceRepository(DataContext dataContext, ISettingsService settingsService) : base(dataContext, settingsService)
        {
        }
    }
}
