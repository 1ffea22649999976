using System.IO;
using Xunit;
using Zenlatec.Hurricane.Lib.Mta.Core.Data.Config;

namespace Zenlatec.Hurricane.Tests
{
    /// <summary>
    /// xUnit builds a new instance for every test, so the constructor below runs before each one.
    /// </summary>
    public class MtaConfigTests
    {
        private readonly IMtaConfigAccess _config = new MtaConfigAdapter();

        /// <summary>
        /// Every test starts with no config folder, so file creation and null results are not
        /// hidden by files from an earlier test.
        /// </summary>
        public MtaConfigTests()
        {
            if (Directory.Exists(TestHost.ConfigDir))
            {
                Directory.Delete(TestHost.ConfigDir, true);
            }
        }

        [Fact]
        public void GetConfigCreatesTheFileAndASetIsSavedForANewSource()
        {
            // With the default auto-create, asking for a section in a missing file creates
            // alerts.config on disk.
            var config = _config.GetConfig(MtaConfigFileType.Alerts, "example.com~*~s1");
            Assert.True(File.Exists(Path.Combine(TestHost.ConfigDir, "alerts.config")));
            config.Set("PrivateKey", "a/b+c==");
            config.ConfigSource.Save();

            // Reads the section back without auto-create, so the value must come from the saved
            // source, with its '/', '+' and '=' intact.
            var reread = MtaConfig.GetSource(MtaConfigFileType.Alerts, false).Configs["example.com~*~s1"];
            Assert.Equal("a/b+c==", reread.Get("PrivateKey"));
        }

        [Fact]
        public void WithoutAutoCreateAMissingFileOrSectionGivesNull()
        {
            // Without auto-create nothing is written, so general.config must still be absent
            // afterwards.
            Assert.Null(MtaConfig.GetConfig(MtaConfigFileType.General, "Updates", false));
            Assert.False(File.Exists(Path.Combine(TestHost.ConfigDir, "general.config")));

            // Creating the file does not add the Updates section, so the lookup without
            // auto-create still gives null.
            MtaConfig.GetSource(MtaConfigFileType.General);
            Assert.NotNull(_config.GetSource(MtaConfigFileType.General, false));
            Assert.Null(_config.GetConfig(MtaConfigFileType.General, "Updates", false));
        }

        [Fact]
        public void AListTypeResolvesToTheBinCopyUntilAConfigCopyExists()
        {
            var bin = Path.Combine(TestHost.InstallDir, "bin");
            Directory.CreateDirectory(bin);
            File.WriteAllText(Path.Combine(bin, "deliverystatuscodes.list"), "[Codes]\nsource = bin\n");
            // While the config folder has no copy of a list file, the copy in bin is used.
            Assert.Equal("bin", MtaConfig.GetConfig(MtaConfigFileType.FailureCodeList, "Codes").Get("source"));

            Directory.CreateDirectory(TestHost.ConfigDir);
            var configCopy = Path.Combine(TestHost.ConfigDir, "deliverystatuscodes.list");
            File.WriteAllText(configCopy, "[Codes]\nsource = config\n");
            Assert.Equal("config", MtaConfig.GetConfig(MtaConfigFileType.FailureCodeList, "Codes").Get("source"));

            // Only the config-folder copy is deleted, so lookups fall back to the bin copy.
            MtaConfig.DeleteConfig(MtaConfigFileType.FailureCodeList);
            Assert.False(File.Exists(configCopy));
            Assert.True(File.Exists(Path.Combine(bin, "deliverystatuscodes.list")));
        }

        [Fact]
        public void TheAccountsTypeHasNoPathAndGivesNull()
        {
            // Accounts maps to no file, so even the default auto-create gives null rather than a
            // new file.
            Assert.Null(MtaConfig.GetSource(MtaConfigFileType.Accounts));
            Assert.Null(_config.GetConfig(MtaConfigFileType.Accounts, "Any"));
        }
    }
}
