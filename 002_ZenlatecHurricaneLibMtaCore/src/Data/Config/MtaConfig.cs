/*
 * Turns each MtaConfigFileType into a file path and hands that path to ConfigBaseClass to load a
 * Nini config source or section, or deletes the file. Most files live in the directory from
 * Paths.GetConfigPath. Smart delivery rules and the list files first look there and fall back to a
 * copy in the bin path when the config-directory file doesn't exist. The two account templates
 * come from the account template directory. The path is worked out again on every call, so a file
 * later placed in the config directory takes over from the bin copy on the next lookup.
 */
using System.IO;
using Nini.Config;
using NLog;
using Zenlatec.Hurricane.Lib.Core.Data.Config;

namespace Zenlatec.Hurricane.Lib.Mta.Core.Data.Config
{
    public class MtaConfig:ConfigBaseClass
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Hides the base class's path-taking method with one keyed by file type; autoCreate is
        /// passed through unchanged to ConfigBaseClass.
        /// </summary>
        public new static IConfigSource GetSource(MtaConfigFileType configFileType, bool autoCreate = true)
        {
            return ConfigBaseClass.GetSource(GetConfigFilePath(configFileType), autoCreate);
        }

        /// <summary>
        /// Same resolution as GetSource, then ConfigBaseClass picks the section named by
        /// configSection from that file.
        /// </summary>
        public new static IConfig GetConfig(MtaConfigFileType configFileType, string configSection, bool autoCreate = true)
        {
            return ConfigBaseClass.GetConfig(GetConfigFilePath(configFileType), configSection, autoCreate);
        }

        /// <summary>
        /// Deletes whatever path the lookup resolves to, so for a fallback type whose
        /// config-directory file is absent this targets the bin-path copy; if no file exists at the
        /// path, nothing happens.
        /// </summary>
        public static void DeleteConfig(MtaConfigFileType config)
        {
            Logger.Trace("Deleting configuration file of type {0}.", config.ToString());
            var filePath = GetConfigFilePath(config);
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
        }

        // This represents the storage locations in which MTA configuration data is available to services system-wide
        private static string GetConfigFilePath(MtaConfigFileType configFileType)
        {
            string filePath;
            // Values are matched by enum name, so reordering MtaConfigFileType does not change any
            // path.
            switch (configFileType)
            {
                case MtaConfigFileType.CloudAccounts:
                    filePath = Path.Combine(Paths.GetConfigPath(), "cloudaccounts.config");
                    break;
                case MtaConfigFileType.BounceSignatures:
                    filePath = Path.Combine(Paths.GetConfigPath(), "bouncesignatures.list");
                    break;
                case MtaConfigFileType.General:
                    filePath = Path.Combine(Paths.GetConfigPath(), "general.config");
                    break;
                case MtaConfigFileType.Alerts:
                    filePath = Path.Combine(Paths.GetConfigPath(), "alerts.config");
                    break;
                case MtaConfigFileType.Plugins:
                    filePath = Path.Combine(Paths.GetConfigPath(), "plugins.config");
                    break;
                case MtaConfigFileType.Interfaces:
                    filePath = Path.Combine(Paths.GetConfigPath(), "interfaces.config");
                    break;
                case MtaConfigFileType.GlobalDeliveryRules:
                    filePath = Path.Combine(Paths.GetConfigPath(), "deliveryrules.config");
                    break;
                case MtaConfigFileType.SmartDeliveryRules:
                    filePath = Path.Combine(Paths.GetConfigPath(), "smartdeliveryrules.config");
                    if (!File.Exists(filePath))
                    {
                        // If there is no smartdeliveryrules file specified in the config directory - the default should be
                        // the default smartdeliveryrules.config file in the bin path
                        filePath = Path.Combine(Paths.GetBinPath(), "smartdeliveryrules.config");
                    }
                    break;
                case MtaConfigFileType.OptimizedFailureStrings:
                    filePath = Path.Combine(Paths.GetConfigPath(), "optimizations.list");
                    // Same fallback as smart delivery rules: with no optimizations.list in the
                    // config directory, the result is the bin path joined with optimizations.list
                    // instead.
                    if (!File.Exists(filePath))
                    {
                        filePath = Path.Combine(Paths.GetBinPath(), "optimizations.list");
                    }
                    break;
                case MtaConfigFileType.FailureCodeList:
                    filePath = Path.Combine(Paths.GetConfigPath(), "deliverystatuscodes.list");
                    if (!File.Exists(filePath))
                    {
                        filePath = Path.Combine(Paths.GetBinPath(), "deliverystatuscodes.list");
                    }
                    break;
                case MtaConfigFileType.SuppressionCodeList:
                    filePath = Path.Combine(Paths.GetConfigPath(), "suppressioncodes.list");
                    if (!File.Exists(filePath))
                    {
                        filePath = Path.Combine(Paths.GetBinPath(), "suppressioncodes.list");
                    }
                    break;
                case MtaConfigFileType.ResponseTranslations:
                    filePath = Path.Combine(Paths.GetConfigPath(), "response_translations.list");
                    if (!File.Exists(filePath))
                    {
                        filePath = Path.Combine(Paths.GetBinPath(), "response_translations.list");
                    }
                    break;
                case MtaConfigFileType.TextBodyTranslations:
                    filePath = Path.Combine(Paths.GetConfigPath(), "textbody_translations.list");
                    if (!File.Exists(filePath))
                    {
                        filePath = Path.Combine(Paths.GetBinPath(), "textbody_translations.list");
                    }
                    break;
                case MtaConfigFileType.AccountDeliveryRulesTemplate:
                    // The account templates share the file names general.config and
                    // deliveryrules.config with the global files but sit under the template
                    // directory, so the two never resolve to the same path.
                    filePath = Path.Combine(Paths.GetAccountConfigTemplatePath(), "deliveryrules.config");
                    break;
                case MtaConfigFileType.AccountGeneralTemplate:
                    filePath = Path.Combine(Paths.GetAccountConfigTemplatePath(), "general.config");
                    break;
                // Any type without a case, such as Accounts, ends here; a warning is logged and an
                // empty path is returned.
                default:
                    Logger.Warn("Invalid configuration file type specified {0}.", configFileType.ToString());
                    filePath = string.Empty;
                    break;
            }
            return filePath;
        }
    }
}
