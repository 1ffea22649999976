using Nini.Config;

namespace Zenlatec.Hurricane.Lib.Core.Extensions
{
    /// <summary>
    /// Helpers on Nini configs.
    /// </summary>
    public static class ConfigExtensions
    {
        /// <summary>
        /// Sets the key only where it is not there yet, so a value already written stays.
        /// </summary>
        public static void SetDefault(this IConfig config, string key, object value)
        {
            if (!config.Contains(key))
            {
                config.Set(key, value);
            }
        }
    }
}
