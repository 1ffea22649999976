// Stand-in for the Nini config library, which no registry here serves: only the members this
// project calls.
using System;
using System.Collections.Generic;

namespace Nini.Config
{
    /// <summary>
    /// A config held in memory, in the order its keys were set.
    /// </summary>
    public class ConfigBase : IConfig
    {
        private readonly List<KeyValuePair<string, string>> _keys = new List<KeyValuePair<string, string>>();

        /// <summary>
        /// Makes an empty config of that name in the source.
        /// </summary>
        public ConfigBase(string name, IConfigSource source)
        {
            Name = name;
            ConfigSource = source;
        }

        /// <inheritdoc />
        public IConfigSource ConfigSource { get; private set; }

        /// <inheritdoc />
        public string Name { get; private set; }

        /// <summary>
        /// The keys and values in their order.
        /// </summary>
        public IEnumerable<KeyValuePair<string, string>> Keys
        {
            get { return _keys; }
        }

        /// <inheritdoc />
        public bool Contains(string key)
        {
            return _keys.FindIndex(k => k.Key == key) >= 0;
        }

        /// <inheritdoc />
        public string Get(string key)
        {
            return Get(key, null);
        }

        /// <inheritdoc />
        public string Get(string key, string defaultValue)
        {
            var index = _keys.FindIndex(k => k.Key == key);
            return index < 0 ? defaultValue : _keys[index].Value;
        }

        /// <inheritdoc />
        public string GetString(string key, string defaultValue)
        {
            return Get(key, defaultValue);
        }

        /// <inheritdoc />
        public bool GetBoolean(string key, bool defaultValue)
        {
            var value = Get(key);
            if (value == null)
            {
                return defaultValue;
            }
            switch (value.Trim().ToLowerInvariant())
            {
                case "true":
                case "1":
                    return true;
                case "false":
                case "0":
                    return false;
            }
            throw new ArgumentException("Value of " + key + " is not a boolean: " + value);
        }

        /// <inheritdoc />
        public void Set(string key, object value)
        {
            var pair = new KeyValuePair<string, string>(key, value == null ? string.Empty : value.ToString());
            var index = _keys.FindIndex(k => k.Key == key);
            if (index < 0)
            {
                _keys.Add(pair);
            }
            else
            {
                _keys[index] = pair;
            }
        }
    }
}
