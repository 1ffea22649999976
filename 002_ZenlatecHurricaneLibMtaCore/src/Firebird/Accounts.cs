/*
 * Looks up account fields by id in the Firebird accounts table through MtaFirebird, returning
 * empty strings when nothing is found, and resolves account-relative paths.
 */
using System;
using System.IO;
using FirebirdSql.Data.FirebirdClient;

namespace Zenlatec.Hurricane.Lib.Mta.Core.Firebird
{
    public static class Accounts
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Gets an account's base path based on the supplied accountId.
        /// </summary>
        /// <param name="accountId">The unique account id.</param>
        public static string GetAccountBasePath(string accountId)
        {
            string basepath = string.Empty;
            if (accountId != null)
            {
                // ExecuteScalarQuery returns null both for no matching row and for any query
                // failure. Both cases end up as an empty base path, which MtaAccountConfig treats
                // as a missing account.
                object result = MtaFirebird.ExecuteScalarQuery("select BASEPATH from accounts where id = @id", new FbParameter("@id", accountId));
                if (result != null)
                {
                    basepath = result.ToString();
                }
			}
            return basepath;
        }

        public static string GetAccountName(string accountId)
        {
            var accountName = string.Empty;
            // Unlike GetAccountBasePath, this also skips the query for an empty id.
            if (!string.IsNullOrEmpty(accountId))
            {
                object result = MtaFirebird.ExecuteScalarQuery("select FRIENDLYNAME from accounts where id = @id", new FbParameter("@id", accountId));
                if (result != null)
                {
                    accountName = result.ToString();
                }
            }
            
            return accountName;
        }

        public static string NormalizeAccountPath(string sPath, string accountId)
        {
			if (Path.IsPathRooted(sPath))
            {
                return sPath;
            }

			var basePath = String.Empty;
			// Only a leading "~\" is replaced by the account base path, e.g. "~\logs\a.log"
			// becomes base\logs\a.log. Other relative paths are combined with an empty base and
			// come back unchanged.
			if (sPath.StartsWith("~\\"))
			{
				basePath = GetAccountBasePath(accountId);
				sPath = sPath.Substring(2);
			}
			return Path.Combine(basePath, sPath);
        }
    }
}
