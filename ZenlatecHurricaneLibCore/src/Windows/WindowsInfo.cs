using System;
using NLog;
using Zenlatec.Hurricane.Lib.Core.Exceptions;

namespace Zenlatec.Hurricane.Lib.Core.Windows
{
    /// <summary>
    /// Facts about the Windows system the code runs on.
    /// </summary>
    public static class WindowsInfo
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private const string CurrentVersionRegPath = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";

        /// <summary>
        /// Maps HKLM\SOFTWARE\Microsoft\Windows NT\CurrentVersion to a supported server version:
        /// CurrentVersion 6.0, 6.1, 6.2 and 6.3 of a ProductName holding "Server". Server 2016 and
        /// later also report 6.3, and so count as Server2012R2. Anything else is Unsupported.
        /// </summary>
        public static SupportedOs GetWindowsVersion()
        {
            try
            {
                var productName = HurricaneRegistry.GetValue<string>(CurrentVersionRegPath, "ProductName");
                var version = HurricaneRegistry.GetValue<string>(CurrentVersionRegPath, "CurrentVersion");
                Logger.Debug("Windows version {0}: {1}.", version, productName);
                if (productName.Contains("Server"))
                {
                    switch (version)
                    {
                        case "6.0":
                            return SupportedOs.Server2008;
                        case "6.1":
                            return SupportedOs.Server2008R2;
                        case "6.2":
                            return SupportedOs.Server2012;
                        case "6.3":
                            return SupportedOs.Server2012R2;
                    }
                }
            }
            catch (RegistryMissingKeyException e)
            {
                Logger.WarnException("Unable to read the Windows version due to missing registry key.", e);
            }
            catch (RegistryMissingAttributeException e)
            {
                Logger.WarnException("Unable to read the Windows version due to missing registry attribute.", e);
            }
            return SupportedOs.Unsupported;
        }

        /// <summary>
        /// True on a 64-bit Windows, whatever the bitness of this process.
        /// </summary>
        public static bool Is64BitOperatingSystem()
        {
            return Environment.Is64BitOperatingSystem;
        }
    }
}
