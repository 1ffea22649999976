/*
 * Derives the MTA's folder layout from one base directory. That base is the registry install path,
 * or a product folder under Program Files when the path is empty. The data, database, config,
 * template and bin paths are each combined onto that base, so they all follow any change to it.
 */
using System;
using System.IO;
using System.Reflection;
using Zenlatec.Hurricane.Lib.Core.Exceptions;

namespace Zenlatec.Hurricane.Lib.Mta.Core
{
	public static class Paths
	{
		private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

		public static string MtaProductFolder = "Hurricane MTA Server";

		public static string GetInstallationId()
		{
			try
			{
				return Zenlatec.Hurricane.Lib.Core.Windows.HurricaneRegistry.GetValue<string>(MtaInfo.HurricaneRegPath, "InstallationID");
			}
			catch (RegistryMissingKeyException e)
			{
				Logger.WarnException("Unable to fetch HMS installation ID due to missing registry key.", e);
			}
			catch (RegistryMissingAttributeException e)
			{
				Logger.WarnException("Unable to fetch HMS installation ID due to missing registry attribute.", e);
			}
			// Fallback when the registry has no ID; Encryption then uses this fixed string as its
			// key.
			return "NONE";
		}

		public static string GetBasePath()
		{
			var result = MtaInfo.GetMtaInstallPath();
			if (result.Equals(string.Empty))
			{
				result = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), MtaProductFolder);
			}
			return result;
		}

		public static string GetDataPath()
		{
			return Path.Combine(GetBasePath(), "data");
		}

		public static string GetDatabasePath()
		{
			return Path.Combine(GetDataPath(), "master.fdb");
		}

		public static string GetConfigPath()
		{
			return Path.Combine(GetBasePath(), "config");
		}

		public static string GetAccountConfigTemplatePath()
		{
			return Path.Combine(GetConfigPath(), "account_templates");
		}

		public static string GetBinPath()
		{
			return Path.Combine(GetBasePath(), "bin");
		}

		public static string GetExecutablePath()
		{
			var path = Assembly.GetExecutingAssembly().Location;
			// Keeps the trailing separator, e.g. C:\app\lib.dll gives C:\app\.
			return path.Substring(0, path.LastIndexOf(Path.DirectorySeparatorChar) + 1);
		}
	}
}
