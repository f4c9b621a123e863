// Stand-in for Prism's navigation parameters (Prism.Navigation): the key/value bag handed to the
// pages at each end of a navigation, and the navigation mode (New or Back) it was delivered with.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace Prism.Navigation
{
    public enum NavigationMode
    {
        New,
        Back,
    }

    public interface INavigationParameters : IEnumerable<KeyValuePair<string, object>>
    {
        void Add(string key, object value);

        bool ContainsKey(string key);

        /// <summary>The value under key (case-sensitive) as T, converted if needed; default(T) when absent.</summary>
        T GetValue<T>(string key);
    }

    public class NavigationParameters : INavigationParameters
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>(StringComparer.Ordinal);

        public NavigationParameters()
        {
        }

        /// <summary>A copy of source (may be null) as delivered to a page, marked with mode.</summary>
        internal NavigationParameters(INavigationParameters source, NavigationMode mode)
        {
            if (source != null)
            {
                foreach (var pair in source)
                {
                    _values[pair.Key] = pair.Value;
                }
            }
            Mode = mode;
        }

        internal NavigationMode Mode { get; }

        /// <summary>Adds or replaces the value under key.</summary>
        public void Add(string key, object value)
        {
            _values[key] = value;
        }

        public bool ContainsKey(string key)
        {
            return _values.ContainsKey(key);
        }

        public T GetValue<T>(string key)
        {
            if (!_values.TryGetValue(key, out var value) || value == null)
            {
                return default(T);
            }
            if (value is T typed)
            {
                return typed;
            }
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (type.IsEnum)
            {
                return (T)(value is string text ? Enum.Parse(type, text) : Enum.ToObject(type, value));
            }
            return (T)Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            return _values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public static class NavigationParametersExtensions
    {
        /// <summary>How the parameters arrived: New for a forward navigation, Back for GoBackAsync.</summary>
        public static NavigationMode GetNavigationMode(this INavigationParameters parameters)
        {
            return parameters is NavigationParameters delivered ? delivered.Mode : NavigationMode.New;
        }
    }
}
