// Stand-in for the Nini config library, which no registry here serves: only the members this
// project calls.
namespace Nini.Config
{
    /// <summary>
    /// A set of named configs kept in one place, such as an INI file.
    /// </summary>
    public interface IConfigSource
    {
        /// <summary>
        /// The configs of this source, one per section.
        /// </summary>
        ConfigCollection Configs { get; }

        /// <summary>
        /// Adds an empty config of that name and returns it.
        /// </summary>
        IConfig AddConfig(string name);

        /// <summary>
        /// Writes every config back to where the source was loaded from.
        /// </summary>
        void Save();
    }
}
