using System;
using System.IO;
using Nini.Config;
using Zenlatec.Hurricane.Lib.Core.Data.Config;
using Zenlatec.Hurricane.Lib.Mta.Core.Firebird;

namespace Zenlatec.Hurricane.Lib.Mta.Core.Data.Config
{
    /// <summary>
    /// Provides type-safe methods for accessing MTA account specific Nini configuration files.
    /// </summary>
    public class MtaAccountConfig : ConfigBaseClass
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Gets the Nini Configuration Source object for a given hurricane account's specific file type.
        /// </summary>
        /// <param name="configFileType">The type of account configuration file to retrieve.</param>
        /// <param name="accountId">The account id to get the config for.</param>
        /// <param name="basepath">The account's base path for Hurricane on disk.</param>
        /// <param name="autoCreate">Set to true to auto create the configuration file specified by the config file type if it doesn't already exist.</param>
        /// <returns>The Nini config file source object requested.</returns>
        public static IConfigSource GetSource(MtaAccountConfigFileType configFileType, string accountId, string basepath = "", bool autoCreate = true)
        {
            // The path is resolved first, so a missing base path throws before any file is opened
            // or created.
            return ConfigBaseClass.GetSource(GetConfigFilePath(configFileType, accountId, basepath), autoCreate);
        }

        /// <summary>
        /// Gets an Nini IConfig configuration object for the given section of a hurricane account's specific file type.
        /// The method can be configured to auto create the configuration object and/or the source configuration
        /// file object if they don't exist.
        /// </summary>
        /// <param name="configFileType">The type of account configuration file to retrieve.</param>
        /// <param name="configSection">The section name within the config file of the desired IConfig object.</param>
        /// <param name="accountId">The account id to get the config for.</param>
        /// <param name="basepath">The account's base path for Hurricane on disk, if already known.</param>
        /// <param name="autoCreate">Set to true to auto create the configuration file specified by the config file type if it doesn't already exist.</param>
        /// <returns>The Nini config object if found, otherwise null.</returns>
        public static IConfig GetConfig(MtaAccountConfigFileType configFileType, string configSection, string accountId, string basepath = "", bool autoCreate = true)
        {
            return ConfigBaseClass.GetConfig(GetConfigFilePath(configFileType, accountId, basepath), configSection, autoCreate);
        }


        private static string GetConfigFilePath(MtaAccountConfigFileType configFileType, string accountId, string accountBaseDir = "")
        {
            // The database is queried only when the caller does not already know the base path.
            if (accountBaseDir.Equals(string.Empty))
            {
                accountBaseDir = Accounts.GetAccountBasePath(accountId);
            }

            if (accountBaseDir.Equals(string.Empty))
            {
                // Thrown when the id is null, has no row, or has a NULL base path. The DKIM writer
                // catches this type to skip such accounts.
                throw new MissingFieldException("There is no BasePath set for account " + accountId + ". Unable to create or retrieve configuration file of type " + configFileType);
            }

            string filePath;

            switch (configFileType)
            {
                case MtaAccountConfigFileType.BillingData:
                    filePath = Path.Combine(accountBaseDir, "config");
                    filePath = Path.Combine(filePath, "billingdata.bin");
                    break;
                case MtaAccountConfigFileType.DeliveryRules:
                    filePath = Path.Combine(accountBaseDir, "config");
                    filePath = Path.Combine(filePath, "deliveryrules.config");
                    break;
                case MtaAccountConfigFileType.DomainKeys:
                    filePath = Path.Combine(accountBaseDir, "config");
                    filePath = Path.Combine(filePath, "domainkeys.config");
                    break;
                case MtaAccountConfigFileType.General:
                    filePath = Path.Combine(accountBaseDir, "config");
                    filePath = Path.Combine(filePath, "general.config");
                    break;
                default:
                    Logger.Warn("Invalid account-level configuration file type specified {0}.", configFileType.ToString());
                    // Unknown types log a warning and yield a null path instead of throwing.
                    filePath = null;
                    break;
            }

            return filePath;
        }
    }
}
