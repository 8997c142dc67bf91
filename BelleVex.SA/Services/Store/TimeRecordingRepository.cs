/*
 * Stores TimeRecording entities with nothing beyond the generic Repository base, which gets the
 * data context and settings service unchanged.
 */
using BelleVex.SA.Common.Entities;
using BelleVex.SA.Services.Settings;
using BelleVex.SA.ViewModels;
using Microsoft.EntityFrameworkCore;

namespace BelleVex.SA.Services.Store
{
    public class TimeRecordingRepository : Repository<TimeRecording>
    {
        public TimeRecordingRepository(DataContext dataContext, ISettingsService settingsService) : base(dataContext, settingsService)
        {
        }
    }
}
