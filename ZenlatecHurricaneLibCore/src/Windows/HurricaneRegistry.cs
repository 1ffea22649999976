using System;
using Microsoft.Win32;
using NLog;
using Zenlatec.Hurricane.Lib.Core.Exceptions;

namespace Zenlatec.Hurricane.Lib.Core.Windows
{
    /// <summary>
    /// Typed reads of values under HKEY_LOCAL_MACHINE.
    /// </summary>
    public static class HurricaneRegistry
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Reads the named value of the HKLM key at regPath, converted to T.
        /// </summary>
        /// <exception cref="RegistryMissingKeyException">The key does not exist.</exception>
        /// <exception cref="RegistryMissingAttributeException">The key has no value of that name.</exception>
        public static T GetValue<T>(string regPath, string name)
        {
            using (var key = Registry.LocalMachine.OpenSubKey(regPath, false))
            {
                if (key == null)
                {
                    throw new RegistryMissingKeyException("Registry key HKLM\\" + regPath + " does not exist.");
                }
                var value = key.GetValue(name);
                if (value == null)
                {
                    throw new RegistryMissingAttributeException("Registry key HKLM\\" + regPath + " has no value " + name + ".");
                }
                Logger.Trace("Read registry value {0} of HKLM\\{1}.", name, regPath);
                return (T)Convert.ChangeType(value, typeof(T));
            }
        }
    }
}
