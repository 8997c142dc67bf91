/*
 * Offers a concrete Repository for ExternalDocument entities with no members of its own, relying
 * entirely on the base it constructs with the injected services.
 */
using BelleVex.SA.Common.Entities;
using BelleVex.SA.Services.Settings;
using Microsoft.Extensions.Options;

namespace BelleVex.SA.Services.Store
{
    public class ExternalDocumentRepository : Repository<ExternalDocument>
    {
        public ExternalDocumentRepository(DataContext dataContext, ISettingsService settingsService) : base(dataContext, settingsService)
        {
        }
    }
}
