/*
 * Builds a URL query string from named parameters, where each name keeps a set of distinct string
 * values. The typed Add overloads format ints, dates, doubles, floats and bools with the invariant
 * culture, then pass the text to Add(string, string). Every Add returns the same instance, so
 * calls can be chained. QueryString escapes each name and value and emits one name=value pair per
 * stored value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace SelleLio.APIClient
{
    public class QueryParameters
    {
        /// <summary>
        /// Each name maps to a HashSet, so a value repeated for one name is stored once. The output
        /// order of values under a name is not guaranteed to match the order they were added.
        /// </summary>
        private readonly Dictionary<string, ISet<string>> _parameters = new Dictionary<string, ISet<string>>();
        /// <summary>
        /// Returns an empty string when nothing was added. For example, Add("a", "x y") then
        /// Add("a", "z") yields the pairs a=x%20y and a=z joined by "&amp;" after a leading "?". A
        /// null value is accepted by Add but makes Uri.EscapeDataString throw here.
        /// </summary>
        public string QueryString => _parameters.Count > 0
            ? "?" + string.Join("&",
                  _parameters.SelectMany(o => o.Value.Select(v => Uri.EscapeDataString(o.Key) + "=" + Uri.EscapeDataString(v))))
            : string.Empty;

        /// <summary>
        /// Only a null name is rejected; the value is not checked.
        /// </summary>
        public QueryParameters Add(string name, string value)
        {
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }

            if (!_parameters.ContainsKey(name))
            {
                _parameters.Add(name, new HashSet<string>());
            }

            // A value already present for this name is left as it is, so adding it twice changes
            // nothing.
            if (!_parameters[name].Contains(value))
            {
                _parameters[name].Add(value);
            }

            return this;
        }

        public QueryParameters Add(string name, IEnumerable<string> values)
        {
            foreach (var value in values)
            {
                Add(name, value);
            }
            return this;
        }

        /// <summary>
        /// Sends the member name, so DurationType.Weeks becomes "Weeks". A value with no named
        /// member gives null from Enum.GetName, which is stored as a null value.
        /// </summary>
        public QueryParameters AddEnum<T>(string name, T value) where T: Enum
        {
            return Add(name, Enum.GetName(typeof(T), value));
        }

        public QueryParameters Add(string name, int value)
        {
            return Add(name, value.ToString(CultureInfo.InvariantCulture));
        }

        public QueryParameters Add(string name, IEnumerable<int> values)
        {
            foreach (var value in values)
            {
                Add(name, value);
            }
            return this;
        }

        /// <summary>
        /// The round-trip "o" format keeps full precision, plus a Z or offset suffix depending on
        /// the DateTime's Kind.
        /// </summary>
        public QueryParameters Add(string name, DateTime value)
        {
            return Add(name, value.ToString("o", CultureInfo.InvariantCulture));
        }

        public QueryParameters Add(string name, double value)
        {
            // G17 keeps enough digits for the text to parse back to the same double; for example,
            // 0.1 is sent as 0.10000000000000001.
            return Add(name, value.ToString("G17", CultureInfo.InvariantCulture));
        }

        public QueryParameters Add(string name, float value)
        {
            // G9 is the float counterpart, giving enough digits to round-trip a float.
            return Add(name, value.ToString("G9", CultureInfo.InvariantCulture));
        }

        public QueryParameters Add(string name, bool value)
        {
            // Sends the capitalised "True" or "False".
            return Add(name, value ? bool.TrueString : bool.FalseString);
        }
    }
}
