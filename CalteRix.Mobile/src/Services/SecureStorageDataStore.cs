/*
 * Keeps one entity list as a single JSON string under a SecureStorage key. Every operation loads
 * the whole list, changes it in memory and writes it all back, with nothing cached between calls.
 * Each save replaces the whole stored list, so callers should await one operation before starting
 * the next. Imports read a picked file through the subclass's ReadFile and append only entries the
 * subclass deems new. Exports pass the subclass's text to the platform's file saver.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace CalteRix.Mobile.Services
{
    /// <summary>
    /// Keeps the list as JSON under one SecureStorage key, in the order entries were added.
    /// Subclasses say how entries are identified, compared and written to a file.
    /// </summary>
    public abstract class SecureStorageDataStore<T> : IDataStore<T>
    {
        private readonly string _storageKey;
        private readonly string _fileName;

        protected SecureStorageDataStore(string storageKey, string fileName)
        {
            _storageKey = storageKey;
            _fileName = fileName;
        }

        /// <summary>
        /// Ids are compared with ==, so when two items share an id, lookups return the first,
        /// updates replace the first and deletes remove both.
        /// </summary>
        protected abstract string GetId(T item);

        /// <summary>
        /// True when an imported entry is already stored.
        /// </summary>
        protected abstract bool IsSameEntry(T stored, T imported);

        /// <summary>
        /// Throws on content that is not a file of this kind.
        /// </summary>
        protected abstract IEnumerable<T> ReadFile(TextReader reader);

        protected abstract string WriteFile(IEnumerable<T> items);

        public async Task<IEnumerable<T>> GetItemsAsync() => await LoadAsync();

        public async Task<T> GetItemAsync(string id) => (await LoadAsync()).FirstOrDefault(i => GetId(i) == id);

        public async Task AddItemAsync(T item)
        {
            var items = await LoadAsync();
            // No id or duplicate check is made when adding.
            items.Add(item);
            await SaveAsync(items);
        }

        public async Task UpdateItemAsync(T item)
        {
            var items = await LoadAsync();
            var index = items.FindIndex(i => GetId(i) == GetId(item));
            // An unknown id leaves storage untouched rather than adding the item.
            if (index < 0)
                return;

            items[index] = item;
            await SaveAsync(items);
        }

        public async Task DeleteItemAsync(string id)
        {
            var items = await LoadAsync();
            // The list is saved even when no item matched.
            items.RemoveAll(i => GetId(i) == id);
            await SaveAsync(items);
        }

        public async Task<int> ImportAsync()
        {
            var file = await FilePicker.PickAsync();
            if (file is null)
                return 0;

            List<T> imported;
            try
            {
                // A read or parse error anywhere in the file returns 0 with storage unchanged,
                // because every entry is collected before the stored list is loaded.
                using var reader = new StreamReader(await file.OpenReadAsync());
                imported = ReadFile(reader).ToList();
            }
            catch (Exception)
            {
                return 0;
            }

            var items = await LoadAsync();
            var count = items.Count;
            foreach (var entry in imported)
            {
                // Each entry is checked against the growing list, so repeats within the file are
                // dropped too; for example, a file holding A, A, B over a store holding B adds
                // only A and returns 1.
                if (!items.Any(i => IsSameEntry(i, entry)))
                    items.Add(entry);
            }

            await SaveAsync(items);

            return items.Count - count;
        }

        /// <summary>
        /// The whole stored list is written in stored order.
        /// </summary>
        public async Task<string> ExportAsync() => AppService.Current.SaveFile(_fileName, WriteFile(await LoadAsync()));

        private async Task<List<T>> LoadAsync()
        {
            var json = await SecureStorage.GetAsync(_storageKey);
            // A missing or empty key reads as an empty list, so a fresh install needs no setup.
            return string.IsNullOrEmpty(json) ? new List<T>() : JsonConvert.DeserializeObject<List<T>>(json);
        }

        private Task SaveAsync(List<T> items) => SecureStorage.SetAsync(_storageKey, JsonConvert.SerializeObject(items));
    }
}
