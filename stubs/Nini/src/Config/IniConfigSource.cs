// Stand-in for the Nini config library, which no registry here serves: only the members this
// project calls. Reading and writing the INI text is handed on to ini-parser-netstandard.
using IniParser;
using IniParser.Model;

namespace Nini.Config
{
    /// <summary>
    /// A config source kept in an INI file, one config per section.
    /// </summary>
    public class IniConfigSource : IConfigSource
    {
        private readonly ConfigCollection _configs = new ConfigCollection();
        private readonly string _savePath;

        /// <summary>
        /// Loads every section of the INI file at that path.
        /// </summary>
        public IniConfigSource(string filePath)
        {
            _savePath = filePath;
            var data = CreateParser().ReadFile(filePath);
            foreach (var section in data.Sections)
            {
                var config = AddConfig(section.SectionName);
                foreach (var key in section.Keys)
                {
                    config.Set(key.KeyName, key.Value);
                }
            }
        }

        /// <inheritdoc />
        public ConfigCollection Configs
        {
            get { return _configs; }
        }

        /// <inheritdoc />
        public IConfig AddConfig(string name)
        {
            var config = new ConfigBase(name, this);
            _configs.Add(config);
            return config;
        }

        /// <inheritdoc />
        public void Save()
        {
            var data = new IniData();
            foreach (ConfigBase config in _configs)
            {
                data.Sections.AddSection(config.Name);
                foreach (var key in config.Keys)
                {
                    data.Sections[config.Name].AddKey(key.Key, key.Value);
                }
            }
            CreateParser().WriteFile(_savePath, data);
        }

        private static FileIniDataParser CreateParser()
        {
            var parser = new FileIniDataParser();
            parser.Parser.Configuration.AllowDuplicateKeys = true;
            parser.Parser.Configuration.OverrideDuplicateKeys = true;
            return parser;
        }
    }
}
