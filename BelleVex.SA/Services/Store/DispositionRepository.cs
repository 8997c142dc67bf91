/*
 * Specializes Repository for Disposition entities without adding members; all behaviour comes from
 * the base, which receives both injected dependencies unchanged.
 */
using BelleVex.SA.Common.Entities;
using BelleVex.SA.Services.Settings;
using Microsoft.Extensions.Options;

namespace BelleVex.SA.Services.Store
{
    public class DispositionRepository : Repository<Disposition>
    {
        public DispositionRepository(DataContext dataContext, ISettingsService settingsService) : base(dataContext, settingsService)
        {
        }
    }
}
