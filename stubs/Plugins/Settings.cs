// Stand-in for Xam.Plugins.Settings, which is not served here. The device's preferences become a
// key/value store kept in memory for the life of the process.
using System.Collections.Concurrent;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        bool GetValueOrDefault(string key, bool defaultValue);

        int GetValueOrDefault(string key, int defaultValue);

        bool AddOrUpdateValue(string key, bool value);

        bool AddOrUpdateValue(string key, int value);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static ISettings Current { get; } = new MemorySettings();

        private class MemorySettings : ISettings
        {
            private readonly ConcurrentDictionary<string, object> values = new ConcurrentDictionary<string, object>();

            public bool GetValueOrDefault(string key, bool defaultValue)
            {
                return Get(key, defaultValue);
            }

            public int GetValueOrDefault(string key, int defaultValue)
            {
                return Get(key, defaultValue);
            }

            public bool AddOrUpdateValue(string key, bool value)
            {
                values[key] = value;
                return true;
            }

            public bool AddOrUpdateValue(string key, int value)
            {
                values[key] = value;
                return true;
            }

            private T Get<T>(string key, T defaultValue)
            {
                return values.TryGetValue(key, out var value) && value is T typed ? typed : defaultValue;
            }
        }
    }
}
