// Stand-in for Prism.Navigation's parameters, navigation mode and result types (Prism.Forms).
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Prism.Navigation
{
    public enum NavigationMode { Back, New }

    /// <summary>
    /// Prism's INavigationParameters also has ContainsKey, Count, Keys, GetValue and GetValues;
    /// this stub's interface has only Add and TryGetValue.
    /// </summary>
    public interface INavigationParameters : IEnumerable<KeyValuePair<string, object>>
    {
        void Add(string key, object value);
        bool TryGetValue<T>(string key, out T value);
    }

    public class NavigationParameters : INavigationParameters
    {
        readonly List<KeyValuePair<string, object>> _entries = new List<KeyValuePair<string, object>>();

        internal NavigationMode Mode { get; set; } = NavigationMode.New;

        public NavigationParameters() { }

        // From a query string such as "id=1&name=a".
        public NavigationParameters(string query)
        {
            foreach (var pair in (query ?? "").TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var kv = pair.Split(new[] { '=' }, 2);
                Add(Uri.UnescapeDataString(kv[0]), kv.Length > 1 ? Uri.UnescapeDataString(kv[1]) : null);
            }
        }

        // Repeated keys are kept; the first one is read.
        public void Add(string key, object value) => _entries.Add(new KeyValuePair<string, object>(key, value));

        public bool TryGetValue<T>(string key, out T value)
        {
            foreach (var entry in _entries)
            {
                if (entry.Key != key)
                    continue;
                if (TryConvert(entry.Value, typeof(T), out var converted))
                {
                    value = (T)converted;
                    return true;
                }
            }
            value = default;
            return false;
        }

        // Values arrive as their own type, or as strings from a query (e.g. "5" for an int or an enum).
        static bool TryConvert(object value, Type type, out object result)
        {
            result = value;
            if (value == null)
                return !type.IsValueType || Nullable.GetUnderlyingType(type) != null;
            if (type.IsInstanceOfType(value))
                return true;
            var target = Nullable.GetUnderlyingType(type) ?? type;
            try
            {
                if (target.IsEnum)
                    result = value is string s ? Enum.Parse(target, s, true) : Enum.ToObject(target, value);
                else if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(target))
                    result = Convert.ChangeType(value, target, System.Globalization.CultureInfo.InvariantCulture);
                else
                {
                    var converter = TypeDescriptor.GetConverter(target);
                    if (!converter.CanConvertFrom(value.GetType()))
                        return false;
                    result = converter.ConvertFrom(value);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _entries.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        // A copy for one page's navigation: the segment's query entries, then these.
        internal static NavigationParameters For(INavigationParameters parameters, string query, NavigationMode mode)
        {
            var copy = new NavigationParameters(query) { Mode = mode };
            if (parameters != null)
                foreach (var entry in parameters)
                    copy._entries.Add(entry);
            return copy;
        }
    }

    public static class INavigationParametersExtensions
    {
        public static NavigationMode GetNavigationMode(this INavigationParameters parameters) =>
            (parameters as NavigationParameters)?.Mode ?? NavigationMode.New;
    }

    public interface INavigationResult
    {
        bool Success { get; }
        Exception Exception { get; }
    }

    class NavigationResult : INavigationResult
    {
        public bool Success { get; set; }
        public Exception Exception { get; set; }
    }
}
