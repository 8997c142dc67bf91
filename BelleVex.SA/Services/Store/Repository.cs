/*
 * Generic EF Core repository for BaseEntity types, scoped to the client name held by the settings
 * service. GetItemsAsync is the only read that filters by client and DeletedAt; the rest match
 * only on UUID or a caller's predicate. Saves work as upserts: a UUID lookup through the tracked
 * GetItemAsync decides between adding the item and copying it onto the stored row with
 * UpdateEntity, and syncedWithServer picks how the Remotely flags and timestamps are set. Deletes
 * remove rows outright, and TruncateAsync runs raw SQL on a table named after the type.
 */
using BelleVex.SA.Common.Entities;
using BelleVex.SA.Services.Settings;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BelleVex.SA.Services.Store
{
    public class Repository<T> : IRepository<T> where T : BaseEntity, new()
    {
        protected DataContext DataContext { get; private set; }

        private ISettingsService _settingsService;

        public Repository(DataContext dataContext,ISettingsService settingsService)
        {
            DataContext = dataContext;
            _settingsService = settingsService;
        }

        public virtual async Task<List<T>> GetItemsAsync()
        {
            // Lowercasing both sides makes the client match case-insensitive, so "ABC" matches a
            // stored "abc". Rows whose DeletedAt is set are left out.
            return await DataContext.Set<T>().Where(x => x.Client.ToLower().Equals(_settingsService.Client.ToLower())
            && x.DeletedAt == null).ToListAsync();
        }

        /// <summary>
        /// Unlike GetItemsAsync, this adds no client or DeletedAt filter, so the expression must
        /// supply any it needs.
        /// </summary>
        public virtual async Task<List<T>> GetItemsByConditionAsync(System.Linq.Expressions.Expression<Func<T,bool>> expression)
        {
            return await DataContext.Set<T>().Where(expression).ToListAsync();
        }

        public virtual async Task<T> GetItemAsync(string uuid)
        {
            // Returns null when no row matches and throws if several share the UUID. The result is
            // tracked, so changes the save methods make to it are written by SaveChangesAsync.
            return await DataContext.Set<T>().SingleOrDefaultAsync(x => x.UUID == uuid);
        }

        public virtual async Task<T> GetItemAsNoTrackingAsync(string uuid)
        {
            return await DataContext.Set<T>().AsNoTracking().SingleOrDefaultAsync(x => x.UUID == uuid);
        }

        /// <summary>
        /// An empty UUID gets a new uppercase GUID and is always inserted. Returns the row count
        /// reported by SaveChangesAsync.
        /// </summary>
        public virtual async Task<int> SaveItemAsync(T item, bool syncedWithServer = false)
        {
            T existingItem = null;

            if (!string.IsNullOrEmpty(item.UUID))
                existingItem = await GetItemAsync(item.UUID);
            else
                item.UUID = Guid.NewGuid().ToString().ToUpper();
            
            if (existingItem == null)
            {
                // Local changes are flagged as created and stamped. For server data, CreatedAt is
                // kept as it arrived.
                if(!syncedWithServer)
                {
                    item.RemotelyCreated = true;
                    item.CreatedAt = DateTime.Now;
                }

                // On insert, Client always comes from settings, whatever the item carried.
                item.Client = _settingsService.Client;
                await DataContext.Set<T>().AddAsync(item);
            }
            else
            {
                existingItem.UpdateEntity(item);
                
                // A server-synced update clears both flags. A local update marks the row changed
                // and stamps UpdatedAt.
                if (syncedWithServer)
                {
                    existingItem.RemotelyChanged = false;
                    existingItem.RemotelyCreated = false;
                }
                else
                {
                    existingItem.RemotelyChanged = true;
                    existingItem.UpdatedAt = DateTime.Now;
                }

                // Marking the whole entry Modified makes every column be written, not only the
                // detected changes.
                DataContext.Entry(existingItem).State = EntityState.Modified;
            }

            return await DataContext.SaveChangesAsync();
        }

        /// <summary>
        /// Applies the same rules as SaveItemAsync to each item but commits once for the batch. A
        /// null or empty sequence returns 0 without touching the context.
        /// </summary>
        public virtual async Task<int> SaveItemsAsync(IEnumerable<T> items, bool syncedWithServer = false)
        {
            if (items?.Any() == true)
            {
                T existingItem = default(T);

                foreach (var item in items)
                {
                    // The reset stops an item with an empty UUID from reusing the previous item's
                    // match and being treated as an update.
                    existingItem = default(T);

                    if (!string.IsNullOrEmpty(item.UUID))
                        existingItem = await GetItemAsync(item.UUID);
                    else
                        item.UUID = Guid.NewGuid().ToString().ToUpper();
                    
                    if (existingItem == null)
                    {
                        if (!syncedWithServer)
                        {
                            item.RemotelyCreated = true;
                            item.CreatedAt = DateTime.Now;
                        }
                        
                        item.Client = _settingsService.Client;
                        await DataContext.Set<T>().AddAsync(item);
                    }
                    else
                    {
                        existingItem.UpdateEntity(item);

                        if (syncedWithServer)
                        {
                            existingItem.RemotelyChanged = false;
                            existingItem.RemotelyCreated = false;
                        }
                        else
                        {
                            existingItem.RemotelyChanged = true;
                            existingItem.UpdatedAt = DateTime.Now;
                        }

                        DataContext.Entry(existingItem).State = EntityState.Modified;
                    }
                }
                return await DataContext.SaveChangesAsync();   
            }

            return default(int);
        }

        /// <summary>
        /// Adds the items as given, with no UUID lookup, flags or client assignment.
        /// </summary>
        public virtual async Task<int> InsertAllItems(IEnumerable<T> items)
        {
            await DataContext.Set<T>().AddRangeAsync(items);

            return await DataContext.SaveChangesAsync();
        }

        /// <summary>
        /// Removes the row outright rather than setting DeletedAt. Returns 0 when no row has the
        /// UUID.
        /// </summary>
        public async virtual Task<int> DeleteItemAsync(T item)
        {
            var retVal = 0;
            var existingItem = await GetItemAsync(item.UUID);
            if(existingItem!=null)
            {
                DataContext.Set<T>().Remove(existingItem);
                retVal = await DataContext.SaveChangesAsync();
            }

            return retVal;
        }

        public virtual async Task<int> ClearAsync()
        {
            var items = DataContext.Set<T>();
            // Count runs synchronously, and the removal covers rows of every client.
            if (items.Count() > 0)
            {
                DataContext.Set<T>().RemoveRange(items);
                return await DataContext.SaveChangesAsync();
            }

            return default(int);
        }

        public virtual async Task<int> TruncateAsync()
        {
            // The raw delete goes around the change tracker, so tracked entities are detached
            // first. For a type named Order, the statement is "DELETE FROM Orders".
            DataContext.DetachAllEntities();
            return await DataContext.Database.ExecuteSqlRawAsync("DELETE FROM " + typeof(T).Name + "s");
        }
    }
}
