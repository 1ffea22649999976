/*
 * Builds a Firebird connection string once and runs scalar queries on fresh connections. The
 * string uses the database path from Paths and optional server settings from the Database section
 * of the general config. The builder and the settings live in static fields, so every caller
 * shares them and later config changes are not picked up. The ExecuteScalarQuery overloads are the
 * only public members.
 */
using System;
using FirebirdSql.Data.FirebirdClient;
using Nini.Config;
using Zenlatec.Hurricane.Lib.Mta.Core.Data.Config;

namespace Zenlatec.Hurricane.Lib.Mta.Core
{
    public class MtaFirebird
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Cached builder; once it is set, the method returns it unchanged, so the server override
        /// below runs only on the first build.
        /// </summary>
        private static FbConnectionStringBuilder _csb;
        /// <summary>
        /// Guards the lazy build so that concurrent first calls do not build twice.
        /// </summary>
        private static object SyncRoot = new object();
        private static bool _enableServer = false;
        private static string _userId = "SYSDBA";
        private static string _password = "masterkey";
        private static FbServerType _serverType = FbServerType.Default;
        private static bool _settingsRead;

        private static FbConnectionStringBuilder GetFbConnectionStringBuilder()
        {
            if (_csb != null)
            {
                return _csb;
            }

            _csb = new FbConnectionStringBuilder
            {
                ServerType = FbServerType.Embedded,
                Database = Paths.GetDatabasePath(),
                UserID = "SYSDBA",
                Password = "masterkey"
            };

            // Settings are read once per process, guarded by _settingsRead.
            if (!_settingsRead)
            {
                _settingsRead = true;
                var firebirdConfig = MtaConfig.GetConfig(MtaConfigFileType.General, "Database", true);
                _enableServer = firebirdConfig.GetBoolean("EnableServer", false);
                _userId = firebirdConfig.GetString("UserID", "SYSDBA");
                _password = firebirdConfig.GetString("Password", "masterkey");

                try
                {
                    var serverString = firebirdConfig.GetString("ServerType", "Embedded");
                    // Enum.Parse is case-sensitive here; an unknown name throws, and the catch
                    // falls back to Embedded.
                    _serverType = (FbServerType)Enum.Parse(_serverType.GetType(), serverString);
                }
                catch (Exception ex)
                {
                    Logger.Warn("Exception encountered while reading Firebird server-type from configuration.");
                    Logger.WarnException("Exception: ", ex);
                    _serverType = FbServerType.Embedded;
                }
            }

            // Without EnableServer the builder stays embedded with its initial credentials; the
            // configured type and credentials apply only when it is true.
            if (_enableServer)
            {
                _csb.ServerType = _serverType;
                _csb.UserID = _userId;
                _csb.Password = _password;
            }

            Logger.Debug("Firebird connection string constructed for database of type {0}.", _serverType);
            return _csb;
        }

        private static string GetFbConnString()
        {
            lock (SyncRoot)
            {
                return GetFbConnectionStringBuilder().ConnectionString;
            }
        }

        public static object ExecuteScalarQuery(string query)
        {
            return ExecuteScalarQuery(query, new FbParameter[0]);
        }

        public static object ExecuteScalarQuery(string query, params FbParameter[] parameters)
        {
            Logger.Debug("(Firebird) Executing scalar query: {0}", query);
            try
            {
                // Each call opens and disposes its own connection.
                using (var cn = new FbConnection(GetFbConnString()))
                {
                    cn.Open();
                    using (var cmd = new FbCommand(query, cn))
                    {
                        if (parameters != null)
                        {
                            foreach (var parameter in parameters)
                            {
                                cmd.Parameters.Add(parameter);
                            }
                        }
                        // Returns the first column of the first row, or null when there are no
                        // rows.
                        return cmd.ExecuteScalar();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Warn("Exception encountered while executing scalar query {0}.", query);
                Logger.WarnException("Exception: ", ex);
                // Failures are logged and turned into null, so callers cannot tell an error from
                // an empty result.
                return null;
            }
        }
    }
}
