using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using LANRITOR.Setup;
using Midalin.MW.Install.Business.UpgradeDatabase;
using Midalin.MW.OM.DataAccess;

namespace Midalin.MW.OMInstall.Business.UpgradeDatabase
{
    /// <summary>
    /// upgrades the OM's database (SQL Server Express) from the release it records to this installer's
    /// </summary>
    public static class UpgradeSQLExpress
    {
        // an upgrade script may rebuild large tables
        private const int ScriptTimeoutSeconds = 3600;

        // SQL Server's batch separator, alone on its line
        private static readonly Regex BatchSeparator = new Regex(@"^\s*GO\s*$", RegexOptions.IgnoreCase | RegexOptions.Multiline);

        /// <summary>
        /// runs, in order, the scripts that the upgrade XML of the database's recorded version lists (UpgradePath),
        /// each batch by batch, and stops at the first that fails
        /// </summary>
        /// <param name="connectionString">the OM's connection string</param>
        /// <param name="databaseName">the database to upgrade; it replaces the one the connection string names</param>
        /// <returns>true when every script ran, or the database is already of this installer's version</returns>
        public static bool ExeOMUpgrade(string connectionString, string databaseName)
        {
            string scriptPath = "";
            try
            {
                SqlHelperGeneric.NonMWExpertSystemOnly_SetInstance(ConnectionStringFor(connectionString, databaseName), DatabaseType.OM);

                string databaseVersion = OMCommonDataProvider.GetValueFromMWConfig("VersionNumber") + "." + OMCommonDataProvider.GetValueFromMWConfig("BuildNumber");
                SetupLog.Info(string.Format("ExeOMUpgrade() - {0} database version: {1}", databaseName, databaseVersion));

                Version version;
                if (Version.TryParse(databaseVersion, out version) && version == VersioningControl.GetCurrentRunningAssemblyFileVersion())
                {
                    SetupLog.Info("ExeOMUpgrade() - the database is already of this version.");
                    return true;
                }

                string xmlPath = new UpgradePath(DBProductInitial.SqlOm).GetDBUpgradeXmlPathForSQL(databaseVersion);
                if (string.IsNullOrEmpty(xmlPath))
                {
                    SetupLog.Fatal(string.Format("ExeOMUpgrade() - no database upgrade from version {0}.", databaseVersion));
                    return false;
                }

                foreach (string script in GetScripts(xmlPath))
                {
                    scriptPath = script;
                    SetupLog.Info("ExeOMUpgrade() - running " + scriptPath);
                    RunScript(scriptPath, ScriptTimeoutSeconds);
                }

                SetupLog.Info("ExeOMUpgrade() - the database was upgraded.");
                return true;
            }
            catch (Exception e)
            {
                SetupLog.Fatal(string.Format("ExeOMUpgrade() - {0} failed: {1}", scriptPath, e));
                return false;
            }
        }

        /// <summary>
        /// runs a script on the current database (SqlHelperGeneric), batch by batch
        /// </summary>
        internal static void RunScript(string scriptPath, int timeoutSeconds)
        {
            foreach (string batch in BatchSeparator.Split(File.ReadAllText(scriptPath)))
            {
                if (batch.Trim().Length > 0)
                {
                    SqlHelperGeneric.ExecuteNonQuery(new ParameterizedQuery(batch), timeoutSeconds);
                }
            }
        }

        private static string ConnectionStringFor(string connectionString, string databaseName)
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
            foreach (string key in new[] { "Initial Catalog", "Database" })
            {
                if (builder.ContainsKey(key))
                {
                    builder[key] = databaseName;
                }
            }
            return builder.ConnectionString;
        }

        /// <returns>the full paths of the scripts the upgrade XML lists, in its order</returns>
        private static List<string> GetScripts(string xmlPath)
        {
            XmlDocument xml = new XmlDocument();
            xml.Load(xmlPath);
            List<string> scripts = new List<string>();
            foreach (XmlElement script in xml.SelectNodes("/DBUpgrade/Script"))
            {
                string file = script.GetAttribute("File").Replace('\\', Path.DirectorySeparatorChar);
                scripts.Add(Path.Combine(Path.GetDirectoryName(xmlPath), file));
            }
            return scripts;
        }
    }
}
