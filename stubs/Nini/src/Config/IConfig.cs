// Stand-in for the Nini config library, which no registry here serves: only the members this
// project calls.
namespace Nini.Config
{
    /// <summary>
    /// One named section of keys and values.
    /// </summary>
    public interface IConfig
    {
        /// <summary>
        /// The source this config belongs to.
        /// </summary>
        IConfigSource ConfigSource { get; }

        /// <summary>
        /// The section name.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// True when the key is set.
        /// </summary>
        bool Contains(string key);

        /// <summary>
        /// The value of the key, or null when it is not set.
        /// </summary>
        string Get(string key);

        /// <summary>
        /// The value of the key, or defaultValue when it is not set.
        /// </summary>
        string Get(string key, string defaultValue);

        /// <summary>
        /// The value of the key, or defaultValue when it is not set.
        /// </summary>
        string GetString(string key, string defaultValue);

        /// <summary>
        /// The value of the key read as a boolean (true/false, 1/0), or defaultValue when it is not set.
        /// </summary>
        bool GetBoolean(string key, bool defaultValue);

        /// <summary>
        /// Sets the key to the value's text.
        /// </summary>
        void Set(string key, object value);
    }
}
