/*
 * Closes the generic Repository over GroupAssignment entities and adds nothing further; the
 * constructor's only job is forwarding the data context and settings service.
 */
using BelleVex.SA.Common.Entities;
using BelleVex.SA.Services.Settings;
using Microsoft.Extensions.Options;

namespace BelleVex.SA.Services.Store
{
    public class GroupAssignmentRepository : Repository<GroupAssignment>
    {
        public GroupAssignmentRepository(DataContext dataContext, ISettingsService settingsService) : base(dataContext, settingsService)
        {
        }
    }
}
