using System;
using System.IO;
using LANRITOR.Common;
using Microsoft.Win32;
using Midalin.MW.OM.DataAccess;
using Midalin.MW.OMInstall.Business.UpgradeDatabase;
using MWInstallManager.RebootHandling;
using Xunit;

namespace MWInstallManager.Tests
{
    public partial class InstallTests
    {
        [Fact]
        public void DmDatabaseUpgradeRunsTheNewerScriptsInOrderRecordsEachVersionAndStopsAtAFailingScript()
        {
            string dir = Path.Combine(Path.GetTempPath(), "MWInstallManager.Tests." + Guid.NewGuid());
            string sdf = Path.Combine(dir, "MWData.sdf");
            Directory.CreateDirectory(dir);
            Directory.CreateDirectory(UpgradeSQLCE.ScriptFolder);
            try
            {
                SqlHelperGeneric.NonMWExperSystemOnly_SetInstance(sdf, DatabaseType.SQLCE);
                Execute("CREATE TABLE SDFVersionInfo (Version NVARCHAR(50))");
                Execute("CREATE TABLE MWConfig (Name NVARCHAR(100) PRIMARY KEY, Value NVARCHAR(4000))");
                UpgradeSQLCE.UpdateVersionInfo("11.0.0.10");

                Script("10.0.0.1", "CREATE TABLE TooOld (Id INT)");
                Script("11.2.0.5", "ALTER TABLE MWConfig ADD Note NVARCHAR(100)\nGO\nINSERT INTO MWConfig (Name, Note) VALUES ('Step', '11.2.0.5')");
                Script("11.2.0.20", "UPDATE MWConfig SET Value = '11.2.0.20' WHERE Note = '11.2.0.5'");
                Assert.True(UpgradeSQLCE.ExeDMUpgrade(sdf, "MWData"));
                Assert.Equal("11.2.0.20", OMCommonDataProvider.GetValueFromMWConfig("Step"));
                Assert.Equal("11.2.0.20", Scalar("SELECT Version FROM SDFVersionInfo"));
                Assert.Equal(0L, Scalar("SELECT COUNT(*) FROM sqlite_master WHERE name = 'TooOld'"));

                // a script that fails stops the upgrade at the last version that went through
                Script("11.3.0.1", "UPDATE NoSuchTable SET Value = 1");
                Script("11.3.0.2", "DELETE FROM MWConfig");
                Assert.False(UpgradeSQLCE.ExeDMUpgrade(sdf, "MWData"));
                Assert.Equal("11.2.0.20", Scalar("SELECT Version FROM SDFVersionInfo"));
                Assert.Equal("11.2.0.20", OMCommonDataProvider.GetValueFromMWConfig("Step"));
            }
            finally
            {
                Directory.Delete(Path.GetDirectoryName(UpgradeSQLCE.ScriptFolder), true);
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void OMUpgradeRebootMarkIsSetBeforeTheRebootAndRemovedAfterIt()
        {
            string runOnceCommand = "\"" + Path.Combine(Utils.GetCurrentDir(), "MWInstallManager.exe") + "\" RemoveMWInstallLauncherRebootPending";
            using (new SettingsHelpersTests.InstallKeyValues(OMUpgradeRebootHandling.RegKeyRebootPending))
            {
                try
                {
                    OMUpgradeRebootHandling.BeforeReboot();
                    Assert.Equal("true", Utils.ReadRegistryValue(SettingsHelpersTests.InstallKey, OMUpgradeRebootHandling.RegKeyRebootPending));
                    Assert.Equal(runOnceCommand, Utils.ReadRegistryValue(OMUpgradeRebootHandling.RunOnceKey, OMUpgradeRebootHandling.RegKeyRebootPending));

                    Assert.Equal(0, OMUpgradeRebootHandling.AfterReboot());
                    Assert.Equal("", Utils.ReadRegistryValue(SettingsHelpersTests.InstallKey, OMUpgradeRebootHandling.RegKeyRebootPending));
                    Assert.Equal("", Utils.ReadRegistryValue(OMUpgradeRebootHandling.RunOnceKey, OMUpgradeRebootHandling.RegKeyRebootPending));
                    Assert.Equal(0, OMUpgradeRebootHandling.AfterReboot());
                }
                finally
                {
                    using (RegistryKey runOnce = Registry.LocalMachine.OpenSubKey(OMUpgradeRebootHandling.RunOnceKey, true))
                    {
                        runOnce.DeleteValue(OMUpgradeRebootHandling.RegKeyRebootPending, false);
                    }
                }
            }
        }

        private static void Execute(string sql)
        {
            SqlHelperGeneric.ExecuteNonQuery(new ParameterizedQuery(sql), -1);
        }

        private static object Scalar(string sql)
        {
            return SqlHelperGeneric.ExecuteScalar(new ParameterizedQuery(sql));
        }

        private static void Script(string version, string sql)
        {
            File.WriteAllText(Path.Combine(UpgradeSQLCE.ScriptFolder, version + ".sql"), sql);
        }
    }
}
