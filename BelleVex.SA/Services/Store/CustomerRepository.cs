/*
 * Ties the generic Repository base to Customer entities; it adds no members and hands both
 * constructor dependencies straight to the base.
 */
using BelleVex.SA.Common.Entities;
using BelleVex.SA.Services.Settings;
using Microsoft.Extensions.Options;

namespace BelleVex.SA.Services.Store
{
    public class CustomerRepository : Repository<Customer>
    {
        public CustomerRepository(DataContext dataContext, ISettingsService settingsService) : base(dataContext, settingsService)
        {
        }
    }
}
