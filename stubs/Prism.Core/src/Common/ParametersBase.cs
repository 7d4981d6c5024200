// Stand-in for Prism (not served here): ParametersBase, the key/value list behind DialogParameters and NavigationParameters.
using System.Collections;
using System.Globalization;

namespace Prism.Common
{
    public abstract class ParametersBase : IEnumerable<KeyValuePair<string, object>>
    {
        private readonly List<KeyValuePair<string, object>> _entries = new();

        public object this[string key] => _entries.FirstOrDefault(e => e.Key == key).Value;
        public int Count => _entries.Count;
        public IEnumerable<string> Keys => _entries.Select(e => e.Key);

        public void Add(string key, object value) => _entries.Add(new KeyValuePair<string, object>(key, value));
        public bool ContainsKey(string key) => _entries.Any(e => e.Key == key);

        public T GetValue<T>(string key)
        {
            foreach (var e in _entries)
                if (e.Key == key) return Convert<T>(e.Value);
            return default;
        }

        public IEnumerable<T> GetValues<T>(string key) => _entries.Where(e => e.Key == key).Select(e => Convert<T>(e.Value)).ToList();

        public bool TryGetValue<T>(string key, out T value)
        {
            foreach (var e in _entries)
                if (e.Key == key) { value = Convert<T>(e.Value); return true; }
            value = default;
            return false;
        }

        private static T Convert<T>(object value)
        {
            if (value == null) return default;
            if (value is T t) return t;
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (type.IsEnum) return (T)(value is string s ? Enum.Parse(type, s) : Enum.ToObject(type, value));
            return (T)System.Convert.ChangeType(value, type, CultureInfo.CurrentCulture);
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _entries.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
