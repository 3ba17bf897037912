// Stand-in for Mono.Android's Android.OS.Bundle: keyed values (fragment arguments, intent extras).
using System.Collections.Generic;

namespace Android.OS
{
    public sealed class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public void PutInt(string key, int value)
        {
            values[key] = value;
        }

        public void PutString(string key, string value)
        {
            values[key] = value;
        }

        public int GetInt(string key)
        {
            return Get(key, 0);
        }

        public int GetInt(string key, int defaultValue)
        {
            return Get(key, defaultValue);
        }

        public string GetString(string key)
        {
            return Get<string>(key, null);
        }

        public string GetString(string key, string defaultValue)
        {
            return Get(key, defaultValue);
        }

        internal void Put(string key, object value)
        {
            values[key] = value;
        }

        /// <summary>As on Android, a missing key or a value of another type gives the default.</summary>
        internal T Get<T>(string key, T defaultValue)
        {
            return values.TryGetValue(key, out object value) && value is T t ? t : defaultValue;
        }
    }
}
