/*
 * Writes DKIM entries into per-account domain keys config files. Write first calls
 * GenerateDataMap, which takes the ServerId 1 entry as a shared default and groups the rest by
 * ServerId, used as the account id. Each grouped entry then goes through the injected config
 * accessor. An inactive entry has its section removed, and an active one has its section created
 * or updated. Each change is saved at once, and the grouped map from the latest call stays
 * readable through LastDataSet.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Nini.Config;
using Zenlatec.Hurricane.Lib.Core.Data;
using Zenlatec.Hurricane.Lib.Core.Exceptions;
using Zenlatec.Hurricane.Lib.Core.Extensions;
using Zenlatec.Hurricane.Lib.Mta.Core.DTO;
using Zenlatec.Hurricane.Lib.Mta.Core.Data.Config;

namespace Zenlatec.Hurricane.Lib.Mta.Core.Data
{
    public class DkimDomainNiniRepository : NiniRepository<DkimDomainEntry>, IRepository<DkimDomainEntry>
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Resolves account config files; the constructor accepts a different implementation in its
        /// place.
        /// </summary>
        private readonly IMtaAccountConfigAccess _config;
        /// <summary>
        /// Replaced on each Write before any file is touched, so it reflects the input even when
        /// writing later fails.
        /// </summary>
        public Dictionary<int, DkimDomainForAccount> LastDataSet { get; private set; }

        public DkimDomainNiniRepository(IMtaAccountConfigAccess accessor = null)
        {
            // A null accessor falls back to MtaAccountConfigAdapter, which calls the static
            // MtaAccountConfig.
            _config = accessor ?? new MtaAccountConfigAdapter();
        }

        /// <summary>
        /// Returns true once every entry is processed. Returns false as soon as an active entry's
        /// section cannot be obtained, and skips the entries after it. Throws
        /// RepositoryWriteFailureException for any other failure, except a missing account base
        /// path.
        /// </summary>
        public bool Write(IEnumerable<DkimDomainEntry> items)
        {
            Logger.Debug("Starting write of DKIM data to Nini configuration files.");

            try
            {
                DkimDomainEntry defaultDkim;
                LastDataSet = GenerateDataMap(items, out defaultDkim);
                foreach (var settingsForAccount in LastDataSet.Values)
                {
                    foreach (var accountDkim in settingsForAccount.Settings)
                    {
                        // UseCname entries take the default entry's selector and key. This changes
                        // the caller's own objects, and it happens before the section name is
                        // built, so the section is named with the default selector.
                        if (accountDkim.UseCname.Equals(true))
                        {
                            accountDkim.Selector = defaultDkim.Selector;
                            accountDkim.PrivateKey = defaultDkim.PrivateKey;
                        }

                        // Section names join domain and selector, e.g. domain example.com with
                        // selector s1 gives "example.com~*~s1".
                        string configSection = accountDkim.Domain + "~*~" + accountDkim.Selector;
                        try
                        {
                            if (accountDkim.Active.Equals(false))
                            {
                                // autoCreate is false here, so deactivating an entry never creates
                                // a file or section just to delete it.
                                var existingSection = _config.GetConfig(MtaAccountConfigFileType.DomainKeys, configSection, settingsForAccount.AccountId.ToString(CultureInfo.InvariantCulture), "", false);
                                if (existingSection != null)
                                {
                                    var existingSource = existingSection.ConfigSource;
                                    existingSource.Configs.Remove(existingSection);
                                    // Removing from Configs changes only the in-memory source;
                                    // Save writes the shortened file back.
                                    existingSource.Save();
                                }
                            }
                            else
                            {
                                // Uses the default autoCreate, so a missing file or section is
                                // created for active entries.
                                var accountSection = _config.GetConfig(MtaAccountConfigFileType.DomainKeys, configSection, settingsForAccount.AccountId.ToString(CultureInfo.InvariantCulture));
                                // The private key is stored encrypted with Encryption.Encrypt,
                                // which is keyed on the installation ID, so Decrypt can read it
                                // back only under the same ID.
                                if (accountSection != null)
                                {
                                    //Overwritten settings
                                    accountSection.Set("PrivateKey", Encryption.Encrypt(accountDkim.PrivateKey));
                                    accountSection.Set("ServerId", accountDkim.ServerId);
                                    accountSection.Set("Enabled", accountDkim.Active);

                                    //Defaults for new settings
                                    accountSection.SetDefault("Password", accountDkim.Password);
                                    accountSection.SetDefault("SignatureExpirationDays", accountDkim.SignatureExpirationDays);
                                    accountSection.SetDefault("Notes", accountDkim.Notes);
                                    accountSection.SetDefault("Method", accountDkim.Method);
                                    accountSection.SetDefault("HeaderCanonicalization", accountDkim.HeaderCanonicalization);
                                    accountSection.SetDefault("BodyCanonicalization", accountDkim.BodyCanonicalization);

                                    //Save the changed settings.
                                    accountSection.ConfigSource.Save();
                                }
                                else
                                {
                                    // Returning here keeps earlier saves and skips all remaining
                                    // entries and accounts.
                                    return false;
                                }
                            }
                        }
                        catch (MissingFieldException)
                        {
                            // GetConfigFilePath throws MissingFieldException when the account has
                            // no base path; only this entry is skipped and the loop continues.
                            Logger.Warn("Account {0} not found in Firebird database (possibly terminated).", settingsForAccount.AccountId 
                                );
                        }
                        catch (Exception)
                        {
                            Logger.Error("Exception encountered while retrieving config '{0}' for account '{1}'.", configSection, settingsForAccount.AccountId);
                            // Rethrown so that the outer handler wraps it in
                            // RepositoryWriteFailureException.
                            throw;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.ErrorException("Unable to write DKIM data to Nini configuration files.", ex);
                throw new RepositoryWriteFailureException(GetType().ToString(), "Unable to write DKIM data to Nini configuration files.", ex);
            }

            return true;
        }

        /// <summary>
        /// defaultDkim is always a new object filled from the ServerId 1 entry; if there are
        /// several such entries, the last one wins.
        /// </summary>
        private static Dictionary<int, DkimDomainForAccount> GenerateDataMap(IEnumerable<DkimDomainEntry> items, out DkimDomainEntry defaultDkim)
        {
            var ret = new Dictionary<int, DkimDomainForAccount>();

            defaultDkim = new DkimDomainEntry();
            foreach(DkimDomainEntry entry in items)
            {
                //Handle the default DKIM entry.
                if (entry.ServerId.Equals(1))
                {
                    //Store the default entry for use with multiple UseCname client DKIM entries.
                    defaultDkim.Selector = entry.Selector;
                    defaultDkim.PrivateKey = entry.PrivateKey;
                    // The default entry is never grouped, so nothing is written for ServerId 1
                    // itself.
                    continue;
                }

                //Create a new DTO if one hasn't been setup for the account id yet.
                if (!ret.ContainsKey(entry.ServerId))
                {                    
                    ret[entry.ServerId] = new DkimDomainForAccount 
                        { 
                            AccountId = entry.ServerId, 
                            Settings = new List<DkimDomainEntry>() // Setup an empty settings list
                        };
                }
                
                // Entries keep their input order within each account; e.g. ServerIds 5, 7, 5 give
                // two groups, 5 with two entries and 7 with one.
                ret[entry.ServerId].Settings.Add(entry);
            }

            return ret;
        }
    }
}
