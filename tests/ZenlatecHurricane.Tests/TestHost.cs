using System;
using System.IO;
using FirebirdSql.Data.FirebirdClient;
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

        /// <summary>
        /// Tests share the install folder, registry, config folder and IIS state, which is why
        /// parallel runs are disabled for the assembly.
        /// </summary>
        static TestHost()
        {
            // InstallDir is written to the registry, which belongs in the run's own registry
            // folder. Without the variable, the type initializer throws, so every test using
            // TestHost fails.
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH")))
            {
                throw new InvalidOperationException("Run the tests through stubs/host/run.sh.");
            }
            // A new GUID-named folder per run means files from earlier runs never count. Format
            // "N" gives 32 hex digits without hyphens.
            InstallDir = Path.Combine(Path.GetTempPath(), "hurricane-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(InstallDir);
            // MtaInfo reads the install path from this value; the tests expect it to equal
            // InstallDir.
            SetValue(MtaInfo.HurricaneRegPath, "InstallDir", InstallDir);
        }

        public static string ConfigDir
        {
            get { return Path.Combine(InstallDir, "config"); }
        }

        /// <summary>
        /// Creates the installation's master.fdb from the shipped schema, once per run.
        /// </summary>
        public static void CreateDatabase()
        {
            var database = Paths.GetDatabasePath();
            // An existing database is reused as is; the schema is applied only on creation.
            if (File.Exists(database))
            {
                return;
            }
            Directory.CreateDirectory(Paths.GetDataPath());
            FbConnection.CreateDatabase(ConnectionString(database));
            // The schema file sits in sql beside the test assembly and runs as a single command.
            var schema = File.ReadAllText(Path.Combine(Path.GetDirectoryName(typeof(TestHost).Assembly.Location), "sql", "master.sql"));
            using (var connection = new FbConnection(ConnectionString(database)))
            using (var command = new FbCommand(schema, connection))
            {
                connection.Open();
                command.ExecuteNonQuery();
            }
        }

        public static void AddAccount(int id, string name, string basePath)
        {
            CreateDatabase();
            // "update or insert ... matching (ID)" makes repeated calls with one id overwrite the
            // name and path instead of failing.
            using (var connection = new FbConnection(ConnectionString(Paths.GetDatabasePath())))
            using (var command = new FbCommand("update or insert into ACCOUNTS (ID, FRIENDLYNAME, BASEPATH) values (@id, @name, @path) matching (ID)", connection))
            {
                command.Parameters.Add(new FbParameter("@id", id));
                command.Parameters.Add(new FbParameter("@name", name));
                // A null basePath is stored as SQL NULL.
                command.Parameters.Add(new FbParameter("@path", (object)basePath ?? DBNull.Value));
                connection.Open();
                command.ExecuteNonQuery();
            }
        }

        private static string ConnectionString(string database)
        {
            // The embedded server type opens the file in-process, so no database server has to
            // run.
            return new FbConnectionStringBuilder { ServerType = FbServerType.Embedded, Database = database, UserID = "SYSDBA", Password = "masterkey" }.ConnectionString;
        }

        public static void SetValue(string regPath, string name, object value)
        {
            // CreateSubKey opens the key or creates it, so the path need not exist beforehand.
            using (var key = Registry.LocalMachine.CreateSubKey(regPath))
            {
                key.SetValue(name, value);
            }
        }
    }
}
