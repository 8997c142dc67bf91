/*
 * Gives Date entities a concrete Repository type with no added members; the constructor only
 * forwards the data context and settings service.
 */
using BelleVex.SA.Common.Entities;
using BelleVex.SA.Services.Settings;
using Microsoft.Extensions.Options;

namespace BelleVex.SA.Services.Store
{
    public class DateRepository : Repository<Date>
    {
        public DateRepository(DataContext dataContext, ISettingsService settingsService) : base(dataContext, settingsService)
        {
        }
    }
}
