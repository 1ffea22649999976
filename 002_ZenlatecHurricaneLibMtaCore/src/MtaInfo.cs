/*
 * Reports whether the MTA is installed and which version it is. It uses the install directory from
 * the registry and the CurrentVersion value in the Updates section of the general config.
 * GetRegistryString turns every error into an empty string, and an empty install path makes both
 * version methods return -1.
 */
using System;
using System.IO;
using Microsoft.Win32;
using Zenlatec.Hurricane.Lib.Core.Exceptions;
using Nini.Config;
using Zenlatec.Hurricane.Lib.Core.Windows;
using Zenlatec.Hurricane.Lib.Mta.Core.Data.Config;

namespace Zenlatec.Hurricane.Lib.Mta.Core
{
	public static class MtaInfo
	{
		private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

		public static string DeprecatedHurricaneRegPath = @"SOFTWARE\Wow6432Node\Melvoro\Hurricane Server\1.0";
		public static string HurricaneRegPath = @"SOFTWARE\Melvoro\Hurricane Server\1.0";

		public static bool IsHurricaneInstalled()
		{
			// True only when the major version is above 0 and the install directory holds a bin
			// folder; a positive major version already implies a non-empty install path.
			bool result = true;
			if (GetInstalledMtaMajorVersion() > 0)
			{
				var path = GetMtaInstallPath();
				if (!String.IsNullOrEmpty(path))
				{
					path = Path.Combine(path, "bin/");

					if (!Directory.Exists(path))
					{
						result = false;
					}
				}
			}
			else
			{
				result = false;
			}
			
			Logger.Trace("Test for Hurricane MTA Server installation result was {0}.", result);
			return result;
		}

		public static string GetMtaInstallPath()
		{
			string ret;
			try
			{
				ret = GetRegistryString(HurricaneRegPath, "InstallDir");
				return ret;
			}
			catch (RegistryMissingKeyException e)
			{
				Logger.WarnException("Unable to fetch HMS installation path due to missing registry key.", e);
			}
			catch (RegistryMissingAttributeException e)
			{
				Logger.WarnException("Unable to fetch HMS installation path due to missing registry attribute.", e);
			}
			return String.Empty;
		}

		static string GetRegistryString(string regPath, string attributeName)
		{
			RegistryKey key = null;
			try
			{
				key = Registry.LocalMachine.OpenSubKey(regPath, false);
				if (key != null)
				{
					var val = key.GetValue(attributeName);
					if (val != null)
					{
						// A value that is not a string throws InvalidCastException here, and the
						// catch below turns it into an empty result.
						return (string)val;
					}
				}
			}
			catch (Exception)
			{
				//Ignore exception since the parent function returns a blank string for any errors.
			}
			finally
			{
				if (key != null)
				{
					// The key is closed on every path, including the early return.
					key.Close();
				}
			}

			return String.Empty;
		}

		public static int GetInstalledMtaMajorVersion()
		{
			if (String.IsNullOrEmpty(GetMtaInstallPath()))
			{
				return -1;
			}

			var updatesConfig = MtaConfig.GetConfig(MtaConfigFileType.General, "Updates", false);

			if (updatesConfig != null)
			{
				var version = updatesConfig.Get("CurrentVersion", "1.0.0.0");
				return Convert.ToInt32(version.Split('.')[0]);
			}

			return -1;
		}

		public static int GetInstalledMtaMinorVersion()
		{
			if (String.IsNullOrEmpty(GetMtaInstallPath())) 
			{
				return -1;
			}
			
			var updatesConfig = MtaConfig.GetConfig(MtaConfigFileType.General, "Updates", false);
			
			if (updatesConfig != null)
			{
				var version = updatesConfig.Get("CurrentVersion", "1.0.0.0");
				return Convert.ToInt32(version.Split('.')[1]);
			}

			return -1;
		}
	}
}
