using System;
using System.IO;
using Xunit;
using Zenlatec.Hurricane.Lib.Mta.Core;
using Zenlatec.Hurricane.Lib.Mta.Core.Data.Config;
using Zenlatec.Hurricane.Lib.Mta.Core.Firebird;

namespace Zenlatec.Hurricane.Tests
{
    public class AccountsTests
    {
        /// <summary>
        /// Account 12's base path; the lookups below must return it as given.
        /// </summary>
        private readonly string _basePath = Path.Combine(TestHost.InstallDir, "accounts", "12");

        public AccountsTests()
        {
            TestHost.AddAccount(12, "Twelve", _basePath);
            // Account 13 has a null base path, which reads back as an empty string.
            TestHost.AddAccount(13, "No base path", null);
        }

        [Fact]
        public void LookUpsReadTheAccountsRows()
        {
            Assert.Equal(_basePath, Accounts.GetAccountBasePath("12"));
            Assert.Equal("Twelve", Accounts.GetAccountName("12"));
            Assert.Equal(string.Empty, Accounts.GetAccountBasePath("13"));
            // An empty account id gives an empty name rather than an error.
            Assert.Equal(string.Empty, Accounts.GetAccountName(""));
            // A leading "~\" is replaced by the account's base path, so "~\logs" for account 12
            // gives its base path plus "logs".
            Assert.Equal(Path.Combine(_basePath, "logs"), Accounts.NormalizeAccountPath("~\\logs", "12"));
            // A path without "~" is returned unchanged, even for an account that does not exist.
            Assert.Equal("logs", Accounts.NormalizeAccountPath("logs", "12"));
            Assert.Equal("/var/mail", Accounts.NormalizeAccountPath("/var/mail", "missing"));
        }

        [Fact]
        public void ScalarQueryGivesNullForABadQuery()
        {
            Assert.Equal(2, Convert.ToInt32(MtaFirebird.ExecuteScalarQuery("select count(*) from ACCOUNTS where ID in (12, 13)")));
            // A query that fails gives null rather than throwing.
            Assert.Null(MtaFirebird.ExecuteScalarQuery("select NOSUCHCOLUMN from ACCOUNTS"));
        }

        [Fact]
        public void AccountConfigLivesUnderTheBasePathFromTheDatabase()
        {
            var config = MtaAccountConfig.GetConfig(MtaAccountConfigFileType.DeliveryRules, "Rules", "12");
            config.Set("Enabled", true);
            config.ConfigSource.Save();
            // The file name is the type's name in lower case plus ".config", under the account's
            // config folder.
            Assert.True(File.Exists(Path.Combine(_basePath, "config", "deliveryrules.config")));

            var given = Path.Combine(TestHost.InstallDir, "given");
            // A base path passed in is used when the account has none, and the file is made there.
            Assert.NotNull(MtaAccountConfig.GetSource(MtaAccountConfigFileType.General, "13", given));
            Assert.True(File.Exists(Path.Combine(given, "config", "general.config")));

            // An account with no base path, or one that does not exist, throws
            // MissingFieldException.
            Assert.Throws<MissingFieldException>(() => MtaAccountConfig.GetSource(MtaAccountConfigFileType.General, "13"));
            Assert.Throws<MissingFieldException>(() => MtaAccountConfig.GetConfig(MtaAccountConfigFileType.DomainKeys, "x", "404"));
        }
    }
}
