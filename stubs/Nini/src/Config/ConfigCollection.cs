// Stand-in for the Nini config library, which no registry here serves: only the members this
// project calls.
using System.Collections;
using System.Collections.Generic;

namespace Nini.Config
{
    /// <summary>
    /// The configs of a source, looked up by name.
    /// </summary>
    public class ConfigCollection : IEnumerable<IConfig>
    {
        private readonly List<IConfig> _configs = new List<IConfig>();

        /// <summary>
        /// The config of that name, or null when there is none.
        /// </summary>
        public IConfig this[string name]
        {
            get { return _configs.Find(c => c.Name == name); }
        }

        /// <summary>
        /// Adds the config.
        /// </summary>
        public void Add(IConfig config)
        {
            _configs.Add(config);
        }

        /// <summary>
        /// Removes the config.
        /// </summary>
        public void Remove(IConfig config)
        {
            _configs.Remove(config);
        }

        /// <inheritdoc />
        public IEnumerator<IConfig> GetEnumerator()
        {
            return _configs.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
