using System.IO;
using Xunit;
using Zenlatec.Hurricane.Lib.Mta.Core;
using Zenlatec.Hurricane.Lib.Mta.Core.Data.Config;

namespace Zenlatec.Hurricane.Tests
{
    public class MtaInfoTests
    {
        [Fact]
        public void VersionAndInstalledComeFromGeneralConfigAndTheBinFolder()
        {
            var bin = Path.Combine(TestHost.InstallDir, "bin");
            Directory.CreateDirectory(bin);
            var updates = MtaConfig.GetConfig(MtaConfigFileType.General, "Updates");
            updates.Set("CurrentVersion", "3.14.0.2");
            updates.ConfigSource.Save();

            Assert.Equal(TestHost.InstallDir, MtaInfo.GetMtaInstallPath());
            Assert.Equal(3, MtaInfo.GetInstalledMtaMajorVersion());
            Assert.Equal(14, MtaInfo.GetInstalledMtaMinorVersion());
            Assert.True(MtaInfo.IsHurricaneInstalled());

            // With a version set but no bin folder, the installation does not count as installed.
            Directory.Delete(bin, true);
            Assert.False(MtaInfo.IsHurricaneInstalled());

            // A bin folder with CurrentVersion "0.9" is still reported as not installed.
            updates.Set("CurrentVersion", "0.9");
            updates.ConfigSource.Save();
            Directory.CreateDirectory(bin);
            Assert.False(MtaInfo.IsHurricaneInstalled());
        }

        [Fact]
        public void PathsHangOffTheInstallFolder()
        {
            Assert.Equal(Path.Combine(TestHost.InstallDir, "data", "master.fdb"), Paths.GetDatabasePath());
            Assert.Equal(Path.Combine(TestHost.InstallDir, "config", "account_templates"), Paths.GetAccountConfigTemplatePath());
            Assert.Equal(Path.Combine(TestHost.InstallDir, "bin"), Paths.GetBinPath());
            // The executable path is a folder path that always ends in a separator.
            Assert.EndsWith(Path.DirectorySeparatorChar.ToString(), Paths.GetExecutablePath());
        }
    }
}
