using System;
using System.IO;
using Microsoft.Win32;
using Xunit;
using Zenlatec.Hurricane.Lib.Mta.Core;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Zenlatec.Hurricane.Tests
{
    /// <summary>
    /// The installation the tests run on: its folder is registered as InstallDir in the registry
    /// folder of this run (MONO_REGISTRY_PATH, set by stubs/host/run.sh).
    /// </summary>
    internal static class TestHost
    {
        public static readonly string InstallDir;

        static TestHost()
        {
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH")))
            {
                throw new InvalidOperationException("Run the tests through stubs/host/run.sh.");
            }
            InstallDir = Path.Combine(Path.GetTempPath(), "hurricane-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(InstallDir);
            SetValue(MtaInfo.HurricaneRegPath, "InstallDir", InstallDir);
        }

        public static string ConfigDir
        {
            get { return Path.Combine(InstallDir, "config"); }
        }

        public static void SetValue(string regPath, string name, object value)
        {
            using (var key = Registry.LocalMachine.CreateSubKey(regPath))
            {
                key.SetValue(name, value);
            }
        }
    }
}
