using System.IO;
using Nini.Config;
using Xunit;
using Zenlatec.Hurricane.Lib.Core.Exceptions;
using Zenlatec.Hurricane.Lib.Mta.Core;
using Zenlatec.Hurricane.Lib.Mta.Core.DTO;
using Zenlatec.Hurricane.Lib.Mta.Core.Data;

namespace Zenlatec.Hurricane.Tests
{
    public class DkimDomainNiniRepositoryTests
    {
        private readonly string _basePath = Path.Combine(TestHost.InstallDir, "accounts", "22");

        public DkimDomainNiniRepositoryTests()
        {
            // Encryption uses this id as its password, so the stored private keys decrypt with the
            // one-argument Decrypt.
            TestHost.SetValue(MtaInfo.HurricaneRegPath, "InstallationID", "install-1");
            TestHost.AddAccount(22, "Dkim", _basePath);
            TestHost.AddAccount(23, "Terminated", null);
            // Starts each test without a domainkeys file, so no section is left over from an
            // earlier run.
            if (Directory.Exists(_basePath))
            {
                Directory.Delete(_basePath, true);
            }
        }

        private static DkimDomainEntry Entry(int serverId, string domain, string selector, string key, bool active = true, bool useCname = false)
        {
            return new DkimDomainEntry { ServerId = serverId, Domain = domain, Selector = selector, PrivateKey = key, Active = active, UseCname = useCname };
        }

        private IConfigSource DomainKeys()
        {
            // Reads the file anew each time, so the asserts see what was saved, not what is held
            // in memory.
            return new IniConfigSource(Path.Combine(_basePath, "config", "domainkeys.config"));
        }

        [Fact]
        public void WriteStoresEntriesRemovesInactiveOnesAndSkipsAccountsWithoutBasePath()
        {
            var repository = new DkimDomainNiniRepository();
            // Server 1 is no account: it only supplies the key and selector for cname entries.
            // Account 23 has no base path, so nothing is written for it.
            Assert.True(repository.Write(new[]
            {
                Entry(1, "shared.example", "s1", "DEFAULT-KEY"),
                Entry(22, "example.com", "own", "KEY=22/a"),
                Entry(22, "cname.example", "ignored", "ignored", useCname: true),
                Entry(22, "old.example", "old", "OLD-KEY"),
                Entry(23, "gone.example", "s", "KEY-23")
            }));
            // The data set is grouped by account, and 23 is listed even though none of its entries
            // is written.
            Assert.Equal(new[] { 22, 23 }, repository.LastDataSet.Keys);

            // Each section is named domain, "*" and selector, joined by "~".
            var own = DomainKeys().Configs["example.com~*~own"];
            Assert.Equal("KEY=22/a", Encryption.Decrypt(own.Get("PrivateKey")));
            Assert.Equal("22", own.Get("ServerId"));
            Assert.True(own.GetBoolean("Enabled", false));
            // Write fills in defaults that the entry does not carry.
            Assert.Equal("30", own.Get("SignatureExpirationDays"));
            Assert.Equal("Relaxed", own.Get("HeaderCanonicalization"));
            // A cname entry takes server 1's selector and key, and its own are ignored.
            var cname = DomainKeys().Configs["cname.example~*~s1"];
            Assert.Equal("DEFAULT-KEY", Encryption.Decrypt(cname.Get("PrivateKey")));
            Assert.NotNull(DomainKeys().Configs["old.example~*~old"]);

            var source = DomainKeys();
            // A value edited in the file must survive the next write, as checked below.
            source.Configs["example.com~*~own"].Set("SignatureExpirationDays", "7");
            source.Save();
            // The existing section gets the new key, an inactive entry removes its section, and an
            // inactive one never written is not added.
            Assert.True(repository.Write(new[]
            {
                Entry(22, "example.com", "own", "NEW-KEY"),
                Entry(22, "old.example", "old", "OLD-KEY", active: false),
                Entry(22, "never.example", "n", "N", active: false)
            }));
            own = DomainKeys().Configs["example.com~*~own"];
            Assert.Equal("NEW-KEY", Encryption.Decrypt(own.Get("PrivateKey")));
            Assert.Equal("7", own.Get("SignatureExpirationDays"));
            Assert.Null(DomainKeys().Configs["old.example~*~old"]);
            Assert.Null(DomainKeys().Configs["never.example~*~n"]);
        }

        [Fact]
        public void ACnameEntryWithoutADefaultEntryFailsTheWrite()
        {
            var repository = new DkimDomainNiniRepository();
            // A cname entry needs a server 1 entry; without one the write fails, and the
            // exception's source is the repository's type name.
            var error = Assert.Throws<RepositoryWriteFailureException>(() => repository.Write(new[] { Entry(22, "cname.example", "x", "x", useCname: true) }));
            Assert.Equal(typeof(DkimDomainNiniRepository).ToString(), error.Source);
        }
    }
}
