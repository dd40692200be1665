using System;
using System.Collections.Generic;
using System.IO;
using LANRITOR.Common;
using LANRITOR.Setup;
using Midalin.MW.OM.DataAccess;

namespace Midalin.MW.OMInstall.Business.UpgradeDatabase
{
    /// <summary>
    /// Upgrades the Device Manager's SQL CE database (MWData.sdf). The scripts ship beside the installer in
    /// DBUpgrade\SQLCE, one per database version, named after it (11.2.0.100.sql); statements are separated by GO lines.
    /// The database keeps its version in the SDFVersionInfo table.
    /// </summary>
    public static class UpgradeSQLCE
    {
        /// <summary>
        /// the script that mends a database of release 6.2.0.596 before its upgrade
        /// </summary>
        public const string ScriptFileFor6_2_0_596 = "6.2.0.596.fix.sql";

        public static string ScriptFolder
        {
            get { return Path.Combine(Path.Combine(Utils.GetCurrentDir(), "DBUpgrade"), "SQLCE"); }
        }

        /// <summary>
        /// runs the scripts of the versions newer than the database's, oldest first, and records each version run;
        /// stops at the first script that fails. SqlHelperGeneric is left on the given file.
        /// </summary>
        public static bool ExeDMUpgrade(string sdfFile, string databaseName)
        {
            try
            {
                SqlHelperGeneric.NonMWExpertSystemOnly_SetInstance(sdfFile, DatabaseType.SQLCE);
                Version dbVersion = new Version(Convert.ToString(SqlHelperGeneric.ExecuteScalar(new ParameterizedQuery("SELECT Version FROM SDFVersionInfo"))));
                SetupLog.Info(string.Format("{0} database {1} is of version {2}", databaseName, sdfFile, dbVersion));

                SortedDictionary<Version, string> scripts = new SortedDictionary<Version, string>();
                foreach (string script in Directory.Exists(ScriptFolder) ? Directory.GetFiles(ScriptFolder, "*.sql") : new string[0])
                {
                    Version version;
                    if (Version.TryParse(Path.GetFileNameWithoutExtension(script), out version) && version > dbVersion)
                    {
                        scripts.Add(version, script);
                    }
                }

                foreach (KeyValuePair<Version, string> script in scripts)
                {
                    RunScript(script.Value);
                    UpdateVersionInfo(script.Key.ToString());
                }
                return true;
            }
            catch (Exception ex)
            {
                SetupLog.Fatal(string.Format("Failed to upgrade {0} database {1}: {2}", databaseName, sdfFile, ex));
                return false;
            }
        }

        /// <summary>
        /// runs the mending script of release 6.2.0.596 on the file; true when there is none to run
        /// </summary>
        public static bool ExecSqlScript(string sdfFile)
        {
            string script = Path.Combine(ScriptFolder, ScriptFileFor6_2_0_596);
            if (!File.Exists(script))
            {
                SetupLog.Warn("No script to run: " + script);
                return true;
            }
            try
            {
                SqlHelperGeneric.NonMWExpertSystemOnly_SetInstance(sdfFile, DatabaseType.SQLCE);
                RunScript(script);
                return true;
            }
            catch (Exception ex)
            {
                SetupLog.Fatal(string.Format("Failed to run {0} on {1}: {2}", script, sdfFile, ex));
                return false;
            }
        }

        /// <summary>
        /// records the version in SDFVersionInfo of the database SqlHelperGeneric is set to
        /// </summary>
        public static void UpdateVersionInfo(string version)
        {
            ParameterizedQuery update = new ParameterizedQuery("UPDATE SDFVersionInfo SET Version = @Version");
            update.AddParameter("@Version", version);
            if (SqlHelperGeneric.ExecuteNonQuery(update, -1) == 0)
            {
                ParameterizedQuery insert = new ParameterizedQuery("INSERT INTO SDFVersionInfo (Version) VALUES (@Version)");
                insert.AddParameter("@Version", version);
                SqlHelperGeneric.ExecuteNonQuery(insert, -1);
            }
            SetupLog.Info("SDFVersionInfo: Version = " + version);
        }

        private static void RunScript(string script)
        {
            SetupLog.Info("Running " + script);
            UpgradeSQLExpress.RunScript(script, -1);
        }
    }
}
