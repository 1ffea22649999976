using System;
using System.IO;
using System.Xml.Linq;
using Microsoft.Win32;

namespace Zenlatec.Hurricane.Tests
{
    /// <summary>
    /// The stand-in Windows host that stubs/host/run.sh sets up: each test starts from a bare
    /// Windows Server 2012 R2 with no IIS, sites or group members.
    /// </summary>
    internal static class IisHost
    {
        /// <summary>
        /// Read once, when the class is first used; the tests need windir set before that.
        /// </summary>
        public static readonly string Windir = Environment.GetEnvironmentVariable("windir");

        public static string ApplicationHostConfig
        {
            get { return Path.Combine(Windir, "System32", "inetsrv", "config", "applicationHost.config"); }
        }

        public static void Reset()
        {
            // Passing false means a missing key is no error; without InetStp, IIS reads as not
            // installed.
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Microsoft\InetStp", false);
            // File.Delete does nothing for a missing file, but throws when its folder is missing.
            File.Delete(ApplicationHostConfig);
            File.Delete(Path.Combine(Windir, "System32", "config", "localgroups"));
            // Version 6.3 with this product name is the base system every test starts from.
            SetWindows("6.3", "Windows Server 2012 R2 Standard");
        }

        public static void SetWindows(string version, string productName)
        {
            TestHost.SetValue(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "CurrentVersion", version);
            TestHost.SetValue(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "ProductName", productName);
        }

        public static XElement Config()
        {
            return XDocument.Load(ApplicationHostConfig).Root;
        }

        /// <summary>
        /// Throws when no group member was ever written since the reset.
        /// </summary>
        public static string LocalGroups()
        {
            return File.ReadAllText(Path.Combine(Windir, "System32", "config", "localgroups"));
        }
    }
}
