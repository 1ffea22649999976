using System.IO;
using Microsoft.Win32;
using Xunit;
using Zenlatec.Hurricane.Lib.Web.Iis;
using InstallResult = Zenlatec.Hurricane.Lib.Web.Iis.IisManagement.IisInstallResult;

namespace Zenlatec.Hurricane.Tests
{
    public class IisManagementTests
    {
        private const string Components = @"SOFTWARE\Microsoft\InetStp\Components";

        public IisManagementTests()
        {
            // xUnit makes a new instance for each test, so every test starts from the bare host.
            IisHost.Reset();
        }

        [Fact]
        public void DetectionNeedsEveryComponentAndAnIis8MajorVersion()
        {
            Assert.False(IisManagement.IsIisInstalled());
            Assert.Equal(InstallResult.Success, IisManagement.InstallIis());
            Assert.True(IisManagement.IsIisInstalled());
            Assert.True(IisRegistry.IsIisComponentInstalled("DirectoryBrowse"));

            // A component set to 0 counts as absent, and one absent component means IIS is not
            // installed.
            TestHost.SetValue(Components, "ServerSideInclude", 0);
            Assert.False(IisRegistry.IsIisComponentInstalled("ServerSideInclude"));
            Assert.False(IisManagement.IsIisInstalled());
            // Restored so that the checks below turn on the major version alone.
            TestHost.SetValue(Components, "ServerSideInclude", 1);

            // A major version above 8 still counts, but 7 does not on this system.
            TestHost.SetValue(IisRegistry.IisRegPath, "MajorVersion", 10);
            Assert.True(IisManagement.IsIisInstalled());
            TestHost.SetValue(IisRegistry.IisRegPath, "MajorVersion", 7);
            Assert.False(IisManagement.IsIisInstalled());
        }

        [Fact]
        public void InstallRegistersAspNetAndFailsWithoutTheTool()
        {
            var log = Path.Combine(IisHost.Windir, "aspnet_regiis.log");
            File.Delete(log);
            Assert.Equal(InstallResult.Success, IisManagement.InstallIis());
            Assert.Contains("aspnet_regiis -ir", File.ReadAllText(log));

            var tool = Path.Combine(IisHost.Windir, "Microsoft.NET", "Framework64", "v4.0.30319", "aspnet_regiis.exe");
            // Without the tool the install fails; finally puts it back for the other tests.
            File.Move(tool, tool + ".away");
            try
            {
                Assert.Equal(InstallResult.Failure, IisManagement.InstallIis());
            }
            finally
            {
                File.Move(tool + ".away", tool);
            }
        }

        [Fact]
        public void Server2008TakesIis7AndAnUnsupportedSystemIsRefused()
        {
            // Server 2008 gets IIS 7 with the ASPNET component, which counts as installed there.
            IisHost.SetWindows("6.0", "Windows Server 2008 Standard");
            Assert.Equal(InstallResult.Success, IisManagement.InstallIis());
            Assert.True(IisRegistry.IsIisComponentInstalled("ASPNET"));
            Assert.True(IisManagement.IsIisInstalled());

            // Same version as the base system, but a client product name, so the install is
            // refused and uninstall gives false.
            IisHost.SetWindows("6.3", "Windows 8.1 Pro");
            Assert.Equal(InstallResult.UnsupportedOs, IisManagement.InstallIis());
            Assert.False(IisManagement.IsIisInstalled());
            Assert.False(IisManagement.UninstallIis());
        }

        [Fact]
        public void UninstallRemovesWhatInstallSet()
        {
            // Uninstalling when nothing is installed is still a success.
            Assert.True(IisManagement.UninstallIis());
            IisManagement.InstallIis();
            Assert.True(IisManagement.UninstallIis());
            Assert.False(IisManagement.IsIisInstalled());
            // The Components key stays but must hold no values.
            using (var components = Registry.LocalMachine.OpenSubKey(Components))
            {
                Assert.Empty(components.GetValueNames());
            }
        }
    }
}
