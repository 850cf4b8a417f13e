using System.Collections.Generic;
using System.Threading.Tasks;

namespace CalteRix.Mobile.Services
{
    /// <summary>
    /// Stored list of one kind of entry, found by its id.
    /// </summary>
    public interface IDataStore<T>
    {
        Task<IEnumerable<T>> GetItemsAsync();

        /// <summary>
        /// Null when no entry has the id.
        /// </summary>
        Task<T> GetItemAsync(string id);

        Task AddItemAsync(T item);

        /// <summary>
        /// Replaces the stored entry with the same id.
        /// </summary>
        Task UpdateItemAsync(T item);

        Task DeleteItemAsync(string id);

        /// <summary>
        /// Adds the entries of a file the user picks that are not stored yet; returns how many were
        /// added, 0 for a malformed file.
        /// </summary>
        Task<int> ImportAsync();

        /// <summary>
        /// Saves every entry into a file; returns its path.
        /// </summary>
        Task<string> ExportAsync();
    }
}
