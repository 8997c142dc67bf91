/*
 * Provides the generic Repository operations for TimeRecordingTimeItem entities, adding no members
 * and forwarding the data context and settings service to the base.
 */
using BelleVex.SA.Common.Entities;
using BelleVex.SA.Services.Settings;
using BelleVex.SA.ViewModels;
using Microsoft.EntityFrameworkCore;

namespace BelleVex.SA.Services.Store
{
    public class TimeRecordingTimeItemRepository : Repository<TimeRecordingTimeItem>
    {
        public TimeRecordingTimeItemRepository(DataContext dataContext, ISettingsService settingsService) : base(dataContext, settingsService)
        {
        }
    }
}
