using System;
using System.Data.EntityClient;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using Microsoft.Practices.Unity;
using Velrevio.Common.Utils;
using Velrevio.Model.Data;

namespace Velrevio.Model.CeUpdater
{
    /// <summary>
    /// Class used for executing database script updates in CE database
    /// </summary>
    public static class CeUpdater
    {
        /// <summary>
        /// Current database schema version, this number should be increased after any database schema update
        /// </summary>
        private const int currentVersion = 45;
     
        /// <summary>
        /// Runs updates for CE database
        /// </summary>
        /// <param name="connectionString">EF connection string</param>
        public static void RunUpdates(string connectionString, IUnityContainer unity)
        {
            // Check that both common database and client database are at same version
            // and run updates when needed
            var context = unity.Resolve<EfContext>();
            
            // Create new CE database when it does not exist
            if (!context.DatabaseExists())
                context.CreateDatabase();

            // Open CE database for scripts
            using (var conn = new EntityConnection(connectionString))
            {
                // Any failure below is logged and not rethrown, so RunUpdates returns normally.
                try
                {
                    SqlCeConnection sqlCeConn = null;

                    conn.Open();
                    sqlCeConn = conn.StoreConnection as SqlCeConnection;

                    var cc = new VelrevioClientContext(unity, null);

                    // The settings table is created only when the server cannot be reached.
                    // TryConnect gets a null URL here.
                    if (cc.TryConnect(null) != Common.ServerResponse.Connected)
                    {
                        // Check if insert is needed
                        if (CheckDBVersion(sqlCeConn) <= 0)
                        {
                            // Stores currentVersion. With 45 stored, the loop in RunScripts runs
                            // from 46 to 45, so a fresh database runs no scripts.
                            InsertVersionValue(sqlCeConn);
                        }
                    }

                    // The version is read again here, because the insert above may have changed
                    // it.
                    RunScripts(sqlCeConn, CheckDBVersion(sqlCeConn));
                }
                catch (Exception ex)
                {
                    ClientExceptionLogger.LogError(ex);
                }
            }
        }

        /// <summary>
        /// Automatically runs CE script update files starting from given version
        /// </summary>
        /// <param name="version">Version</param>
        private static void RunScripts(SqlCeConnection sqlCeConn, int version)
        {
            // Scripts run in ascending order. For example, a stored version of 42 runs V43, V44
            // and V45. Version 0 runs every script from V1.
            for (int scriptVersion = version + 1; scriptVersion <= currentVersion; scriptVersion++)
            {
                // For example, version 43 gives "VelrevioSqlCeUpdateV43.0.sql".
                string updateScript = string.Format("VelrevioSqlCeUpdateV{0}.0.sql", scriptVersion);
                UpdateToVersion(updateScript, sqlCeConn);
            }
        }

        /// <summary>
        /// Checks database version
        /// </summary>
        /// <param name="conn">Sql Connection to CE database</param>
        public static int CheckDBVersion(SqlCeConnection conn)
        {
            SqlCeCommand cmd = new SqlCeCommand("SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'VelrevioSettings'", conn);
            SqlCeDataReader reader = cmd.ExecuteReader();
            // A missing VelrevioSettings table counts as version 0.
            if (!reader.Read()) return 0;

            cmd = new SqlCeCommand("SELECT Value FROM VelrevioSettings WHERE Name = 'DBSchemaVersion'", conn);
            reader = cmd.ExecuteReader();

            if (reader.Read())
            {
                // int.Parse throws on a non-numeric value. RunUpdates catches and logs the
                // exception.
                return int.Parse(reader["Value"].ToString());
            }

            return 0;
        }

        /// <summary>
        /// Inserts initial minimal version values for the CE database
        /// </summary>
        /// <param name="conn">Connection to SQLCE database</param>
        private static void InsertVersionValue(SqlCeConnection conn)
        {
            SqlCeCommand sql = new SqlCeCommand("CREATE TABLE VelrevioSettings (Name nvarchar(255) NOT NULL, Value nvarchar(255), PRIMARY KEY(Name))", conn);
            sql.ExecuteNonQuery();

            // Records the latest version rather than 0. This marks the new schema as already
            // current.
            sql = new SqlCeCommand("INSERT INTO VelrevioSettings VALUES ('DBSchemaVersion', '" + currentVersion + "')", conn);
            sql.ExecuteNonQuery();
        }

        /// <summary>
        /// Updates CE database to the given version
        /// </summary>
        /// <param name="versionFilName">Name of the script file</param>
        /// <param name="conn">Sql connection to database</param>
        private static void UpdateToVersion(string versionFilName, SqlCeConnection conn)
        {
            // A script is split on the literal "--GO" marker, and each chunk runs as its own
            // command. SQL Server Compact executes one statement per command.
            string[] delimeter = new[] { "--GO" };
            var sqlScripts = GetUpdateScript(versionFilName).Split(delimeter, StringSplitOptions.RemoveEmptyEntries);

            foreach (string sqlScript in sqlScripts)
            {
                // A failing chunk is logged and the remaining chunks still run. Nothing here
                // records the new version; it changes only if the script itself updates
                // VelrevioSettings.
                try
                {
                    SqlCeCommand sql = new SqlCeCommand(sqlScript, conn);
                    sql.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    ClientExceptionLogger.LogError(ex);
                }
            }
        }
        
        /// <summary>
        /// Gets the embedded update script from the assembly
        /// </summary>
        /// <param name="versionFilName">Version script file name</param>
        /// <returns>Contents of the SQL update script for the given version</returns>
        private static string GetUpdateScript(string versionFilName)
        {
            // The resource name is the namespace prefix plus the file name, e.g.
            // "Velrevio.Model.Resources.VelrevioSqlCeUpdateV45.0.sql".
            var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Velrevio.Model.Resources." + versionFilName);
            if (stream == null)
            {
                MessageBox.Show("Database update cannot continue because update script is missing", "Error");
                // An empty string splits into no chunks, so that version's update runs nothing and
                // the loop goes on to the next version.
                return string.Empty;
            }
            return new StreamReader(stream).ReadToEnd();
        }
    }
}
