using Nini.Config;

namespace Zenlatec.Hurricane.Lib.Mta.Core.Data.Config
{
    /// <summary>
    /// Default implementation of IMtaAccountConfigAccess that delegates to MtaAccountConfig.
    /// </summary>
    class MtaAccountConfigAdapter : IMtaAccountConfigAccess
    {
        /// <summary>
        /// Gets the Hurricane account config source of the specified file type.
        /// </summary>
        /// <param name="configFileType">The Nini config file to retrieve.</param>
        /// <param name="accountId">The account id to get the config for.</param>
        /// <param name="basepath">The Hurricane account's base path on disk, if already known.</param>
        /// <param name="autoCreate">Auto create the config file of the specified type if it doesn't exist.</param>
        /// <returns>If the retrieve succeeds and/or the config source is found it is returned, otherwise null.</returns>
        public IConfigSource GetSource(MtaAccountConfigFileType configFileType, string accountId, string basepath = "", bool autoCreate = true)
        {
            // Passes through unchanged. An empty basepath makes the path lookup query the
            // database. An account without a base path raises MissingFieldException instead of
            // returning null.
            return MtaAccountConfig.GetSource(configFileType, accountId, basepath, autoCreate);
        }

        /// <summary>
        /// Retrieves an IConfig object for the specified section from the account config file of the specified type.
        /// </summary>
        /// <param name="configFileType">The MTA account config file type to get the IConfig from.</param>
        /// <param name="configSection">The config section to retrieve.</param>
        /// <param name="accountId">The account id to retrieve an account configuration for.</param>
        /// <param name="basepath">The Hurricane account's base path on disk, if already known.</param>
        /// <param name="autoCreate">Will attempt to create the config object if it doesn't exist.</param>
        /// <returns>The IConfig object with the specified section if found, otherwise null.</returns>
        public IConfig GetConfig(MtaAccountConfigFileType configFileType, string configSection, string accountId, string basepath = "", bool autoCreate = true)
        {
            // With autoCreate false, a missing section comes back as null. The DKIM writer relies
            // on this when removing inactive keys.
            return MtaAccountConfig.GetConfig(configFileType, configSection, accountId, basepath, autoCreate);
        }
    }
}
