// Stand-in for Xamarin.Essentials' SecureStorage and Launcher. The served package's platform-neutral
// build throws for both (they are device features), so it is not referenced. SecureStorage keeps its
// values in memory for the process; Launcher prints what a device would open and records it in Opened.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class SecureStorage
    {
        private static readonly ConcurrentDictionary<string, string> values = new ConcurrentDictionary<string, string>();

        public static Task<string> GetAsync(string key)
        {
            values.TryGetValue(key, out var value);
            return Task.FromResult(value);
        }

        public static Task SetAsync(string key, string value)
        {
            values[key] = value ?? throw new ArgumentNullException(nameof(value));
            return Task.CompletedTask;
        }

        public static bool Remove(string key)
        {
            return values.TryRemove(key, out _);
        }
    }

    public static class Launcher
    {
        /// <summary>Every uri opened so far, as the app wrote it, oldest first.</summary>
        public static List<string> Opened { get; } = new List<string>();

        public static Task<bool> TryOpenAsync(string uri)
        {
            return TryOpenAsync(new Uri(uri));
        }

        public static Task<bool> TryOpenAsync(Uri uri)
        {
            Console.WriteLine($"Launcher: opens {uri.OriginalString}");
            lock (Opened)
            {
                Opened.Add(uri.OriginalString);
            }
            return Task.FromResult(true);
        }
    }
}
