// Stands in for the settings memory behind one CGI of a B series device: "Key=Value" pairs in the order the
// device lists them; a set changes a key whatever its letter case, so that a later get reads it back.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace BSeriesCamera
{
    public class SettingsStore
    {
        private readonly List<string> keys = new List<string>();
        private readonly Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly object sync = new object();

        public SettingsStore(params string[] pairs)
        {
            foreach (string pair in pairs)
            {
                int i = pair.IndexOf('=');
                Set(pair.Substring(0, i), pair.Substring(i + 1));
            }
        }

        public string this[string key]
        {
            get { lock (sync) return values.TryGetValue(key, out string value) ? value : null; }
            set { Set(key, value); }
        }

        public bool Contains(string key)
        {
            lock (sync) return values.ContainsKey(key);
        }

        /// <summary>Sets a key (a new key is added at the end, an existing one keeps its spelling); true if the value changed.</summary>
        public bool Set(string key, string value)
        {
            lock (sync)
            {
                if (values.TryGetValue(key, out string old))
                {
                    string spelled = keys.First(k => string.Equals(k, key, StringComparison.OrdinalIgnoreCase));
                    values[spelled] = value;
                    return old != value;
                }
                keys.Add(key);
                values[key] = value;
                return true;
            }
        }

        public void Remove(string key)
        {
            lock (sync)
            {
                keys.RemoveAll(k => string.Equals(k, key, StringComparison.OrdinalIgnoreCase));
                values.Remove(key);
            }
        }

        public List<KeyValuePair<string, string>> Items
        {
            get { lock (sync) return keys.Select(k => new KeyValuePair<string, string>(k, values[k])).ToList(); }
        }

        /// <summary>The "Key=Value" lines as the device answers a get.</summary>
        public string ToText(Func<string, bool> keyFilter = null)
        {
            var text = new StringBuilder();
            foreach (var item in Items)
                if (keyFilter == null || keyFilter(item.Key))
                    text.Append(item.Key).Append('=').Append(item.Value).Append('\n');
            return text.ToString();
        }

        public SettingsStore Clone()
        {
            var copy = new SettingsStore();
            foreach (var item in Items)
                copy.Set(item.Key, item.Value);
            return copy;
        }
    }
}
