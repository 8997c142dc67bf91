/*
 * Generic asynchronous store contract for BaseEntity types with a parameterless constructor. It
 * reads by uuid, with or without tracking, by expression, or all at once, and saves one or many
 * items. Saves default syncedWithServer to false. The contract also provides bulk insert, clear
 * and truncate; every write returns an int.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using BelleVex.SA.Common.Entities;

namespace BelleVex.SA.Services.Store
{
    public interface IRepository<T> where T : BaseEntity, new()
    {
        Task<int> DeleteItemAsync(T item);

        Task<T> GetItemAsync(string uuid);

        Task<List<T>> GetItemsByConditionAsync(Expression<System.Func<T, bool>> expression);

        Task<List<T>> GetItemsAsync();
        Task<T> GetItemAsNoTrackingAsync(string uuid);
        Task<int> SaveItemAsync(T item, bool syncedWithServer = false);
        Task<int> SaveItemsAsync(IEnumerable<T> items, bool syncedWithServer = false);

        Task<int> InsertAllItems(IEnumerable<T> items);

        Task<int> ClearAsync();
        Task<int> TruncateAsync();
    }
}
