using Zenlatec.Hurricane.Lib.Core.Exceptions;
using Zenlatec.Hurricane.Lib.Core.Windows;
using NLog;

namespace Zenlatec.Hurricane.Lib.Web.Iis
{
    /// <summary>
    /// Provides convenient registry fetch calls.
    /// </summary>
    public static class IisRegistry
    {
        /// <summary>
        /// Contains logging methods.
        /// </summary>
        static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The base registry path for IIS.
        /// </summary>
        public static string IisRegPath = @"SOFTWARE\Microsoft\InetStp";

        /// <summary>
        /// The registry path to check for IIS components.
        /// </summary>
        public static string IisComponentRegPath = @"SOFTWARE\Microsoft\InetStp\Components";

        /// <summary>
        /// Checks if a particular IIS component is installed or not.
        /// </summary>
        /// <param name="name">The name of the component to check.</param>
        /// <returns>True if installed, false otherwise.</returns>
        public static bool IsIisComponentInstalled(string name)
        {
            // Only missing-key and missing-attribute errors are caught here and reported as "not
            // installed". Any other exception from the registry read goes to the caller.
            try
            {
                // Only a stored value of exactly 1 counts as installed. Any other integer, such as
                // 0, falls through to the false path below.
                if (HurricaneRegistry.GetValue<int>(IisComponentRegPath, name).Equals(1))
                {
                    Logger.Trace("Check for IIS component {0} in the registry. Component already installed.", name);
                    return true;
                }
            }
            catch (RegistryMissingKeyException mke)
            {
                Logger.WarnException("Unable to fetch IIS component information due to missing registry key.", mke);
            }
            catch (RegistryMissingAttributeException mae)
            {
                Logger.WarnException("Unable to fetch IIS component information due to missing registry attribute.",
                    mae);
            }
            // Reached when the value is not 1 or either lookup failed, so callers cannot tell an
            // absent component from an unreadable key.
            Logger.Trace("Check for IIS component {0} in the registry. Component not currently installed.", name);
            return false;
        }
    }
}
