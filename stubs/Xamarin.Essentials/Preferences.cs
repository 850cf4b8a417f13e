// Stand-in for Xamarin.Essentials' Preferences (its netstandard build only throws): key-value
// settings kept in memory for the life of the process.
using System.Collections.Generic;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        private static readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public static string Get(string key, string defaultValue) => Read(key, defaultValue);
        public static bool Get(string key, bool defaultValue) => Read(key, defaultValue);
        public static int Get(string key, int defaultValue) => Read(key, defaultValue);

        /// <summary>
        /// As on the device, a null string removes the key.
        /// </summary>
        public static void Set(string key, string value)
        {
            if (value is null)
                Remove(key);
            else
                _values[key] = value;
        }

        public static void Set(string key, bool value) => _values[key] = value;
        public static void Set(string key, int value) => _values[key] = value;

        public static void Remove(string key) => _values.Remove(key);

        public static void Clear() => _values.Clear();

        private static T Read<T>(string key, T defaultValue) =>
            _values.TryGetValue(key, out var value) && value is T typed ? typed : defaultValue;
    }
}
