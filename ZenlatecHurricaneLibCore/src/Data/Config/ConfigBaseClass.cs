using System.IO;
using Nini.Config;
using NLog;

namespace Zenlatec.Hurricane.Lib.Core.Data.Config
{
    /// <summary>
    /// Opens INI configuration files by path, creating the file or section where asked.
    /// </summary>
    public abstract class ConfigBaseClass
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Gets the config source of the file at filePath. A missing file is created, with its
        /// folder, when autoCreate is set; otherwise, and for a null or empty path, null is returned.
        /// </summary>
        public static IConfigSource GetSource(string filePath, bool autoCreate = true)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return null;
            }
            if (!File.Exists(filePath))
            {
                if (!autoCreate)
                {
                    Logger.Debug("Configuration file {0} does not exist.", filePath);
                    return null;
                }
                Logger.Info("Creating configuration file {0}.", filePath);
                Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                File.WriteAllText(filePath, string.Empty);
            }
            return new IniConfigSource(filePath);
        }

        /// <summary>
        /// Gets the configSection section of the file at filePath. A missing file or section is
        /// added when autoCreate is set; otherwise null is returned.
        /// </summary>
        public static IConfig GetConfig(string filePath, string configSection, bool autoCreate = true)
        {
            var source = GetSource(filePath, autoCreate);
            if (source == null)
            {
                return null;
            }
            var config = source.Configs[configSection];
            if (config == null && autoCreate)
            {
                config = source.AddConfig(configSection);
            }
            return config;
        }
    }
}
